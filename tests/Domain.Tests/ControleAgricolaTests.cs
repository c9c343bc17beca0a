/*
 * Tests agricultural service orders through their life using an NSubstitute repository. The areas
 * covered are: updating from DTOs while keeping child objects, work records edited from the mobile
 * side, cancel/close/reopen rules, input withdrawals and returns priced from stock, fuel
 * consumption on a stock card, and accounting entries split by field area. Every fixture order has
 * fields of 30 and 70 ha, one input (item 5, 100 units), and machine 8. Amounts therefore split
 * 30/70, with the last share absorbing rounding. Errors are checked by their exact message text.
 */
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.ContabilidadeGerencial;
using Domain.ControleAgricola;
using Domain.Estoques;
using Domain.Financeiro;
using Domain.Imobilizado;
using Domain.interfaces;
using Domain.PlanejamentoAgricola;
using MobileDataTransfer.Events;
using NSubstitute;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Domain.Tests
{
    public class ControleAgricolaTests
    {
        /// <summary>
        /// Withdrawals in the fixtures are dated the day after this emission date, and cancellation
        /// may not fall before it.
        /// </summary>
        static readonly DateTime Emissao = new DateTime(2026, 3, 2);

        static string[] Linhas(Exception erro) => erro.Message.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Item and field lookups build their objects from the requested id: item 6 is named
        /// Herbicida 6, and field 3 gets cost centre 103 and plot T3. Every item sits in a group
        /// with stock account 10 and cost account 20.
        /// </summary>
        static IRepositorio Repositorio()
        {
            var repositorio = Substitute.For<IRepositorio>();
            repositorio.ItensDeEstoque.Consulta(Arg.Any<int>()).Returns(c => new ItemDeEstoqueBO
            {
                Id = c.Arg<int>(), Nome = "Herbicida " + c.Arg<int>(), IdUnidade = 3, Unidade = new UnidadeDeMedidaBO { Abreviatura = "L" },
                GrupoDeEstoque = new GrupoDeEstoqueBO { Nome = "Defensivos", IdContaContabil = 10, IdCustoDespesa = 20 }
            });
            repositorio.Lavouras.Consulta(Arg.Any<int>()).Returns(c => new LavouraBO
            {
                IdEmpresa = 1, IdCentroDeCusto = 100 + c.Arg<int>(), CentroDeCusto = new CentroDeCustoBO { IdUnidade = 7 }, Talhao = new TalhaoBO { Codigo = "T" + c.Arg<int>() }
            });
            repositorio.Culturas.Consulta(2).Returns(new CulturaBO { Nome = "SOJA" });
            repositorio.OperacoesAgricolas.Consulta(Arg.Any<int>()).Returns(new OperacaoAgricolaBO { Nome = "PULVERIZAÇÃO" });
            repositorio.AnosAgricolas.ConsultaAno(Arg.Any<int>()).Returns(new AnoAgricolaBO { AnoFormatado = "2026/2027" });
            repositorio.Usuarios.ConsultaUsuarioDaSessao().Returns(new UsuarioBO { Id = 9 });
            repositorio.Operadores.ConsultaOperador(3).Returns(new OperadorBO { Nome = "João" });
            repositorio.LocaisDeArmazenagem.ConsultaLocal(Arg.Any<int>()).Returns(c => new LocalDeArmazenagemBO { Id = c.Arg<int>(), IdEmpresa = 1 });
            // The withdrawal tolerance parameter is stubbed at 10 for the over-balance checks.
            repositorio.ParametrosDeSistema.ValorDeParametroAsDecimal("PERCENTAGEM_TOLERANCIA_RETIRADAS_ESTOQUE").Returns(10);
            return repositorio;
        }

        /// <summary>
        /// Areas 30 + 70 give the 100 ha total. At 10 per ha, the third-party service comes to
        /// 1000.
        /// </summary>
        static OrdemDeServicoDTO OrdemDTO() => new OrdemDeServicoDTO
        {
            Id = 50, DataDeEmissao = Emissao, IdCultura = 2, IdContratoDeServico = 5, Situacao = "Em Aberto", ValorPorHa = 10, Safra = "VERÃO",
            Lavouras = new List<OrdemDeServicoDTO.Lavoura> { new OrdemDeServicoDTO.Lavoura { Id = 1, IdLavoura = 1, Area = 30 }, new OrdemDeServicoDTO.Lavoura { Id = 2, IdLavoura = 2, Area = 70 } },
            Insumos = new List<OrdemDeServicoDTO.Insumo> { new OrdemDeServicoDTO.Insumo { Id = 1, IdItemDeEstoque = 5, QuantidadeTotal = 100 } },
            Maquinas = new List<OrdemDeServicoDTO.Maquina> { new OrdemDeServicoDTO.Maquina { Id = 1, IdItemDeImobilizado = 8 } },
            Operadores = new List<OrdemDeServicoDTO.Operador> { new OrdemDeServicoDTO.Operador { Id = 1, IdOperador = 3 } },
        };

        static OrdemDeServicoBO Ordem(IRepositorio repositorio)
        {
            var ordem = new OrdemDeServicoBO { Repositorio = repositorio };
            // The user id 9 passed here becomes the order's IdUsuario.
            ordem.Atualiza(OrdemDTO(), 9);
            return ordem;
        }

        /// <summary>
        /// Every record uses machine 8 and fuel item 7 with 50 units of fuel. The termino and horas
        /// arguments drive the closing rules.
        /// </summary>
        static OrdemDeServicoBO.Apontamento Apontamento(int id, DateTime? termino, decimal? horas)
        {
            var apontamento = new OrdemDeServicoBO.Apontamento { Id = id };
            apontamento.Atualiza(new ApontamentoDeOrdemDeServicoDTO { DataEHoraTermino = termino, HorasTrabalhadas = horas, IdMaquina = 8, IdCombustivel = 7, QuantidadeDeCombustivel = 50 });
            return apontamento;
        }

        [Fact]
        public void OrdemAtualizaMantendoLavourasInsumosMaquinasEOperadores()
        {
            var ordem = Ordem(Repositorio());
            var lavoura = ordem.Lavouras[0];
            var maquina = ordem.Maquinas[0];

            // A second update with the same DTO must keep the existing child instances rather than
            // rebuild them.
            ordem.Atualiza(OrdemDTO(), 9);

            Assert.Equal(new object[] { 50, 100m, 100m, 9, "T1,T2" }, new object[] { ordem.Id, ordem.AreaTotal, ordem.Area, ordem.IdUsuario, ordem.CodigosDosTalhoes });
            Assert.Same(lavoura, ordem.Lavouras[0]);
            Assert.Same(maquina, ordem.Maquinas[0]);
            Assert.Equal(new[] { 5 }, ordem.IdsItensDeEstoque);
            Assert.Equal("Herbicida 5", ordem.Insumos[0].ItemDeEstoque.Nome);
            var outra = OrdemDTO();
            // Changing a child's referenced ids updates that child in place. The kept field object
            // now resolves field 3 (cost centre 103), and the input resolves item 6.
            outra.Lavouras[0].IdLavoura = 3;
            outra.Insumos[0].IdItemDeEstoque = 6;
            ordem.Atualiza(outra, 9);
            Assert.Equal(new object[] { 103, "Herbicida 6" }, new object[] { lavoura.Lavoura.IdCentroDeCusto, ordem.Insumos[0].ItemDeEstoque.Nome });
            // The order id is pushed down to the order's fields and operators.
            ordem.Id = 51;
            Assert.All(ordem.Lavouras, l => Assert.Equal(51, l.IdOrdemDeServico));
            Assert.Equal(51, ordem.Operadores[0].IdOrdemDeServico);
        }

        [Fact]
        public void ApontamentosSaoIncluidosAtualizadosEExcluidos()
        {
            var ordem = Ordem(Repositorio());
            ordem.AdicionaApontamentos(new[] { Apontamento(1, null, null), Apontamento(2, null, null) });
            // The mobile event overwrites the record as a whole: the fuel quantity, which the
            // event does not carry, comes back null. The order id is taken from IdOrdem.
            ordem.Apontamentos[1].Atualiza(new ApontamentoDeOrdemDeServicoAtualizado { IdOrdem = 50, HorasTrabalhadas = 4, Observacoes = "pelo celular" });

            Assert.Equal(new object[] { 50, 4m, "pelo celular", null }, new object[] { ordem.Apontamentos[1].IdOrdemDeServico, ordem.Apontamentos[1].HorasTrabalhadas, ordem.Apontamentos[1].Observacoes, ordem.Apontamentos[1].QuantidadeDeCombustivel });
            // Removal is all or nothing. The call with unknown id 3 leaves record 1 in place,
            // which is why the next call can still remove it.
            Assert.Equal("Apontamento(s) não econtrado(s)!", Assert.Throws<Exception>(() => ordem.ExcluiApontamentos(new[] { 1, 3 })).Message);
            ordem.ExcluiApontamentos(new[] { 1 });
            Assert.Equal(new[] { 2 }, ordem.Apontamentos.Select(a => a.Id));
        }

        [Fact]
        public void ApontamentoValidaOHorimetroPeloHistorico()
        {
            var repositorio = Repositorio();
            // A meter reading becomes mandatory. The last known reading for machine 8 is 1200 on
            // the emission date.
            repositorio.ParametrosDeSistema.ValorDeParametroAsBool("HORIMETRO_OBRIGATORIO_ABASTECIMENTOS").Returns(true);
            var historico = new Frota.HistoricoDeHorimetroOdometroBO();
            historico.Leituras.Add(new Frota.HistoricoDeHorimetroOdometroBO.Leitura { Data = Emissao, Valor = 1200 });
            repositorio.HistoricosDeHorimetrosOdometros.ConsultaHistorico(8).Returns(historico);
            var apontamento = Apontamento(1, Emissao.AddDays(1), 5);
            apontamento.Repositorio = repositorio;

            Assert.Equal(new[] { "Leitura do horímetro/odômetro não informada!" }, Linhas(Assert.Throws<Exception>(() => apontamento.Valida())));
            apontamento.HorimetroFinal = 1100;
            // 1100 is below the 1200 recorded on 02/03/2026, so validation rejects it. 1250 then
            // passes.
            Assert.StartsWith("Leitura inferior à de 02/03/2026", Assert.Throws<Exception>(() => apontamento.Valida()).Message);
            apontamento.HorimetroFinal = 1250;
            apontamento.Valida();
        }

        [Fact]
        public void CancelaEncerraEReabreNasSituacoesPermitidas()
        {
            var repositorio = Repositorio();
            var ordem = Ordem(repositorio);

            // A missing date and a missing motive are reported together, one per line.
            Assert.Equal(new[] { "Data não informada!", "Motivo não informado!" }, Linhas(Assert.Throws<Exception>(() => ordem.Cancela(new CancelamentoDeOrdemDeServicoDTO()))));
            Assert.Equal(new[] { "Data de cancelamento inferior à data de emissão da OS!" }, Linhas(Assert.Throws<Exception>(() => ordem.Cancela(new CancelamentoDeOrdemDeServicoDTO { Data = Emissao.AddDays(-1), Motivo = "x" }))));
            Assert.Equal(new[] { "Data de cancelamento está no futuro!" }, Linhas(Assert.Throws<Exception>(() => ordem.Cancela(new CancelamentoDeOrdemDeServicoDTO { Data = DateTime.Today.AddDays(1), Motivo = "x" }))));
            // 10 units withdrawn block cancelling. Once 10 are returned the net is zero, and
            // cancelling succeeds.
            ordem.Insumos[0].QuantidadeRetirada = 10;
            var cancelamento = new CancelamentoDeOrdemDeServicoDTO { Data = Emissao, Motivo = "Chuva" };
            Assert.Equal("A OS possui retiradas!", Assert.Throws<Exception>(() => ordem.Cancela(cancelamento)).Message);
            ordem.Insumos[0].QuantidadeDevolvida = 10;
            ordem.Cancela(cancelamento);
            Assert.Equal(new object[] { "Cancelada", Emissao, "Chuva" }, new object[] { ordem.Situacao, ordem.DataCancelamento, ordem.MotivoCancelamento });
            Assert.Equal("A ordem já está cancelada!", Assert.Throws<Exception>(() => ordem.Cancela(cancelamento)).Message);
            Assert.Equal("Operação não permitida para ordem cancelada!", Assert.Throws<Exception>(() => ordem.Encerra()).Message);
            // Undoing the cancellation restores Em Aberto and clears the motive.
            ordem.DesfazCancelamento(null);
            Assert.Equal(new object[] { "Em Aberto", null }, new object[] { ordem.Situacao, ordem.MotivoCancelamento });
            Assert.Equal("Ordem não cancelada!", Assert.Throws<Exception>(() => ordem.DesfazCancelamento(null)).Message);

            Assert.Equal("A ordem não possui apontamento(s)!", Assert.Throws<Exception>(() => ordem.Encerra()).Message);
            ordem.AdicionaApontamento(Apontamento(1, null, 3));
            Assert.Equal("A ordem não possui apontamento com informação da data de término!", Assert.Throws<Exception>(() => ordem.Encerra()).Message);
            // Closing needs a record with an end date and one with hours. 0 hours counts as none,
            // so Encerra only passes once the dated record gets 6.
            ordem.AdicionaApontamento(Apontamento(2, Emissao, 0));
            ordem.Apontamentos[0].HorasTrabalhadas = null;
            Assert.Equal("A ordem não possui apontamento com informação de horas trabalhadas!", Assert.Throws<Exception>(() => ordem.Encerra()).Message);
            ordem.Apontamentos[1].HorasTrabalhadas = 6;
            ordem.Encerra();
            Assert.Equal("A ordem já está encerrada!", Assert.Throws<Exception>(() => ordem.Encerra()).Message);

            // A linked payment authorisation blocks reopening. Once it is cleared the order
            // reopens, and a second reopen fails because the order is already open.
            ordem.IdAutorizacaoDePagamento = 3;
            Assert.Equal("Ordem com pagamento já autorizado!", Assert.Throws<Exception>(() => ordem.Reabre()).Message);
            ordem.IdAutorizacaoDePagamento = null;
            ordem.Reabre();
            Assert.Equal("Operação não permitida para ordem em aberto!", Assert.Throws<Exception>(() => ordem.Reabre()).Message);
        }

        /// <summary>
        /// Movements default to the day after emission, at store 6, for a single item.
        /// </summary>
        static MovimentacaoDeInsumosDTO Movimentacao(decimal quantidade, int idItem = 5) => new MovimentacaoDeInsumosDTO
        {
            Data = Emissao.AddDays(1), IdLocalDeArmazenagem = 6,
            Itens = new List<MovimentacaoDeInsumosDTO.Item> { new MovimentacaoDeInsumosDTO.Item { IdItem = idItem, NomeDoItem = "Herbicida", AbreviaturaDaUnidade = "L", Quantidade = quantidade } }
        };

        [Fact]
        public void RetiradasBaixamOEstoquePeloCustoDoSaldo()
        {
            var repositorio = Repositorio();
            // Withdrawals are priced at the balance's average cost: 30 × 10.005 = 300.15, and 100
            // × 10.005 = 1000.50.
            var saldo = new SaldoDeEstoqueDTO { IdItem = 5, Quantidade = 200, Valor = 2001, CustoMedio = 10.005m };
            repositorio.SaldosDeEstoque.ListaSaldosAtuaisDoLocal(6, Arg.Any<IEnumerable<int>>()).Returns(new List<SaldoDeEstoqueDTO> { saldo });
            repositorio.SaldosDeEstoque.ConsultaSaldoAtual(6, 5, null).Returns(saldo);
            var ordem = Ordem(repositorio);

            var saida = Assert.Single(ordem.BaixaEstoques(Movimentacao(30)));
            // The history upper-cases the item name from the repository. Error messages instead
            // use the DTO's NomeDoItem.
            Assert.Equal(new object[] { "SAIDA", 30m, 300.15m, 6, 9, 50, "APLICAÇÃO DE HERBICIDA 5 EM SOJA TALHÃO T1,T2" },
                new object[] { saida.Natureza, saida.Quantidade, saida.Valor, saida.IdLocal, saida.IdUsuario, saida.IdOrigem, saida.Historico });
            Assert.Equal(1000.50m, ordem.BaixaEstoque(new RetiradaDeInsumoIncluida { DataReferencia = Emissao, IdLocalDeArmazenagem = 6, IdItemDeEstoque = 5, Quantidade = 100 }).Valor);

            // 111 exceeds what the order allows for the item, even with the tolerance stubbed at
            // 10.
            Assert.Equal("A quantidade de Herbicida está acima do saldo da ordem!", Assert.Throws<Exception>(() => ordem.BaixaEstoques(Movimentacao(111))).Message);
            Assert.Equal("O insumo 4 não consta na ordem de serviço!", Assert.Throws<Exception>(() => ordem.BaixaEstoques(Movimentacao(1, 4))).Message);
            var antesDaEmissao = Movimentacao(1);
            antesDaEmissao.Data = Emissao.AddDays(-1);
            // A withdrawal dated before the order's emission is rejected.
            Assert.Equal("Data da retirada inferior à data de emissão da ordem de serviço!", Assert.Throws<Exception>(() => ordem.BaixaEstoques(antesDaEmissao)).Message);
        }

        [Fact]
        public void DevolucoesVoltamAoEstoquePeloCustoDaRetirada()
        {
            var repositorio = Repositorio();
            var ordem = Ordem(repositorio);
            // The order's own movements leave 20 units out (30 taken, 10 returned) at 10 each.
            repositorio.MovimentosDeEstoque.Lista("Ordem de serviço", 50).Returns(new List<MovimentoDeEstoqueBO>
            {
                new MovimentoDeEstoqueBO { IdItem = 5, Natureza = "SAIDA", Quantidade = 30, Valor = 300 },
                new MovimentoDeEstoqueBO { IdItem = 5, Natureza = "ENTRADA", Quantidade = 10, Valor = 100 },
            });

            // Returns are priced at 10 per unit: 4 units give 40, and 1.5 units give 15.
            var entrada = Assert.Single(ordem.DevolveEstoques(Movimentacao(4)));
            Assert.Equal(new object[] { "ENTRADA", 4m, 40m, 10m, 6 }, new object[] { entrada.Natureza, entrada.Quantidade, entrada.Valor, entrada.CustoMedio, entrada.IdLocal });
            Assert.Equal(15m, ordem.DevolveEstoque(new DevolucaoDeInsumoIncluida { DataReferencia = Emissao, IdLocalDeArmazenagem = 6, IdItemDeEstoque = 5, Quantidade = 1.5m }).Valor);
            // 21 exceeds the 20 still out. The batch path names the item in its message; the
            // single-event path does not.
            Assert.Equal("Devolução do material Herbicida excede a quantidade retirada!", Assert.Throws<Exception>(() => ordem.DevolveEstoques(Movimentacao(21))).Message);
            Assert.Equal("Devolução do material excede a quantidade retirada!",
                Assert.Throws<Exception>(() => ordem.DevolveEstoque(new DevolucaoDeInsumoIncluida { DataReferencia = Emissao, IdLocalDeArmazenagem = 6, IdItemDeEstoque = 5, Quantidade = 21 })).Message);

            // With no withdrawals recorded, even 4 units cannot be returned.
            repositorio.MovimentosDeEstoque.Lista("Ordem de serviço", 50).Returns(new List<MovimentoDeEstoqueBO>());
            Assert.Equal("Devolução do material Herbicida excede a quantidade retirada!", Assert.Throws<Exception>(() => ordem.DevolveEstoques(Movimentacao(4))).Message);
        }

        [Fact]
        public void CombustivelDoApontamentoEntraNaFichaDeEstoque()
        {
            var repositorio = Repositorio();
            repositorio.ItensDoImobilizado.Consulta(8).Returns(new ItemDeImobilizadoBO { Descricao = "TRATOR" });
            var ordem = Ordem(repositorio);
            var apontamento = Apontamento(3, Emissao.AddHours(30), 5);
            ordem.AdicionaApontamento(apontamento);
            // The card starts with 100 units worth 500, i.e. 5 each, so the record's 50 units of
            // fuel leave at 250.
            var ficha = new FichaDeEstoqueBO { IdItemDeEstoque = 7, QuantidadeInicial = 100, ValorInicial = 500, Itens = new List<FichaDeEstoqueBO.Item>(), Repositorio = repositorio };

            // The method returns an empty sequence while appending the exit to the card itself.
            Assert.Empty(apontamento.BaixaEstoqueDeCombustivel(ficha));

            var saida = Assert.Single(ficha.Itens);
            // The exit is dated on the day of the record's end (30 hours after emission), with the
            // time of day dropped.
            Assert.Equal(new object[] { "Apontamento de OS", 3, 50m, 250m, Emissao.AddDays(1), "ABASTECIMENTO DE TRATOR CFME OS 50", 9 },
                new object[] { saida.Origem, saida.IdOrigem, saida.QuantidadeMovimento, saida.ValorMovimento, saida.DataReferencia, saida.Historico, saida.IdUsuario });
        }

        /// <summary>
        /// Null debits and credits count as zero. Both sides must add up to the given value.
        /// </summary>
        static void Equilibrado(LancamentoContabilBO lancamento, decimal valor)
        {
            Assert.Equal(valor, lancamento.Partidas.Sum(p => p.ValorDebito ?? 0));
            Assert.Equal(valor, lancamento.Partidas.Sum(p => p.ValorCredito ?? 0));
        }

        [Fact]
        public void RetiradasEDevolucoesSaoContabilizadasPorLavoura()
        {
            var repositorio = Repositorio();
            var ordem = Ordem(repositorio);
            var baixa = new MovimentoDeEstoqueBO { Id = 70, IdItem = 5, IdLocal = 6, Quantidade = 30, Valor = 100.01m, Repositorio = repositorio };

            var lancamento = Assert.Single(ordem.ContabilizaRetiradasDeEstoque(Movimentacao(30), new[] { baixa }));
            Equilibrado(lancamento, 100.01m);
            // 100.01 is split by area. 30% gives 30.003, rounded to 30.00, and the last field
            // takes 100.01 − 30.00 = 70.01. Cost account 20 is debited per cost centre, and stock
            // account 10 is credited once.
            Assert.Equal(new[] { "20:101:30.00", "20:102:70.01", "10::" }, lancamento.Partidas.Select(p => $"{p.IdContaContabil}:{p.IdCentroDeCustos}:{p.ValorDebito}"));
            Assert.Equal(new object[] { "MovimentoDeEstoque", 70, "OS 50" }, new object[] { lancamento.Origem, lancamento.IdOrigem, lancamento.NumeroDocumento });
            // IdOrigem follows the movement's Id after the entry is built, so the entry reads it
            // from the movement.
            baixa.Id = 71;
            Assert.Equal(71, lancamento.IdOrigem);

            lancamento = ordem.ContabilizaRetiradaDeEstoque(baixa);
            Equilibrado(lancamento, 100.01m);
            // This single-movement path writes quantity, unit abbreviation and the item name as
            // stored into the history.
            Assert.Equal("APLICAÇÃO DE 30 L DE Herbicida 5 EM SOJA TALHÃO T1,T2", lancamento.Historico);

            var devolucao = Assert.Single(ordem.ContabilizaDevolucaoDeEstoque(Movimentacao(30), new[] { baixa }));
            Equilibrado(devolucao, 100.01m);
            // A return reverses the withdrawal: account 20 is credited per field, and account 10
            // is debited.
            Assert.Equal(new[] { "20:30.00", "20:70.01", "10:" }, devolucao.Partidas.Select(p => $"{p.IdContaContabil}:{p.ValorCredito}"));
            Equilibrado(ordem.ContabilizaDevolucaoDeEstoque(baixa), 100.01m);

            // A withdrawal without a matching stock exit fails. So do an order with no field area
            // and an item group with no cost account.
            Assert.Equal("Baixa de estoque de Herbicida 5 não encontrada!", Assert.Throws<Exception>(() => ordem.ContabilizaRetiradasDeEstoque(Movimentacao(30), new MovimentoDeEstoqueBO[0])).Message);
            var semLavouras = new OrdemDeServicoBO { Repositorio = repositorio };
            Assert.Equal("Área total das lavouras igual a zero!", Assert.Throws<Exception>(() => semLavouras.ContabilizaDevolucaoDeEstoque(baixa)).Message);
            repositorio.ItensDeEstoque.Consulta(9).Returns(new ItemDeEstoqueBO { GrupoDeEstoque = new GrupoDeEstoqueBO() });
            Assert.Equal("Conta de custos não parametrizada!", Assert.Throws<Exception>(() => ordem.ContabilizaRetiradaDeEstoque(new MovimentoDeEstoqueBO { IdItem = 9, Repositorio = repositorio })).Message);
        }

        [Fact]
        public void ServicoDeTerceiroEConsumoDeCombustivelSaoContabilizados()
        {
            var repositorio = Repositorio();
            repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_SERVICOS_DE_TERCEIROS").Returns(new ContaContabilBO { Id = 400 });
            repositorio.ContratosDeServicosAgricolas.Consulta(5).Returns(new ContratoDeServicoAgricolaBO { IdFornecedor = 44 });
            repositorio.ClientesFornecedores.Consulta(44).Returns(new ClienteFornecedorBO { IdContaFornecedor = 300 });
            repositorio.ItensDoImobilizado.Consulta(8).Returns(new ItemDeImobilizadoBO { Descricao = "TRATOR" });
            var ordem = Ordem(repositorio);
            // Lookups of order 50 return this same instance.
            repositorio.OrdensDeServicos.ConsultaOrdem(50).Returns(ordem);
            ordem.AdicionaApontamento(Apontamento(3, Emissao.AddDays(4), 5));

            var servico = ordem.ContabilizaServicoDeTerceiro();
            Equilibrado(servico, 1000);
            // At 10 per ha, 300 and 700 are debited to account 400 per field, and 1000 is credited
            // to the supplier's account 300.
            Assert.Equal(new[] { "400:300:", "400:700:", "300::1000" }, servico.Partidas.Select(p => $"{p.IdContaContabil}:{p.ValorDebito}:{p.ValorCredito}"));
            // The supplier id sits on the credit partida. The entry takes the record's end date,
            // and its history combines the operation, crop, formatted year and harvest.
            Assert.Equal(new object[] { 44, Emissao.AddDays(4), "SERVIÇOS DE PULVERIZAÇÃO - SOJA SAFRA 2026/2027 VERÃO" }, new object[] { servico.Partidas[2].IdClienteFornecedor, servico.DataReferencia, servico.Historico });

            // A fuel cost of 250.01 credits stock account 10 and debits account 20 in two parts:
            // 75.00 (30% of 250.01 is 75.003) and the remainder, 175.01.
            var consumo = ordem.Apontamentos[0].ContabilizaConsumoDeCombustivel(250.01m);
            Equilibrado(consumo, 250.01m);
            Assert.Equal(new[] { "10::250.01", "20:75.00:", "20:175.01:" }, consumo.Partidas.Select(p => $"{p.IdContaContabil}:{p.ValorDebito}:{p.ValorCredito}"));
            Assert.Equal("Apontamento de OS", consumo.Origem);

            // Without the parameterised service account, the entry cannot be built.
            repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_SERVICOS_DE_TERCEIROS").Returns((ContaContabilBO)null);
            Assert.Equal("Conta para débito de serviços de terceiros não encontrada!", Assert.Throws<Exception>(() => ordem.ContabilizaServicoDeTerceiro()).Message);
        }

        [Fact]
        public void ContratoDeServicoAgricolaConsultaOFornecedor()
        {
            var repositorio = Substitute.For<IRepositorio>();
            var fornecedor = new ClienteFornecedorBO { Nome = "Aviação Agrícola" };
            repositorio.ClientesFornecedores.Consulta(44).Returns(fornecedor);
            var operacoes = new List<ContratoDeServicoAgricolaBO.OperacaoContratada> { new ContratoDeServicoAgricolaBO.OperacaoContratada { IdOperacao = 1, IdCultura = 2, Valor = 80 } };
            var contrato = new ContratoDeServicoAgricolaBO { IdFornecedor = 44, Repositorio = repositorio, OperacoesContratadas = operacoes };

            // Fornecedor is loaded by IdFornecedor and receives the contract's repository.
            Assert.Same(fornecedor, contrato.Fornecedor);
            Assert.Same(repositorio, fornecedor.Repositorio);
            Assert.Same(operacoes, contrato.OperacoesContratadas);
            // Changing IdFornecedor announces Fornecedor before IdFornecedor.
            var nomes = CadastrosTests.Escuta(contrato);
            contrato.IdFornecedor = 45;
            Assert.Equal(new[] { "Fornecedor", "IdFornecedor" }, nomes);
            // An id the repository does not know makes the getter throw. Known id 46 then
            // resolves, so the failed lookup is not kept.
            Assert.Equal("Fornecedor 45 não encontrado!", Assert.Throws<Exception>(() => contrato.Fornecedor).Message);
            var outro = new ClienteFornecedorBO { Nome = "Pulverizadora" };
            repositorio.ClientesFornecedores.Consulta(46).Returns(outro);
            contrato.IdFornecedor = 46;
            Assert.Same(outro, contrato.Fornecedor);
            // A read made on the change notice already sees supplier 44.
            var lidos = CadastrosTests.LidoAoAvisar(contrato, nameof(contrato.Fornecedor), () => contrato.Fornecedor);
            contrato.IdFornecedor = 44;
            Assert.Same(fornecedor, Assert.Single(lidos));
        }
    }
}
