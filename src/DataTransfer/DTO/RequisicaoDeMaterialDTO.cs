using System.Collections.Generic;

namespace DataTransfer.DTO
{
    // A requisição de material para um centro de custos ou para lavouras.
    public class RequisicaoDeMaterialDTO
    {
        public class Lavoura
        {
            public decimal Area { get; set; }
            public int? IdCentroDeCusto { get; set; }
            public int? IdUnidadeDeNegocio { get; set; }
        }

        public int IdAnoAgricola { get; set; }
        public int? IdCentroDeCusto { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public List<Lavoura> Lavouras { get; set; }
    }
}
