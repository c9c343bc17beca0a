/*
 * Declares listing AtribuicaoDeObrigacaoBO by its own ids or by two id sets, idsObrigacoes and
 * idsClientes, plus saving one. No delete is declared.
 */
using Domain.Obrigacoes;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IAtribuicaoDeObrigacaoRepository
    {
        List<AtribuicaoDeObrigacaoBO> Lista(IEnumerable<int> ids);

        List<AtribuicaoDeObrigacaoBO> Lista(IEnumerable<int> idsObrigacoes, IEnumerable<int> idsClientes);

        void Salva(AtribuicaoDeObrigacaoBO atribuicao);
    }
}
