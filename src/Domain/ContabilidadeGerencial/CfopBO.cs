/*
 * A business object that adds no members beyond those of BasicBO.
 */
namespace Domain.ContabilidadeGerencial
{
    public class CfopBO : BasicBO
    {
    }
}
