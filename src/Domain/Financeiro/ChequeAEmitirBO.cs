/*
 * Empty BasicBO subclass that declares no fields or methods.
 */
namespace Domain.Financeiro
{
    public class ChequeAEmitirBO : BasicBO
    {
    }
}
