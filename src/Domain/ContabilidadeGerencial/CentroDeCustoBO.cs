/*
 * Adds to BasicBO only one field, the optional unit id IdUnidade.
 */
namespace Domain.ContabilidadeGerencial
{
    public class CentroDeCustoBO : BasicBO
    {
        public int? IdUnidade { get; set; }
    }
}
