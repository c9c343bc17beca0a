/*
 * Repository contract that returns the ItemDeImobilizadoBO for an item id.
 */
using Domain.Imobilizado;

namespace Domain.interfaces
{
    public interface IItemDoImobilizadoRepository
    {
        ItemDeImobilizadoBO Consulta(int idItem);
    }
}
