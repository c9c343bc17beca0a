namespace DataTransfer.DTO
{
    public class MovimentoDeEstoqueDTO
    {
        public int IdItem { get; set; }
    }
}
