/*
 * Empty business object; all of its behaviour comes from BasicBO.
 */
namespace Domain.IRPF
{
    public class ContaIRPFBO : BasicBO
    {
    }
}
