/*
 * Declares persistence for contas a pagar in two shapes. ContaAPagarBO serves most reads and
 * saves, while the entity ContaAPagar type is used for the multi-origin listing and for the create
 * and delete overloads that take a submitChanges flag. Reads go by id, origin, folha, contrato de
 * financiamento, moeda with cambio em aberto, or an origin id range, and CarregaPool takes either
 * ids or a unidade plus a payment period. Saves accept one BO, many BOs or a HistoricoLCDPRDTO,
 * and financing contracts are linked or unlinked in bulk.
 */
using DataTransfer.DTO;
using Domain.entity;
using Domain.Financeiro;
using System;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IContaAPagarRepository
    {
        void CarregaPool(IEnumerable<int> idsContasAPagar);

        void CarregaPool(int idUnidadeDeNegocio, BasicPeriodoDTO periodoDePagamento);

        /// <summary>
        /// Takes several origin strings but a single idOrigem, and returns entity objects rather
        /// than BOs.
        /// </summary>
        List<ContaAPagar> ListaContasAPagarPorOrigem(List<string> origens, int idOrigem);

        ContaAPagarBO Consulta(int idContaAPagar);

        ContaAPagarBO Consulta(string origem, int idOrigem);

        List<ContaAPagarBO> Lista(IEnumerable<int> idsContasAPagar);

        /// <summary>
        /// This folha query takes one folha id. The next one takes an empresa, fornecedores, a
        /// minimum due date and an optional idUnidadeMae.
        /// </summary>
        List<ContaAPagarBO> ListaContasAPagarDeFolhaDePagamento(int idFolha);

        /// <summary>
        /// idUnidadeMae is nullable, so callers can pass null instead of a parent unit id.
        /// </summary>
        List<ContaAPagarBO> ListaContasAPagarDaFolhaDePagamento(int idEmpresa, IEnumerable<int> idsFornecedores, DateTime dataVencimentoInicial, int? idUnidadeMae);

        List<ContaAPagarBO> ListaContasAPagarDeContratoDeFinanciamento(int idContrato);

        List<ContaAPagarBO> ListaContasAPagarComCambioEmAberto(int idMoeda);

        /// <summary>
        /// menorIdOrigem and maiorIdOrigem bound the origin ids within one unidade and origin. For
        /// example, 10 and 20 select origins in that span.
        /// </summary>
        List<ContaAPagarBO> ListaContasAPagarPorOrigem(int idUnidadeDeNegocio, string origem, int menorIdOrigem, int maiorIdOrigem);

        /// <summary>
        /// Não rodar junto com outros contextos pois o submitChanges = false, transações devem ser realizadas por fora.
        /// </summary>
        void SalvaNovaContaAPagar(entity.ContaAPagar contaAPagar, bool submitChanges);

        void Salva(ContaAPagarBO contaAPagar);

        void Salva(IEnumerable<ContaAPagarBO> contasAPagar);

        void Salva(HistoricoLCDPRDTO historicoLCDPR);

        void ExcluiContasAPagar(IEnumerable<int> idsContasAPagar);

        /// <summary>
        /// Não rodar junto com outros contextos pois o submitChanges = false, transações devem ser realizadas por fora.
        /// </summary>
        void ExcluiContaAPagar(ContaAPagar contaAPagar, bool submitChanges);

        void ExcluiContaAPagar(int idContaAPagar);

        /// <summary>
        /// Pairs with DesvinculaContratoDeFinanciamento, which needs only the conta ids to undo the
        /// link.
        /// </summary>
        void VinculaContratoDeFinanciamento(IEnumerable<int> idsContasAPagar, int idContratoDeFinanciamento);

        void DesvinculaContratoDeFinanciamento(IEnumerable<int> idsContasAPagar);

        /// <summary>
        /// Returns ProvisaoContabilDeContaAPagarDTO rows rather than BOs for the given conta ids.
        /// </summary>
        List<ProvisaoContabilDeContaAPagarDTO> ListaProvisoesContabeis(IEnumerable<int> idsContasAPagar);
    }
}
