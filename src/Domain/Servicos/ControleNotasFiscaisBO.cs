/*
 * Empty BasicBO subclass that declares no members of its own.
 */
namespace Domain.Servicos
{
    public class ControleNotasFiscaisBO : BasicBO
    {
    }
}
