/*
 * Empty business object; it only inherits from BasicBO.
 */
namespace Domain.Pecuaria
{
    public class ConsumoDeRacoesDaPecuariaBO : BasicBO
    {
    }
}
