/*
 * A maintenance rule for a fixed-asset item: a cycle type and length, an optional first occurrence
 * by date, hours or kilometers, an active flag and notes.
 */
using System;

namespace DataTransfer.DTO
{
    public class RegraDeManutencaoDTO
    {
        public int IdItemDeImobilizado { get; set; }
        public int IdTipoDeManutencao { get; set; }
        public string TipoDeCiclo { get; set; }
        public int Ciclo { get; set; }
        public DateTime? DataPrimeiraOcorrencia { get; set; }
        public int? HorasPrimeiraOcorrencia { get; set; }
        public int? KmPrimeiraOcorrencia { get; set; }
        public bool IsAtiva { get; set; }
        public string Observacoes { get; set; }
        public byte[] TimeStamp { get; set; }
    }
}
