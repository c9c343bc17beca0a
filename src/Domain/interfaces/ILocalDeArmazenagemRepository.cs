/*
 * Location lookup by id; MovimentoDeEstoqueBO treats a null result as missing.
 */
using Domain.Estoques;

namespace Domain.interfaces
{
    public interface ILocalDeArmazenagemRepository
    {
        LocalDeArmazenagemBO ConsultaLocal(int idLocal);
    }
}
