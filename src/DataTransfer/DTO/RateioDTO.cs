using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    // O rateio dos valores de contas de origem entre centros de custos (tipo de destino 1) e contratos.
    public class RateioDTO
    {
        public class Origem
        {
            public int IdContaContabil { get; set; }
            public decimal ValorARatear { get; set; }
        }

        public class Destino
        {
            public int TipoDeDestino { get; set; }
            public int IdDestino { get; set; }
            public int? IdUnidadeDeNegocio { get; set; }
            public decimal Percentagem { get; set; }
        }

        public DateTime DataDeReferencia { get; set; }
        public int IdAnoAgricola { get; set; }
        public int IdEmpresa { get; set; }
        public int? IdCentroDeCustos { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public List<Destino> Destinos { get; set; }
    }
}
