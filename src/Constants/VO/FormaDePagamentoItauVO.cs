/*
 * A closed set of Itaú payment-form codes. Only these four static instances can exist, so callers
 * compare instances or read Codigo.
 */
namespace Constants.VO
{
    // As formas de pagamento do SISPAG do Itaú que a remessa usa.
    public class FormaDePagamentoItauVO
    {
        public static readonly FormaDePagamentoItauVO CreditoEmContaCorrenteProprioBanco = new FormaDePagamentoItauVO(1);
        public static readonly FormaDePagamentoItauVO TitulosProprioBanco = new FormaDePagamentoItauVO(30);
        public static readonly FormaDePagamentoItauVO TitulosOutrosBancos = new FormaDePagamentoItauVO(31);
        public static readonly FormaDePagamentoItauVO TedOutroTitular = new FormaDePagamentoItauVO(41);

        /// <summary>
        /// Private, so no code outside the class can create other codes.
        /// </summary>
        private FormaDePagamentoItauVO(int codigo)
        {
            Codigo = codigo;
        }

        public int Codigo { get; }
    }
}
