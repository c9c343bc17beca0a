/*
 * Holds one event record as a business object derived from BasicBO, each property backed by a
 * private field. Every setter compares the incoming value with the stored one and returns early
 * when they match, so OnPropertyChanged fires only on a real change, and assigning the same value
 * twice raises a single notification. Id and TimeStamp override base members, while the other
 * properties are declared here.
 */
using System;
namespace Domain.Evento {
    public class EventoBO : BasicBO {
        private int _Id;
        public override int Id {
            get {
                return this._Id;
            }

            set {
                // Equal ints return before the field is written, so listeners see no event. The
                // field is stored before notifying, so a handler that reads Id already gets the
                // new value.
                if (this._Id == value) {
                    return;
                }

                this._Id = value;
                this.OnPropertyChanged(nameof(Id));
            }
        }

        private byte[] _TimeStamp;
        public override byte[] TimeStamp {
            get {
                return this._TimeStamp;
            }

            set {
                // object.Equals on two arrays is true when both are null or both refer to the same
                // array. A different array holding the same bytes counts as a change and is
                // notified.
                if (object.Equals(this._TimeStamp, value)) {
                    return;
                }

                this._TimeStamp = value;
                this.OnPropertyChanged(nameof(TimeStamp));
            }
        }

        private DateTime _DataEHoraDaCriacao;
        public DateTime DataEHoraDaCriacao {
            get {
                return this._DataEHoraDaCriacao;
            }

            set {
                if (this._DataEHoraDaCriacao == value) {
                    return;
                }

                this._DataEHoraDaCriacao = value;
                this.OnPropertyChanged(nameof(DataEHoraDaCriacao));
            }
        }

        private int _IdUsuario;
        public int IdUsuario {
            get {
                return this._IdUsuario;
            }

            set {
                if (this._IdUsuario == value) {
                    return;
                }

                this._IdUsuario = value;
                this.OnPropertyChanged(nameof(IdUsuario));
            }
        }

        private string _Origem;
        public string Origem {
            get {
                return this._Origem;
            }

            set {
                // The comparison is ordinal and case-sensitive, so changing "abc" to "ABC"
                // notifies. Assigning null over null does not.
                if (string.Equals(this._Origem, value, StringComparison.Ordinal)) {
                    return;
                }

                this._Origem = value;
                this.OnPropertyChanged(nameof(Origem));
            }
        }

        private int _IdOrigem;
        public int IdOrigem {
            get {
                return this._IdOrigem;
            }

            set {
                if (this._IdOrigem == value) {
                    return;
                }

                this._IdOrigem = value;
                this.OnPropertyChanged(nameof(IdOrigem));
            }
        }

        private string _Classe;
        public string Classe {
            get {
                return this._Classe;
            }

            set {
                if (string.Equals(this._Classe, value, StringComparison.Ordinal)) {
                    return;
                }

                this._Classe = value;
                this.OnPropertyChanged(nameof(Classe));
            }
        }

        private string _Dados;
        public string Dados {
            get {
                return this._Dados;
            }

            set {
                if (string.Equals(this._Dados, value, StringComparison.Ordinal)) {
                    return;
                }

                this._Dados = value;
                this.OnPropertyChanged(nameof(Dados));
            }
        }

        private Nullable<DateTime> _DataEHoraDoProcessamento;
        public Nullable<DateTime> DataEHoraDoProcessamento {
            get {
                return this._DataEHoraDoProcessamento;
            }

            set {
                // With nullable values, null equals only null. Going from null to a value, or from
                // a value back to null, always notifies, and two values compare as DateTime.
                if (this._DataEHoraDoProcessamento == value) {
                    return;
                }

                this._DataEHoraDoProcessamento = value;
                this.OnPropertyChanged(nameof(DataEHoraDoProcessamento));
            }
        }
    }
}
