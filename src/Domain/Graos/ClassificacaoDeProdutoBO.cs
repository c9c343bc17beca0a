/*
 * Empty BasicBO subclass with no members of its own.
 */
namespace Domain.Graos
{
    public class ClassificacaoDeProdutoBO : BasicBO
    {
    }
}
