/*
 * Repository contract that lists the CentroDeCustoBO cost centres of a granja, looked up by its
 * id.
 */
using Domain.ContabilidadeGerencial;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IGranjaRepository
    {
        List<CentroDeCustoBO> ListaCentrosDeCustos(int idGranja);
    }
}
