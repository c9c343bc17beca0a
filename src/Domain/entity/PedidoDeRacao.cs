/*
 * Plain order with an id, a granja id and name, and a BindingList of items that raises ListChanged
 * events; Itens stays null until it is assigned.
 */
using System.ComponentModel;

namespace Domain.entity
{
    public class PedidoDeRacao
    {
        public int Id { get; set; }
        public int IdGranja { get; set; }
        public string NomeDaGranja { get; set; }
        public BindingList<ItemDePedidoDeRacao> Itens { get; set; }
    }
}
