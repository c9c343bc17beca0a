using Domain.Compras;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IRequisicaoDeCompraRepository
    {
        // As requisições que contêm os itens.
        List<RequisicaoDeCompraBO> ListaRequisicoesContendo(IEnumerable<int> idsItensDeRequisicao);
    }
}
