/*
 * An installment plan: a count, a total and the numbered installment values, each kept as a
 * separate field the caller keeps consistent.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class ParcelamentoDTO
    {
        public class Parcela
        {
            public int Numero { get; set; }
            public decimal Valor { get; set; }
        }

        public int NumeroDeParcelas { get; set; }
        public decimal ValorTotal { get; set; }
        public List<Parcela> Parcelas { get; set; }
    }
}
