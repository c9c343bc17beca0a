/*
 * Declares ContaContabilBO storage with both cached and uncached reads. Accounts can be listed all
 * or by ids, and looked up by id, by codigo reduzido or by a named parameter. It also reads the
 * highest grau and highest codigo reduzido, saves one or many, deletes by id, and refreshes the
 * cache with AtualizaCache.
 */
using Domain.ContabilidadeGerencial;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IContaContabilRepository
    {
        List<ContaContabilBO> ListaContas();

        List<ContaContabilBO> ListaContas(IEnumerable<int> ids);

        List<ContaContabilBO> ListaContasSemUsarCache();

        ContaContabilBO ConsultaConta(int idConta);

        ContaContabilBO ConsultaContaSemUsarCache(int idConta);

        ContaContabilBO ConsultaContaPeloCodigoReduzido(int codigoReduzido);

        ContaContabilBO ConsultaContaParametrizada(string nomeDoParametro);

        /// <summary>
        /// Returns a List for a parameter name, where ConsultaContaParametrizada returns a single
        /// account.
        /// </summary>
        List<ContaContabilBO> ConsultaContasParametrizadas(string nomeDoParametro);

        int ConsultaMaiorGrau();

        int ConsultaMaiorCodigoReduzido();

        void Salva(ContaContabilBO conta);

        void Salva(IEnumerable<ContaContabilBO> contas);

        void Exclui(int idConta);

        void AtualizaCache();
    }
}
