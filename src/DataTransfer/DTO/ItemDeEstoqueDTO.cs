/*
 * A stock item with its group id and, when loaded, the group object.
 */
namespace DataTransfer.DTO
{
    public class ItemDeEstoqueDTO
    {
        public int Id { get; set; }
        public int IdGrupo { get; set; }
        public GrupoDeEstoqueDTO Grupo { get; set; }
    }
}
