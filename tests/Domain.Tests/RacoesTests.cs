/*
 * Exercises the feed-batch domain object against an NSubstitute repository. A batch is filled from
 * a DTO and given an Id that flows to its destinations, and it records its production only once.
 * It then turns a two-ingredient formula and stock balances into ingredient stock exits, a product
 * stock entry valued at their sum, and an accounting entry that debits the product's account and
 * credits the ingredients' account. The error messages for a zero formula and an unknown item are
 * pinned too.
 */
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.entity;
using Domain.Estoques;
using Domain.interfaces;
using Domain.Racoes;
using NSubstitute;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Domain.Tests
{
    public class RacoesTests
    {
        /// <summary>
        /// Shared production date; the repository stub answers the agricultural-year lookup only
        /// for this value, so the batch must be built with the same one.
        /// </summary>
        static readonly DateTime Producao = new DateTime(2026, 6, 8);

        static IRepositorio Repositorio()
        {
            var repositorio = Substitute.For<IRepositorio>();
            // Only ids below 100 resolve to an item; 100 and above are left unconfigured, which
            // the last assertion relies on to reach the not-found error. Item 1 maps to ledger
            // account 500 and every other id to 600, and each unit reports basic unit 1 with
            // multiple 1000, which the exits are expected to carry.
            repositorio.ItensDeEstoque.Consulta(Arg.Is<int>(id => id < 100)).Returns(c => new ItemDeEstoqueBO
            {
                Id = c.Arg<int>(), Nome = "Item " + c.Arg<int>(), IdUnidade = 2, Unidade = new UnidadeDeMedidaBO { IdUnidadeBasica = 1, Multiplo = 1000 },
                GrupoDeEstoque = new GrupoDeEstoqueBO { IdContaContabil = c.Arg<int>() == 1 ? 500 : 600 }
            });
            // Supplies agricultural year 3, which the accounting entry is expected to reference.
            repositorio.AnosAgricolas.ConsultaAno(Producao).Returns(new AnoAgricolaBO { Id = 3 });
            return repositorio;
        }

        static BateladaDeRacaoBO Batelada(IRepositorio repositorio)
        {
            var batelada = new BateladaDeRacaoBO { Repositorio = repositorio };
            batelada.Atualiza(new BateladaDeRacaoDTO
            {
                NumeroDaBatelada = 12, DataDeProducao = Producao, IdItemDeEstoque = 1, QuantidadeAProduzir = 1000,
                Destinos = new List<BateladaDeRacaoDTO.Destino> { new BateladaDeRacaoDTO.Destino { IdItemDePedido = 4, Quantidade = 600 }, new BateladaDeRacaoDTO.Destino { IdItemDePedido = 5, Quantidade = 400 } }
            });
            return batelada;
        }

        /// <summary>
        /// Proportions 2 and 1 sum to 3, so a 1000 batch splits into 1000 × 2 / 3 = 666.67 of item
        /// 7 and 1000 × 1 / 3 = 333.33 of item 8.
        /// </summary>
        static readonly IngredienteDeBatelada[] Formula = { new IngredienteDeBatelada { IdProduto = 7, Quantidade = 2 }, new IngredienteDeBatelada { IdProduto = 8, Quantidade = 1 } };

        /// <summary>
        /// Item 8's balance is exactly its computed share, 333.33, so the batch consumes that whole
        /// balance.
        /// </summary>
        static readonly Dictionary<int, SaldoDeEstoqueDTO> Saldos = new Dictionary<int, SaldoDeEstoqueDTO>
        {
            [7] = new SaldoDeEstoqueDTO { Quantidade = 5000, Valor = 5000, CustoMedio = 1 },
            [8] = new SaldoDeEstoqueDTO { Quantidade = 333.33m, Valor = 700, CustoMedio = 2.1m },
        };

        [Fact]
        public void BateladaAtualizaComDestinosEProducao()
        {
            var batelada = Batelada(Repositorio());

            // Destination amounts 600 + 400 give the 1000 destined; nothing counts as produced
            // until AtualizaQuantidadeProduzida runs.
            Assert.Equal(new object[] { 12, 1000m, 0m, 1000m }, new object[] { batelada.NumeroDaBatelada, batelada.QuantidadeAProduzir, batelada.QuantidadeProduzida, batelada.QuantidadeDestinada });
            // The Id is assigned after Atualiza and must still reach every destination already
            // created.
            batelada.Id = 30;
            Assert.All(batelada.Destinos, d => Assert.Equal(30, d.IdBatelada));

            // Produced quantity is taken from the quantity to produce; a second call is rejected
            // with the batch number in the message.
            batelada.AtualizaQuantidadeProduzida();
            Assert.Equal(1000m, batelada.QuantidadeProduzida);
            Assert.Equal("Produção já registrada para a batelada 12!", Assert.Throws<Exception>(() => batelada.AtualizaQuantidadeProduzida()).Message);
        }

        [Fact]
        public void BateladaBaixaOsIngredientesEDaEntradaNoProduto()
        {
            var batelada = Batelada(Repositorio());
            batelada.Id = 30;
            batelada.AtualizaQuantidadeProduzida();

            var baixas = batelada.GeraBaixasDeEstoqueDeIngredientes(9, 6, Formula, Saldos);

            // Item 7 is valued at its average cost, 666.67 × 1 = 666.67, while item 8 is expected
            // at 700, its full balance value, rather than 333.33 × 2.1 = 699.99.
            Assert.Equal(new[] { "7:SAIDA:666.67:666.67", "8:SAIDA:333.33:700" }, baixas.Select(m => $"{m.IdItem}:{m.Natureza}:{m.Quantidade}:{m.Valor}"));
            Assert.All(baixas, m => Assert.Equal(new object[] { 1, 1000m, "ProducaoDeRacao", 30, "Batelada 12" }, new object[] { m.IdUnidadeDeMedida, m.Multiplo, m.Origem, m.IdOrigem, m.NumeroDocumento }));

            // 1366.67 is 666.67 + 700, and the average cost 1366.67 / 1000 = 1.36667 is expected
            // rounded to four places.
            var entrada = batelada.GeraEntradaDeEstoqueDeProduto(9, 6, 1366.67m);
            Assert.Equal(new object[] { 1, "ENTRADA", 1000m, 1366.67m, 1.3667m }, new object[] { entrada.IdItem, entrada.Natureza, entrada.Quantidade, entrada.Valor, entrada.CustoMedio });

            var lancamento = batelada.GeraLancamentoContabil(2, baixas, entrada);
            // Both ingredients belong to account 600, so their exits collapse into one credit of
            // 1366.67 that balances the product's debit on account 500.
            Assert.Equal(new[] { "500:1366.67:", "600::1366.67" }, lancamento.Partidas.Select(p => $"{p.IdContaContabil}:{p.ValorDebito}:{p.ValorCredito}"));
            Assert.Equal(new object[] { 3, "BateladaDeRacao", 30, (DateTime?)Producao }, new object[] { lancamento.IdAnoAgricola, lancamento.Origem, lancamento.IdOrigem, lancamento.DataReferencia });

            // An ingredient with no quantity leaves the formula total at zero, so there is no
            // proportion to split the batch by and the call is rejected.
            Assert.Equal("A quantidade total de ingredientes da fórmula está zerada!",
                Assert.Throws<Exception>(() => batelada.GeraBaixasDeEstoqueDeIngredientes(9, 6, new[] { new IngredienteDeBatelada { IdProduto = 7 } }, Saldos)).Message);
            Assert.Equal("Item de estoque 100 não encontrado!",
                Assert.Throws<Exception>(() => batelada.GeraBaixasDeEstoqueDeIngredientes(9, 6, new[] { new IngredienteDeBatelada { IdProduto = 100, Quantidade = 1 } }, Saldos)).Message);
        }
    }
}
