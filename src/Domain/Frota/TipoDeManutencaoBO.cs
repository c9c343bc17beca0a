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
                TipoDeManutencaoBO self = this;

                if (string.Equals(this._Descricao, value, StringComparison.Ordinal)) {
                    return;
                }

                this._Descricao = value;
                self.OnPropertyChanged(nameof(Descricao));
            }
        }

        private bool _IsAtivo;
        public bool IsAtivo {
            get {
                return this._IsAtivo;
            }

            set {
                TipoDeManutencaoBO self = this;
                if ((this._IsAtivo == value)) {
                    return;
                }

                this._IsAtivo = value;
                self.OnPropertyChanged(nameof(IsAtivo));
            }
        }

        private string _Observacoes;
        public string Observacoes {
            get {
                return this._Observacoes;
            }

            set {
                TipoDeManutencaoBO self = this;

                if (string.Equals(this._Observacoes, value, StringComparison.Ordinal)) {
                    return;
                }

                this._Observacoes = value;
                self.OnPropertyChanged(nameof(Observacoes));
            }
        }

        public void Atualiza(TipoDeManutencaoDTO tipoDTO) {

            this.Descricao = tipoDTO.Descricao;
            this.IsAtivo = tipoDTO.IsAtivo;
            this.Observacoes = tipoDTO.Observacoes;
            this.TimeStamp = tipoDTO.TimeStamp;
        }
    }
}
