/*
 * Empty business object that adds no members to BasicBO.
 */
namespace Domain.Frota
{
    public class AbastecimentoDeCombustivelBO : BasicBO
    {
    }
}
