/*
 * Empty BasicBO subclass that declares no fields or methods.
 */
namespace Domain.IRPF
{
    public class ContabilistaBO : BasicBO
    {
    }
}
