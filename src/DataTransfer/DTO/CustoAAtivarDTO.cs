namespace DataTransfer.DTO
{
    // O saldo de uma conta de custos a ativar na cultura (positivo: devedor).
    public class CustoAAtivarDTO
    {
        public int IdContaContabil { get; set; }
        public decimal Valor { get; set; }
    }
}
