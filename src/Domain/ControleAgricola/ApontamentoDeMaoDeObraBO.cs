/*
 * Inherits everything from BasicBO and declares no members of its own.
 */
namespace Domain.ControleAgricola
{
    public class ApontamentoDeMaoDeObraBO : BasicBO
    {
    }
}
