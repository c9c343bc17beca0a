/*
 * Empty BasicBO subclass that declares no members or logic.
 */
namespace Domain.Financeiro
{
    public class ContratoDeFinanciamentoBO : BasicBO
    {
    }
}
