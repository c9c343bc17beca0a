/*
 * A stock balance per balance year, item, location, unit of measure and ledger account.
 */
namespace DataTransfer.DTO
{
    public class SaldoEmEstoquePorAnoDeBalancoDTO
    {
        public int AnoDeBalanco { get; set; }
        public int IdItem { get; set; }
        public int IdLocal { get; set; }
        public int IdUnidadeDeMedida { get; set; }
        public int IdContaContabil { get; set; }
        public decimal Saldo { get; set; }
    }
}
