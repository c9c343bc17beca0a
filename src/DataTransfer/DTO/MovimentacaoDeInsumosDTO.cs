/*
 * Each item gives the quantity of a stock item in its unit, and an optional weighing id. The
 * movement has a date and a storage location.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    // Uma retirada ou devolução de insumos de uma ordem de serviço.
    public class MovimentacaoDeInsumosDTO
    {
        public class Item
        {
            public int IdItem { get; set; }
            public string NomeDoItem { get; set; }
            public string AbreviaturaDaUnidade { get; set; }
            public decimal Quantidade { get; set; }
            public int? IdPesagem { get; set; }
        }

        public DateTime Data { get; set; }
        public int IdLocalDeArmazenagem { get; set; }
        /// <summary>
        /// Not initialized; this stays null until assigned.
        /// </summary>
        public List<Item> Itens { get; set; }
    }
}
