/*
 * Adds nothing to BasicBO beyond Id, TimeStamp, Uid, repository and change events.
 */
namespace Domain.ContabilidadeGerencial
{
    public class BudgetBO : BasicBO
    {
    }
}
