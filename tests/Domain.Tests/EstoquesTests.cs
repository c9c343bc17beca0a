/*
 * Tests the stock domain: how FichaDeEstoqueBO orders movements and accumulates balances, how
 * Recalcula revalues outflows and raises events, the negative-stock rule, the report DTO's balance
 * rows, and how TransferenciaDeEstoqueBO validates, prices and posts transfers. Each test builds
 * its data through three helpers. Repositorio returns an NSubstitute stub, Item creates a movement
 * dated relative to Dia, and Ficha wraps movements in a card that opens with 10 units worth 100.
 * The expected figures in the tests follow from that opening balance.
 */
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.dto;
using Domain.Estoques;
using Domain.Evento;
using Domain.interfaces;
using Newtonsoft.Json;
using NSubstitute;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Domain.Tests
{
    public class EstoquesTests
    {
        /// <summary>
        /// Fixed reference day, so error messages that embed it formatted day/month/year can be
        /// asserted as literal text.
        /// </summary>
        static readonly DateTime Dia = new DateTime(2026, 1, 2);

        /// <summary>
        /// estoqueNegativo feeds the ESTOQUE_NEGATIVO parameter that decides whether balances may
        /// fall below zero. The method is internal, so other test classes in the assembly can reuse
        /// the stub.
        /// </summary>
        internal static IRepositorio Repositorio(bool estoqueNegativo = false)
        {
            var repositorio = Substitute.For<IRepositorio>();
            repositorio.ParametrosDeSistema.ValorDeParametroAsBool("ESTOQUE_NEGATIVO").Returns(estoqueNegativo);
            // Session user Id 7 is the IdUsuario that the asserted events carry.
            repositorio.Usuarios.ConsultaUsuarioDaSessao().Returns(new UsuarioBO { Id = 7 });
            // Each location gets Id and IdEmpresa equal to the requested id, so locations 1 and 2
            // belong to different companies and a transfer between them hits the inter-company
            // rule. Names read "Silo 1" and "Silo 2".
            repositorio.LocaisDeArmazenagem.ConsultaLocal(Arg.Any<int>()).Returns(c => new LocalDeArmazenagemBO { Id = c.Arg<int>(), IdEmpresa = c.Arg<int>(), Nome = "Silo " + c.Arg<int>() });
            // Lot control is on, which is why a transfer without NumeroDoLote fails validation.
            repositorio.ItensDeEstoque.Consulta(Arg.Any<int>()).Returns(c => new ItemDeEstoqueBO { Id = c.Arg<int>(), Nome = "Milho", IdUnidade = 3, ControlarEstoquePorLote = true });
            return repositorio;
        }

        static FichaDeEstoqueBO.Item Item(int id, int dia, string natureza, decimal quantidade, decimal valor, string origem = "Compra")
        {
            // IdOrigem is 40 plus the id, so item 3 is found as ("Compra", 43).
            // ValorOriginalMovimento starts equal to the value, so a revaluation can report the
            // old figure.
            return new FichaDeEstoqueBO.Item { Id = id, DataReferencia = Dia.AddDays(dia), Natureza = natureza, QuantidadeMovimento = quantidade, ValorMovimento = valor, ValorOriginalMovimento = valor, Origem = origem, IdOrigem = 40 + id };
        }

        static FichaDeEstoqueBO Ficha(IRepositorio repositorio, params FichaDeEstoqueBO.Item[] itens)
        {
            return new FichaDeEstoqueBO { IdLocalDeArmazenagem = 1, IdItemDeEstoque = 5, QuantidadeInicial = 10, ValorInicial = 100, Itens = itens.ToList(), Repositorio = repositorio };
        }

        [Fact]
        public void CalculaSaldosOrdenaOsItensEAcumulaOsSaldos()
        {
            var saida = Item(3, 1, "SAIDA", 4, 30);
            var entrada = Item(2, 1, "ENTRADA", 6, 90);
            var primeira = Item(9, 0, "SAIDA", 1, 10);
            var ficha = Ficha(null, saida, entrada, primeira);

            ficha.CalculaSaldos();

            // Items are sorted by date, and on day 1 entrada (id 2) precedes saida (id 3).
            // Quantities run 10-1=9, 9+6=15, 15-4=11 and values run 100-10=90, 90+90=180,
            // 180-30=150.
            Assert.Equal(new[] { primeira, entrada, saida }, ficha.Itens);
            Assert.Equal(new[] { 9m, 15m, 11m }, ficha.Itens.Select(i => i.QuantidadeSaldo));
            Assert.Equal(new[] { 90m, 180m, 150m }, ficha.Itens.Select(i => i.ValorSaldo));
            Assert.Same(saida, ficha.RecuperaItem("Compra", 43));
            // Removal works both by origin and source id and by reference, leaving only entrada.
            ficha.RemoveItem("Compra", 43);
            ficha.RemoveItem(primeira);
            Assert.Equal(new[] { entrada }, ficha.Itens);
        }

        [Fact]
        public void RecalculaReavaliaAsSaidasPeloCustoMedioEGeraEventos()
        {
            var repositorio = Repositorio();
            var entrada = Item(1, 0, "ENTRADA", 10, 300);
            var consumo = Item(2, 1, "SAIDA", 5, 50, "ConsumoDeRacao");
            var nova = Item(0, 1, "SAIDA", 5, 40, "Transferência");
            consumo.Multiplo = 50;
            consumo.NumeroDeVolumes = 2;
            var ficha = Ficha(repositorio, nova, consumo, entrada);

            var eventos = ficha.Recalcula();

            // The expected order puts the unsaved item (Id 0) after consumo on the same day.
            Assert.Equal(new[] { entrada, consumo, nova }, ficha.Itens);
            // After entrada the card holds 20 units worth 400, an average of 20. Consumo's 5 units
            // are revalued from 50 to 5 × 20 = 100, while the transfer keeps 40. Values then run
            // 400, 300, 260.
            Assert.Equal(100m, consumo.ValorMovimento);
            Assert.Equal(40m, nova.ValorMovimento);
            Assert.Equal(new[] { 20m, 15m, 10m }, ficha.Itens.Select(i => i.QuantidadeSaldo));
            Assert.Equal(new[] { 400m, 300m, 260m }, ficha.Itens.Select(i => i.ValorSaldo));
            // Only consumo's revaluation yields an event. IdOrigem 2 is the item id, and the JSON
            // payload holds source id 42 with the new and original values.
            var evento = Assert.Single(eventos);
            Assert.Equal(new object[] { "ValorDeSaidaDeEstoqueAlterado", 2, 7 }, new object[] { evento.Classe, evento.IdOrigem, evento.IdUsuario });
            var dados = JsonConvert.DeserializeObject<ValorDeSaidaDeEstoqueAlterado>(evento.Dados);
            Assert.Equal(new object[] { 2, 42, 100m, 50m }, new object[] { dados.IdMovimento, dados.IdOrigem, dados.NovoValor, dados.ValorOriginal });

            // The first movement carries consumo's Multiplo and NumeroDeVolumes. An Id set on the
            // second shows up on the new card item.
            var movimentos = ficha.MovimentosDeEstoque;
            Assert.Equal(2, movimentos.Count);
            Assert.Equal(new[] { 50m, 2m }, new[] { movimentos[0].Multiplo, movimentos[0].NumeroDeVolumes });
            movimentos[1].Id = 77;
            Assert.Equal(77, nova.Id);
        }

        [Fact]
        public void SaldoNegativoSoQuandoOParametroPermite()
        {
            var ficha = Ficha(Repositorio(), Item(1, 0, "SAIDA", 11, 50));
            // Taking 11 units from an opening 10 fails on quantity. The message names the item,
            // the location and the day.
            Assert.Equal("Quantidade insuficiente de Milho em Silo 1 no dia 02/01/2026!", Assert.Throws<Exception>(() => ficha.Recalcula()).Message);

            ficha = Ficha(Repositorio(), Item(1, 0, "SAIDA", 5, 150));
            // 5 units valued at 150 exceed the 100 in stock, so the value check fails instead.
            // ValidaSaldos on its own raises as well.
            Assert.Equal("Valor insuficiente de Milho em Silo 1 no dia 02/01/2026!", Assert.Throws<Exception>(() => ficha.Recalcula()).Message);
            Assert.Throws<Exception>(() => ficha.ValidaSaldos());

            ficha = Ficha(Repositorio(estoqueNegativo: true), Item(1, 0, "SAIDA", 11, 50));
            // With the parameter on, the same 11-unit outflow passes, produces no events, and
            // ValidaSaldos accepts the negative balance.
            Assert.Empty(ficha.Recalcula());
            ficha.ValidaSaldos();
        }

        [Fact]
        public void FichaDoRelatorioCalculaOSaldoDeCadaLinhaPelaAnterior()
        {
            var ficha = new FichaDeEstoqueDTO
            {
                Detalhes = new List<FichaDeEstoqueDTO.Detalhe>
                {
                    new FichaDeEstoqueDTO.Detalhe { QuantidadeSaldo = 10, ValorSaldo = 100 },
                    new FichaDeEstoqueDTO.Detalhe { QuantidadeEntrada = 5, ValorEntrada = 60 },
                    new FichaDeEstoqueDTO.Detalhe { QuantidadeSaida = 15, ValorSaida = 160 },
                }
            };

            // Row 0 is the opening balance, and each later row adds entries to and subtracts exits
            // from the previous saldo. That gives 15 and 160 with average 160/15 = 10.6667, then 0
            // and 0 with average 0 at zero quantity.
            ficha.CalculaSaldos();

            Assert.Equal(new decimal?[] { 15, 0 }, ficha.Detalhes.Skip(1).Select(d => d.QuantidadeSaldo));
            Assert.Equal(new decimal?[] { 160, 0 }, ficha.Detalhes.Skip(1).Select(d => d.ValorSaldo));
            Assert.Equal(new decimal?[] { 10.6667m, 0 }, ficha.Detalhes.Skip(1).Select(d => d.CustoMedio));

            // A null opening quantity counts as zero: 0+5=5, then 5-15=-10.
            ficha.Detalhes[0].QuantidadeSaldo = null;
            ficha.CalculaSaldos();
            Assert.Equal(new decimal?[] { 5, -10 }, ficha.Detalhes.Skip(1).Select(d => d.QuantidadeSaldo));
        }

        [Fact]
        public void TransferenciaValidaJuntandoAsMensagens()
        {
            var repositorio = Repositorio();
            var transferencia = new TransferenciaDeEstoqueBO { Repositorio = repositorio };
            // An empty transfer reports all six problems in one exception, one per line.
            var erro = Assert.Throws<Exception>(() => transferencia.Valida()).Message;
            Assert.Equal(new[] { "Local de origem não informado!", "Local de destino não informado!", "Local de destino igual ao de origem!",
                "Item de estoque não informado!", "Data de referência não informada!", "Quantidade inválida!" },
                erro.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));

            transferencia.Atualiza(new TransferenciaDeEstoqueDTO { IdLocalDeOrigem = 1, IdLocalDeDestino = 2, IdItemDeEstoque = 5, DataReferencia = Dia, Quantidade = 3 });
            // Different companies and a lot-controlled item leave two messages, and the text ends
            // with a newline. Enabling PERMITE_TRANSFERENCIAS_ENTRE_EMPRESAS and setting a lot
            // clears both.
            Assert.Equal("Transferência entre empresas não permitida!" + Environment.NewLine + "Número do lote não informado!" + Environment.NewLine, Assert.Throws<Exception>(() => transferencia.Valida()).Message);
            repositorio.ParametrosDeSistema.ValorDeParametroAsBool("PERMITE_TRANSFERENCIAS_ENTRE_EMPRESAS").Returns(true);
            transferencia.NumeroDoLote = "L1";
            transferencia.Valida();
        }

        [Fact]
        public void TransferenciaCriaSaidaEEntradaPeloCustoMedioDaOrigem()
        {
            var repositorio = Repositorio();
            repositorio.SaldosDeEstoque.ConsultaSaldo(1, 5, "L1", Dia).Returns(new SaldoDeEstoqueDTO { Quantidade = 3, Valor = 61.01m, CustoMedio = 20.3333m });
            var transferencia = new TransferenciaDeEstoqueBO { Repositorio = repositorio };
            transferencia.Atualiza(new TransferenciaDeEstoqueDTO { IdLocalDeOrigem = 1, IdLocalDeDestino = 2, IdItemDeEstoque = 5, NumeroDoLote = "L1", DataReferencia = Dia, Quantidade = 2 });

            var movimentos = transferencia.CriaMovimentos();

            Assert.Equal(new[] { "SAIDA", "ENTRADA" }, movimentos.Select(m => m.Natureza));
            Assert.Equal(new[] { 1, 2 }, movimentos.Select(m => m.IdLocal));
            // Both legs cost 2 × 20.3333 = 40.6666, rounded to 40.67. The exit leaves location 1
            // and the entry lands in location 2.
            Assert.Equal(new[] { 40.67m, 40.67m }, movimentos.Select(m => m.Valor));
            Assert.Equal("TRANSFERÊNCIA PARA Silo 2", movimentos[0].Historico);

            transferencia.Quantidade = 3;
            // Moving all 3 units takes the full 61.01 rather than 3 × 20.3333 = 60.9999, so the
            // origin is left with no value residue.
            Assert.Equal(61.01m, transferencia.CriaMovimentos()[1].Valor);
        }

        [Fact]
        public void TransfereEstoqueLancaNasDuasFichas()
        {
            var repositorio = Repositorio();
            var transferencia = new TransferenciaDeEstoqueBO { Repositorio = repositorio };
            transferencia.Atualiza(new TransferenciaDeEstoqueDTO { IdLocalDeOrigem = 1, IdLocalDeDestino = 2, IdItemDeEstoque = 5, DataReferencia = Dia, Quantidade = 4 });
            // Only the origin card is supplied, and TransfereEstoque appends the destination card
            // for location 2 to the list.
            var fichas = new List<FichaDeEstoqueBO> { Ficha(repositorio) };

            Assert.Empty(transferencia.TransfereEstoque(fichas));

            var destino = fichas[1];
            Assert.Equal(2, destino.IdLocalDeArmazenagem);
            var entrada = Assert.Single(destino.Itens);
            // The entry is valued at the origin average of 100/10 = 10, so 4 units are worth 40
            // and the origin drops to 6 units worth 60.
            Assert.Equal(new object[] { "ENTRADA", 4m, 40m, "TRANSFERÊNCIA DE Silo 1" }, new object[] { entrada.Natureza, entrada.QuantidadeSaldo, entrada.ValorSaldo, entrada.Historico });
            var saida = Assert.Single(fichas[0].Itens);
            Assert.Equal(new object[] { 6m, 60m }, new object[] { saida.QuantidadeSaldo, saida.ValorSaldo });

            transferencia.Quantidade = 20;
            // A 20-unit transfer exceeds the 6 units left and fails with the quantity message.
            Assert.StartsWith("Quantidade insuficiente", Assert.Throws<Exception>(() => transferencia.TransfereEstoque(fichas)).Message);
        }
    }
}
