/*
 * Each Item sets a stock item's planned Quantidade against its QuantidadeRetirada, with its total
 * value. The header gives area, plot names and operator names as single strings, plus the raw
 * stock movements.
 */
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    // O que a ordem de serviço previu e o que dela se retirou do estoque.
    public class BalancoDeOrdemDeServicoDTO
    {
        public class Item
        {
            public int IdItemDeEstoque { get; set; }
            public string NomeDoItemDeEstoque { get; set; }
            public string AbreviaturaDaUnidadeDeMedida { get; set; }
            public decimal Quantidade { get; set; }
            public decimal QuantidadeRetirada { get; set; }
            public decimal ValorTotal { get; set; }
        }

        public int IdOrdemDeServico { get; set; }
        public decimal AreaTotal { get; set; }
        public string NomesDoTalhoes { get; set; }
        public string NomesDosOperadores { get; set; }
        /// <summary>
        /// This list and Movimentos are not initialized; both stay null until assigned.
        /// </summary>
        public List<Item> Itens { get; set; }
        public List<MovimentoDeEstoqueDTO> Movimentos { get; set; }
    }
}
