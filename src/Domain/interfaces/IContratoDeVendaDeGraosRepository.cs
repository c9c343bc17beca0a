/*
 * Declares ContratoDeVendaDeGraosBO storage: look up, save and delete by contract id. It also
 * lists the nested CargaExpedida and CargaConfirmada types for one contract.
 */
using Domain.Vendas;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IContratoDeVendaDeGraosRepository
    {
        ContratoDeVendaDeGraosBO Consulta(int idContrato);

        List<ContratoDeVendaDeGraosBO.CargaExpedida> ListaCargasExpedidas(int idContrato);

        List<ContratoDeVendaDeGraosBO.CargaConfirmada> ListaCargasConfirmadas(int idContrato);

        void Salva(ContratoDeVendaDeGraosBO contrato);

        void Exclui(int idContrato);
    }
}
