namespace Domain.Estoques
{
    public class ItemDeEstoqueBO : BasicBO
    {
        public string Nome { get; set; }

        public int IdUnidade { get; set; }

        public UnidadeDeMedidaBO Unidade { get; set; }

        public GrupoDeEstoqueBO GrupoDeEstoque { get; set; }

        public bool ControlarEstoquePorLote { get; set; }

        // Se a entrada dos grãos vale pelo peso com os descontos da classificação.
        public bool DeduzirDescontos { get; set; }
    }
}
