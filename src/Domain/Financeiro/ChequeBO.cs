namespace Domain.Financeiro
{
    public class ChequeBO : BasicBO
    {
        public int IdSequencia { get; set; }
        public int Numero { get; set; }
        public string Situacao { get; set; }
    }
}
