using System;

namespace Domain.Services
{
    // A primeira (dias 1 a 15) ou a segunda (do dia 16 ao fim) quinzena de um mês.
    public class Quinzena
    {
        public Quinzena(int ano, int mes, int numero)
        {
            Ano = ano;
            Mes = mes;
            Numero = numero;
        }

        public int Ano { get; }
        public int Mes { get; }
        public int Numero { get; }

        public DateTime DataInicial => new DateTime(Ano, Mes, Numero == 1 ? 1 : 16);

        public DateTime DataFinal => Numero == 1 ? new DateTime(Ano, Mes, 15) : new DateTime(Ano, Mes, DateTime.DaysInMonth(Ano, Mes));

        public string Descricao => $"{Numero}ª quinzena de {DataInicial:MM/yyyy}";
    }
}
