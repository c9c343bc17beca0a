/*
 * A foreign-currency document: currency id, exchange rate and amount.
 */
namespace DataTransfer.DTO
{
    public class DocumentoEmMoedaEstrangeiraDTO
    {
        public int IdMoeda { get; set; }
        public decimal Cotacao { get; set; }
        public decimal Valor { get; set; }
    }
}
