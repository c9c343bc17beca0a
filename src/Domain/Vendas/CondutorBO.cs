/*
 * Empty BasicBO subclass with no fields or methods.
 */
namespace Domain.Vendas
{
    public class CondutorBO : BasicBO
    {
    }
}
