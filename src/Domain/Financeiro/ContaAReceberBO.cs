/*
 * Empty BasicBO subclass with no members of its own.
 */
namespace Domain.Financeiro
{
    public class ContaAReceberBO : BasicBO
    {
    }
}
