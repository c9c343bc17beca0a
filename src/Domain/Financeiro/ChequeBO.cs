/*
 * Cheque in a sequence. SequenciaChanged, which AdicionaCheque subscribes, copies the sequence's
 * Id into IdSequencia whenever that Id changes.
 */
using System.ComponentModel;

namespace Domain.Financeiro
{
    public class ChequeBO : BasicBO
    {
        public int IdSequencia { get; set; }
        public int Numero { get; set; }
        public string Situacao { get; set; }

        public void SequenciaChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Id")
                this.IdSequencia = (sender as SequenciaDeChequesBO).Id;
        }
    }
}
