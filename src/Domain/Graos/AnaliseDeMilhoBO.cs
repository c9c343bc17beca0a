/*
 * Holds one corn sample analysis as a change-notifying business object: company, supplier and
 * weighing ids, sample number, vehicle plate, invoice number, notes, a type code, and a weight and
 * a percentage for each defect class. Every setter compares the new value with the stored one and
 * calls OnPropertyChanged only on a real change, so assigning the same value raises no events.
 * Atualiza is the one bulk entry point and copies a whole AnaliseDeMilhoDTO through those setters.
 * Nothing here derives one value from another, so weights and percentages are all stored exactly
 * as given.
 */
using DataTransfer.DTO;
using System;

namespace Domain.Graos
{
    /// <summary>
    /// Relies on BasicBO for OnPropertyChanged and TimeStamp. The class declares no constructor, so
    /// every field starts at its type default (0, null or DateTime.MinValue) until it is set.
    /// </summary>
    public class AnaliseDeMilhoBO : BasicBO
    {
        //--------------------------- Propriedades  do banco ---------------------
        #region 
        private int idEmpresa;
        /// <summary>
        /// Plain int equality guard: setting IdEmpresa to 5 twice stores and notifies once.
        /// </summary>
        public int IdEmpresa
        {
            get { return this.idEmpresa; }
            set { if (this.idEmpresa == value) return; this.idEmpresa = value; this.OnPropertyChanged(nameof(IdEmpresa)); }
        }

        private string numeroDaAmostra;
        /// <summary>
        /// Strings compare by value with ==, so assigning an equal but separate string instance is
        /// a no-op, and so is null to null. Going from null to any string notifies.
        /// </summary>
        public string NumeroDaAmostra
        {
            get { return this.numeroDaAmostra; }
            set { if (this.numeroDaAmostra == value) return; this.numeroDaAmostra = value; this.OnPropertyChanged(nameof(NumeroDaAmostra)); }
        }

        private DateTime dataEHora;
        public DateTime DataEHora
        {
            get { return this.dataEHora; }
            // DateTime.Equals compares ticks only, so a value that differs just in DateTimeKind,
            // with the same ticks, counts as unchanged and is neither stored nor announced.
            set { if (DateTime.Equals(this.dataEHora, value)) return; this.dataEHora = value; this.OnPropertyChanged(nameof(DataEHora)); }
        }

        private int? idFornecedor;
        /// <summary>
        /// Nullable comparison: null to null is a no-op, but null to 0 or 0 to null is a change, so
        /// an absent supplier stays distinct from id 0.
        /// </summary>
        public int? IdFornecedor
        {
            get { return this.idFornecedor; }
            set { if (this.idFornecedor == value) return; this.idFornecedor = value; this.OnPropertyChanged(nameof(IdFornecedor)); }
        }

        private string placaDoVeiculo;
        public string PlacaDoVeiculo
        {
            get { return this.placaDoVeiculo; }
            set { if (this.placaDoVeiculo == value) return; this.placaDoVeiculo = value; this.OnPropertyChanged(nameof(PlacaDoVeiculo)); }
        }

        private int? idPesagem;
        public int? IdPesagem
        {
            get { return this.idPesagem; }
            set { if (this.idPesagem == value) return; this.idPesagem = value; this.OnPropertyChanged(nameof(IdPesagem)); }
        }

        private decimal pesoAmostraSuja;
        /// <summary>
        /// decimal.Equals ignores scale, so assigning 12.50m while 12.5m is stored is a no-op and
        /// the old one-decimal representation is kept. Formatting that reads the stored value sees
        /// the earlier scale.
        /// </summary>
        public decimal PesoAmostraSuja
        {
            get { return this.pesoAmostraSuja; }
            set { if (decimal.Equals(this.pesoAmostraSuja, value)) return; this.pesoAmostraSuja = value; this.OnPropertyChanged(nameof(PesoAmostraSuja)); }
        }

        private decimal pesoAmostraLimpa;
        public decimal PesoAmostraLimpa
        {
            get { return this.pesoAmostraLimpa; }
            set { if (decimal.Equals(this.pesoAmostraLimpa, value)) return; this.pesoAmostraLimpa = value; this.OnPropertyChanged(nameof(PesoAmostraLimpa)); }
        }

        private decimal pesoImpurezas;
        public decimal PesoImpurezas
        {
            get { return this.pesoImpurezas; }
            set { if (decimal.Equals(this.pesoImpurezas, value)) return; this.pesoImpurezas = value; this.OnPropertyChanged(nameof(PesoImpurezas)); }
        }

        private decimal pesoQuebrados;
        public decimal PesoQuebrados
        {
            get { return this.pesoQuebrados; }
            set { if (decimal.Equals(this.pesoQuebrados, value)) return; this.pesoQuebrados = value; this.OnPropertyChanged(nameof(PesoQuebrados)); }
        }

        private decimal pesoCarunchados;
        public decimal PesoCarunchados
        {
            get { return this.pesoCarunchados; }
            set { if (decimal.Equals(this.pesoCarunchados, value)) return; this.pesoCarunchados = value; this.OnPropertyChanged(nameof(PesoCarunchados)); }
        }

        private decimal pesoArdidos;
        public decimal PesoArdidos
        {
            get { return this.pesoArdidos; }
            set { if (decimal.Equals(this.pesoArdidos, value)) return; this.pesoArdidos = value; this.OnPropertyChanged(nameof(PesoArdidos)); }
        }

        private decimal pesoAvariados;
        public decimal PesoAvariados
        {
            get { return this.pesoAvariados; }
            set { if (decimal.Equals(this.pesoAvariados, value)) return; this.pesoAvariados = value; this.OnPropertyChanged(nameof(PesoAvariados)); }
        }

        /// <summary>
        /// Stored as its own reading. This setter does not add PesoArdidos and PesoAvariados, and
        /// neither of those setters updates it, so callers must supply all three consistently.
        /// </summary>
        private decimal pesoArdidosEAvariados;
        public decimal PesoArdidosEAvariados
        {
            get { return this.pesoArdidosEAvariados; }
            set { if (decimal.Equals(this.pesoArdidosEAvariados, value)) return; this.pesoArdidosEAvariados = value; this.OnPropertyChanged(nameof(PesoArdidosEAvariados)); }
        }

        private decimal pesoSadiosQuebrados;
        public decimal PesoSadiosQuebrados
        {
            get { return this.pesoSadiosQuebrados; }
            set { if (decimal.Equals(this.pesoSadiosQuebrados, value)) return; this.pesoSadiosQuebrados = value; this.OnPropertyChanged(nameof(PesoSadiosQuebrados)); }
        }

        private decimal pesoGraosBons;
        public decimal PesoGraosBons
        {
            get { return this.pesoGraosBons; }
            set { if (decimal.Equals(this.pesoGraosBons, value)) return; this.pesoGraosBons = value; this.OnPropertyChanged(nameof(PesoGraosBons)); }
        }

        private decimal percentualUmidade;
        /// <summary>
        /// Like every percentage here, it is stored as given with no range check, so values outside
        /// 0–100 are accepted.
        /// </summary>
        public decimal PercentualUmidade
        {
            get { return this.percentualUmidade; }
            set { if (decimal.Equals(this.percentualUmidade, value)) return; this.percentualUmidade = value; this.OnPropertyChanged(nameof(PercentualUmidade)); }
        }

        private decimal percentualAmostraSuja;
        public decimal PercentualAmostraSuja
        {
            get { return this.percentualAmostraSuja; }
            set { if (decimal.Equals(this.percentualAmostraSuja, value)) return; this.percentualAmostraSuja = value; this.OnPropertyChanged(nameof(PercentualAmostraSuja)); }
        }

        private decimal percentualAmostraLimpa;
        public decimal PercentualAmostraLimpa
        {
            get { return this.percentualAmostraLimpa; }
            set { if (decimal.Equals(this.percentualAmostraLimpa, value)) return; this.percentualAmostraLimpa = value; this.OnPropertyChanged(nameof(PercentualAmostraLimpa)); }
        }

        private decimal percentualImpurezas;
        public decimal PercentualImpurezas
        {
            get { return this.percentualImpurezas; }
            set { if (decimal.Equals(this.percentualImpurezas, value)) return; this.percentualImpurezas = value; this.OnPropertyChanged(nameof(PercentualImpurezas)); }
        }

        private decimal percentualQuebrados;
        public decimal PercentualQuebrados
        {
            get { return this.percentualQuebrados; }
            set { if (decimal.Equals(this.percentualQuebrados, value)) return; this.percentualQuebrados = value; this.OnPropertyChanged(nameof(PercentualQuebrados)); }
        }

        private decimal percentualCarunchados;
        public decimal PercentualCarunchados
        {
            get { return this.percentualCarunchados; }
            set { if (decimal.Equals(this.percentualCarunchados, value)) return; this.percentualCarunchados = value; this.OnPropertyChanged(nameof(PercentualCarunchados)); }
        }

        private decimal percentualArdidos;
        public decimal PercentualArdidos
        {
            get { return this.percentualArdidos; }
            set { if (decimal.Equals(this.percentualArdidos, value)) return; this.percentualArdidos = value; this.OnPropertyChanged(nameof(PercentualArdidos)); }
        }

        private decimal percentualAvariados;
        public decimal PercentualAvariados
        {
            get { return this.percentualAvariados; }
            set { if (decimal.Equals(this.percentualAvariados, value)) return; this.percentualAvariados = value; this.OnPropertyChanged(nameof(PercentualAvariados)); }
        }

        private decimal percentualArdidosEAvariados;
        public decimal PercentualArdidosEAvariados
        {
            get { return this.percentualArdidosEAvariados; }
            set { if (decimal.Equals(this.percentualArdidosEAvariados, value)) return; this.percentualArdidosEAvariados = value; this.OnPropertyChanged(nameof(PercentualArdidosEAvariados)); }
        }

        private decimal percentualSadiosQuebrados;
        public decimal PercentualSadiosQuebrados
        {
            get { return this.percentualSadiosQuebrados; }
            set { if (decimal.Equals(this.percentualSadiosQuebrados, value)) return; this.percentualSadiosQuebrados = value; this.OnPropertyChanged(nameof(PercentualSadiosQuebrados)); }
        }

        private decimal percentualGraosBons;
        public decimal PercentualGraosBons
        {
            get { return this.percentualGraosBons; }
            set { if (decimal.Equals(this.percentualGraosBons, value)) return; this.percentualGraosBons = value; this.OnPropertyChanged(nameof(PercentualGraosBons)); }
        }

        private int tipo;
        /// <summary>
        /// An int code with no validation here. Any value, including the default 0, is accepted,
        /// and only a change notifies.
        /// </summary>
        public int Tipo
        {
            get { return this.tipo; }
            set { if (this.tipo == value) return; this.tipo = value; this.OnPropertyChanged(nameof(Tipo)); }
        }

        private string numeroNotaFiscal;
        public string NumeroNotaFiscal
        {
            get { return this.numeroNotaFiscal; }
            set { if (this.numeroNotaFiscal == value) return; this.numeroNotaFiscal = value; this.OnPropertyChanged(nameof(NumeroNotaFiscal)); }
        }

        private string observacoes;
        public string Observacoes
        {
            get { return this.observacoes; }
            set { if (this.observacoes == value) return; this.observacoes = value; this.OnPropertyChanged(nameof(Observacoes)); }
        }
        #endregion

        #region Métodos de instância
        /// <summary>
        /// Writes each value through the public setters, not the fields, so only values that differ
        /// raise OnPropertyChanged, in the order listed. A null analiseDTO throws
        /// NullReferenceException on the first read, before any property changes.
        /// </summary>
        public void Atualiza( AnaliseDeMilhoDTO analiseDTO)
        {
            this.DataEHora = analiseDTO.DataEHora;
            this.IdEmpresa = analiseDTO.IdEmpresa;
            this.IdFornecedor = analiseDTO.IdFornecedor;
            this.IdPesagem = analiseDTO.IdPesagem;
            this.NumeroDaAmostra = analiseDTO.NumeroDaAmostra;
            this.NumeroNotaFiscal = analiseDTO.NumeroNotaFiscal;
            this.Observacoes = analiseDTO.Observacoes;
            // Percentages are assigned before weights, so a handler reacting to a percentage
            // change still sees the previous weights until the later lines run.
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
            // TimeStamp is written last, so by then every data property already holds the DTO
            // value. Handlers fired by earlier lines saw the old TimeStamp.
            this.TimeStamp = analiseDTO.TimeStamp;
        }
        #endregion
    }
}
