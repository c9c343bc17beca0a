/*
 * Tests a maintenance rule and a service contract. The rule takes its fields from a DTO. Each
 * performed maintenance then moves the next occurrence forward by the cycle, on the date,
 * hour-meter or km counter that matches its TipoDeCiclo. The contract adds up its items and hands
 * its Id and Repositorio down to the items it currently holds.
 */
using DataTransfer.DTO;
using Domain.Frota;
using Domain.interfaces;
using Domain.Servicos;
using NSubstitute;
using System;
using Xunit;

namespace Domain.Tests
{
    public class FrotaEServicosTests
    {
        [Fact]
        public void RegraDeManutencaoAtualizaPeloDtoEPelaManutencaoRealizada()
        {
            var regra = new RegraDeManutencaoBO();
            regra.Atualiza(new RegraDeManutencaoDTO { IdItemDeImobilizado = 8, TipoDeCiclo = "Dias", Ciclo = 90, IsAtiva = true, Observacoes = "Revisão" });
            Assert.Equal(new object[] { 8, "Dias", 90, true, "Revisão" }, new object[] { regra.IdItemDeImobilizado, regra.TipoDeCiclo, regra.Ciclo, regra.IsAtiva, regra.Observacoes });

            // With Ciclo 90 and a done date of 2026-01-10, the next date is 2026-04-10. The Horas
            // and Km maintenances give 1500 + 90 = 1590 and 20000 + 90 = 20090.
            regra.Atualiza(new ManutencaoAgendadaBO { TipoDeCiclo = "Dias", DataRealizada = new DateTime(2026, 1, 10) });
            regra.Atualiza(new ManutencaoAgendadaBO { TipoDeCiclo = "Horas", HorimetroRealizado = 1500 });
            regra.Atualiza(new ManutencaoAgendadaBO { TipoDeCiclo = "Km", KmRealizado = 20000 });
            // A Km maintenance with no KmRealizado leaves KmPrimeiraOcorrencia at 20090, which the
            // assertion below confirms.
            regra.Atualiza(new ManutencaoAgendadaBO { TipoDeCiclo = "Km" });

            Assert.Equal(new object[] { new DateTime(2026, 4, 10), 1590, 20090 }, new object[] { regra.DataPrimeiraOcorrencia, regra.HorasPrimeiraOcorrencia, regra.KmPrimeiraOcorrencia });
        }

        [Fact]
        public void ContratoDeServicosAcompanhaSeusItensEParcelas()
        {
            var contrato = new ContratoDeServicosBO();
            var item = new ContratoDeServicosBO.Item { ValorTotal = 1200, FormaDeRemuneracao = "Por serviço" };
            contrato.AdicionaItens(new[] { item, new ContratoDeServicosBO.Item { ValorTotal = 300, FormaDeRemuneracao = "Por serviço" } });
            item.AdicionaParcelas(new[] { new ContratoDeServicosBO.Parcela { Valor = 600 }, new ContratoDeServicosBO.Parcela { Valor = 600 } });

            // Valor is the sum of the item totals, 1200 + 300 = 1500. The installments are added
            // after the item has joined the contract and are still counted on that item.
            Assert.Equal(new object[] { 1500m, "Por serviço", 2 }, new object[] { contrato.Valor, contrato.FormaDeRemuneracao, item.Parcelas.Count });
            var repositorio = Substitute.For<IRepositorio>();
            // Id and Repositorio are set on the contract after the items were added, yet the items
            // still pick them up.
            contrato.Id = 17;
            contrato.Repositorio = repositorio;
            Assert.Equal(17, item.IdContrato);
            Assert.Same(repositorio, item.Repositorio);

            contrato.RemoveItem(item);
            contrato.Id = 18;
            // Once removed, the item keeps the old Id 17 and no longer follows the contract's
            // changes.
            Assert.Equal(17, item.IdContrato);
            var avulso = new ContratoDeServicosBO.Item { FormaDeRemuneracao = "Avulsa" };
            contrato.AdicionaItem(avulso);
            Assert.Equal(18, avulso.IdContrato);
            // With an "Avulsa" item present, Valor becomes null rather than the remaining 300.
            Assert.Null(contrato.Valor);
            contrato.RemoveItens();
            Assert.Empty(contrato.Itens);
        }
    }
}
