/*
 * Empty business object that adds no state to BasicBO.
 */
namespace Domain.Financeiro
{
    public class ContratoDeMutuoBO : BasicBO
    {
    }
}
