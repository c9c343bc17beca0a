using DataTransfer.DTO;
using System;

namespace Domain.Frota {
    public class RegraDeManutencaoBO : BasicBO {

        private int _IdItemDeImobilizado;
        public int IdItemDeImobilizado {
            get {
                return this._IdItemDeImobilizado;
            }

            set {
                RegraDeManutencaoBO self = this;
                if ((this._IdItemDeImobilizado == value)) {
                    return;
                }

                this._IdItemDeImobilizado = value;
                self.OnPropertyChanged(nameof(IdItemDeImobilizado));
            }
        }

        private int _IdTipoDeManutencao;
        public int IdTipoDeManutencao {
            get {
                return this._IdTipoDeManutencao;
            }

            set {
                RegraDeManutencaoBO self = this;
                if ((this._IdTipoDeManutencao == value)) {
                    return;
                }

                this._IdTipoDeManutencao = value;
                self.OnPropertyChanged(nameof(IdTipoDeManutencao));
            }
        }

        private string _TipoDeCiclo;
        public string TipoDeCiclo {
            get {
                return this._TipoDeCiclo;
            }

            set {
                RegraDeManutencaoBO self = this;

                if (string.Equals(this._TipoDeCiclo, value, StringComparison.Ordinal)) {
                    return;
                }

                this._TipoDeCiclo = value;
                self.OnPropertyChanged(nameof(TipoDeCiclo));
            }
        }

        private int _Ciclo;
        public int Ciclo {
            get {
                return this._Ciclo;
            }

            set {
                RegraDeManutencaoBO self = this;
                if ((this._Ciclo == value)) {
                    return;
                }

                this._Ciclo = value;
                self.OnPropertyChanged(nameof(Ciclo));
            }
        }

        private Nullable<int> _HorasPrimeiraOcorrencia;
        public Nullable<int> HorasPrimeiraOcorrencia {
            get {
                return this._HorasPrimeiraOcorrencia;
            }

            set {
                RegraDeManutencaoBO self = this;
                if ((this._HorasPrimeiraOcorrencia == value)) {
                    return;
                }

                this._HorasPrimeiraOcorrencia = value;
                self.OnPropertyChanged(nameof(HorasPrimeiraOcorrencia));
            }
        }

        private Nullable<int> _KmPrimeiraOcorrencia;
        public Nullable<int> KmPrimeiraOcorrencia {
            get {
                return this._KmPrimeiraOcorrencia;
            }

            set {
                RegraDeManutencaoBO self = this;
                if ((this._KmPrimeiraOcorrencia == value)) {
                    return;
                }

                this._KmPrimeiraOcorrencia = value;
                self.OnPropertyChanged(nameof(KmPrimeiraOcorrencia));
            }
        }

        private Nullable<DateTime> _DataPrimeiraOcorrencia;
        public Nullable<DateTime> DataPrimeiraOcorrencia {
            get {
                return this._DataPrimeiraOcorrencia;
            }

            set {
                RegraDeManutencaoBO self = this;
                if ((this._DataPrimeiraOcorrencia == value)) {
                    return;
                }

                this._DataPrimeiraOcorrencia = value;
                self.OnPropertyChanged(nameof(DataPrimeiraOcorrencia));
            }
        }

        private bool _IsAtiva;
        public bool IsAtiva {
            get {
                return this._IsAtiva;
            }

            set {
                RegraDeManutencaoBO self = this;
                if ((this._IsAtiva == value)) {
                    return;
                }

                this._IsAtiva = value;
                self.OnPropertyChanged(nameof(IsAtiva));
            }
        }

        private string _Observacoes;
        public string Observacoes {
            get {
                return this._Observacoes;
            }

            set {
                RegraDeManutencaoBO self = this;

                if (string.Equals(this._Observacoes, value, StringComparison.Ordinal)) {
                    return;
                }

                this._Observacoes = value;
                self.OnPropertyChanged(nameof(Observacoes));
            }
        }

        public void Atualiza(RegraDeManutencaoDTO dto) {
            this.Ciclo = dto.Ciclo;
            this.DataPrimeiraOcorrencia = dto.DataPrimeiraOcorrencia;
            this.HorasPrimeiraOcorrencia = dto.HorasPrimeiraOcorrencia;
            this.IdItemDeImobilizado = dto.IdItemDeImobilizado;
            this.IdTipoDeManutencao = dto.IdTipoDeManutencao;
            this.IsAtiva = dto.IsAtiva;
            this.KmPrimeiraOcorrencia = dto.KmPrimeiraOcorrencia;
            this.Observacoes = dto.Observacoes;
            this.TipoDeCiclo = dto.TipoDeCiclo;
            this.TimeStamp = dto.TimeStamp;
        }

        public void Atualiza(ManutencaoAgendadaBO manutencaoAgendada) {
            switch (manutencaoAgendada.TipoDeCiclo) {
                case "Dias":
                    if (manutencaoAgendada.DataRealizada is DateTime dataRealizada) {
                        DataPrimeiraOcorrencia = dataRealizada.AddDays(Ciclo);
                    }

                    break;

                case "Horas":
                    if (manutencaoAgendada.HorimetroRealizado is int horimetroRealizado) {
                        HorasPrimeiraOcorrencia = horimetroRealizado + Ciclo;
                    }

                    break;

                case "Km":
                    if (manutencaoAgendada.KmRealizado is int kmRealizado) {
                        KmPrimeiraOcorrencia = kmRealizado + Ciclo;
                    }

                    break;
            }
        }
    }
}
