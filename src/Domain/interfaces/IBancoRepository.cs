/*
 * Declares a parameterless CriaPool and lookup of one BancoBO by id.
 */
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IBancoRepository
    {
        void CriaPool();

        BancoBO Consulta(int idBanco);
    }
}
