/*
 * Bounds a period by a start date and an end date; their order is unchecked.
 */
using System;

namespace DataTransfer.DTO
{
    public class PeriodoDTO
    {
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
    }
}
