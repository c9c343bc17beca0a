/*
 * Declares lookup, save and delete of one AnotacaoBO, with lookup and delete keyed by int id.
 */
using Domain.Anotacoes;

namespace Domain.interfaces
{
    public interface IAnotacaoRepository
    {
        AnotacaoBO ConsultaAnotacao(int idAnotacao);

        void SalvaAnotacao(AnotacaoBO anotacao);

        void ExcluiAnotacao(int idAnotacao);
    }
}
