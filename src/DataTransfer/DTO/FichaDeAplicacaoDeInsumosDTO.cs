/*
 * Each Aplicacao names a company, a stock account, and an optional cost account, cost center and
 * business unit, with the total quantity and value applied. The sheet groups these by application
 * date and agricultural year.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    // A ficha da aplicação de insumos em lavouras.
    public class FichaDeAplicacaoDeInsumosDTO
    {
        public class Aplicacao
        {
            public int IdEmpresa { get; set; }
            public int IdContaContabilEstoque { get; set; }
            public int? IdContaContabilCusto { get; set; }
            public int? IdCentroDeCusto { get; set; }
            public int? IdUnidadeDeNegocio { get; set; }
            public decimal QuantidadeTotal { get; set; }
            public decimal Valor { get; set; }
        }

        public int Id { get; set; }
        public DateTime DataDaAplicacao { get; set; }
        public int IdAnoAgricola { get; set; }
        /// <summary>
        /// Not initialized; this stays null until a caller assigns a list.
        /// </summary>
        public List<Aplicacao> Aplicacoes { get; set; }
    }
}
