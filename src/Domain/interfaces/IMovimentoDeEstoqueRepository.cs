/*
 * Lists the movements produced by an Origem and IdOrigem pair, lists a service order's movements
 * as DTOs, and saves one movement.
 */
using DataTransfer.DTO;
using Domain.Estoques;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IMovimentoDeEstoqueRepository
    {
        List<MovimentoDeEstoqueBO> Lista(string origem, int idOrigem);

        List<MovimentoDeEstoqueDTO> ListaMovimentosDeOrdemDeServico(int idOrdemDeServico);

        void SalvaMovimento(MovimentoDeEstoqueBO movimento);
    }
}
