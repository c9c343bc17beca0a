namespace Domain.Evento
{
    // Os dados do evento de uma saída de estoque cujo valor o recálculo da ficha alterou.
    public class ValorDeSaidaDeEstoqueAlterado
    {
        public int IdMovimento { get; set; }
        public int IdOrigem { get; set; }
        public string Origem { get; set; }
        public decimal Quantidade { get; set; }
        public decimal NovoValor { get; set; }
        public decimal ValorOriginal { get; set; }
    }
}
