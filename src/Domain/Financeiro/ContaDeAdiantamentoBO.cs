/*
 * Empty business object; it only inherits from BasicBO.
 */
namespace Domain.Financeiro
{
    public class ContaDeAdiantamentoBO : BasicBO
    {
    }
}
