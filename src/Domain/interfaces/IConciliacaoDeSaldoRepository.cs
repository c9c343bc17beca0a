/*
 * Declares ConciliacaoDeSaldoBO storage: look up by id or the last one for a conta corrente id,
 * save one, and delete by id.
 */
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IConciliacaoDeSaldoRepository
    {
        ConciliacaoDeSaldoBO ConsultaConciliacao(int idConciliacao);

        ConciliacaoDeSaldoBO ConsultaUltimaConciliacaoDaConta(int idContaCorrente);

        void SalvaConciliacao(ConciliacaoDeSaldoBO conciliacao);

        void ExcluiConciliacao(int idConciliacao);
    }
}
