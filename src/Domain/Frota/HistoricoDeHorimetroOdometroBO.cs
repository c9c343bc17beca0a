using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.Frota
{
    // As leituras do horímetro ou odômetro de uma máquina, por data.
    public class HistoricoDeHorimetroOdometroBO : BasicBO
    {
        public class Leitura
        {
            public DateTime Data { get; set; }
            public decimal Valor { get; set; }
        }

        public List<Leitura> Leituras { get; } = new List<Leitura>();

        // A leitura na data não pode ser menor que a anterior nem maior que a seguinte.
        public void Valida(DateTime data, decimal valor)
        {
            var anterior = Leituras.Where(l => l.Data <= data).OrderBy(l => l.Data).LastOrDefault();
            if (anterior != null && valor < anterior.Valor)
                throw new Exception($"Leitura inferior à de {anterior.Data:dd/MM/yyyy HH:mm} ({anterior.Valor:#,##0.##})!");

            var seguinte = Leituras.Where(l => l.Data > data).OrderBy(l => l.Data).FirstOrDefault();
            if (seguinte != null && valor > seguinte.Valor)
                throw new Exception($"Leitura superior à de {seguinte.Data:dd/MM/yyyy HH:mm} ({seguinte.Valor:#,##0.##})!");
        }
    }
}
