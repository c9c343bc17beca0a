namespace Domain.ContabilidadeGerencial
{
    public class ContaContabilBO : BasicBO
    {
    }
}
