namespace DataTransfer.DTO
{
    // O movimento de uma conta contábil num período.
    public class MovimentoContabilDTO
    {
        public int AnoDeBalanco { get; set; }
        public int IdConta { get; set; }
        public int CodigoReduzidoDaConta { get; set; }
        public string NomeDaConta { get; set; }
        public decimal ValorDebito { get; set; }
        public decimal ValorCredito { get; set; }
    }
}
