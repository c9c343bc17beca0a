namespace DataTransfer.DTO
{
    // Um serviço a faturar, com o saldo do que já se faturou antecipadamente.
    public class FaturavelDTO
    {
        public int Id { get; set; }
        public int IdEmpresa { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public int IdSacado { get; set; }
        public int IdContaDeReceita { get; set; }
        public decimal ValorTotal { get; set; }
        public decimal SaldoFaturamentoAntecipado { get; set; }
    }
}
