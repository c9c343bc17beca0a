/*
 * Declares CoberturaBO storage scoped to a pesagem-vacinação id: list them, save a batch, and
 * delete all of them for that id.
 */
using Domain.Pecuaria;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface ICoberturaRepository
    {
        List<CoberturaBO> ListaCoberturasDaPesagemVacinacao(int idPesagemVacinacao);

        void SalvaCoberturas(IEnumerable<CoberturaBO> coberturas);

        void ExcluiCoberturasDaPesagemVacinacao(int idPesagemVacinacao);
    }
}
