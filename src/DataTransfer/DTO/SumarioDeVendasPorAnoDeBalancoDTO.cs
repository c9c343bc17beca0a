/*
 * The quantity sold in a balance year, per optional business unit.
 */
namespace DataTransfer.DTO
{
    public class SumarioDeVendasPorAnoDeBalancoDTO
    {
        public int AnoDeBalanco { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public decimal Quantidade { get; set; }
    }
}
