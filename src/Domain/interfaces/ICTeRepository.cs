/*
 * Declares CTeBO storage: look up one, list by ids, read the last CTe number for an
 * idInscricaoEstadual as an int, save, and delete by id.
 */
using System.Collections.Generic;
using Domain.Vendas;
using System.Resources;
using DataTransfer.DTO;

namespace Domain.interfaces
{
    public interface ICTeRepository
    {
        CTeBO ConsultaCTe(int idMDFe);

        List<CTeBO> ListaCTes(IEnumerable<int> idsCTes);

        int ConsultaNumeroDoUltimoCTe(int idInscricaoEstadual);

        void SalvaCTe(CTeBO cte);

        void ExcluiCTe(int idCTe);
    }
}
