/*
 * LINQ to SQL row of a bill to pay. Properties marked [Column] map to table columns, while
 * NomeDoFornecedor and LancamentoContabil have no attribute and are not persisted.
 */
using DataTransfer.DTO;
using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
    [Table]
    public class ContaAPagar : BasicEntity
    {
        [Column] public int IdEmpresa { get; set; }
        [Column] public int IdAnoAgricola { get; set; }
        [Column] public int IdFornecedor { get; set; }
        [Column] public string NumeroDocumento { get; set; }
        [Column] public string Origem { get; set; }
        [Column] public int IdOrigem { get; set; }
        [Column] public DateTime? DataEmissao { get; set; }
        [Column] public DateTime DataVencimento { get; set; }
        /// <summary>
        /// Valor sits beside the component amounts below, and no rule linking them is enforced
        /// here.
        /// </summary>
        [Column] public decimal Valor { get; set; }
        [Column] public decimal ValorPrincipal { get; set; }
        [Column] public decimal ValorDosDescontos { get; set; }
        [Column] public decimal ValorDaMulta { get; set; }
        [Column] public decimal ValorDeOutrosAcrescimos { get; set; }
        [Column] public decimal ValorDaVariacaoCambial { get; set; }
        [Column] public decimal ValorDosJurosPagos { get; set; }
        [Column] public decimal ValorDosJurosProvisionados { get; set; }
        /// <summary>
        /// Paid amounts are kept per component (principal, fine, other additions, exchange
        /// variation and discounts applied) alongside ValorPago.
        /// </summary>
        [Column] public decimal ValorPago { get; set; }
        [Column] public decimal ValorPrincipalPago { get; set; }
        [Column] public decimal ValorDaMultaPaga { get; set; }
        [Column] public decimal ValorDeOutrosAcrescimosPagos { get; set; }
        [Column] public decimal ValorDaVariacaoCambialPaga { get; set; }
        [Column] public decimal ValorDosDescontosAplicados { get; set; }
        /// <summary>
        /// Nullable, unlike DataVencimento, so a row can exist with no payment date.
        /// </summary>
        [Column] public DateTime? DataDoUltimoPagamento { get; set; }
        public string NomeDoFornecedor { get; set; }
        public LancamentoContabilDTO LancamentoContabil { get; set; }
    }
}
