/*
 * Holds the source account and the amount to split among contracts, with date, year, company, and
 * an optional cost center and business unit.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    // O rateio do valor de uma conta entre contratos de serviços.
    public class RateioPorContratoDTO
    {
        public class Contrato
        {
            public int IdContrato { get; set; }
            public int? IdUnidadeDeNegocio { get; set; }
            /// <summary>
            /// An absolute amount per contract, not a percentage as in RateioDTO.Destino.
            /// </summary>
            public decimal Valor { get; set; }
        }

        public DateTime DataDeReferencia { get; set; }
        public int IdAnoAgricola { get; set; }
        public int IdEmpresa { get; set; }
        public int? IdCentroDeCustos { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public ContaContabilDTO ContaDeOrigem { get; set; }
        public decimal ValorARatear { get; set; }
        public List<Contrato> Contratos { get; set; }
    }
}
