using System;

namespace MobileDataTransfer.Events
{
    // A retirada de um insumo do estoque para uma ordem de serviço, incluída no aplicativo móvel.
    public class RetiradaDeInsumoIncluida
    {
        public DateTime DataReferencia { get; set; }
        public int IdLocalDeArmazenagem { get; set; }
        public int IdItemDeEstoque { get; set; }
        public decimal Quantidade { get; set; }
    }
}
