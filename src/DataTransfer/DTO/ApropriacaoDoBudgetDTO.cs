/*
 * Carries a budget appropriation from a source record, keyed by Origem and IdOrigem, with its
 * value split per account by percentage and amount.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class ApropriacaoDoBudgetDTO
    {
        public class Item
        {
            public int Id { get; set; }
            public int IdApropriacao { get; set; }
            public int IdConta { get; set; }
            public decimal Percentagem { get; set; }
            public decimal Valor { get; set; }
        }

        public string Origem { get; set; }
        public int IdOrigem { get; set; }
        public string Descricao { get; set; }
        public decimal Valor { get; set; }
        /// <summary>
        /// Not initialized, so it is null until a caller assigns a list.
        /// </summary>
        public List<Item> Itens { get; set; }
    }
}
