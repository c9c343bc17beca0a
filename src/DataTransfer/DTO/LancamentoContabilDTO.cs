/*
 * An accounting entry with its company, year, date, history text, document number and source
 * record, and its debit and credit partidas per ledger account.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class LancamentoContabilDTO
    {
        public class Partida
        {
            public int IdContaContabil { get; set; }
            /// <summary>
            /// The reduced account code and name travel alongside the id, so a reader needs no
            /// lookup.
            /// </summary>
            public int CodigoReduzidoDaContaContabil { get; set; }
            public string NomeDaContaContabil { get; set; }
            public int? IdCentroDeCustos { get; set; }
            public int? IdUnidadeDeNegocios { get; set; }
            public int? IdClienteFornecedor { get; set; }
            public decimal? Quantidade { get; set; }
            /// <summary>
            /// Debit and credit are both nullable, so each partida states which side it uses.
            /// </summary>
            public decimal? ValorDebito { get; set; }
            public decimal? ValorCredito { get; set; }
        }

        public int IdEmpresa { get; set; }
        public int IdAnoAgricola { get; set; }
        public DateTime DataReferencia { get; set; }
        public string Historico { get; set; }
        public string NumeroDocumento { get; set; }
        public string Origem { get; set; }
        public int IdOrigem { get; set; }
        public bool IsTransferenciaDeSaldo { get; set; }
        public decimal? Valor { get; set; }
        public byte[] TimeStamp { get; set; }
        /// <summary>
        /// Get-only and set to an empty list, so callers add partidas and never meet null.
        /// </summary>
        public List<Partida> Partidas { get; } = new List<Partida>();
    }
}
