/*
 * Empty business object; all of its behaviour comes from BasicBO.
 */
namespace Domain.Vendas
{
    public class ConfirmacaoDeEntregaBO : BasicBO
    {
    }
}
