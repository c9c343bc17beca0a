/*
 * Holds a maintenance rule for the item given by IdItemDeImobilizado as a business object. Its
 * setters return early on equal values before calling OnPropertyChanged. A rule has a cycle type,
 * a cycle length and nullable first-occurrence thresholds by date, hours and km. One Atualiza
 * overload copies the editable fields from a RegraDeManutencaoDTO. The other moves a single
 * threshold forward from the realized values of a ManutencaoAgendadaBO by adding Ciclo. Both write
 * through the property setters, so only fields that actually change raise notifications.
 */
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
                if (this._IdItemDeImobilizado == value) {
                    return;
                }

                this._IdItemDeImobilizado = value;
                this.OnPropertyChanged(nameof(IdItemDeImobilizado));
            }
        }

        private int _IdTipoDeManutencao;
        public int IdTipoDeManutencao {
            get {
                return this._IdTipoDeManutencao;
            }

            set {
                if (this._IdTipoDeManutencao == value) {
                    return;
                }

                this._IdTipoDeManutencao = value;
                this.OnPropertyChanged(nameof(IdTipoDeManutencao));
            }
        }

        private string _TipoDeCiclo;
        public string TipoDeCiclo {
            get {
                return this._TipoDeCiclo;
            }

            set {
                if (string.Equals(this._TipoDeCiclo, value, StringComparison.Ordinal)) {
                    return;
                }

                this._TipoDeCiclo = value;
                this.OnPropertyChanged(nameof(TipoDeCiclo));
            }
        }

        private int _Ciclo;
        public int Ciclo {
            get {
                return this._Ciclo;
            }

            set {
                if (this._Ciclo == value) {
                    return;
                }

                this._Ciclo = value;
                this.OnPropertyChanged(nameof(Ciclo));
            }
        }

        private Nullable<int> _HorasPrimeiraOcorrencia;
        public Nullable<int> HorasPrimeiraOcorrencia {
            get {
                return this._HorasPrimeiraOcorrencia;
            }

            set {
                if (this._HorasPrimeiraOcorrencia == value) {
                    return;
                }

                this._HorasPrimeiraOcorrencia = value;
                this.OnPropertyChanged(nameof(HorasPrimeiraOcorrencia));
            }
        }

        private Nullable<int> _KmPrimeiraOcorrencia;
        public Nullable<int> KmPrimeiraOcorrencia {
            get {
                return this._KmPrimeiraOcorrencia;
            }

            set {
                if (this._KmPrimeiraOcorrencia == value) {
                    return;
                }

                this._KmPrimeiraOcorrencia = value;
                this.OnPropertyChanged(nameof(KmPrimeiraOcorrencia));
            }
        }

        private Nullable<DateTime> _DataPrimeiraOcorrencia;
        public Nullable<DateTime> DataPrimeiraOcorrencia {
            get {
                return this._DataPrimeiraOcorrencia;
            }

            set {
                if (this._DataPrimeiraOcorrencia == value) {
                    return;
                }

                this._DataPrimeiraOcorrencia = value;
                this.OnPropertyChanged(nameof(DataPrimeiraOcorrencia));
            }
        }

        private bool _IsAtiva;
        public bool IsAtiva {
            get {
                return this._IsAtiva;
            }

            set {
                if (this._IsAtiva == value) {
                    return;
                }

                this._IsAtiva = value;
                this.OnPropertyChanged(nameof(IsAtiva));
            }
        }

        private string _Observacoes;
        public string Observacoes {
            get {
                return this._Observacoes;
            }

            set {
                if (string.Equals(this._Observacoes, value, StringComparison.Ordinal)) {
                    return;
                }

                this._Observacoes = value;
                this.OnPropertyChanged(nameof(Observacoes));
            }
        }

        /// <summary>
        /// Copies ten values from the DTO through the setters. Id is not copied, so the rule keeps
        /// its own Id. Afterwards TimeStamp holds the DTO's array.
        /// </summary>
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
            // The switch reads the cycle type of the scheduled maintenance, not this rule's
            // TipoDeCiclo. Matching is exact and case-sensitive, and any other string, or null,
            // leaves the rule unchanged.
            switch (manutencaoAgendada.TipoDeCiclo) {
                case "Dias":
                    // If no realized date is set, the update is skipped and DataPrimeiraOcorrencia
                    // keeps its value.
                    if (manutencaoAgendada.DataRealizada is DateTime dataRealizada) {
                        // Example: with Ciclo 30, a maintenance realized on day D moves the first
                        // occurrence to D plus 30 days, keeping the time of day.
                        DataPrimeiraOcorrencia = dataRealizada.AddDays(Ciclo);
                    }

                    break;

                case "Horas":
                    // Example: an hour reading of 1200 with Ciclo 250 gives
                    // HorasPrimeiraOcorrencia 1450. A null reading skips the update.
                    if (manutencaoAgendada.HorimetroRealizado is int horimetroRealizado) {
                        HorasPrimeiraOcorrencia = horimetroRealizado + Ciclo;
                    }

                    break;

                case "Km":
                    // Example: realized at 45000 km with Ciclo 10000 gives KmPrimeiraOcorrencia
                    // 55000. Each case changes only its own threshold and leaves the other two as
                    // they were.
                    if (manutencaoAgendada.KmRealizado is int kmRealizado) {
                        KmPrimeiraOcorrencia = kmRealizado + Ciclo;
                    }

                    break;
            }
        }
    }
}
