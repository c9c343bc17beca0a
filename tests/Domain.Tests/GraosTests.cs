/*
 * Tests storage cost for grain. The code derives the fortnight from the year, month and fortnight
 * number. It turns the technical loss into a stock exit and then into a balanced accounting entry,
 * raises property-change notifications, and fills a corn analysis from its DTO. Custo() builds an
 * entity whose substitute repository answers each id lookup the entity makes.
 */
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Graos;
using Domain.interfaces;
using NSubstitute;
using System;
using System.Linq;
using Xunit;

namespace Domain.Tests
{
    public class GraosTests
    {
        /// <summary>
        /// Item 5 belongs to a group with stock account 500, location 6 is in company 1, and the
        /// session user has Id 9. These ids are the ones the exit and the entry below carry.
        /// </summary>
        static CustoDeArmazenagemBO Custo()
        {
            var repositorio = Substitute.For<IRepositorio>();
            repositorio.ItensDeEstoque.Consulta(5).Returns(new ItemDeEstoqueBO { Nome = "Milho", IdUnidade = 2, GrupoDeEstoque = new GrupoDeEstoqueBO { IdContaContabil = 500 } });
            repositorio.LocaisDeArmazenagem.ConsultaLocal(6).Returns(new LocalDeArmazenagemBO { Nome = "Silo 6", IdEmpresa = 1 });
            repositorio.Usuarios.ConsultaUsuarioDaSessao().Returns(new UsuarioBO { Id = 9 });
            return new CustoDeArmazenagemBO { Id = 40, Ano = 2026, Mes = 2, NumeroDaQuinzena = 2, IdItemDeEstoque = 5, IdLocalDeArmazenagem = 6, QuebraTecnica = 30, Repositorio = repositorio };
        }

        [Fact]
        public void QuebraTecnicaSaiDoEstoqueEEContabilizada()
        {
            var custo = Custo();
            // The second fortnight of February 2026 runs from day 16 to day 28, since 2026 is not
            // a leap year.
            Assert.Equal(new object[] { new DateTime(2026, 2, 16), new DateTime(2026, 2, 28) }, new object[] { custo.Quinzena.DataInicial, custo.Quinzena.DataFinal });
            // The Quinzena value is already recomputed when each notification arrives. Setting Mes
            // to 4 gives an end of April 30, and then setting the first fortnight gives April 15.
            var finais = CadastrosTests.LidoAoAvisar(custo, nameof(custo.Quinzena), () => custo.Quinzena.DataFinal);
            custo.Mes = 4;
            custo.NumeroDaQuinzena = 1;
            Assert.Equal(new DateTime(2026, 4, 15), custo.Quinzena.DataFinal);
            Assert.Equal(new object[] { new DateTime(2026, 4, 30), new DateTime(2026, 4, 15) }, finais);

            // The exit quantity is QuebraTecnica, 30. Its value is 30 × 3.3333 = 99.999, rounded
            // to 100. The date is the end of the fortnight, IdOrigem is the cost Id 40, and the
            // user is the session user 9.
            var saida = custo.GeraQuebraTecnica(new SaldoDeEstoqueDTO { Quantidade = 1000, Valor = 3333.33m, CustoMedio = 3.3333m });
            Assert.Equal(new object[] { "SAIDA", 30m, 100m, new DateTime(2026, 4, 15), "QUEBRA TÉCNICA 1ª QUINZENA DE 04/2026", 40, 9 },
                new object[] { saida.Natureza, saida.Quantidade, saida.Valor, saida.DataReferencia, saida.Historico, saida.IdOrigem, saida.IdUsuario });
            // When the balance quantity equals the loss, the whole balance value is taken, rather
            // than 30 × the average cost.
            Assert.Equal(3333.33m, custo.GeraQuebraTecnica(new SaldoDeEstoqueDTO { Quantidade = 30, Valor = 3333.33m, CustoMedio = 3.3333m }).Valor);

            // The entry debits account 700 with cost center 8 and credits the item group's stock
            // account 500. Both sides carry the exit value of 100.00.
            var lancamento = custo.ContabilizaQuebraTecnica(saida, 3, 700, new CentroDeCustoBO { Id = 8, IdUnidade = 2 });
            Assert.Equal(new[] { "700:8:100.00:", "500:::100.00" }, lancamento.Partidas.Select(p => $"{p.IdContaContabil}:{p.IdCentroDeCustos}:{p.ValorDebito}:{p.ValorCredito}"));
            Assert.Equal("QUEBRA TÉCNICA MILHO SILO 6 1ª QUINZENA DE 04/2026", lancamento.Historico);
            lancamento.Valida();

            // Changing IdItemDeEstoque raises a single ItemDeEstoque notification. By then the
            // lookup already returns the new item.
            custo.Repositorio.ItensDeEstoque.Consulta(7).Returns(new ItemDeEstoqueBO { Nome = "Soja" });
            var nomes = CadastrosTests.LidoAoAvisar(custo, nameof(custo.ItemDeEstoque), () => custo.ItemDeEstoque.Nome);
            custo.IdItemDeEstoque = 7;
            Assert.Equal("Soja", Assert.Single(nomes));
        }

        [Fact]
        public void ZeraQuebraTecnicaSoAntesDeLancadaNaFicha()
        {
            var custo = Custo();
            // Zeroing the loss is allowed only while IdMovimentoQuebraTecnica is unset. Once the
            // exit is on the stock record, it throws.
            custo.ZeraQuebraTecnica();
            Assert.Equal(0, custo.QuebraTecnica);
            custo.IdMovimentoQuebraTecnica = 3;
            Assert.Equal("Operação não permitida para quinzenas com quebra técnica já lançada na ficha de estoque!", Assert.Throws<Exception>(() => custo.ZeraQuebraTecnica()).Message);
        }

        [Fact]
        public void AnaliseDeMilhoTomaOsValoresDoDto()
        {
            var analise = new AnaliseDeMilhoBO();
            var nomes = CadastrosTests.Escuta(analise);

            analise.Atualiza(new AnaliseDeMilhoDTO { NumeroDaAmostra = "A-1", PesoAmostraSuja = 250, PercentualUmidade = 14.5m, PercentualArdidos = 2, Tipo = 1 });

            Assert.Equal(new object[] { "A-1", 250m, 14.5m, 2m, 1 }, new object[] { analise.NumeroDaAmostra, analise.PesoAmostraSuja, analise.PercentualUmidade, analise.PercentualArdidos, analise.Tipo });
            // The names are sorted before the comparison, so the test checks that each of the five
            // properties was notified, whatever the order.
            Assert.Equal(new[] { "NumeroDaAmostra", "PercentualArdidos", "PercentualUmidade", "PesoAmostraSuja", "Tipo" }, nomes.OrderBy(n => n));
        }
    }
}
