/*
 * Carries a whole purchase order: header data, supplier and company, delivery, billing and
 * collection addresses, item lines, payment installments and a foreign-currency document. Items
 * link back to requisition items through OrigemDeItem, so one order line can gather quantities
 * from several requisitions. The class computes nothing. Totals, discounts and exchange amounts
 * are stored as given, and its lists and nested objects stay null until a caller sets them.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class OrdemDeCompraDTO
    {
        public class Endereco
        {
            public string Logradouro { get; set; }
            public string Numero { get; set; }
            public string Complemento { get; set; }
            public string Bairro { get; set; }
            public string Cidade { get; set; }
            public string Estado { get; set; }
            public string Cep { get; set; }
        }

        /// <summary>
        /// Links one order item to one requisition item with a quantity, so an item can list
        /// several origins.
        /// </summary>
        public class OrigemDeItem
        {
            public int Id { get; set; }
            public int IdItemDeOrdem { get; set; }
            public int IdItemDeRequisicao { get; set; }
            public decimal Quantidade { get; set; }
        }

        public class Item
        {
            public int Id { get; set; }
            public int IdOrdem { get; set; }
            /// <summary>
            /// Both item references are nullable, so a line may point to a stock item, a
            /// fixed-asset item or neither.
            /// </summary>
            public int? IdItemDeEstoque { get; set; }
            public int? IdItemDeImobilizado { get; set; }
            public int IdUnidadeDeMedida { get; set; }
            public string NomeDoItem { get; set; }
            public string Especificacao { get; set; }
            public string Aplicacao { get; set; }
            public string Destino { get; set; }
            public string Observacoes { get; set; }
            public string Prioridade { get; set; }
            public string Referencia { get; set; }
            public string ReferenciaAlternativa { get; set; }
            public decimal Quantidade { get; set; }
            /// <summary>
            /// PrecoUnitario is nullable while the other amounts are not, so a line without a price
            /// still carries zeros in them.
            /// </summary>
            public decimal? PrecoUnitario { get; set; }
            public decimal Desconto { get; set; }
            public decimal ValorBruto { get; set; }
            public decimal ValorDaCompra { get; set; }
            public decimal ValorNaoReembolsavel { get; set; }
            public decimal ValorRateioDesconto { get; set; }
            public decimal ValorUnitarioMedio { get; set; }
            public List<OrigemDeItem> Origens { get; set; }
        }

        /// <summary>
        /// One payment installment with its number, due date and value. It also carries the order
        /// id as IdOrdemDeCompra.
        /// </summary>
        public class Parcela
        {
            public int IdParcela { get; set; }
            public int IdOrdemDeCompra { get; set; }
            public int NumeroParcela { get; set; }
            public DateTime DataVencimento { get; set; }
            public decimal Valor { get; set; }
        }

        public int IdOrdem { get; set; }
        public DateTime Data { get; set; }
        public string Titulo { get; set; }
        /// <summary>
        /// Company and supplier travel as whole DTOs, while customer, year, crop and commitment are
        /// carried only as ids.
        /// </summary>
        public EmpresaDTO Empresa { get; set; }
        public ClienteFornecedorDTO Fornecedor { get; set; }
        public int? IdCliente { get; set; }
        public int? IdAnoAgricola { get; set; }
        public int? IdCultura { get; set; }
        public int? IdEmpenho { get; set; }
        public int IdMoeda { get; set; }
        public int? IdUnidadeDeNegocio { get; set; }
        public string InscricaoEstadual { get; set; }
        public string NumeroDoPedido { get; set; }
        public string CondicaoDePagamento { get; set; }
        public string FormaDePagamento { get; set; }
        public string DadosBancarios { get; set; }
        public string PrazoDeEntrega { get; set; }
        public string Roteiro { get; set; }
        public string Observacoes { get; set; }
        public string Tag1 { get; set; }
        public bool Aprovar { get; set; }
        public decimal Desconto { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// These three currency amounts sit beside the foreign-currency document below, and nothing
        /// here keeps them consistent with it.
        /// </summary>
        public decimal ValorAtualEmMoedaCorrente { get; set; }
        public decimal ValorDaVariacaoCambial { get; set; }
        public decimal ValorLiquidoEmMoedaCorrente { get; set; }
        public Endereco EnderecoDeEntrega { get; set; }
        public Endereco EnderecoDeFaturamento { get; set; }
        public Endereco EnderecoDeCobranca { get; set; }
        public List<Item> Itens { get; set; }
        public List<Parcela> Parcelas { get; set; }
        public DocumentoEmMoedaEstrangeiraDTO DocumentoEmMoedaEstrangeira { get; set; }
    }
}
