/*
 * A business object with nothing added beyond what BasicBO provides.
 */
namespace Domain.ContabilidadeGerencial
{
    public class UnidadeDeNegocioBO : BasicBO
    {
    }
}
