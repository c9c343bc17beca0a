/*
 * Cheque book holding cheques and a number range. AdicionaCheque stamps each cheque with the
 * current Id and repository and subscribes it to PropertyChanged, so a later Id change reaches
 * every cheque through ChequeBO.SequenciaChanged.
 */
using System;
using System.Collections.Generic;

namespace Domain.Financeiro
{
    // Um talão de cheques: a sequência de números de uma conta corrente.
    public class SequenciaDeChequesBO : BasicBO
    {
        public DateTime DataDeRegistro { get; set; }
        public int IdContaCorrente { get; set; }
        public int NumeroInicial { get; set; }
        public int NumeroFinal { get; set; }
        public List<ChequeBO> Cheques { get; } = new List<ChequeBO>();

        public void AdicionaCheque(ChequeBO cheque)
        {
            cheque.IdSequencia = Id;
            cheque.Repositorio = repositorio;
            PropertyChanged += cheque.SequenciaChanged;
            Cheques.Add(cheque);
        }
    }
}
