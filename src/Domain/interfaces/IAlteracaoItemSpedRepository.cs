/*
 * Declares listing AlteracaoItemSpedBO records for one idItemDeEstoque or between two dates, and
 * saving them one at a time.
 */
using DataTransfer.DTO;
using Domain.Financeiro;
using System;
using System.Collections.Generic;


namespace Domain.interfaces
{
    public interface IAlteracaoItemSpedRepository
    {
        List<AlteracaoItemSpedBO> ListaAlteracoes(int idItemDeEstoque);

        List<AlteracaoItemSpedBO> ListaAlteracoes(DateTime dataInicial, DateTime dataFinal);

        void Salva(AlteracaoItemSpedBO alteracao);
    }
}
