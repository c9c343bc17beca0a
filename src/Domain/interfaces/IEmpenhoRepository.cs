/*
 * Repository contract that returns the EmpenhoBO for a given empenho id.
 */
using Domain.Compras;

namespace Domain.interfaces
{
    public interface IEmpenhoRepository
    {
        EmpenhoBO ConsultaEmpenho(int idEmpenho);
    }
}
