namespace Domain.Estoques
{
    public class ItemDeEstoqueBO : BasicBO
    {
        public string Nome { get; set; }

        public int IdUnidade { get; set; }

        public UnidadeDeMedidaBO Unidade { get; set; }

        public GrupoDeEstoqueBO GrupoDeEstoque { get; set; }

        public bool ControlarEstoquePorLote { get; set; }
    }
}
