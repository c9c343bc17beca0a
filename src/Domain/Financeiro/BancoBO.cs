/*
 * Bank whose Codigo other classes compare with account banks and barcodes.
 */
namespace Domain.Financeiro
{
    public class BancoBO : BasicBO
    {
        public string Codigo { get; set; }

        public string Nome { get; set; }
    }
}
