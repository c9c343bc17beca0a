/*
 * Empty business object that adds no state to BasicBO.
 */
namespace Domain.Vendas
{
    public class CTeBO : BasicBO
    {
    }
}
