namespace Constants.VO
{
    // Um banco com suporte a arquivos de pagamentos CNAB 240: o código FEBRABAN e as versões do layout.
    public class BancoVO
    {
        public BancoVO(string codigo, string nome, int versaoDoLayoutDoArquivoDePagamentos, int versaoDoLayoutDoLoteDePagamentos)
        {
            Codigo = codigo;
            Nome = nome;
            VersaoDoLayoutDoArquivoDePagamentos = versaoDoLayoutDoArquivoDePagamentos;
            VersaoDoLayoutDoLoteDePagamentos = versaoDoLayoutDoLoteDePagamentos;
        }

        public string Codigo { get; }
        public string Nome { get; }
        public int VersaoDoLayoutDoArquivoDePagamentos { get; }
        public int VersaoDoLayoutDoLoteDePagamentos { get; }
    }
}
