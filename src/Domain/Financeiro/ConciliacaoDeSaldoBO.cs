/*
 * Empty business object that adds nothing to BasicBO.
 */
namespace Domain.Financeiro
{
    public class ConciliacaoDeSaldoBO : BasicBO
    {
    }
}
