/*
 * A range of check numbers registered for a checking account on a date.
 */
using System;

namespace DataTransfer.DTO
{
    public class SequenciaDeChequesDTO
    {
        public DateTime DataDeRegistro { get; set; }
        public int IdContaCorrente { get; set; }
        public int NumeroInicial { get; set; }
        public int NumeroFinal { get; set; }
    }
}
