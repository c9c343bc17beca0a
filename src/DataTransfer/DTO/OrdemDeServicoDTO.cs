/*
 * A service order with its number, status text, dates, crop year, culture, farm and operation, and
 * optional links to a service contract and a material requisition. Four child lists hold its
 * plots, inputs, machines and operators. Each child repeats IdOrdemDeServico and has its own
 * TimeStamp, so it can be saved on its own. Tank and weather fields describe how the application
 * was run.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class OrdemDeServicoDTO
    {
        public class Lavoura
        {
            public int Id { get; set; }
            public int IdOrdemDeServico { get; set; }
            public int IdLavoura { get; set; }
            /// <summary>
            /// Sequencia orders the plots within the order.
            /// </summary>
            public int Sequencia { get; set; }
            public decimal Area { get; set; }
            public byte[] TimeStamp { get; set; }
        }

        public class Insumo
        {
            public int Id { get; set; }
            public int IdOrdemDeServico { get; set; }
            public int IdItemDeEstoque { get; set; }
            public decimal Dose { get; set; }
            /// <summary>
            /// Dose per unit of area and per tank are stored beside the total, not derived from it.
            /// </summary>
            public decimal DosePorTanque { get; set; }
            public decimal QuantidadeTotal { get; set; }
            /// <summary>
            /// Withdrawn and returned quantities are tracked apart, so the net use is
            /// QuantidadeRetirada minus QuantidadeDevolvida.
            /// </summary>
            public decimal QuantidadeRetirada { get; set; }
            public decimal QuantidadeDevolvida { get; set; }
            public byte[] TimeStamp { get; set; }
        }

        public class Maquina
        {
            public int Id { get; set; }
            public int IdOrdemDeServico { get; set; }
            public int IdItemDeImobilizado { get; set; }
            public byte[] TimeStamp { get; set; }
        }

        public class Operador
        {
            public int Id { get; set; }
            public int IdOrdemDeServico { get; set; }
            public int IdOperador { get; set; }
            public byte[] TimeStamp { get; set; }
        }

        public int Id { get; set; }
        public string Numero { get; set; }
        /// <summary>
        /// The status is free text, not an enum.
        /// </summary>
        public string Situacao { get; set; }
        public DateTime DataDeEmissao { get; set; }
        public DateTime DataExecucaoInicial { get; set; }
        public DateTime DataExecucaoFinal { get; set; }
        /// <summary>
        /// Null until the order is settled or cancelled; MotivoCancelamento goes with
        /// DataCancelamento.
        /// </summary>
        public DateTime? DataLiquidacao { get; set; }
        public DateTime? DataCancelamento { get; set; }
        public string MotivoCancelamento { get; set; }
        public int IdAnoAgricola { get; set; }
        public string Safra { get; set; }
        public int IdCultura { get; set; }
        public int IdFazenda { get; set; }
        public int IdOperacaoAgricola { get; set; }
        public int? IdContratoDeServico { get; set; }
        public int? IdRequisicaoDeMaterial { get; set; }
        public decimal? ValorPorHa { get; set; }
        public string Observacao { get; set; }
        /// <summary>
        /// Flow and tank capacity are integers, but NumeroDeTanques is decimal, so a partial tank
        /// counts.
        /// </summary>
        public int Vazao { get; set; }
        public int CapacidadeDoTanque { get; set; }
        public decimal NumeroDeTanques { get; set; }
        public int? QuantidadeDeAgua { get; set; }
        /// <summary>
        /// Weather readings are optional and may be null.
        /// </summary>
        public decimal? Temperatura { get; set; }
        public decimal? UmidadeRelativa { get; set; }
        public decimal? VelocidadeDoVento { get; set; }
        public byte[] TimeStamp { get; set; }
        /// <summary>
        /// None of the four lists is initialized; each stays null until assigned.
        /// </summary>
        public List<Lavoura> Lavouras { get; set; }
        public List<Insumo> Insumos { get; set; }
        public List<Maquina> Maquinas { get; set; }
        public List<Operador> Operadores { get; set; }
    }
}
