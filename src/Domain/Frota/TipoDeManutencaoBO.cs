/*
 * Holds a maintenance type as a business object with a description, an active flag and notes. Each
 * is set through a setter that skips OnPropertyChanged when the new value equals the stored one,
 * with strings compared ordinally.
 */
using DataTransfer.DTO;
using System;

namespace Domain.Frota {
    public class TipoDeManutencaoBO : BasicBO {

        private string _Descricao;
        public string Descricao {
            get {
                return this._Descricao;
            }

            set {
                if (string.Equals(this._Descricao, value, StringComparison.Ordinal)) {
                    return;
                }

                this._Descricao = value;
                this.OnPropertyChanged(nameof(Descricao));
            }
        }

        private bool _IsAtivo;
        public bool IsAtivo {
            get {
                return this._IsAtivo;
            }

            set {
                if (this._IsAtivo == value) {
                    return;
                }

                this._IsAtivo = value;
                this.OnPropertyChanged(nameof(IsAtivo));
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
        /// Id is not copied. TimeStamp is assigned last and is compared by array reference, so it
        /// notifies whenever the DTO holds a different array.
        /// </summary>
        public void Atualiza(TipoDeManutencaoDTO tipoDTO) {

            this.Descricao = tipoDTO.Descricao;
            this.IsAtivo = tipoDTO.IsAtivo;
            this.Observacoes = tipoDTO.Observacoes;
            this.TimeStamp = tipoDTO.TimeStamp;
        }
    }
}
