/*
 * Adds nothing to BasicBO beyond Id, TimeStamp, Uid, repository and change events.
 */
namespace Domain.Administracao
{
    public class ArquivoBO : BasicBO
    {
    }
}
