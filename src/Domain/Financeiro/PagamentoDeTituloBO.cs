/*
 * Plain holder of a payable's id and its ValorBaixaProvisaoJuros amount.
 */
namespace Domain.Financeiro
{
    public class PagamentoDeTituloBO : BasicBO
    {
        public int IdContaAPagar { get; set; }

        public decimal ValorBaixaProvisaoJuros { get; set; }
    }
}
