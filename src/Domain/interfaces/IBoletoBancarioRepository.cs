/*
 * Declares listing BoletoBancarioBO by ids or for a given ArquivoDeRetornoDeCobrancaDTO. Saving is
 * declared only for batches.
 */
using DataTransfer.DTO;
using Domain.Financeiro;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IBoletoBancarioRepository
    {
        List<BoletoBancarioBO> ListaBoletos(IEnumerable<int> idsBoletos);

        List<BoletoBancarioBO> ListaBoletos(ArquivoDeRetornoDeCobrancaDTO arquivo);

        void SalvaBoletos(IEnumerable<BoletoBancarioBO> boletos);
    }
}
