/*
 * The amounts for receiving a receivable, from which the final value is derived.
 */
namespace DataTransfer.DTO
{
    public class RecebimentoDeTitulo
    {
        public int IdContaAReceber { get; set; }
        public decimal ValorPrincipal { get; set; }
        public decimal ValorDosDescontos { get; set; }
        public decimal ValorDaMulta { get; set; }
        public decimal ValorDosJuros { get; set; }
        public decimal ValorDeOutrosAcrescimos { get; set; }
        public decimal ValorDaVariacaoCambial { get; set; }
        /// <summary>
        /// Example: 1000 principal, 50 discount, 20 fine, 10 interest, 0 others and 5 exchange
        /// variance give 1000 - 50 + 20 + 10 + 0 + 5 = 985.
        /// </summary>
        public decimal ValorParaRecebimento => ValorPrincipal - ValorDosDescontos + ValorDaMulta + ValorDosJuros + ValorDeOutrosAcrescimos + ValorDaVariacaoCambial;
    }
}
