/*
 * Empty business object; everything it has comes from BasicBO.
 */
namespace Domain.Financeiro
{
    public class AdiantamentoAFornecedorBO : BasicBO
    {
    }
}
