/*
 * LINQ to SQL row of a receivable. The [Column] properties are persisted, while NomeDoCliente and
 * LancamentoContabil are not mapped. The principal and exchange-variation amounts still to receive
 * are kept beside the original ValorPrincipal.
 */
using DataTransfer.DTO;
using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
    [Table]
    public class ContaAReceber : BasicEntity
    {
        [Column] public int IdEmpresa { get; set; }
        [Column] public int IdAnoAgricola { get; set; }
        [Column] public int IdCliente { get; set; }
        [Column] public string NumeroDocumento { get; set; }
        [Column] public DateTime? DataEmissao { get; set; }
        [Column] public DateTime DataVencimento { get; set; }
        [Column] public decimal ValorPrincipal { get; set; }
        [Column] public decimal ValorPrincipalAReceber { get; set; }
        [Column] public decimal ValorDaVariacaoCambialAReceber { get; set; }
        public string NomeDoCliente { get; set; }
        public LancamentoContabilDTO LancamentoContabil { get; set; }
    }
}
