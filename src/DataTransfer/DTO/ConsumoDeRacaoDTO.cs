using System;

namespace DataTransfer.DTO
{
    // O consumo diário de ração num centro de custos.
    public class ConsumoDeRacaoDTO
    {
        public int Id { get; set; }
        public DateTime DataDeReferencia { get; set; }
        public int IdAnoAgricola { get; set; }
        public int IdCentroDeCusto { get; set; }
        public string NomeDoCentroDeCusto { get; set; }
        public string NomeDoItemDeEstoque { get; set; }
    }
}
