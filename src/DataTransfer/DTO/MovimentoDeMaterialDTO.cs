namespace DataTransfer.DTO
{
    // Um material retirado ou devolvido numa requisição de material, com a conta que a retirada debita.
    public class MovimentoDeMaterialDTO
    {
        public int IdItem { get; set; }
        public string NomeDoItem { get; set; }
        public string NomeDaUnidade { get; set; }
        public decimal Quantidade { get; set; }
        public int IdContaDebito { get; set; }
    }
}
