/*
 * xUnit tests for cadastro business objects and DTOs. Each fact builds its objects directly, often
 * with an NSubstitute IRepositorio, and checks values, exception messages and PropertyChanged
 * notifications. Escuta and LidoAoAvisar attach their handlers before the action under test, so
 * the notifications that action raises are captured in order; a handler attached afterwards would
 * miss them. The repository-backed lookups are checked for the instance they return, for the
 * repository handed on to that instance, and for the exceptions thrown when a lookup fails.
 */
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.ControleAgricola;
using Domain.dto;
using Domain.entity;
using Domain.Estoques;
using Domain.Frota;
using Domain.interfaces;
using Domain.Racoes;
using Domain.selectable;
using NSubstitute;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xunit;

namespace Domain.Tests
{
    public class CadastrosTests
    {
        /// <summary>
        /// Subscribes to PropertyChanged and returns a list that collects each property name in the
        /// order raised. The handler stays attached, so later changes to the same object keep
        /// appending to that list.
        /// </summary>
        internal static List<string> Escuta(INotifyPropertyChanged objeto)
        {
            var nomes = new List<string>();
            objeto.PropertyChanged += (s, e) => nomes.Add(e.PropertyName);
            return nomes;
        }

        // O que um ouvinte lê quando é avisado de que a propriedade mudou.
        internal static List<object> LidoAoAvisar(INotifyPropertyChanged objeto, string propriedade, Func<object> le)
        {
            var lidos = new List<object>();
            // le runs inside the handler, so the list records what a listener reads at the moment
            // of notification, for example whether a cached lookup has already been refreshed.
            objeto.PropertyChanged += (s, e) => { if (e.PropertyName == propriedade) lidos.Add(le()); };
            return lidos;
        }

        [Fact]
        public void AtualizaTomaOsValoresDoDtoENotificaSoOQueMudou()
        {
            // The expected names leave out Multiplo, so setting it to 1 on a fresh object must not
            // raise a notification; only values that actually change are announced.
            var unidade = new UnidadeDeMedidaBO();
            var nomes = Escuta(unidade);
            unidade.Atualiza(new UnidadeDeMedidaDTO { Abreviatura = "KG", FatorDeConversaoParaKg = 1, Multiplo = 1 });
            // Assert.Equal on sequences also compares order, so this pins the order in which
            // Atualiza sets the properties.
            Assert.Equal(new[] { "Abreviatura", "FatorDeConversaoParaKg" }, nomes);
            Assert.Equal("KG", unidade.Abreviatura);

            var grupo = new GrupoDeEstoqueBO();
            grupo.Atualiza(new GrupoDeEstoqueDTO { Nome = "Insumos", Ativo = true, IdContaContabil = 7, IdContaMercadoriasAReceber = 9 });
            var copia = new GrupoDeEstoqueBO();
            nomes = Escuta(copia);
            // Atualiza also accepts another GrupoDeEstoqueBO. The copy announces
            // ContaDeMercadoriasAReceber right before IdContaMercadoriasAReceber, so the lookup
            // property is reported together with the id it depends on.
            copia.Atualiza(grupo);
            Assert.Equal(new[] { "Ativo", "IdContaContabil", "ContaDeMercadoriasAReceber", "IdContaMercadoriasAReceber", "Nome" }, nomes);
            Assert.Equal(9, copia.IdContaMercadoriasAReceber);

            var operador = new OperadorBO();
            nomes = Escuta(operador);
            operador.Atualiza(new OperadorDTO { IsAtivo = true, IdFazenda = 2, Nome = "João" });
            Assert.Equal(new[] { "IsAtivo", "IdFazenda", "Nome" }, nomes);

            var tipo = new TipoDeManutencaoBO();
            nomes = Escuta(tipo);
            // A new TimeStamp byte array counts as a change and is announced after Descricao.
            tipo.Atualiza(new TipoDeManutencaoDTO { Descricao = "Troca de óleo", TimeStamp = new byte[] { 1 } });
            Assert.Equal(new[] { "Descricao", "TimeStamp" }, nomes);
        }

        [Fact]
        public void GrupoConsultaAContaDeMercadoriasAReceberPeloRepositorio()
        {
            // NSubstitute fills interface-typed properties such as ContasContabeis with their own
            // substitutes, so ConsultaConta can be configured on them directly.
            var repositorio = Substitute.For<IRepositorio>();
            var conta = new ContaContabilBO { Id = 9 };
            repositorio.ContasContabeis.ConsultaConta(9).Returns(conta);
            var grupo = new GrupoDeEstoqueBO { Repositorio = repositorio };

            // Before an id is set, the lookup property reads null.
            Assert.Null(grupo.ContaDeMercadoriasAReceber);

            grupo.IdContaMercadoriasAReceber = 9;
            // The getter returns the repository's own instance and passes its Repositorio on to
            // it, so the returned BO can run its own lookups.
            Assert.Same(conta, grupo.ContaDeMercadoriasAReceber);
            Assert.Same(repositorio, conta.Repositorio);
        }

        [Fact]
        public void GranjaConsultaLocalECentrosPeloRepositorio()
        {
            var repositorio = Substitute.For<IRepositorio>();
            var local = new LocalDeArmazenagemBO { Id = 3 };
            repositorio.LocaisDeArmazenagem.ConsultaLocal(3).Returns(local);
            // Only the second centre has IdUnidade set, and CentroDeCustosPrincipal is expected to
            // pick that one; the whole list must also reach Associa.
            var centros = new List<CentroDeCustoBO> { new CentroDeCustoBO(), new CentroDeCustoBO { IdUnidade = 1 } };
            repositorio.Granjas.ListaCentrosDeCustos(5).Returns(centros);
            var granja = new GranjaBO { Id = 5, IdLocalDeArmazenagem = 3, Repositorio = repositorio };

            Assert.Same(local, granja.LocalDeArmazenagem);
            Assert.Same(repositorio, local.Repositorio);
            Assert.Same(centros[1], granja.CentroDeCustosPrincipal);
            repositorio.Received().Associa(centros);

            granja.IdLocalDeArmazenagem = 4;
            // ConsultaLocal(4) is not configured, so the substitute returns null and the getter
            // throws this message instead.
            Assert.Equal("Local de armazenagem não encontrado!", Assert.Throws<Exception>(() => granja.LocalDeArmazenagem).Message);
            var outro = new LocalDeArmazenagemBO { Id = 6 };
            repositorio.LocaisDeArmazenagem.ConsultaLocal(6).Returns(outro);
            // Setting the id back to 3 yields the first local again, so the value follows the
            // current id instead of staying cached from an earlier one.
            granja.IdLocalDeArmazenagem = 3;
            Assert.Same(local, granja.LocalDeArmazenagem);
            // The listener reads LocalDeArmazenagem inside the PropertyChanged raised by the id
            // change to 6. Exactly one read happens, and it already sees outro, so the
            // notification comes after the cached value is updated.
            var lidos = LidoAoAvisar(granja, nameof(GranjaBO.LocalDeArmazenagem), () => granja.LocalDeArmazenagem);
            granja.IdLocalDeArmazenagem = 6;
            Assert.Same(outro, Assert.Single(lidos));
            // A GranjaBO without a Repositorio fails when listing its cost centres, and it fails
            // with this message.
            Assert.Equal("Falha ao acessar o repósitorio de centros de custos!",
                Assert.Throws<Exception>(() => new GranjaBO().CentrosDeCustos).Message);
        }

        [Fact]
        public void ClonaCopiaOsValores()
        {
            var centro = new CentroDeCusto { Id = 4, Nome = "Lavoura", IdUnidade = 2, Unidade = new UnidadeDeNegocioDTO { Nome = "Sede" }, Capacidade = 10, PercentagemParaRateio = 50, IdEmpresa = 1, Origem = "Lavoura", IdOrigem = 7 };
            var clone = centro.Clona();
            Assert.NotSame(centro, clone);
            // NomeDaUnidadeECentro joins the unit name and the centre name: "Sede" and "Lavoura"
            // give "Sede - Lavoura", and the clone keeps it. The m suffixes match the decimal
            // properties.
            Assert.Equal(new object[] { 4, "Lavoura", 2, "Sede - Lavoura", 10m, 50m },
                new object[] { clone.Id, clone.Nome, clone.IdUnidade, clone.NomeDaUnidadeECentro, clone.Capacidade, clone.PercentagemParaRateio });
            Assert.Equal(new object[] { 1, "Lavoura", 7 }, new object[] { clone.IdEmpresa, clone.Origem, clone.IdOrigem });

            var filtro = new FiltroDoDemonstrativoDeCustosDeProducaoDTO { IdMoeda = 1, IdItemDeEstoque = 8, Ordem = "Data", IdsCentrosDeCustosSelecionados = new List<int> { 1, 2 } };
            var copia = filtro.Clona();
            Assert.Equal(new object[] { 1, 8, "Data" }, new object[] { copia.IdMoeda, copia.IdItemDeEstoque, copia.Ordem });
            Assert.Equal(new[] { 1, 2 }, copia.IdsCentrosDeCustosSelecionados);
            // Clona gives the copy its own list with the same ids, so changing one filter's
            // selection leaves the other unchanged.
            Assert.NotSame(filtro.IdsCentrosDeCustosSelecionados, copia.IdsCentrosDeCustosSelecionados);
        }

        [Fact]
        public void FiltroDeContasAPagarDescreveOQueFoiEscolhido()
        {
            var empresas = new SelectableList
            {
                new SelectableItem { Id = 1, Caption = "Matriz", IsSelected = true },
                new SelectableItem { Id = 2, Caption = "Filial", IsSelected = true },
            };
            var unidades = new SelectableList
            {
                new SelectableItem { Id = 1, Caption = "Sede", IsSelected = true },
                new SelectableItem { Id = 2, Caption = "Granja", IsSelected = false },
                new SelectableItem { Id = 3, Caption = "Fazenda", IsSelected = true },
            };
            var filtro = new FiltroDeContasAPagarPorVencimentoDTO { DataInicial = new DateTime(2026, 1, 5), Empresas = empresas, UnidadesDeNegocio = unidades };

            var descricoes = filtro.Descriptions();

            Assert.Equal("05/01/2026", descricoes["Data inicial:"]);
            // With DataFinal unset, its key is left out of the descriptions instead of holding an
            // empty value.
            Assert.False(descricoes.ContainsKey("Data final:"));
            Assert.Equal("NÃO", descricoes["Incluir previsões:"]);
            // When every empresa is selected, the text is TODAS rather than a list of names.
            Assert.Equal("TODAS", descricoes["Empresas:"]);
            // When only some are selected, the captions of the selected entries are joined by
            // newlines in list order, which skips Granja here.
            Assert.Equal("Sede\nFazenda", descricoes["Unidades de negócio:"]);

            filtro.AnyUnidadeDeNegocio = true;
            // AnyUnidadeDeNegocio replaces the list-based text altogether.
            Assert.Equal("Qualquer unidade de negócio", filtro.Descriptions()["Unidades de negócio:"]);
        }

        [Fact]
        public void PedidosComSaldoAchaOuCriaOPedido()
        {
            var existente = new PedidoDeRacao { Id = 1, Itens = new BindingList<ItemDePedidoDeRacao> { new ItemDePedidoDeRacao { QuantidadeAjustada = 5 } } };
            var pedidos = new PedidosComSaldoAEmbarcarDTO { Pedidos = new List<PedidoDeRacao>() };
            pedidos.Add(existente);

            // An id already present returns the stored order; the granja id 9 and the name passed
            // in are ignored.
            Assert.Same(existente, pedidos.FindOrCreate(1, 9, "Outra"));
            // An unknown id creates an order with the given id, granja id and name and adds it to
            // Pedidos, so the count becomes 2.
            var novo = pedidos.FindOrCreate(2, 7, "Granja 7");
            Assert.Equal(new object[] { 2, 7, "Granja 7" }, new object[] { novo.Id, novo.IdGranja, novo.NomeDaGranja });
            Assert.Equal(2, pedidos.Pedidos.Count);

            var terceiro = new PedidoDeRacao { Id = 3, Itens = new BindingList<ItemDePedidoDeRacao>() };
            // Insert and Remove act on Pedidos itself, leaving terceiro first and novo second.
            pedidos.Insert(0, terceiro);
            pedidos.Remove(existente);
            Assert.Equal(new[] { terceiro, novo }, pedidos.Pedidos);
            // Once existente (the only order with a quantity, 5) is gone, terceiro with its empty
            // item list and novo add up to 0.
            Assert.Equal(0, pedidos.QuantidadeTotal);
        }
    }
}
