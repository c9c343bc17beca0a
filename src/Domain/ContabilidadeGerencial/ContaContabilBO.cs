/*
 * Adds an account's short numeric code and its name to BasicBO.
 */
namespace Domain.ContabilidadeGerencial
{
    public class ContaContabilBO : BasicBO
    {
        public int CodigoReduzido { get; set; }

        public string Nome { get; set; }
    }
}
