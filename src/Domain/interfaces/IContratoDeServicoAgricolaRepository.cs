/*
 * Declares read-only lookup of one ContratoDeServicoAgricolaBO by contract id.
 */
using Domain.ControleAgricola;

namespace Domain.interfaces
{
    public interface IContratoDeServicoAgricolaRepository
    {
        ContratoDeServicoAgricolaBO Consulta(int idContrato);
    }
}
