/*
 * Repository contract that returns the EmpresaBO for a company id.
 */
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IEmpresaRepository
    {
        EmpresaBO ConsultaEmpresa(int idEmpresa);
    }
}
