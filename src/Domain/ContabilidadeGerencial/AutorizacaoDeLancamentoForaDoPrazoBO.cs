/*
 * Records an authorization that lets one user make entries outside the deadline. The record holds
 * a reference period, a validity period, the creating user and the reason, and, once cancelled,
 * who cancelled it and when. Each setter raises a change notification only when the value actually
 * differs. Autoriza fills the record from a DTO plus the creating user's id, and Cancela marks it
 * cancelled. A null DataEHoraDoCancelamento is what marks the authorization as still active.
 */
using System;
using DataTransfer;
using DataTransfer.DTO;

namespace Domain.ContabilidadeGerencial
{
    public class AutorizacaoDeLancamentoForaDoPrazoBO : BasicBO
    {
        int mIdUsuario;
        /// <summary>
        /// Id do usuário que está sendo autorizado a fazer lançamento fora do prazo
        /// </summary>
        public int IdUsuario
        {
            get
            {
                return this.mIdUsuario;
            }
            set
            {
                if (this.mIdUsuario != value)
                {
                    this.mIdUsuario = value;
                    OnPropertyChanged(nameof(IdUsuario));
                }
            }
        }

        /// <summary>
        /// Reference period bounds; Autoriza copies both from PeriodoDeReferencia as given, without
        /// comparing them.
        /// </summary>
        DateTime mDataDeReferenciaInicial;
        public DateTime DataDeReferenciaInicial
        {
            get
            {
                return this.mDataDeReferenciaInicial;
            }
            set
            {
                if (this.mDataDeReferenciaInicial != value)
                {
                    this.mDataDeReferenciaInicial = value;
                    OnPropertyChanged(nameof(DataDeReferenciaInicial));
                }
            }
        }

        DateTime mDataDeReferenciaFinal;
        public DateTime DataDeReferenciaFinal
        {
            get
            {
                return this.mDataDeReferenciaFinal;
            }
            set
            {
                if (this.mDataDeReferenciaFinal != value)
                {
                    this.mDataDeReferenciaFinal = value;
                    OnPropertyChanged(nameof(DataDeReferenciaFinal));
                }
            }
        }

        /// <summary>
        /// Validity period bounds, taken from PeriodoDeVigencia; nothing in this class checks a
        /// date against them.
        /// </summary>
        DateTime mDataDeVigenciaInicial;
        public DateTime DataDeVigenciaInicial
        {
            get
            {
                return this.mDataDeVigenciaInicial;
            }
            set
            {
                if (this.mDataDeVigenciaInicial != value)
                {
                    this.mDataDeVigenciaInicial = value;
                    OnPropertyChanged(nameof(DataDeVigenciaInicial));
                }
            }
        }

        DateTime mDataDeVigenciaFinal;
        public DateTime DataDeVigenciaFinal
        {
            get
            {
                return this.mDataDeVigenciaFinal;
            }
            set
            {
                if (this.mDataDeVigenciaFinal != value)
                {
                    this.mDataDeVigenciaFinal = value;
                    OnPropertyChanged(nameof(DataDeVigenciaFinal));
                }
            }
        }

        /// <summary>
        /// Set by Autoriza from DateTime.Now, so it holds the local clock time of the machine
        /// running the code, not UTC.
        /// </summary>
        DateTime mDataEHoraDaCriacao;
        public DateTime DataEHoraDaCriacao
        {
            get
            {
                return this.mDataEHoraDaCriacao;
            }
            set
            {
                if (this.mDataEHoraDaCriacao != value)
                {
                    this.mDataEHoraDaCriacao = value;
                    OnPropertyChanged(nameof(DataEHoraDaCriacao));
                }
            }
        }

        /// <summary>
        /// Stays null until Cancela runs; Cancela tests HasValue on it to refuse a second
        /// cancellation.
        /// </summary>
        DateTime? mDataEHoraDoCancelamento;
        public DateTime? DataEHoraDoCancelamento
        {
            get
            {
                return this.mDataEHoraDoCancelamento;
            }
            set
            {
                if (this.mDataEHoraDoCancelamento != value)
                {
                    this.mDataEHoraDoCancelamento = value;
                    OnPropertyChanged(nameof(DataEHoraDoCancelamento));
                }
            }
        }

        int mIdUsuarioCriador;
        public int IdUsuarioCriador
        {
            get
            {
                return this.mIdUsuarioCriador;
            }
            set
            {
                if (this.mIdUsuarioCriador != value)
                {
                    this.mIdUsuarioCriador = value;
                    OnPropertyChanged(nameof(IdUsuarioCriador));
                }
            }
        }

        /// <summary>
        /// Nullable for the same reason as the cancellation time: it only gets a value when Cancela
        /// runs.
        /// </summary>
        int? mIdUsuarioCancelador;
        public int? IdUsuarioCancelador
        {
            get
            {
                return this.mIdUsuarioCancelador;
            }
            set
            {
                if (this.mIdUsuarioCancelador != value)
                {
                    this.mIdUsuarioCancelador = value;
                    OnPropertyChanged(nameof(IdUsuarioCancelador));
                }
            }
        }

        string mMotivo;
        public string Motivo
        {
            get
            {
                return this.mMotivo;
            }
            set
            {
                if (this.mMotivo != value)
                {
                    this.mMotivo = value;
                    OnPropertyChanged(nameof(Motivo));
                }
            }
        }

        /// <summary>
        /// Copies both periods, the authorized user and the reason from the DTO, takes the creator
        /// from the separate argument and stamps the creation time; the cancellation fields are
        /// left as they are.
        /// </summary>
        public void Autoriza(AutorizacaoDeLancamentoForaDoPrazoDTO autorizacaoDTO, int idUsuarioCriador)
        {
            this.DataDeReferenciaInicial = autorizacaoDTO.PeriodoDeReferencia.DataInicial;
            this.DataDeReferenciaFinal = autorizacaoDTO.PeriodoDeReferencia.DataFinal;
            this.DataDeVigenciaInicial = autorizacaoDTO.PeriodoDeVigencia.DataInicial;
            this.DataDeVigenciaFinal = autorizacaoDTO.PeriodoDeVigencia.DataFinal;
            this.DataEHoraDaCriacao = DateTime.Now;
            this.IdUsuario = autorizacaoDTO.IdUsuario;
            this.IdUsuarioCriador = idUsuarioCriador;
            this.Motivo = autorizacaoDTO.Motivo;
            // A new Guid is generated on every call, so calling Autoriza twice leaves the record
            // with the second Uid.
            this.Uid = Guid.NewGuid();
        }

        public void Cancela(int idUsuarioCancelador)
        {
            // Example: a first Cancela(12) sets the time and sets IdUsuarioCancelador to 12; a
            // second call finds HasValue true and throws, so the first canceller and time stay
            // unchanged.
            if (this.DataEHoraDoCancelamento.HasValue)
                throw new Exception(string.Format("A autorização {0} já está cancelada!", Id));
            // The time is set before the canceller id, and each of the two setters raises its own
            // notification.
            this.DataEHoraDoCancelamento = DateTime.Now;
            this.IdUsuarioCancelador = idUsuarioCancelador;
        }
    }
}
