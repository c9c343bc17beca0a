/*
 * Wraps a list of feed orders that still have quantity to ship and sums their item quantities.
 * FindOrCreate lets a caller assemble orders row by row, reusing an order already in the list by
 * Id or appending a new empty one. Nothing here creates Pedidos, so it must be assigned before any
 * member is used.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Domain.entity;
namespace Domain.dto
{
  public class PedidosComSaldoAEmbarcarDTO
  {
    public List<PedidoDeRacao> Pedidos { get; set; }
    /// <summary>
    /// Recomputed on every read: adds QuantidadeAjustada over every item of every order, e.g.
    /// orders with items 10 and 5 plus 2.5 give 17.5; an empty list gives 0.
    /// </summary>
    public decimal QuantidadeTotal
    {
      get
      {
        var total = default(decimal);
        foreach (var pedido in this.Pedidos)
        {
          total += pedido.Itens.Sum(i => i.QuantidadeAjustada);
        }

        return total;
      }
    }

    public void Add(PedidoDeRacao pedido)
    {
      this.Pedidos.Add(pedido);
    }

    public void Insert(int index, PedidoDeRacao pedido)
    {
      this.Pedidos.Insert(index, pedido);
    }

    public void Remove(PedidoDeRacao pedido)
    {
      this.Pedidos.Remove(pedido);
    }

    /// <summary>
    /// Matches only on Id; idGranja and nomeDaGranja are used only when a new order is created, so
    /// an existing order keeps its own farm data.
    /// </summary>
    public PedidoDeRacao FindOrCreate(int idPedido, int idGranja, string nomeDaGranja)
    {
      var pedido = this.Pedidos.FirstOrDefault(p => p.Id == idPedido);
      if (pedido != null)
      {
        return pedido;
      }

      pedido = new PedidoDeRacao { Id = idPedido, IdGranja = idGranja, NomeDaGranja = nomeDaGranja };
      // Starts with an empty item list so callers can add items at once and QuantidadeTotal can
      // sum it without a null check.
      pedido.Itens = new BindingList<ItemDePedidoDeRacao>();
      this.Pedidos.Add(pedido);
      return pedido;
    }
  }
}
