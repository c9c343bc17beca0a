/*
 * Empty business object; all of its behaviour comes from BasicBO.
 */
namespace Domain.Financeiro
{
    public class CategoriaDeFinanciamentoBO : BasicBO
    {
    }
}
