using DataTransfer.DTO;
using System;

namespace Domain.Graos
{
    public class AnaliseDeMilhoBO : BasicBO
    {
        //--------------------------- Propriedades  do banco ---------------------
        #region 
        private int idEmpresa;
        public int IdEmpresa
        {
            get { return this.idEmpresa; }
            set { if (this.idEmpresa == value) return; this.idEmpresa = value; this.NotificaAlteracao(InfoPropriedades.IdEmpresa); }
        }

        private string numeroDaAmostra;
        public string NumeroDaAmostra
        {
            get { return this.numeroDaAmostra; }
            set { if (this.numeroDaAmostra == value) return; this.numeroDaAmostra = value; this.NotificaAlteracao(InfoPropriedades.NumeroDaAmostra); }
        }

        private DateTime dataEHora;
        public DateTime DataEHora
        {
            get { return this.dataEHora; }
            set { if (DateTime.Equals(this.dataEHora, value)) return; this.dataEHora = value; this.NotificaAlteracao(InfoPropriedades.DataEHora); }
        }

        private int? idFornecedor;
        public int? IdFornecedor
        {
            get { return this.idFornecedor; }
            set { if (this.idFornecedor == value) return; this.idFornecedor = value; this.NotificaAlteracao(InfoPropriedades.IdFornecedor); }
        }

        private string placaDoVeiculo;
        public string PlacaDoVeiculo
        {
            get { return this.placaDoVeiculo; }
            set { if (this.placaDoVeiculo == value) return; this.placaDoVeiculo = value; this.NotificaAlteracao(InfoPropriedades.PlacaDoVeiculo); }
        }

        private int? idPesagem;
        public int? IdPesagem
        {
            get { return this.idPesagem; }
            set { if (this.idPesagem == value) return; this.idPesagem = value; this.NotificaAlteracao(InfoPropriedades.IdPesagem); }
        }

        private decimal pesoAmostraSuja;
        public decimal PesoAmostraSuja
        {
            get { return this.pesoAmostraSuja; }
            set { if (decimal.Equals(this.pesoAmostraSuja, value)) return; this.pesoAmostraSuja = value; this.NotificaAlteracao(InfoPropriedades.PesoAmostraSuja); }
        }

        private decimal pesoAmostraLimpa;
        public decimal PesoAmostraLimpa
        {
            get { return this.pesoAmostraLimpa; }
            set { if (decimal.Equals(this.pesoAmostraLimpa, value)) return; this.pesoAmostraLimpa = value; this.NotificaAlteracao(InfoPropriedades.PesoAmostraLimpa); }
        }

        private decimal pesoImpurezas;
        public decimal PesoImpurezas
        {
            get { return this.pesoImpurezas; }
            set { if (decimal.Equals(this.pesoImpurezas, value)) return; this.pesoImpurezas = value; this.NotificaAlteracao(InfoPropriedades.PesoImpurezas); }
        }

        private decimal pesoQuebrados;
        public decimal PesoQuebrados
        {
            get { return this.pesoQuebrados; }
            set { if (decimal.Equals(this.pesoQuebrados, value)) return; this.pesoQuebrados = value; this.NotificaAlteracao(InfoPropriedades.PesoQuebrados); }
        }

        private decimal pesoCarunchados;
        public decimal PesoCarunchados
        {
            get { return this.pesoCarunchados; }
            set { if (decimal.Equals(this.pesoCarunchados, value)) return; this.pesoCarunchados = value; this.NotificaAlteracao(InfoPropriedades.PesoCarunchados); }
        }

        private decimal pesoArdidos;
        public decimal PesoArdidos
        {
            get { return this.pesoArdidos; }
            set { if (decimal.Equals(this.pesoArdidos, value)) return; this.pesoArdidos = value; this.NotificaAlteracao(InfoPropriedades.PesoArdidos); }
        }

        private decimal pesoAvariados;
        public decimal PesoAvariados
        {
            get { return this.pesoAvariados; }
            set { if (decimal.Equals(this.pesoAvariados, value)) return; this.pesoAvariados = value; this.NotificaAlteracao(InfoPropriedades.PesoAvariados); }
        }

        private decimal pesoArdidosEAvariados;
        public decimal PesoArdidosEAvariados
        {
            get { return this.pesoArdidosEAvariados; }
            set { if (decimal.Equals(this.pesoArdidosEAvariados, value)) return; this.pesoArdidosEAvariados = value; this.NotificaAlteracao(InfoPropriedades.PesoArdidosEAvariados); }
        }

        private decimal pesoSadiosQuebrados;
        public decimal PesoSadiosQuebrados
        {
            get { return this.pesoSadiosQuebrados; }
            set { if (decimal.Equals(this.pesoSadiosQuebrados, value)) return; this.pesoSadiosQuebrados = value; this.NotificaAlteracao(InfoPropriedades.PesoSadiosQuebrados); }
        }

        private decimal pesoGraosBons;
        public decimal PesoGraosBons
        {
            get { return this.pesoGraosBons; }
            set { if (decimal.Equals(this.pesoGraosBons, value)) return; this.pesoGraosBons = value; this.NotificaAlteracao(InfoPropriedades.PesoGraosBons); }
        }

        private decimal percentualUmidade;
        public decimal PercentualUmidade
        {
            get { return this.percentualUmidade; }
            set { if (decimal.Equals(this.percentualUmidade, value)) return; this.percentualUmidade = value; this.NotificaAlteracao(InfoPropriedades.PercentualUmidade); }
        }

        private decimal percentualAmostraSuja;
        public decimal PercentualAmostraSuja
        {
            get { return this.percentualAmostraSuja; }
            set { if (decimal.Equals(this.percentualAmostraSuja, value)) return; this.percentualAmostraSuja = value; this.NotificaAlteracao(InfoPropriedades.PercentualAmostraSuja); }
        }

        private decimal percentualAmostraLimpa;
        public decimal PercentualAmostraLimpa
        {
            get { return this.percentualAmostraLimpa; }
            set { if (decimal.Equals(this.percentualAmostraLimpa, value)) return; this.percentualAmostraLimpa = value; this.NotificaAlteracao(InfoPropriedades.PercentualAmostraLimpa); }
        }

        private decimal percentualImpurezas;
        public decimal PercentualImpurezas
        {
            get { return this.percentualImpurezas; }
            set { if (decimal.Equals(this.percentualImpurezas, value)) return; this.percentualImpurezas = value; this.NotificaAlteracao(InfoPropriedades.PercentualImpurezas); }
        }

        private decimal percentualQuebrados;
        public decimal PercentualQuebrados
        {
            get { return this.percentualQuebrados; }
            set { if (decimal.Equals(this.percentualQuebrados, value)) return; this.percentualQuebrados = value; this.NotificaAlteracao(InfoPropriedades.PercentualQuebrados); }
        }

        private decimal percentualCarunchados;
        public decimal PercentualCarunchados
        {
            get { return this.percentualCarunchados; }
            set { if (decimal.Equals(this.percentualCarunchados, value)) return; this.percentualCarunchados = value; this.NotificaAlteracao(InfoPropriedades.PercentualCarunchados); }
        }

        private decimal percentualArdidos;
        public decimal PercentualArdidos
        {
            get { return this.percentualArdidos; }
            set { if (decimal.Equals(this.percentualArdidos, value)) return; this.percentualArdidos = value; this.NotificaAlteracao(InfoPropriedades.PercentualArdidos); }
        }

        private decimal percentualAvariados;
        public decimal PercentualAvariados
        {
            get { return this.percentualAvariados; }
            set { if (decimal.Equals(this.percentualAvariados, value)) return; this.percentualAvariados = value; this.NotificaAlteracao(InfoPropriedades.PercentualAvariados); }
        }

        private decimal percentualArdidosEAvariados;
        public decimal PercentualArdidosEAvariados
        {
            get { return this.percentualArdidosEAvariados; }
            set { if (decimal.Equals(this.percentualArdidosEAvariados, value)) return; this.percentualArdidosEAvariados = value; this.NotificaAlteracao(InfoPropriedades.PercentualArdidosEAvariados); }
        }

        private decimal percentualSadiosQuebrados;
        public decimal PercentualSadiosQuebrados
        {
            get { return this.percentualSadiosQuebrados; }
            set { if (decimal.Equals(this.percentualSadiosQuebrados, value)) return; this.percentualSadiosQuebrados = value; this.NotificaAlteracao(InfoPropriedades.PercentualSadiosQuebrados); }
        }

        private decimal percentualGraosBons;
        public decimal PercentualGraosBons
        {
            get { return this.percentualGraosBons; }
            set { if (decimal.Equals(this.percentualGraosBons, value)) return; this.percentualGraosBons = value; this.NotificaAlteracao(InfoPropriedades.PercentualGraosBons); }
        }

        private int tipo;
        public int Tipo
        {
            get { return this.tipo; }
            set { if (this.tipo == value) return; this.tipo = value; this.NotificaAlteracao(InfoPropriedades.Tipo); }
        }

        private string numeroNotaFiscal;
        public string NumeroNotaFiscal
        {
            get { return this.numeroNotaFiscal; }
            set { if (this.numeroNotaFiscal == value) return; this.numeroNotaFiscal = value; this.NotificaAlteracao(InfoPropriedades.NumeroNotaFiscal); }
        }

        private string observacoes;
        public string Observacoes
        {
            get { return this.observacoes; }
            set { if (this.observacoes == value) return; this.observacoes = value; this.NotificaAlteracao(InfoPropriedades.Observacoes); }
        }
        #endregion

        #region Métodos de instância
        public void Atualiza( AnaliseDeMilhoDTO analiseDTO)
        {
            this.DataEHora = analiseDTO.DataEHora;
            this.IdEmpresa = analiseDTO.IdEmpresa;
            this.IdFornecedor = analiseDTO.IdFornecedor;
            this.IdPesagem = analiseDTO.IdPesagem;
            this.NumeroDaAmostra = analiseDTO.NumeroDaAmostra;
            this.NumeroNotaFiscal = analiseDTO.NumeroNotaFiscal;
            this.Observacoes = analiseDTO.Observacoes;
            this.PercentualAmostraLimpa = analiseDTO.PercentualAmostraLimpa;
            this.PercentualAmostraSuja = analiseDTO.PercentualAmostraSuja;
            this.PercentualArdidos = analiseDTO.PercentualArdidos;
            this.PercentualArdidosEAvariados = analiseDTO.PercentualArdidosEAvariados;
            this.PercentualAvariados = analiseDTO.PercentualAvariados;
            this.PercentualCarunchados = analiseDTO.PercentualCarunchados;
            this.PercentualGraosBons = analiseDTO.PercentualGraosBons;
            this.PercentualImpurezas = analiseDTO.PercentualImpurezas;
            this.PercentualQuebrados = analiseDTO.PercentualQuebrados;
            this.PercentualSadiosQuebrados = analiseDTO.PercentualSadiosQuebrados;
            this.PercentualUmidade = analiseDTO.PercentualUmidade;
            this.PesoAmostraLimpa = analiseDTO.PesoAmostraLimpa;
            this.PesoAmostraSuja = analiseDTO.PesoAmostraSuja;
            this.PesoArdidos = analiseDTO.PesoArdidos;
            this.PesoArdidosEAvariados = analiseDTO.PesoArdidosEAvariados;
            this.PesoAvariados = analiseDTO.PesoAvariados;
            this.PesoCarunchados = analiseDTO.PesoCarunchados;
            this.PesoGraosBons = analiseDTO.PesoGraosBons;
            this.PesoImpurezas = analiseDTO.PesoImpurezas;
            this.PesoQuebrados = analiseDTO.PesoQuebrados;
            this.PesoSadiosQuebrados = analiseDTO.PesoSadiosQuebrados;
            this.PlacaDoVeiculo = analiseDTO.PlacaDoVeiculo;
            this.Tipo = analiseDTO.Tipo;
            this.TimeStamp = analiseDTO.TimeStamp;
        }
        #endregion
    }
}
