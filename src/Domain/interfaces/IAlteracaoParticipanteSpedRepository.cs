/*
 * Declares listing AlteracaoParticipanteSpedBO records between two dates and saving them as a
 * batch. No single-record save is declared.
 */
using DataTransfer.DTO;
using Domain.Financeiro;
using System;
using System.Collections.Generic;


namespace Domain.interfaces
{
    public interface IAlteracaoParticipanteSpedRepository
    {
        List<AlteracaoParticipanteSpedBO> ListaAlteracoes(DateTime dataInicial, DateTime dataFinal);

        void Salva(IEnumerable<AlteracaoParticipanteSpedBO> alteracoes);
    }
}
