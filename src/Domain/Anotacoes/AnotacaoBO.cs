/*
 * Adds nothing to BasicBO beyond Id, TimeStamp, Uid, repository and change events.
 */
namespace Domain.Anotacoes
{
    public class AnotacaoBO : BasicBO
    {
    }
}
