/*
 * A ledger account with its level and whether postings need a business unit or cost center.
 */
namespace DataTransfer.DTO
{
    public class ContaContabilDTO
    {
        public int Id { get; set; }
        public int Grau { get; set; }
        public bool ExigeUnidadeDeNegocios { get; set; }
        public bool ExigeCentroDeCustos { get; set; }
    }
}
