using Infra.TypeExtension;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.Financeiro
{
    // A autorização para pagar títulos a partir de uma conta corrente da empresa.
    public class AutorizacaoDePagamentoBO : BasicBO
    {
        public class Item : BasicBO
        {
            public int IdAutorizacao { get; set; }
            public int IdContaAPagar { get; set; }
            public decimal ValorAutorizado { get; set; }
            public ContaAPagarBO ContaAPagar { get; set; }
        }

        public DateTime DataDeReferencia { get; set; }
        public decimal ValorAutorizado { get; set; }
        public ContaCorrenteBO ContaCorrente { get; set; }
        public List<Item> Itens { get; } = new List<Item>();

        public List<Item> DepositosEmContaCorrente => Itens.Where(i => i.ContaAPagar.FormaDeCobranca == "Depósito").ToList();

        public List<Item> DepositosEmContaCorrenteDoProprioBanco => DepositosEmContaCorrente.Where(IsDepositoNoProprioBanco).ToList();

        public List<Item> DepositosEmContaCorrenteDeOutrosBancos => DepositosEmContaCorrente.Where(i => !IsDepositoNoProprioBanco(i)).ToList();

        public List<Item> TitulosEmCobranca => Itens.Where(i => i.ContaAPagar.FormaDeCobranca == "Boleto").ToList();

        // O código de barras de um título começa com o código do banco cobrador.
        public List<Item> TitulosEmCobrancaNoProprioBanco => TitulosEmCobranca.Where(i => i.ContaAPagar.CodigoDeBarras.Left(3) == ContaCorrente.Banco.Codigo).ToList();

        public List<Item> TitulosEmCobrancaEmOutrosBancos => TitulosEmCobranca.Where(i => i.ContaAPagar.CodigoDeBarras.Left(3) != ContaCorrente.Banco.Codigo).ToList();

        // Se o depósito vai para uma conta do favorecido no banco da conta pagadora.
        private bool IsDepositoNoProprioBanco(Item item)
        {
            return item.ContaAPagar.Fornecedor.ContasCorrentes.FirstOrDefault()?.Banco.Codigo == ContaCorrente.Banco.Codigo;
        }
    }
}
