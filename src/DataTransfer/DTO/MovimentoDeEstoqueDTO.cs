/*
 * A stock movement of an item, with nature text, history, quantity and value. ItemDeEstoque holds
 * the loaded item for IdItem when present.
 */
namespace DataTransfer.DTO
{
    public class MovimentoDeEstoqueDTO
    {
        public int Id { get; set; }
        public int IdItem { get; set; }
        public ItemDeEstoqueDTO ItemDeEstoque { get; set; }
        public string Natureza { get; set; }
        public string Historico { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }
    }
}
