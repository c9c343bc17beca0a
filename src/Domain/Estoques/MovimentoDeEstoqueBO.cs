using System;

namespace Domain.Estoques
{
    public class MovimentoDeEstoqueBO : BasicBO
    {
        public int IdItem { get; set; }
        public int IdLocal { get; set; }
        public string NumeroDoLote { get; set; }
        public int IdUsuario { get; set; }
        public string Origem { get; set; }
        public int IdOrigem { get; set; }
        public DateTime DataReferencia { get; set; }
        public DateTime DataEHora { get; set; }
        public string Natureza { get; set; }
        public string Historico { get; set; }
        public string NumeroDocumento { get; set; }
        public int IdUnidadeDeMedida { get; set; }
        public decimal Multiplo { get; set; }
        public decimal NumeroDeVolumes { get; set; }
        public int IdUnidadeDeVolume { get; set; }
        public int? IdPesagem { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }
        public decimal CustoMedio { get; set; }
    }
}
