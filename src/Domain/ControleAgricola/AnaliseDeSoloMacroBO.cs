/*
 * Adds no fields or methods to those it inherits from BasicBO.
 */
namespace Domain.ControleAgricola
{
    public class AnaliseDeSoloMacroBO : BasicBO
    {
    }
}
