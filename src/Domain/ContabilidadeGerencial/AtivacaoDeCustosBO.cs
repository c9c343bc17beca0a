/*
 * Builds the accounting entries and stock movements that move a crop's accumulated costs into its
 * crops-in-formation account for one company, agricultural year and crop. The three ids are set
 * first. AnoAgricola and Cultura then load lazily through the repository and stay cached until
 * their id changes. ContabilizaAtivacao posts the costs themselves, and ContabilizaAjusteDeCmv
 * spreads a cost share over the year's sales on the CMV account.
 * ContabilizaAjusteFinanceiroDeEstoque and CriaMovimentoDeAjusteFinanceiroDeEstoque spread the
 * remainder over stock balances as value-only movements. Each result is subscribed to this
 * object's PropertyChanged, so it stays linked to this object after it is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataTransfer.DTO;
using Domain.ControleAgricola;
using Domain.Estoques;
using Infra.TypeExtension;

namespace Domain.ContabilidadeGerencial
{
    public class AtivacaoDeCustosBO : BasicBO
    {
        private int idAnoAgricola;
        private int idCultura;
        /// <summary>
        /// Cached year, null until AnoAgricola first loads it; the IdAnoAgricola setter sets it
        /// back to null so that a changed id is looked up again.
        /// </summary>
        private AnoAgricolaBO anoAgricola;
        /// <summary>
        /// Cached crop, using the same scheme as anoAgricola but reset by IdCultura.
        /// </summary>
        private CulturaBO cultura;
        private int idEmpresa;

        public int IdEmpresa
        {
            get { return idEmpresa; }
            set
            {
                // An unchanged value returns early, so no PropertyChanged event reaches the
                // entries and movements already subscribed.
                if (idEmpresa == value)
                    return;

                idEmpresa = value;
                OnPropertyChanged(nameof(IdEmpresa));
            }
        }

        public int IdAnoAgricola
        {
            get { return idAnoAgricola; }
            set
            {
                if (idAnoAgricola == value)
                    return;

                idAnoAgricola = value;
                // Dropping the cache forces the next AnoAgricola read to query the new id; Cultura
                // is also announced as changed, though its own cache is left as it is.
                anoAgricola = null;
                OnPropertyChanged(nameof(AnoAgricola));
                OnPropertyChanged(nameof(Cultura));
                OnPropertyChanged(nameof(IdAnoAgricola));
            }
        }

        public int IdCultura
        {
            get { return idCultura; }
            set
            {
                if (idCultura == value)
                    return;

                idCultura = value;
                // Dropping the cache forces the next Cultura read to query the new id.
                cultura = null;
                OnPropertyChanged(nameof(Cultura));
                OnPropertyChanged(nameof(IdCultura));
            }
        }

        public AnoAgricolaBO AnoAgricola
        {
            get
            {
                if (anoAgricola != null)
                    return anoAgricola;

                // Loads on first use, so reading this before IdAnoAgricola is set queries id 0; an
                // id with no match throws instead of returning null.
                anoAgricola = repositorio.AnosAgricolas.ConsultaAno(idAnoAgricola);
                if (anoAgricola == null)
                    throw new Exception("Ano não encontrado!");

                // The loaded year is given this object's repository before it is cached and
                // returned.
                anoAgricola.Repositorio = repositorio;
                return anoAgricola;
            }
        }

        public CulturaBO Cultura
        {
            get
            {
                if (cultura != null)
                    return cultura;

                // Same lazy load as AnoAgricola, so every method below that reads Cultura fails
                // early for an unknown crop.
                cultura = repositorio.Culturas.Consulta(idCultura);
                if (cultura == null)
                    throw new Exception("Cultura não encontrada!");

                cultura.Repositorio = repositorio;
                return cultura;
            }
        }

        /// <summary>
        /// Turns the cost list into one balanced entry: each nonzero cost is reversed on its own
        /// account, and the opposite side is gathered on the crop's formation account. For example,
        /// costs of 100 on account A and -30 on account B give A credit 100, B debit 30, formation
        /// debit 100 and formation credit 30, with a Valor of 130.
        /// </summary>
        public LancamentoContabilBO ContabilizaAtivacao(IEnumerable<CustoAAtivarDTO> custos, DateTime dataDeReferencia)
        {
            // Both a missing and a zero account id are refused, since every path below writes
            // partidas to that account.
            if (!Cultura.IdContaCulturasEmFormacao.HasValue || Cultura.IdContaCulturasEmFormacao == 0)
                throw new Exception("Conta contábil de culturas em formação não atribuída para " + Cultura.Nome + "!");

            // Positive and negative costs are summed separately, both as positive amounts, so they
            // can become the two formation partidas; the sequence is enumerated again below, so it
            // must yield the same items each time.
            decimal totalDebito = custos.Where(t => t.Valor > 0).Select(t => t.Valor).Sum();
            decimal totalCredito = custos.Where(t => t.Valor < 0).Select(t => -t.Valor).Sum();

            // Valor is the gross amount, debits plus credits, not their net.
            var lancamento = new LancamentoContabilBO
            {
                DataReferencia = dataDeReferencia,
                Historico = "ATIVAÇÃO DOS CUSTOS DE " + Cultura.Nome + " - " + AnoAgricola.AnoFormatado,
                IdAnoAgricola = IdAnoAgricola,
                IdEmpresa = IdEmpresa,
                Origem = "Ativação de custos",
                IsTransferenciaDeSaldo = false,
                Valor = totalDebito + totalCredito
            };
            // Attaching the entry's OrigemChanged handler lets property changes raised later by
            // this object reach the entry; the event also keeps a reference to the entry.
            this.PropertyChanged += lancamento.OrigemChanged;

            foreach (var custo in custos)
            {
                // A zero cost would add a partida with neither side set, so it is skipped; it also
                // adds nothing to either total.
                if (custo.Valor == 0)
                    continue;

                // The sign is inverted relative to the formation side: a positive cost becomes a
                // credit here and a negative one a debit.
                lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
                {
                    IdContaContabil = custo.IdContaContabil,
                    ValorDebito = custo.Valor < 0 ? -custo.Valor : (decimal?)null,
                    ValorCredito = custo.Valor > 0 ? custo.Valor : (decimal?)null
                });
            }

            // Each formation partida is added only when its side has an amount, so an all-positive
            // list yields one formation debit and no empty credit line.
            if (totalDebito != 0)
            {
                lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
                {
                    IdContaContabil = Cultura.IdContaCulturasEmFormacao.Value,
                    ValorDebito = totalDebito
                });
            }

            if (totalCredito != 0)
            {
                lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
                {
                    IdContaContabil = Cultura.IdContaCulturasEmFormacao.Value,
                    ValorCredito = totalCredito
                });
            }

            return lancamento;
        }

        /// <summary>
        /// Moves valor between the formation account and CMV, spreading the CMV side over the sales
        /// by quantity and business unit. A positive valor credits formation and debits CMV, a
        /// negative one reverses both sides, and Valor holds the absolute amount.
        /// </summary>
        public LancamentoContabilBO ContabilizaAjusteDeCmv(decimal valor, IEnumerable<SumarioDeVendasPorAnoDeBalancoDTO> vendas, DateTime dataDeReferencia)
        {
            // Both accounts must be set and nonzero, because the method writes to each.
            if (!Cultura.IdContaCulturasEmFormacao.HasValue || Cultura.IdContaCulturasEmFormacao == 0)
                throw new Exception("Conta contábil de culturas em formação não atribuída para " + Cultura.Nome + "!");

            if (!Cultura.IdContaCmv.HasValue || Cultura.IdContaCmv == 0)
                throw new Exception("Conta contábil de CMV não atribuída para " + Cultura.Nome + "!");

            // Each sale's share divides by this total, so a sale list whose quantities sum to zero
            // throws DivideByZeroException as soon as the first sale is processed.
            decimal totalDeVendas = vendas.Sum(v => v.Quantidade);

            var lancamento = new LancamentoContabilBO
            {
                DataReferencia = dataDeReferencia,
                Historico = "AJUSTE DE CMV DE " + Cultura.Nome + " - " + AnoAgricola.AnoFormatado,
                IdAnoAgricola = IdAnoAgricola,
                IdEmpresa = IdEmpresa,
                Origem = "Ativação de custos",
                Valor = Math.Abs(valor)
            };
            this.PropertyChanged += lancamento.OrigemChanged;

            // The formation side sits opposite the CMV side; with a zero valor both of its amounts
            // stay null.
            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
            {
                IdContaContabil = Cultura.IdContaCulturasEmFormacao.Value,
                ValorDebito = valor < 0 ? -valor : (decimal?)null,
                ValorCredito = valor > 0 ? valor : (decimal?)null
            });

            foreach (var venda in vendas)
            {
                // Each share is valor times quantity over the total, rounded to cents, so the
                // shares can miss the total: 100 over three equal sales gives 33.33 each, 99.99 in
                // all.
                lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
                {
                    IdContaContabil = Cultura.IdContaCmv.Value,
                    IdUnidadeDeNegocios = venda.IdUnidadeDeNegocio,
                    ValorDebito = valor > 0 ? (decimal?)decimal.Round(valor * venda.Quantidade / totalDeVendas, 2) : null,
                    ValorCredito = valor < 0 ? (decimal?)decimal.Round(-valor * venda.Quantidade / totalDeVendas, 2) : null
                });
            }
            // The entry total is then passed to AjustaDebitos or AjustaCreditos, on the side that
            // holds those rounded CMV shares; a zero valor takes the credit branch.
            if (valor > 0) lancamento.AjustaDebitos(lancamento.Valor.Value);
            else lancamento.AjustaCreditos(lancamento.Valor.Value);

            return lancamento;
        }

        /// <summary>
        /// Posts a balance-transfer entry that moves the summed adjustments between the formation
        /// account and each stock balance's own account, with one partida per balance.
        /// </summary>
        public LancamentoContabilBO ContabilizaAjusteFinanceiroDeEstoque(IEnumerable<SaldoEmEstoquePorAnoDeBalancoDTO> saldosEmEstoque, List<decimal> valoresDosAjustes, DateTime dataDeReferencia)
        {
            if (!Cultura.IdContaCulturasEmFormacao.HasValue || Cultura.IdContaCulturasEmFormacao == 0)
                throw new Exception("Conta contábil de culturas em formação não atribuída para " + Cultura.Nome + "!");

            // The formation partida carries only the net of all adjustments, while each stock
            // partida keeps its own sign, so mixed signs still balance: adjustments of 50 and -20
            // give stock debit 50, stock credit 20 and formation credit 30.
            decimal valorDoAjuste = valoresDosAjustes.Sum();

            var lancamento = new LancamentoContabilBO
            {
                DataReferencia = dataDeReferencia,
                Historico = "AJUSTE DE CUSTO MÉDIO DE " + Cultura.Nome + " - " + AnoAgricola.AnoFormatado + " (ATIVAÇÃO DOS CUSTOS)",
                IdAnoAgricola = IdAnoAgricola,
                IdEmpresa = IdEmpresa,
                Origem = "Ativação de custos",
                IsTransferenciaDeSaldo = true,
                Valor = Math.Abs(valorDoAjuste)
            };
            this.PropertyChanged += lancamento.OrigemChanged;

            lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
            {
                IdContaContabil = Cultura.IdContaCulturasEmFormacao.Value,
                ValorDebito = valorDoAjuste < 0 ? -valorDoAjuste : (decimal?)null,
                ValorCredito = valorDoAjuste > 0 ? valorDoAjuste : (decimal?)null
            });

            // Balances and adjustments are paired by position, so valoresDosAjustes needs at least
            // as many items as there are balances, in the same order; Count and ElementAt walk the
            // sequence again on every pass unless it implements IList.
            for (int i = 0; i < saldosEmEstoque.Count(); i++)
            {
                var saldo = saldosEmEstoque.ElementAt(i);
                var ajuste = valoresDosAjustes[i];

                // A zero adjustment produces a partida with both sides null.
                lancamento.AdicionaPartida(new LancamentoContabilBO.Partida
                {
                    IdContaContabil = saldo.IdContaContabil,
                    ValorDebito = ajuste > 0 ? ajuste : (decimal?)null,
                    ValorCredito = ajuste < 0 ? -ajuste : (decimal?)null
                });
            }

            return lancamento;
        }

        /// <summary>
        /// Builds a stock movement, not saved here, that changes only value: quantity, volumes and
        /// average cost are zero. The sign of valor picks the nature, so a positive amount is an
        /// ENTRADA and a zero or negative one a SAIDA, stored as the absolute value.
        /// </summary>
        public MovimentoDeEstoqueBO CriaMovimentoDeAjusteFinanceiroDeEstoque(SaldoEmEstoquePorAnoDeBalancoDTO saldoDeEstoque, int idUsuario, decimal valor, DateTime dataDeReerencia)
        {
            // DataEHora records the moment of creation, while DataReferencia carries the given
            // accounting date; the volume unit reuses the balance's unit of measure.
            var movimento = new MovimentoDeEstoqueBO
            {
                CustoMedio = 0,
                DataEHora = DateTime.Now,
                DataReferencia = dataDeReerencia,
                Historico = "AJUSTE DE CUSTO MÉDIO DE " + Cultura.Nome + " - " + AnoAgricola.AnoFormatado + " (ATIVAÇÃO DOS CUSTOS)",
                IdItem = saldoDeEstoque.IdItem,
                IdLocal = saldoDeEstoque.IdLocal,
                IdUnidadeDeMedida = saldoDeEstoque.IdUnidadeDeMedida,
                IdUnidadeDeVolume = saldoDeEstoque.IdUnidadeDeMedida,
                IdUsuario = idUsuario,
                Multiplo = 1,
                Natureza = valor > 0 ? "ENTRADA" : "SAIDA",
                NumeroDeVolumes = 0,
                NumeroDoLote = null,
                NumeroDocumento = string.Empty,
                Origem = "Ativação de custos",
                Quantidade = 0,
                Valor = Math.Abs(valor)
            };
            // As with the entries, the movement is subscribed to this object's PropertyChanged.
            this.PropertyChanged += movimento.OrigemChanged;

            return movimento;
        }
    }
}
