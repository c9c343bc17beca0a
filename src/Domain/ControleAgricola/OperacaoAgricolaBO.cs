/*
 * Holds the editable fields of an agricultural operation and raises the OnPropertyChanged it
 * inherits from BasicBO only when a setter receives a value different from the stored one.
 * Repeated assignments of the same value stay silent.
 */
using Infra;
using System;
namespace Domain.ControleAgricola
{
    public class OperacaoAgricolaBO : BasicBO
    {
        public string Nome
        {
            get => nome;
            set
            {
                // The comparison is ordinal and case-sensitive, so changing "Plantio" to "plantio"
                // raises a notification, while assigning null over null does not.
                if (string.Equals(nome, value, StringComparison.Ordinal)) return;

                nome = value;
                this.OnPropertyChanged(nameof(Nome));
            }
        }
        public int? IdContaContabil
        {
            get => idContaContabil;
            set
            {
                // Nullable.Equals treats two nulls as equal and null versus 5 as different, so
                // clearing a set account notifies once.
                if (Nullable.Equals(idContaContabil, value)) return;

                idContaContabil = value;
                this.OnPropertyChanged(nameof(IdContaContabil));
            }
        }
        public int IdUnidadeDeMedida
        {
            get => idUnidadeDeMedida;
            set
            {
                if (idUnidadeDeMedida == value) return;

                idUnidadeDeMedida = value;
                this.OnPropertyChanged(nameof(IdUnidadeDeMedida));
            }
        }
        public bool Ativa
        {
            get => ativa;
            set
            {
                if (ativa == value) return;

                ativa = value;
                this.OnPropertyChanged(nameof(Ativa));
            }
        }

        private string nome;
        private int? idContaContabil;
        private int idUnidadeDeMedida;
        private bool ativa;
    }
}
