/*
 * Declares ConfirmacaoDeEntregaBO storage: list those for many nota ids, look one up by its own id
 * or by a nota id, save one, and delete by id.
 */
using Domain.Vendas;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IConfirmacaoDeEntregaRepository
    {
        List<ConfirmacaoDeEntregaBO> ListaConfirmacoesDasNotas(IEnumerable<int> idsNotas);

        ConfirmacaoDeEntregaBO ConsultaConfirmacao(int idConfirmacao);

        ConfirmacaoDeEntregaBO ConsultaConfirmacaoDaNota(int idNota);

        void SalvaConfirmacao(ConfirmacaoDeEntregaBO confirmacao);

        void ExcluiConfirmacao(int id);
    }
}
