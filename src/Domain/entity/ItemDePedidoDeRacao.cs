/*
 * Plain class, not derived from BasicBO, that holds only an adjusted decimal quantity.
 */
namespace Domain.entity
{
    public class ItemDePedidoDeRacao
    {
        public decimal QuantidadeAjustada { get; set; }
    }
}
