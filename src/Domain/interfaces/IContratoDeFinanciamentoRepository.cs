/*
 * Declares lookup, save and delete of one ContratoDeFinanciamentoBO, with lookup and delete keyed
 * by int id.
 */
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IContratoDeFinanciamentoRepository
    {
        ContratoDeFinanciamentoBO ConsultaContrato(int idContrato);

        void SalvaContrato(ContratoDeFinanciamentoBO contrato);

        void ExcluiContrato(int idContrato);
    }
}
