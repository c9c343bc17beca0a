/*
 * Declares BateladaDeRacaoBO storage: CriaPool takes a set of ids, alongside single lookup and
 * save, plus listing and deletion by ids.
 */
using Domain.Racoes;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IBateladaDeRacaoRepository
    {
        void CriaPool(IEnumerable<int> idsBateladas);

        BateladaDeRacaoBO ConsultaBatelada(int idBatelada);

        void SalvaBatelada(BateladaDeRacaoBO batelada);

        List<BateladaDeRacaoBO> ListaBateladas(IEnumerable<int> idsBateladas);

        void ExcluiBateladas(IEnumerable<int> idsBateladas);
    }
}
