/*
 * Looks up an operator by its id.
 */
using Domain.ControleAgricola;

namespace Domain.interfaces
{
    public interface IOperadorRepository
    {
        OperadorBO ConsultaOperador(int idOperador);
    }
}
