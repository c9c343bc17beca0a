/*
 * Holds only the business unit's name.
 */
namespace DataTransfer.DTO
{
    public class UnidadeDeNegocioDTO
    {
        public string Nome { get; set; }
    }
}
