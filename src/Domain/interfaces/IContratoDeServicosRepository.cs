/*
 * Declares three reads returning different shapes: ContratoDeServicosProxy items for a list of
 * ids, a ContratoDeServicosDTO by id, and a ContratoDeServicosBO by id.
 */
using DataTransfer.DTO;
using DataTransfer.Proxy;
using Domain.Servicos;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IContratoDeServicosRepository
    {
        List<ContratoDeServicosProxy> ListaContratosAtivosProxy(List<int> ids);

        ContratoDeServicosDTO Consulta(int id);

        ContratoDeServicosBO ConsultaContrato(int idContrato);
    }
}
