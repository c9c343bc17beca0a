/*
 * Declares lookup and save of one AnaliseDeMilhoBO by id, while deletion takes several ids at
 * once.
 */
using Domain.Graos;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IAnaliseDeMilhoRepository
    {
        AnaliseDeMilhoBO ConsultaAnalise(int idAnalise);

        void SalvaAnalise(AnaliseDeMilhoBO analise);

        void ExcluiAnalises(IEnumerable<int> idsAnalises);
    }
}
