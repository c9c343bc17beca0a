/*
 * Declares CulturaBO storage: list all, look up one by id, save one, and delete one by id.
 */
using Domain.ControleAgricola;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface ICulturaRepository
    {
        List<CulturaBO> Lista();

        CulturaBO Consulta(int idCultura);

        void Salva(CulturaBO cultura);

        void Exclui(int idCultura);
    }
}
