/*
 * Adds nothing to BasicBO beyond Id, TimeStamp, Uid, repository and change events.
 */
namespace Domain.Compras
{
    public class ConhecimentoDeTransporteBO : BasicBO
    {
    }
}
