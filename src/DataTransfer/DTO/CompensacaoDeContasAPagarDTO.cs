namespace DataTransfer.DTO
{
    public class CompensacaoDeContasAPagarDTO
    {
        // A baixa de um título na compensação, com a parte dos juros provisionados que ela baixa.
        public class Baixa
        {
            public int IdContaAPagar { get; set; }
            public string NomeDoFornecedor { get; set; }
            public string NumeroDocumento { get; set; }
            public int IdAnoAgricola { get; set; }
            public decimal ValorBaixaProvisaoJuros { get; set; }
        }
    }
}
