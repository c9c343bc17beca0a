using Domain.ContabilidadeGerencial;

namespace Domain.PlanejamentoAgricola
{
    // Uma lavoura: a cultura plantada num talhão, com o centro de custos que recebe seus custos.
    public class LavouraBO : BasicBO
    {
        public int IdEmpresa { get; set; }
        public TalhaoBO Talhao { get; set; }
        public int IdCentroDeCusto { get; set; }
        public CentroDeCustoBO CentroDeCusto { get; set; }
    }
}
