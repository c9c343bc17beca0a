/*
 * Empty business object that adds nothing to BasicBO.
 */
namespace Domain.Obrigacoes
{
    public class AtribuicaoDeObrigacaoBO : BasicBO
    {
    }
}
