/*
 * A feed batch with its number, the stock item made, planned and produced quantities, and Destinos
 * that allocate quantity to order items.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class BateladaDeRacaoDTO
    {
        public class Destino
        {
            public int Id { get; set; }
            public int IdBatelada { get; set; }
            public int IdItemDePedido { get; set; }
            public decimal Quantidade { get; set; }
        }

        public int NumeroDaBatelada { get; set; }
        /// <summary>
        /// Nullable, so a batch can exist without a production date.
        /// </summary>
        public DateTime? DataDeProducao { get; set; }
        public int IdItemDeEstoque { get; set; }
        public bool IsAvulsa { get; set; }
        public string Observacoes { get; set; }
        public decimal QuantidadeAProduzir { get; set; }
        public decimal QuantidadeProduzida { get; set; }
        public byte[] TimeStamp { get; set; }
        /// <summary>
        /// Not initialized; this stays null until a caller assigns a list.
        /// </summary>
        public List<Destino> Destinos { get; set; }
    }
}
