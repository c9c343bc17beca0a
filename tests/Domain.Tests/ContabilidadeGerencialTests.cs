/*
 * Tests the management-accounting objects against an NSubstitute repository: crop cost activation,
 * CMV and stock adjustments, agricultural-year dates and closing, budget appropriation items, and
 * out-of-period posting authorisations. Saved entries and stock movements are captured into lists
 * in save order. Each test compares them as formatted strings. Failures are checked by their exact
 * exception text.
 */
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.ControleAgricola;
using Domain.Estoques;
using Domain.interfaces;
using NSubstitute;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Domain.Tests
{
    public class ContabilidadeGerencialTests
    {
        /// <summary>
        /// Validation gathers every failure into one exception message, one line per failure.
        /// Splitting on the newline lets a test compare the whole list in order.
        /// </summary>
        static string[] Linhas(Exception erro) => erro.Message.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// These two costs net to 500. As the first expected entry of the activation test shows,
        /// the positive cost is credited to its own account and debited to the crop's formation
        /// account 900. The negative cost swaps both sides.
        /// </summary>
        static readonly CustoAAtivarDTO[] Custos = { new CustoAAtivarDTO { IdContaContabil = 100, Valor = 600 }, new CustoAAtivarDTO { IdContaContabil = 101, Valor = -100 } };

        /// <summary>
        /// Only these lookups are stubbed: month 7 as the start of the agricultural year, year 3,
        /// and crop 2 with accounts 900 and 950. Names in histories come from these stubs, not from
        /// the bare id objects the tests pass in.
        /// </summary>
        static (IRepositorio, List<LancamentoContabilBO>, List<MovimentoDeEstoqueBO>) Repositorio()
        {
            var repositorio = Substitute.For<IRepositorio>();
            repositorio.ParametrosDeSistema.ValorDeParametroAsInt("MES_INICIAL_DO_ANO_AGRICOLA").Returns(7);
            repositorio.AnosAgricolas.ConsultaAno(3).Returns(new AnoAgricolaBO { Id = 3, AnoFormatado = "2025/2026" });
            repositorio.Culturas.Consulta(2).Returns(new CulturaBO { Id = 2, Nome = "SOJA", IdContaCulturasEmFormacao = 900, IdContaCmv = 950 });
            var lancamentos = new List<LancamentoContabilBO>();
            var movimentos = new List<MovimentoDeEstoqueBO>();
            // Arg.Do appends each entry and movement as it is saved, so index 0 is always the
            // first save.
            repositorio.LancamentosContabeis.Salva(Arg.Do<LancamentoContabilBO>(lancamentos.Add));
            repositorio.MovimentosDeEstoque.SalvaMovimento(Arg.Do<MovimentoDeEstoqueBO>(movimentos.Add));
            return (repositorio, lancamentos, movimentos);
        }

        /// <summary>
        /// A null debit or credit prints as nothing. For example, 100::600.00 reads as account 100
        /// credited with 600.
        /// </summary>
        static string Partidas(LancamentoContabilBO lancamento) => string.Join(" ", lancamento.Partidas.Select(p => $"{p.IdContaContabil}:{p.ValorDebito:0.00}:{p.ValorCredito:0.00}"));

        [Fact]
        public void AtivaCustosEAjustaCmvEEstoquesPelaProducao()
        {
            var (repositorio, lancamentos, movimentos) = Repositorio();
            var servico = new AtivacaoDeCustosService { Repositorio = repositorio };

            servico.AtivaCustos(9, 1, new AnoAgricolaBO { Id = 3 }, new CulturaBO { Id = 2 }, Custos,
                new[] { new MovimentoContabilDTO { AnoDeBalanco = 2026, ValorDebito = 500 } },
                new[] { new SumarioDeProducaoPorAnoDeBalancoDTO { AnoDeBalanco = 2026, Quantidade = 1000 } },
                Enumerable.Range(4, 3).Select(u => new SumarioDeVendasPorAnoDeBalancoDTO { AnoDeBalanco = 2026, Quantidade = 100, IdUnidadeDeNegocio = u }),
                Enumerable.Range(1, 3).Select(i => new SaldoEmEstoquePorAnoDeBalancoDTO { AnoDeBalanco = 2026, IdItem = 5, IdLocal = i, IdContaContabil = 500, Saldo = 100 }),
                new DateTime(2026, 1, 31));

            repositorio.AtivacoesDeCustos.Received(1).SalvaAtivacao(Arg.Is<AtivacaoDeCustosBO>(a => a.IdEmpresa == 1 && a.IdAnoAgricola == 3 && a.IdCultura == 2));
            // The 500 debit on 900 is reversed twice: once over the three sales units into CMV
            // 950, and once over the three stock places into account 500. 500/3 rounds to 166.67
            // twice, and the last share takes the remainder, 500 − 333.34 = 166.66, so each entry
            // balances.
            Assert.Equal(new[] { "100::600.00 101:100.00: 900:600.00: 900::100.00", "900::500.00 950:166.67: 950:166.67: 950:166.66:", "900::500.00 500:166.67: 500:166.67: 500:166.66:" }, lancamentos.Select(Partidas));
            Assert.Equal("ATIVAÇÃO DOS CUSTOS DE SOJA - 2025/2026", lancamentos[0].Historico);
            // With the year starting in month 7, balance year 2026 closes on 30 June 2026, and
            // both adjustments carry that date.
            Assert.All(lancamentos.Skip(1), l => Assert.Equal(new DateTime(2026, 6, 30), l.DataReferencia));
            // The stock movements mirror the stock-side partidas place by place, with the rounding
            // remainder again on place 3.
            Assert.Equal(new[] { "1:ENTRADA:166.67", "2:ENTRADA:166.67", "3:ENTRADA:166.66" }, movimentos.Select(m => $"{m.IdLocal}:{m.Natureza}:{m.Valor}"));
            repositorio.Received(1).SubmitChanges();
        }

        [Fact]
        public void AjusteNegativoDeCmvPoeOArredondamentoNoUltimoCredito()
        {
            var (repositorio, _, _) = Repositorio();
            var ativacao = new AtivacaoDeCustosBO { IdAnoAgricola = 3, IdCultura = 2, Repositorio = repositorio };

            var ajuste = ativacao.ContabilizaAjusteDeCmv(-100, Enumerable.Range(4, 3).Select(u => new SumarioDeVendasPorAnoDeBalancoDTO { Quantidade = 10, IdUnidadeDeNegocio = u }), DateTime.Today);

            // For a negative adjustment the sides swap. Account 900 is debited 100, and CMV is
            // credited 100/3 = 33.33 twice, with the last credit taking 100 − 66.66 = 33.34.
            // Valida must then accept the entry.
            Assert.Equal("900:100.00: 950::33.33 950::33.33 950::33.34", Partidas(ajuste));
            ajuste.Valida();

            Assert.Equal("2025/2026", ativacao.AnoAgricola.AnoFormatado);
            repositorio.AnosAgricolas.ConsultaAno(4).Returns(new AnoAgricolaBO { Id = 4 });
            repositorio.Culturas.Consulta(5).Returns(new CulturaBO { Id = 5 });
            var anos = CadastrosTests.LidoAoAvisar(ativacao, nameof(ativacao.AnoAgricola), () => ativacao.AnoAgricola.Id);
            var culturas = CadastrosTests.LidoAoAvisar(ativacao, nameof(ativacao.Cultura), () => ativacao.Cultura.Id);
            ativacao.IdAnoAgricola = 4;
            ativacao.IdCultura = 5;
            Assert.Equal(new object[] { 4, 2, 5 }, anos.Concat(culturas));
        }

        [Fact]
        public void SemProducaoOuSemDebitosSoAtivaOsCustos()
        {
            var (repositorio, lancamentos, movimentos) = Repositorio();
            var servico = new AtivacaoDeCustosService { Repositorio = repositorio };
            var vazio = new SaldoEmEstoquePorAnoDeBalancoDTO[0];

            // The first call has costs but no production, debits or sales. The second has
            // production but no costs or debits. Neither produces an adjustment.
            servico.AtivaCustos(9, 1, new AnoAgricolaBO { Id = 3 }, new CulturaBO { Id = 2 }, Custos, new MovimentoContabilDTO[0], new SumarioDeProducaoPorAnoDeBalancoDTO[0], new SumarioDeVendasPorAnoDeBalancoDTO[0], vazio, DateTime.Today);
            servico.AtivaCustos(9, 1, new AnoAgricolaBO { Id = 3 }, new CulturaBO { Id = 2 }, new CustoAAtivarDTO[0], new MovimentoContabilDTO[0],
                new[] { new SumarioDeProducaoPorAnoDeBalancoDTO { Quantidade = 1 } }, new SumarioDeVendasPorAnoDeBalancoDTO[0], vazio, DateTime.Today);

            // Exactly one entry is saved and one SubmitChanges is made per call, and no stock
            // movement is made.
            Assert.Equal(2, lancamentos.Count);
            Assert.Empty(movimentos);
            repositorio.Received(2).SubmitChanges();

            // Without a formation account the service must throw before it enumerates the
            // sequences, which are null in this call.
            repositorio.Culturas.Consulta(2).Returns(new CulturaBO { Nome = "MILHO" });
            Assert.Equal("Conta contábil de culturas em formação não atribuída para MILHO!",
                Assert.Throws<Exception>(() => servico.AtivaCustos(9, 1, new AnoAgricolaBO { Id = 3 }, new CulturaBO { Id = 2 }, Custos, null, null, null, null, DateTime.Today)).Message);
        }

        [Fact]
        public void AnoAgricolaAtualizaValidaEEncerra()
        {
            var repositorio = Substitute.For<IRepositorio>();
            repositorio.ParametrosDeSistema.ValorDeParametroAsInt("MES_INICIAL_DO_ANO_AGRICOLA").Returns(7);
            repositorio.ParametrosDeSistema.ValorDeParametro("FORMATO_ANO").Returns("aaaa/aaaa");
            var ano = new AnoAgricolaBO { Id = 3, Repositorio = repositorio };

            // With month 7 as the start, 2026/2027 runs from 1 July 2026 to 30 June 2027.
            ano.Atualiza(new AnoAgricolaDTO { AnoInicial = 2026, AnoFinal = 2027, AnoFormatado = "2026/2027", Ativo = true });
            Assert.Equal(new object[] { new DateTime(2026, 7, 1), new DateTime(2027, 6, 30) }, new object[] { ano.DataInicial, ano.DataFinal });
            // Starting in January moves the end to 31 December of the initial year.
            ano.AlteraMesInicial(1);
            Assert.Equal(new DateTime(2026, 12, 31), ano.DataFinal);
            Assert.Equal("Mês incorreto!", Assert.Throws<Exception>(() => ano.AlteraMesInicial(13)).Message);
            ano.Valida();

            // Both years fail together. 26 is not four digits, and 0 counts both as missing and as
            // not four digits, giving three lines in this order.
            ano.AnoFinal = 0;
            ano.AnoInicial = 26;
            Assert.Equal(new[] { "O ano deve possuir 4 dígitos!", "Ano final não informado!", "O ano final deve possuir 4 dígitos!" }, Linhas(Assert.Throws<Exception>(() => ano.Valida())));

            var movimentos = new List<MovimentoContabilDTO>
            {
                new MovimentoContabilDTO { IdConta = 30, CodigoReduzidoDaConta = 301, NomeDaConta = "VENDAS", ValorCredito = 1000 },
                new MovimentoContabilDTO { IdConta = 40, CodigoReduzidoDaConta = 401, NomeDaConta = "CUSTOS", ValorDebito = 700 },
            };
            // The profit account is found only through the CONTA_CONTABIL_LUCROS parameter, so
            // closing fails until that parameter is stubbed.
            Assert.Equal("Conta de lucros e prejuízos não definida!", Assert.Throws<Exception>(() => ano.CriaLancamentoDeEncerramento(1, movimentos)).Message);
            repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_LUCROS").Returns(new ContaContabilBO { Id = 50, CodigoReduzido = 501, Nome = "LUCROS" });

            var encerramento = ano.CriaLancamentoDeEncerramento(1, movimentos);

            // Each result account is closed on its opposite side: the 1000 revenue credit is
            // debited, and the 700 cost debit is credited. The profit account takes one
            // counter-partida per closed account.
            Assert.Equal(new[] { "301 - VENDAS:1000:", "401 - CUSTOS::700", "501 - LUCROS:700:", "501 - LUCROS::1000" },
                encerramento.Partidas.Select(p => $"{p.NomeDaContaContabil}:{p.ValorDebito}:{p.ValorCredito}"));
            // Valor is the sum of the debits, 1000 + 700 = 1700. The date matches the DataFinal
            // left by AlteraMesInicial(1).
            Assert.Equal(new object[] { 1700m, new DateTime(2026, 12, 31), "ENCERRAMENTO DO EXERCÍCIO 2026/2027", true }, new object[] { encerramento.Valor, encerramento.DataReferencia, encerramento.Historico, encerramento.IsTransferenciaDeSaldo });
        }

        /// <summary>
        /// Splits 100 as 60 to account 10 and 40 to account 11. Each call returns fresh objects, so
        /// updates never share DTO instances.
        /// </summary>
        static ApropriacaoDoBudgetDTO Apropriacao() => new ApropriacaoDoBudgetDTO
        {
            Origem = "OrdemDeCompra", IdOrigem = 8, Descricao = "Peças", Valor = 100,
            Itens = new List<ApropriacaoDoBudgetDTO.Item> { new ApropriacaoDoBudgetDTO.Item { Id = 1, IdApropriacao = 4, IdConta = 10, Percentagem = 60, Valor = 60 }, new ApropriacaoDoBudgetDTO.Item { Id = 2, IdApropriacao = 4, IdConta = 11, Percentagem = 40, Valor = 40 } }
        };

        [Fact]
        public void ApropriacaoDoBudgetMantemOsItensQueAcompanhamSuasMudancas()
        {
            var apropriacao = new ApropriacaoDoBudgetBO();
            apropriacao.Atualiza(Apropriacao());
            var primeiro = apropriacao.Itens[0];

            // Updating again from an equal DTO must keep the existing item instances rather than
            // rebuild them.
            apropriacao.Atualiza(Apropriacao());

            Assert.Same(primeiro, apropriacao.Itens[0]);
            Assert.Equal(new[] { "1:10:60", "2:11:40" }, apropriacao.Itens.Select(i => $"{i.Id}:{i.IdConta}:{i.Valor}"));
            var repositorio = Substitute.For<IRepositorio>();
            apropriacao.Id = 5;
            apropriacao.Repositorio = repositorio;
            // Both the id and the repository set on the parent reach every item. This includes the
            // item added here and the items loaded earlier, which came with IdApropriacao 4.
            apropriacao.IncluiItens(new[] { new ApropriacaoDoBudgetBO.Item() });
            apropriacao.Id = 6;
            Assert.All(apropriacao.Itens, i => Assert.Equal(6, i.IdApropriacao));
            Assert.Same(repositorio, primeiro.Repositorio);

            // Items with Id 0 replace the list, so the item added by IncluiItens is gone. Applying
            // the same DTO twice leaves two items, not four.
            var novos = Apropriacao();
            novos.Itens.ForEach(i => i.Id = 0);
            apropriacao.Atualiza(novos);
            apropriacao.Atualiza(novos);
            Assert.Equal(new[] { "0:10:60", "0:11:40" }, apropriacao.Itens.Select(i => $"{i.Id}:{i.IdConta}:{i.Valor}"));
        }

        [Fact]
        public void AutorizacaoDeLancamentoForaDoPrazo()
        {
            // Autoriza copies the user, the motive, the end of the reference period and the start
            // of the validity period. It takes the creator from its second argument and assigns a
            // non-empty Uid.
            var autorizacao = new AutorizacaoDeLancamentoForaDoPrazoBO { Id = 12 };
            autorizacao.Autoriza(new AutorizacaoDeLancamentoForaDoPrazoDTO
            {
                IdUsuario = 4, Motivo = "Fechamento",
                PeriodoDeReferencia = new PeriodoDTO { DataInicial = new DateTime(2026, 1, 1), DataFinal = new DateTime(2026, 1, 31) },
                PeriodoDeVigencia = new PeriodoDTO { DataInicial = new DateTime(2026, 3, 1), DataFinal = new DateTime(2026, 3, 5) }
            }, 9);

            Assert.Equal(new object[] { 4, 9, new DateTime(2026, 1, 31), new DateTime(2026, 3, 1), "Fechamento" },
                new object[] { autorizacao.IdUsuario, autorizacao.IdUsuarioCriador, autorizacao.DataDeReferenciaFinal, autorizacao.DataDeVigenciaInicial, autorizacao.Motivo });
            Assert.NotEqual(Guid.Empty, autorizacao.Uid);

            // Cancelling records the canceller and a timestamp. A second cancel throws and names
            // the authorisation id.
            autorizacao.Cancela(7);
            Assert.Equal(7, autorizacao.IdUsuarioCancelador);
            Assert.NotNull(autorizacao.DataEHoraDoCancelamento);
            Assert.Equal("A autorização 12 já está cancelada!", Assert.Throws<Exception>(() => autorizacao.Cancela(8)).Message);
        }
    }
}
