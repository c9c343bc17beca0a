/*
 * Looks up an entry by its Origem and IdOrigem, and saves entries.
 */
using Domain.ContabilidadeGerencial;

namespace Domain.interfaces
{
    public interface ILancamentoContabilRepository
    {
        LancamentoContabilBO Consulta(string origem, int idOrigem);

        void Salva(LancamentoContabilBO lancamento);
    }
}
