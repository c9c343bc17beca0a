/*
 * Empty BasicBO subclass with no members or behaviour of its own.
 */
namespace Domain.Financeiro
{
    public class BoletoBancarioBO : BasicBO
    {
    }
}
