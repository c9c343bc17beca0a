/*
 * An operator with an active flag, optional farm and employee links, a name and TimeStamp.
 */
namespace DataTransfer.DTO
{
    public class OperadorDTO
    {
        public bool IsAtivo { get; set; }
        public int? IdFazenda { get; set; }
        public int? IdFuncionario { get; set; }
        public string Nome { get; set; }
        public byte[] TimeStamp { get; set; }
    }
}
