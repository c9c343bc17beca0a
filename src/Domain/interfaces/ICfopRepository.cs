/*
 * Declares read-only access to CfopBO: one by id, or the list ListaCfopsUtilizaveisEmNFSe returns.
 */
using Domain.ContabilidadeGerencial;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface ICfopRepository
    {
        CfopBO Consulta(int id);

        List<CfopBO> ListaCfopsUtilizaveisEmNFSe();
    }
}
