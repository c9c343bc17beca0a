/*
 * Runs a full cost activation for one crop and agricultural year and commits it with a single
 * SubmitChanges. It records the activation and posts the cost entry. When there is production and
 * a nonzero cost balance, it divides that balance over the balance years by each year's share of
 * production. Within a year, the amount goes to CMV in proportion to sales and to stock in
 * proportion to stock balances, with matching value-only stock movements. All writes go through
 * the repository and are committed at the end or on an early return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;
using Domain.ControleAgricola;
using Domain.service;
using Infra.TypeExtension;

namespace Domain.ContabilidadeGerencial
{
    public class AtivacaoDeCustosService : BasicService
    {
        public void AtivaCustos(int idUsuario,
            int idEmpresa,
            AnoAgricolaBO anoAgricola,
            CulturaBO cultura,
            IEnumerable<CustoAAtivarDTO> custos,
            IEnumerable<MovimentoContabilDTO> movimentosContabeis,
            IEnumerable<SumarioDeProducaoPorAnoDeBalancoDTO> producoes,
            IEnumerable<SumarioDeVendasPorAnoDeBalancoDTO> vendas,
            IEnumerable<SaldoEmEstoquePorAnoDeBalancoDTO> estoques,
            DateTime dataDeReferencia)
        {
            var ativacao = new AtivacaoDeCustosBO
            {
                IdEmpresa = idEmpresa,
                IdAnoAgricola = anoAgricola.Id,
                IdCultura = cultura.Id,
                Repositorio = repositorio
            };

            // The activation is saved before its entries are built and saved, and nothing is
            // committed until SubmitChanges.
            repositorio.AtivacoesDeCustos.SalvaAtivacao(ativacao);
            var ctbAtivacao = ativacao.ContabilizaAtivacao(custos, dataDeReferencia);
            Repositorio.LancamentosContabeis.Salva(ctbAtivacao);

            // Without production there is nothing to spread the amount by, so only the activation
            // and its cost entry are committed.
            decimal totalProduzido = producoes.Any() ? producoes.Sum(p => p.Quantidade) : 0;
            if (totalProduzido == 0)
            {
                Repositorio.SubmitChanges();
                return;
            }

            decimal totalDeCustos = custos.Sum(c => c.Valor);
            // The amount to spread is the net debit of the prior movements across all years, plus
            // the new costs; a zero net skips the spreading.
            decimal totalDebitos = movimentosContabeis.Sum(m => m.ValorDebito - m.ValorCredito) + totalDeCustos;
            if (totalDebitos == 0)
            {
                Repositorio.SubmitChanges();
                return;
            }

            var mesInicalDoAnoAgricola = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("MES_INICIAL_DO_ANO_AGRICOLA");
            // A balance year closes the month before the agricultural year starts: a start month
            // of 7 closes in 6, and a start month of 1 or less closes in 12.
            var mesFinalDoBalanco = mesInicalDoAnoAgricola <= 1 ? 12 : mesInicalDoAnoAgricola - 1;
            // ToDictionary throws ArgumentException if two production summaries share a balance
            // year; sales and stock use lookups, which accept several rows per year.
            var producoesPorAnoDeBalanco = producoes.ToDictionary(p => p.AnoDeBalanco);
            var vendasPorAnoDeBalanco = vendas.ToLookup(p => p.AnoDeBalanco);
            var estoquesPorAnoDeBalanco = estoques.ToLookup(e => e.AnoDeBalanco);
            // Only balance years from the reference date's year onward are spread, in ascending
            // order, though totalProduzido still covers every year given.
            movimentosContabeis = movimentosContabeis
                .Where(m => m.AnoDeBalanco >= dataDeReferencia.Year)
                .OrderBy(s => s.AnoDeBalanco)
                .ToList();
            foreach (var movimento in movimentosContabeis)
            {
                decimal totalProduzidoNoAno = (producoesPorAnoDeBalanco.ContainsKey(movimento.AnoDeBalanco) ? producoesPorAnoDeBalanco[movimento.AnoDeBalanco].Quantidade : 0);
                // A single movement takes the whole amount; otherwise each takes its year's share
                // of production, so 1000 with 300 of 1000 units produced that year gives 300.00.
                decimal parcela = movimentosContabeis.Count() == 1 ? 1 : totalProduzidoNoAno / totalProduzido;
                decimal valor = decimal.Round(totalDebitos * parcela, 2);
                if (valor == 0)
                    continue;

                decimal totalVendas = vendasPorAnoDeBalanco.Contains(movimento.AnoDeBalanco) ? vendasPorAnoDeBalanco[movimento.AnoDeBalanco].Sum(v => v.Quantidade) : 0;
                decimal totalEstoque = estoquesPorAnoDeBalanco.Contains(movimento.AnoDeBalanco) ? estoquesPorAnoDeBalanco[movimento.AnoDeBalanco].Sum(e => e.Saldo) : 0;
                decimal totalMercadorias = totalVendas + totalEstoque;
                // A year with neither sales nor stock has nothing to carry the amount and is
                // skipped.
                if (totalMercadorias == 0)
                    continue;

                // Adjustments are dated with MyDate.UltimoDiaDoMes for the closing month and the
                // movement's balance year.
                DateTime dataDeReerencia = MyDate.UltimoDiaDoMes(mesFinalDoBalanco, movimento.AnoDeBalanco);

                // Sales take their share of valor by quantity: 300 with 100 sold and 200 in stock
                // gives 100.00 to CMV, leaving 200.00 for stock.
                decimal valorAjusteDeCmv = totalVendas == 0 ? 0 : decimal.Round((valor * (totalVendas / totalMercadorias)), 2);
                if (valorAjusteDeCmv != 0)
                {
                    var vendasDoAno = vendasPorAnoDeBalanco[movimento.AnoDeBalanco].ToList();
                    var ctbAjusteCmv = ativacao.ContabilizaAjusteDeCmv(valorAjusteDeCmv, vendasDoAno, dataDeReerencia);
                    Repositorio.LancamentosContabeis.Salva(ctbAjusteCmv);
                }

                if (totalEstoque == 0)
                    continue;

                var valorAjusteFinanceiroDeEstoque = valor - valorAjusteDeCmv;
                
                var ajustesFinaceiros = new List<decimal>();
                var estoquesDoAno = estoquesPorAnoDeBalanco[movimento.AnoDeBalanco].ToList();
                foreach (var e in estoquesDoAno)
                {
                    var ajuste = decimal.Round(valorAjusteFinanceiroDeEstoque * (e.Saldo / totalEstoque), 2);
                    ajustesFinaceiros.Add(ajuste);
                }

                // Stock shares are rounded to cents, and any difference from valor is added to the
                // last balance: 100 over three equal balances gives 33.33, 33.33 and 33.34.
                var totalAjustesCalculados = ajustesFinaceiros.Sum() + valorAjusteDeCmv;
                var diferencaParaAjustar = valor - totalAjustesCalculados;
                if (diferencaParaAjustar != 0)
                    ajustesFinaceiros[ajustesFinaceiros.Count - 1] += diferencaParaAjustar;

                var ctbAjusteFinanceiro = ativacao.ContabilizaAjusteFinanceiroDeEstoque(estoquesDoAno, ajustesFinaceiros, dataDeReerencia);
                Repositorio.LancamentosContabeis.Salva(ctbAjusteFinanceiro);
                // Each balance gets a stock movement with the same adjustment as its partida, so
                // the entry and the movements match item by item.
                for (int i = 0; i < estoquesDoAno.Count; i++)
                {
                    var estoqueDoAno = estoquesDoAno[i];
                    var ajuste = ajustesFinaceiros[i];
                    var mvtAjusteFinanceiro = ativacao.CriaMovimentoDeAjusteFinanceiroDeEstoque(estoqueDoAno, idUsuario, ajuste, dataDeReerencia);
                    Repositorio.MovimentosDeEstoque.SalvaMovimento(mvtAjusteFinanceiro);
                }
            }

            Repositorio.SubmitChanges();
        }
    }
}
