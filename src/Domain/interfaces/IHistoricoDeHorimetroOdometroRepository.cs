/*
 * Repository contract that returns a machine's HistoricoDeHorimetroOdometroBO, looked up by its
 * id.
 */
using Domain.Frota;

namespace Domain.interfaces
{
    public interface IHistoricoDeHorimetroOdometroRepository
    {
        HistoricoDeHorimetroOdometroBO ConsultaHistorico(int idMaquina);
    }
}
