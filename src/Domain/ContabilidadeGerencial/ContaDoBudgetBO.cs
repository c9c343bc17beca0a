/*
 * Declares no members of its own beyond those inherited from BasicBO.
 */
namespace Domain.ContabilidadeGerencial
{
    public class ContaDoBudgetBO : BasicBO
    {
    }
}
