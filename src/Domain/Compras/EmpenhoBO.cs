using System;

namespace Domain.Compras
{
    // A nota de empenho que autoriza as compras de um órgão público, com sua vigência e seus saldos.
    public class EmpenhoBO : BasicBO
    {
        public DateTime DataInicioVigencia { get; set; }
        public DateTime DataTerminoVigencia { get; set; }
        public decimal SaldoPecas { get; set; }
        public decimal SaldoServicos { get; set; }
    }
}
