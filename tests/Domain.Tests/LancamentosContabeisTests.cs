/*
 * Tests LancamentoContabilFactory, which builds double-entry accounting entries from many sources.
 * These include payable and receivable titles, advance billing, allotments, stock and feed
 * movements, service orders and grain tickets. They also cover exchange variation, write-offs of
 * interest provisions, material withdrawals and returns, and input application records. Each test
 * feeds plain DTOs, entities or substitute repositories into one Cria overload. It then compares
 * the entry's partidas in the compact text form that Partidas produces, and checks headers and ids
 * where they matter.
 */
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.ControleAgricola;
using Domain.entity;
using Domain.Estoques;
using Domain.Financeiro;
using Domain.interfaces;
using NSubstitute;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Domain.Tests
{
    public class LancamentosContabeisTests
    {
        static readonly LancamentoContabilFactory Fabrica = new LancamentoContabilFactory();
        static readonly DateTime Dia = new DateTime(2026, 5, 4);

        /// <summary>
        /// First asserts that the debit sum equals the credit sum, with null counted as zero. It
        /// then renders each partida as account:debit:credit, to two decimals, with a blank side
        /// left empty. Every string comparison through this helper therefore also proves the entry
        /// balances.
        /// </summary>
        static string Partidas(LancamentoContabilBO lancamento)
        {
            Assert.Equal(lancamento.Partidas.Sum(p => p.ValorDebito ?? 0), lancamento.Partidas.Sum(p => p.ValorCredito ?? 0));
            return string.Join(" ", lancamento.Partidas.Select(p => $"{p.IdContaContabil}:{p.ValorDebito:0.00}:{p.ValorCredito:0.00}"));
        }

        /// <summary>
        /// A template entry whose history ends in a date, which the title overloads swap for the
        /// title's due date. The template carries a TimeStamp that the factory does not copy.
        /// </summary>
        static LancamentoContabilDTO Modelo()
        {
            var modelo = new LancamentoContabilDTO { Historico = "COMPRA DE ADUBO VENCIMENTO 10/01/2026", Origem = "ContaAPagar", IdEmpresa = 1, TimeStamp = new byte[] { 1 } };
            modelo.Partidas.Add(new LancamentoContabilDTO.Partida { IdContaContabil = 10, ValorDebito = 80 });
            modelo.Partidas.Add(new LancamentoContabilDTO.Partida { IdContaContabil = 20, ValorCredito = 80, IdClienteFornecedor = 4 });
            return modelo;
        }

        [Fact]
        public void TitulosTomamOModeloComOVencimentoDoTitulo()
        {
            // The history date becomes the due date 01/06/2026, and DataReferencia is the issue
            // date. IdOrigem is the title Id, Valor is the principal, and TimeStamp comes out
            // null. The template's partidas are kept as they are.
            var pagar = Fabrica.Cria(Modelo(), new ContaAPagar { Id = 7, DataEmissao = Dia, DataVencimento = new DateTime(2026, 6, 1), ValorPrincipal = 80 });
            Assert.Equal(new object[] { "COMPRA DE ADUBO VENCIMENTO 01/06/2026", (DateTime?)Dia, 7, 80m, null, 1 },
                new object[] { pagar.Historico, pagar.DataReferencia, pagar.IdOrigem, pagar.Valor, pagar.TimeStamp, pagar.IdEmpresa });
            Assert.Equal("10:80.00: 20::80.00", Partidas(pagar));

            var receber = Fabrica.Cria(Modelo(), new ContaAReceber { Id = 8, DataEmissao = Dia, DataVencimento = new DateTime(2026, 7, 2), ValorPrincipal = 80 });
            Assert.Equal(new object[] { "COMPRA DE ADUBO VENCIMENTO 02/07/2026", 8 }, new object[] { receber.Historico, receber.IdOrigem });
        }

        [Fact]
        public void FaturamentoAntecipadoERateios()
        {
            // Only the advance-billing balance of 200 is offset, not ValorTotal 500. The debit
            // goes to account 30 and carries sacado 9, and the credit goes to revenue account 40.
            var compensacao = Fabrica.Cria(new FaturavelDTO { Id = 3, ValorTotal = 500, SaldoFaturamentoAntecipado = 200, IdSacado = 9, IdContaDeReceita = 40 }, 2, 30);
            Assert.Equal("30:200.00: 40::200.00", Partidas(compensacao));
            Assert.Equal(9, compensacao.Partidas[0].IdClienteFornecedor);

            var porContrato = Fabrica.Cria(new RateioPorContratoDTO
            {
                DataDeReferencia = Dia, ContaDeOrigem = new ContaContabilDTO { Id = 50 }, ValorARatear = 100,
                Contratos = new List<RateioPorContratoDTO.Contrato> { new RateioPorContratoDTO.Contrato { IdContrato = 1, Valor = 60 }, new RateioPorContratoDTO.Contrato { IdContrato = 2 }, new RateioPorContratoDTO.Contrato { IdContrato = 3, Valor = 40 } }
            });
            // Origin 50 is credited the full 100. Each contract with a value gets a debit, so
            // contract 2, with no Valor, produces no partida. The credit has no IdVinculo, and the
            // debits carry contract ids 1 and 3.
            Assert.Equal("50::100.00 50:60.00: 50:40.00:", Partidas(porContrato));
            Assert.Equal(new int?[] { null, 1, 3 }, porContrato.Partidas.Select(p => p.IdVinculo));

            var rateio = new RateioDTO
            {
                DataDeReferencia = Dia, IdCentroDeCustos = 5,
                Destinos = new List<RateioDTO.Destino>
                {
                    new RateioDTO.Destino { TipoDeDestino = 1, IdDestino = 6, Percentagem = 33.33m },
                    new RateioDTO.Destino { TipoDeDestino = 2, IdDestino = 7, Percentagem = 33.33m },
                    new RateioDTO.Destino { TipoDeDestino = 1, IdDestino = 8, Percentagem = 33.34m },
                }
            };
            // Each share is 10 × 33.33% = 3.333, rounded to 3.33, and the last is 10 × 33.34% =
            // 3.334, rounded to 3.34. Together they make exactly the 10.00 credited to origin
            // account 50.
            var porOrigem = Fabrica.Cria(rateio, new RateioDTO.Origem { IdContaContabil = 50, ValorARatear = 10 });
            Assert.Equal("50::10.00 50:3.33: 50:3.33: 50:3.34:", Partidas(porOrigem));
            // Type 1 destinations set IdCentroDeCustos to their IdDestino. The type 2 destination
            // leaves it null and is tagged as a service contract link instead.
            Assert.Equal(new object[] { 6, null, 8 }, porOrigem.Partidas.Skip(1).Select(p => (object)p.IdCentroDeCustos));
            Assert.Equal("Contrato de serviços", porOrigem.Partidas[2].TipoDeVinculo);
        }

        /// <summary>
        /// Item 5's group "Rações" has stock account 10 and cost account 20, and location 6 is in
        /// company 1.
        /// </summary>
        static IRepositorio Repositorio()
        {
            var repositorio = Substitute.For<IRepositorio>();
            repositorio.ItensDeEstoque.Consulta(5).Returns(new ItemDeEstoqueBO { GrupoDeEstoque = new GrupoDeEstoqueBO { Nome = "Rações", IdContaContabil = 10, IdCustoDespesa = 20 } });
            repositorio.LocaisDeArmazenagem.ConsultaLocal(6).Returns(new LocalDeArmazenagemBO { IdEmpresa = 1 });
            return repositorio;
        }

        [Fact]
        public void EstoquesOrdemDeServicoERacoes()
        {
            var grupo = new GrupoDeEstoqueDTO { IdContaContabil = 10 };
            // The SAIDA movement credits the raw material group's account 10 by 90. Each ENTRADA
            // debits its own item group's account, 11 and 12. The history comes from the exit
            // movement, the only one with a Historico.
            var beneficiamento = Fabrica.Cria(
                new BeneficiamentoDTO { Id = 4, Data = Dia, MateriaPrima = new ItemDeEstoqueDTO { Grupo = grupo }, LocalDeArmazenagemDaMateriaPrima = new LocalDeArmazenagemDTO { IdEmpresa = 1 } },
                new[]
                {
                    new MovimentoDeEstoqueDTO { Natureza = "SAIDA", Valor = 90, Historico = "BENEFICIAMENTO" },
                    new MovimentoDeEstoqueDTO { Natureza = "ENTRADA", Valor = 60, ItemDeEstoque = new ItemDeEstoqueDTO { Grupo = new GrupoDeEstoqueDTO { IdContaContabil = 11 } } },
                    new MovimentoDeEstoqueDTO { Natureza = "ENTRADA", Valor = 30, ItemDeEstoque = new ItemDeEstoqueDTO { Grupo = new GrupoDeEstoqueDTO { IdContaContabil = 12 } } },
                },
                new AnoAgricolaBO { Id = 3 });
            Assert.Equal("10::90.00 11:60.00: 12:30.00:", Partidas(beneficiamento));
            Assert.Equal("BENEFICIAMENTO", beneficiamento.Historico);

            var repositorio = Repositorio();
            // Feed consumption debits the group's cost account 20 and credits its stock account 10
            // by the movement value 70. The history is built from the cost center name.
            var consumo = Fabrica.Cria(new ConsumoDeRacaoDTO { Id = 2, IdCentroDeCusto = 8, NomeDoItemDeEstoque = "RAÇÃO", NomeDoCentroDeCusto = "AVIÁRIO 1" },
                new MovimentoDeEstoqueBO { IdItem = 5, IdLocal = 6, Valor = 70, Repositorio = repositorio }, new CentroDeCustoBO { IdUnidade = 4 });
            Assert.Equal("20:70.00: 10::70.00", Partidas(consumo));
            Assert.Equal("CONSUMO DE RAÇÃO EM AVIÁRIO 1 NESTA DATA", consumo.Historico);
            repositorio.ItensDeEstoque.Consulta(9).Returns(new ItemDeEstoqueBO { GrupoDeEstoque = new GrupoDeEstoqueBO { Nome = "Milho" } });
            // A group with no IdCustoDespesa makes the factory throw, and the message names the
            // group.
            Assert.Equal("Conta de custo não definida para o grupo de estoque Milho!",
                Assert.Throws<Exception>(() => Fabrica.Cria(new ConsumoDeRacaoDTO(), new MovimentoDeEstoqueBO { IdItem = 9, Repositorio = repositorio }, new CentroDeCustoBO())).Message);

            var movimento = new MovimentoDeEstoque
            {
                Id = 12, DataReferencia = Dia, Natureza = "SAIDA", Valor = 50, IdContaContabilContraPartida = 10,
                Partidas = new List<PartidaContabil> { new PartidaContabil { IdContaContabil = 20, IdCentroDeCusto = 8, Natureza = "DEBITO", Valor = 50 } }
            };
            // The SAIDA value of 50 is credited to the contra account 10, and each DEBITO partida
            // becomes a debit. The business unit 4 is taken from the cost center in the list whose
            // Id matches 8.
            var sobreCentros = Fabrica.Cria(movimento, new[] { new CentroDeCustoBO { Id = 8, IdUnidade = 4 } });
            Assert.Equal("20:50.00: 10::50.00", Partidas(sobreCentros));
            Assert.Equal(4, sobreCentros.Partidas[0].IdUnidadeDeNegocios);
        }

        [Fact]
        public void ServicoDaOrdemDeServico()
        {
            var repositorio = Substitute.For<IRepositorio>();
            // Each lavoura comes back with a cost center equal to the requested id. The other
            // lookups answer id 0, the default left by the DTO.
            repositorio.Lavouras.Consulta(Arg.Any<int>()).Returns(c => new PlanejamentoAgricola.LavouraBO { IdEmpresa = 1, IdCentroDeCusto = c.Arg<int>(), CentroDeCusto = new CentroDeCustoBO() });
            repositorio.OperacoesAgricolas.Consulta(0).Returns(new OperacaoAgricolaBO { Nome = "COLHEITA" });
            repositorio.Culturas.Consulta(0).Returns(new CulturaBO { Nome = "MILHO" });
            repositorio.AnosAgricolas.ConsultaAno(0).Returns(new AnoAgricolaBO { AnoFormatado = "2026" });
            repositorio.ContratosDeServicosAgricolas.Consulta(5).Returns(new ContratoDeServicoAgricolaBO { IdFornecedor = 44, Repositorio = repositorio });
            repositorio.ClientesFornecedores.Consulta(44).Returns(new ClienteFornecedorBO { IdContaFornecedor = 300 });
            var ordem = new OrdemDeServicoBO { Repositorio = repositorio };
            ordem.Atualiza(new OrdemDeServicoDTO
            {
                Id = 9, DataDeEmissao = Dia, ValorPorHa = 3.33m, IdContratoDeServico = 5, Insumos = new List<OrdemDeServicoDTO.Insumo>(), Maquinas = new List<OrdemDeServicoDTO.Maquina>(), Operadores = new List<OrdemDeServicoDTO.Operador>(),
                Lavouras = new List<OrdemDeServicoDTO.Lavoura> { new OrdemDeServicoDTO.Lavoura { Id = 1, IdLavoura = 1, Area = 10.5m }, new OrdemDeServicoDTO.Lavoura { Id = 2, IdLavoura = 2, Area = 10.5m } }
            }, 1);

            // Per lavoura, 3.33 × 10.5 = 34.965. The two debits to account 400 come out as 34.96
            // and 34.97. They sum to 3.33 × 21 = 69.93, which is credited to 300, the account of
            // contract 5's supplier 44.
            var lancamento = Fabrica.Cria(ordem, 400);

            Assert.Equal("400:34.96: 400:34.97: 300::69.93", Partidas(lancamento));
            // The expected history ends with a trailing space.
            Assert.Equal("SERVIÇOS DE COLHEITA - MILHO SAFRA 2026 ", lancamento.Historico);
        }

        /// <summary>
        /// A ticket with origin and destination weights, a list price of 0.5, and net freight 120
        /// split into debits of 70 and 50.
        /// </summary>
        static Romaneio Romaneio() => new Romaneio
        {
            Id = 21, DataDaSaida = Dia.AddHours(15), NumeroNotaFiscalOrigem = "10", NumeroNotaFiscalDestino = "20", IdAnoAgricola = 3, PrecoDePauta = 0.5m,
            PesoLiquidoOrigem = 1000, PesoLiquidoFinalOrigem = 990, PesoLiquidoDestino = 980, PesoLiquidoFinalDestino = 970,
            NumeroDoConhecimento = "CT-9", NomeDaTransportadora = "TRANSPORTES", IdTransportadora = 44, IdProdutor = 1, ValorLiquidoFrete = 120,
            DebitosDoFrete = new List<LancamentoContabilDTO.Partida> { new LancamentoContabilDTO.Partida { IdContaContabil = 60, ValorDebito = 70 }, new LancamentoContabilDTO.Partida { IdContaContabil = 61, ValorDebito = 50 } }
        };

        [Fact]
        public void CincoLancamentosDoRomaneio()
        {
            var cultura = new CulturaBO { IdContaCulturasEmFormacao = 900, IdContaCmv = 950 };
            var local = new LocalDeArmazenagemBO { IdEmpresa = 1, IdUnidadeDeNegocio = 2 };
            var grupo = new GrupoDeEstoqueBO { IdContaContabil = 10 };
            var movimento = new MovimentoDeEstoqueDTO { Valor = 400, Historico = "EMBARQUE" };

            // Harvest credits the crop-in-formation account 900 and debits the group's stock
            // account 10 by the movement value. DataReferencia drops the 15:00 time.
            // NumeroDocumento joins both invoice numbers.
            var colheita = Fabrica.Cria(Romaneio(), movimento, grupo, new Lavoura { IdEmpresa = 1 }, cultura);
            Assert.Equal("900::400.00 10:400.00:", Partidas(colheita));
            Assert.Equal(new object[] { (DateTime?)Dia, "ORIGEM: NF 10, DESTINO: NF 20", "Romaneio", 21 }, new object[] { colheita.DataReferencia, colheita.NumeroDocumento, colheita.Origem, colheita.IdOrigem });

            // A transfer credits and debits the same stock account 10, and the entry is flagged as
            // a balance transfer.
            var transferencia = Fabrica.Cria(Romaneio(), movimento, grupo, local);
            Assert.Equal("10::400.00 10:400.00:", Partidas(transferencia));
            Assert.True(transferencia.IsTransferenciaDeSaldo);

            // A sale credits stock account 10 and debits the cost-of-goods account 950. The debit
            // carries the location's business unit 2.
            var venda = Fabrica.Cria(Romaneio(), movimento, grupo, local, cultura);
            Assert.Equal("10::400.00 950:400.00:", Partidas(venda));
            Assert.Equal(2, venda.Partidas[1].IdUnidadeDeNegocios);

            // With no movement, the value comes from weight × list price. With discounts deducted
            // it is 970 × 0.5 = 485, using PesoLiquidoFinalDestino.
            Assert.Equal("900::485.00 950:485.00:", Partidas(Fabrica.Cria(Romaneio(), new ItemDeEstoqueBO { DeduzirDescontos = true }, new Lavoura(), cultura)));
            var semDestino = Romaneio();
            semDestino.PesoLiquidoFinalDestino = 0;
            // Without deduction and with no final destination weight, the value is 1000 × 0.5 =
            // 500, using PesoLiquidoOrigem.
            Assert.Equal("900::500.00 950:500.00:", Partidas(Fabrica.Cria(semDestino, new ItemDeEstoqueBO(), new Lavoura(), cultura)));

            // Freight credits supplier account 300 by the net freight of 120, tagged with carrier
            // 44, and debits each of the ticket's freight debit partidas.
            var frete = Fabrica.Cria(Romaneio(), null, new ClienteFornecedorBO { IdContaFornecedor = 300 });
            Assert.Equal("300::120.00 60:70.00: 61:50.00:", Partidas(frete));
            Assert.Equal(new object[] { "CTRC CT-9 DE TRANSPORTES", 44 }, new object[] { frete.Historico, frete.Partidas[0].IdClienteFornecedor });
        }

        /// <summary>
        /// The parameter keys that the variation entries look up for the expense account (70) and
        /// the revenue account (71).
        /// </summary>
        static Dictionary<string, ContaContabilBO> ContasDeVariacao() => new Dictionary<string, ContaContabilBO>
        {
            ["CONTA_CONTABIL_DESPESAS_A_REALIZAR_VARIACAO_CAMBIAL"] = new ContaContabilBO { Id = 70 },
            ["CONTA_CONTABIL_RECEITAS_A_REALIZAR_VARIACAO_CAMBIAL"] = new ContaContabilBO { Id = 71 },
        };

        [Fact]
        public void VariacaoCambialARealizar()
        {
            var titulo = new ContaAPagar { Id = 5, ValorPrincipal = 80, ValorDaVariacaoCambial = 30, ValorDaVariacaoCambialPaga = 10, IdFornecedor = 4, LancamentoContabil = Modelo() };
            // The unpaid variation is 30 − 10 = 20. It debits expense account 70 and credits 20,
            // the account of the template's credit partida.
            var pagar = Fabrica.CriaLancamentoDeVariacaoCambialARealizar(titulo, ContasDeVariacao());
            Assert.Equal("70:20.00: 20::20.00", Partidas(pagar));
            titulo.ValorDaVariacaoCambial = 0;
            titulo.ValorPrincipal = 99;
            // The variation is now 0 − 10 = −10. A negative amount goes to the revenue account 71
            // as a credit of 10, against a debit to 20.
            Assert.Equal("71::10.00 20:10.00:", Partidas(Fabrica.CriaLancamentoDeVariacaoCambialARealizar(titulo, ContasDeVariacao())));
            Assert.Equal("Conta contábil de receitas de variação cambial a realizar não encontrada!",
                Assert.Throws<Exception>(() => Fabrica.CriaLancamentoDeVariacaoCambialARealizar(titulo, new Dictionary<string, ContaContabilBO>())).Message);

            var conta = new ContaAReceber { Id = 6, ValorPrincipal = 80, ValorDaVariacaoCambialAReceber = -15, IdCliente = 4, LancamentoContabil = Modelo() };
            // A receivable of −15 debits 70 by 15 and credits account 10. That is the template
            // debit whose value matches the principal of 80.
            Assert.Equal("70:15.00: 10::15.00", Partidas(Fabrica.CriaLancamentoDeVariacaoCambialARealizar(conta, ContasDeVariacao())));
            conta.ValorPrincipal = 81;
            // With a principal of 81, no debit partida of that value exists, so the factory
            // throws.
            Assert.Equal("Débito do valor principal não encontrado!", Assert.Throws<Exception>(() => Fabrica.CriaLancamentoDeVariacaoCambialARealizar(conta, ContasDeVariacao())).Message);
        }

        [Fact]
        public void BaixasDeProvisaoDeJuros()
        {
            var provisao = new LancamentoContabilBO { Valor = 90 };
            provisao.AdicionaPartida(new LancamentoContabilBO.Partida { IdContaContabil = 80, ValorDebito = 90 });
            var provisaoDTO = new LancamentoContabilDTO { Origem = "ProvisaoDeJuros", IdOrigem = 5, Valor = 90 };
            provisaoDTO.Partidas.Add(new LancamentoContabilDTO.Partida { IdContaContabil = 80, ValorDebito = 90 });
            for (var conta = 81; conta <= 83; conta++)
            {
                provisao.AdicionaPartida(new LancamentoContabilBO.Partida { IdContaContabil = conta, ValorCredito = 30 });
                provisaoDTO.Partidas.Add(new LancamentoContabilDTO.Partida { IdContaContabil = conta, ValorCredito = 30 });
            }
            // The 10 written off is spread over the provision's credits in proportion to 30/90
            // each. That gives 3.33, 3.33 and 3.34, which sum to 10. The sides are reversed, with
            // the provision's debit account 80 credited 10.
            var baixa = Fabrica.CriaBaixaDeProvisaoDeJuros(new CompensacaoDeContasAPagarDTO.Baixa { IdContaAPagar = 5, ValorBaixaProvisaoJuros = 10 }, provisao, Dia, 1);
            Assert.Equal("81:3.33: 82:3.33: 83:3.34: 80::10.00", Partidas(baixa));

            var movimentacao = new MovimentacaoFinanceiraBO { Id = 77, Data = Dia };
            movimentacao.PagamentosDeTitulos.Add(new PagamentoDeTituloBO { IdContaAPagar = 5, ValorBaixaProvisaoJuros = 10 });
            movimentacao.PagamentosDeTitulos.Add(new PagamentoDeTituloBO { IdContaAPagar = 6 });
            // Only the payment with a ValorBaixaProvisaoJuros yields an entry. Its provision is
            // the DTO with Origem "ProvisaoDeJuros" and IdOrigem 5. The entry's IdOrigem is the
            // financial movement 77.
            var baixas = Fabrica.CriaBaixasDeProvisoesDeJuros(movimentacao, new[] { new ContaAPagar { Id = 5, IdEmpresa = 1 } }, new[] { provisaoDTO }, 3);
            Assert.Equal("81:3.33: 82:3.33: 83:3.34: 80::10.00", Partidas(Assert.Single(baixas)));
            Assert.Equal(77, baixas[0].IdOrigem);
            var outraProvisao = new LancamentoContabilDTO { Origem = "ProvisaoDeJuros", IdOrigem = 6, Valor = 20 };
            outraProvisao.Partidas.Add(new LancamentoContabilDTO.Partida { IdContaContabil = 84, ValorDebito = 20 });
            outraProvisao.Partidas.Add(new LancamentoContabilDTO.Partida { IdContaContabil = 85, ValorCredito = 20 });
            movimentacao.PagamentosDeTitulos[1].ValorBaixaProvisaoJuros = 4;
            baixas = Fabrica.CriaBaixasDeProvisoesDeJuros(movimentacao, new[] { new ContaAPagar { Id = 5 }, new ContaAPagar { Id = 6 } }, new[] { provisaoDTO, outraProvisao }, 3);
            // Once title 6 has a write-off of 4, its own provision gives a second entry, debiting
            // 85 and crediting 84.
            Assert.Equal(new[] { "81:3.33: 82:3.33: 83:3.34: 80::10.00", "85:4.00: 84::4.00" }, baixas.Select(Partidas));
            Assert.Equal("Provisão contábil dos juros do título 5 não encontrada!",
                Assert.Throws<Exception>(() => Fabrica.CriaBaixasDeProvisoesDeJuros(movimentacao, new[] { new ContaAPagar { Id = 5, Origem = "Financiamento" } }, new[] { provisaoDTO }, 3)).Message);
        }

        [Fact]
        public void RetiradaEDevolucaoDeMaterialEFichaDeAplicacao()
        {
            var movimentos = new[] { new MovimentoDeMaterialDTO { IdItem = 5, NomeDoItem = "ADUBO", NomeDaUnidade = "KG", Quantidade = 10, IdContaDebito = 20 } };
            var estoque = new[] { new MovimentoDeEstoqueDTO { Id = 33, IdItem = 5, Quantidade = 10, Valor = 100 } };
            var itens = new[] { new ItemDeEstoqueDTO { Id = 5, IdGrupo = 2 } };
            var grupos = new[] { new GrupoDeEstoqueDTO { Id = 2, IdContaContabil = 10, IdCustoDespesa = 20 } };
            var requisicao = new RequisicaoDeMaterialDTO
            {
                Lavouras = new List<RequisicaoDeMaterialDTO.Lavoura> { new RequisicaoDeMaterialDTO.Lavoura { Area = 1, IdCentroDeCusto = 1 }, new RequisicaoDeMaterialDTO.Lavoura { Area = 2, IdCentroDeCusto = 2 } }
            };
            var local = new LocalDeArmazenagemBO { IdEmpresa = 1 };

            // The stock movement value of 100 is split by area 1:2 into 33.33 and 66.67. These
            // debit cost account 20, and stock account 10 is credited 100. The history cites
            // quantity, unit, item and requisition.
            var retirada = Assert.Single(Fabrica.Cria(new RetiradaDeMaterialDTO { IdRequisicaoDeMaterial = 15, Data = Dia, Movimentos = movimentos.ToList() }, requisicao, local, estoque, itens, grupos));
            Assert.Equal("20:33.33: 20:66.67: 10::100.00", Partidas(retirada));
            Assert.Equal("RETIRADA DE 10 KG DE ADUBO CFME REQUISIÇÃO NR. 15", retirada.Historico);
            var devolucao = Assert.Single(Fabrica.Cria(new DevolucaoDeMaterialDTO { IdRequisicaoDeMaterial = 15, Data = Dia, Movimentos = movimentos.ToList() }, requisicao, local, estoque, itens, grupos));
            // A return mirrors the withdrawal, with the same amounts on the opposite sides.
            Assert.Equal("20::33.33 20::66.67 10:100.00:", Partidas(devolucao));
            // A requisition with its own cost center gets a single debit of 100 instead of the
            // split by area.
            requisicao.IdCentroDeCusto = 9;
            Assert.Equal("20:100.00: 10::100.00", Partidas(Fabrica.Cria(new RetiradaDeMaterialDTO { Movimentos = movimentos.ToList() }, requisicao, local, estoque, itens, grupos)[0]));
            grupos[0].IdCustoDespesa = null;
            grupos[0].Nome = "ADUBOS";
            // Even though the movement has IdContaDebito 20, a group without IdCustoDespesa makes
            // the factory throw, naming the group.
            Assert.Equal("Conta de custos não definida para o grupo de estoque ADUBOS!",
                Assert.Throws<Exception>(() => Fabrica.Cria(new DevolucaoDeMaterialDTO { Movimentos = movimentos.ToList() }, requisicao, local, estoque, itens, grupos)).Message);

            var ficha = new FichaDeAplicacaoDeInsumosDTO
            {
                Id = 4, DataDaAplicacao = Dia,
                Aplicacoes = new List<FichaDeAplicacaoDeInsumosDTO.Aplicacao>
                {
                    new FichaDeAplicacaoDeInsumosDTO.Aplicacao { IdEmpresa = 1, IdContaContabilEstoque = 10, IdContaContabilCusto = 20, IdCentroDeCusto = 1, Valor = 40 },
                    new FichaDeAplicacaoDeInsumosDTO.Aplicacao { IdEmpresa = 1, IdContaContabilEstoque = 10, IdContaContabilCusto = 20, IdCentroDeCusto = 2, Valor = 60 },
                    new FichaDeAplicacaoDeInsumosDTO.Aplicacao { IdEmpresa = 2, IdContaContabilEstoque = 10, IdContaContabilCusto = 20, Valor = 5 },
                }
            };
            // One entry is built per company. For company 1, the stock credits are merged into one
            // credit of 40 + 60 = 100, with one debit per application. Each entry's Valor is its
            // total.
            var porEmpresa = Fabrica.Cria(ficha);
            Assert.Equal(new[] { "10::100.00 20:40.00: 20:60.00:", "10::5.00 20:5.00:" }, porEmpresa.Select(Partidas));
            Assert.Equal(new decimal?[] { 100, 5 }, porEmpresa.Select(l => l.Valor));
        }
    }
}
