/*
 * Holds only the owning company id.
 */
namespace DataTransfer.DTO
{
    public class LocalDeArmazenagemDTO
    {
        public int IdEmpresa { get; set; }
    }
}
