/*
 * LINQ to SQL row of a load. Its [Column] properties hold dates, invoice numbers, net weights at
 * origin and destination, the pauta price and freight data. The producer and carrier ids are
 * nullable, so either may be absent.
 */
using DataTransfer.DTO;
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
    // O romaneio de uma carga de grãos, da origem ao destino, com o frete.
    [Table]
    public class Romaneio : BasicEntity
    {
        [Column] public int IdAnoAgricola { get; set; }
        [Column] public DateTime DataDaSaida { get; set; }
        [Column] public string NumeroNotaFiscalOrigem { get; set; }
        [Column] public string NumeroNotaFiscalDestino { get; set; }
        [Column] public decimal PesoLiquidoOrigem { get; set; }
        [Column] public decimal PesoLiquidoFinalOrigem { get; set; }
        [Column] public decimal PesoLiquidoDestino { get; set; }
        [Column] public decimal PesoLiquidoFinalDestino { get; set; }
        [Column] public decimal PrecoDePauta { get; set; }
        [Column] public int? IdProdutor { get; set; }
        [Column] public int? IdTransportadora { get; set; }
        [Column] public string NumeroDoConhecimento { get; set; }
        [Column] public decimal ValorLiquidoFrete { get; set; }
        /// <summary>
        /// These names and DebitosDoFrete carry no [Column] attribute, so they are attached in
        /// memory and not stored with the row.
        /// </summary>
        public string NomeDoItemDeEstoque { get; set; }
        public string CaptionDoLocalDeOrigem { get; set; }
        public string NomeDoCliente { get; set; }
        public string NomeDoLocalDeDestino { get; set; }
        public string NomeDaTransportadora { get; set; }
        public List<LancamentoContabilDTO.Partida> DebitosDoFrete { get; set; }
    }
}
