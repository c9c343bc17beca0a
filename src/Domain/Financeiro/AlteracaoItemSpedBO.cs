/*
 * Empty business object that adds no members to BasicBO.
 */
namespace Domain.Financeiro
{
    public class AlteracaoItemSpedBO : BasicBO
    {
    }
}
