using System;

namespace MobileDataTransfer.Events
{
    // A devolução ao estoque de um insumo de uma ordem de serviço, incluída no aplicativo móvel.
    public class DevolucaoDeInsumoIncluida
    {
        public DateTime DataReferencia { get; set; }
        public int IdLocalDeArmazenagem { get; set; }
        public int IdItemDeEstoque { get; set; }
        public decimal Quantidade { get; set; }
    }
}
