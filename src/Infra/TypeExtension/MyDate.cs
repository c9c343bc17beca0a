/*
 * Builds the date of the last day of a given month and year.
 */
using System;

namespace Infra.TypeExtension
{
    public static class MyDate
    {
        public static DateTime UltimoDiaDoMes(int mes, int ano)
        {
            // Leap years count, so month 2 of 2024 gives 29 February at midnight, and a month
            // outside 1–12 throws ArgumentOutOfRangeException.
            return new DateTime(ano, mes, DateTime.DaysInMonth(ano, mes));
        }
    }
}
