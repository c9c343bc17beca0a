/*
 * Looks up a service order by its id.
 */
using Domain.ControleAgricola;

namespace Domain.interfaces
{
    public interface IOrdemDeServicoRepository
    {
        OrdemDeServicoBO ConsultaOrdem(int idOrdem);
    }
}
