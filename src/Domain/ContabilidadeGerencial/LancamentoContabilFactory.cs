/*
 * Builds unsaved double-entry accounting entries (LancamentoContabilBO) from many business events:
 * payables and receivables, advance billing, cost allocations, processing, service orders, feed
 * consumption, stock movements, grain shipments and freight, exchange-rate variation,
 * interest-provision write-offs, material withdrawals and returns, and input application sheets.
 * Every Cria overload follows the same pattern: fill the header (date, history, company, crop
 * year, origin and source id, total Valor), then add partidas one by one through AdicionaPartida.
 * Some overloads round per-line amounts and then call AjustaDebitos or AjustaCreditos with the
 * entry total. The factory holds no state, so calls are independent and can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.ControleAgricola;
using Domain.entity;
using Domain.Estoques;
using Domain.Financeiro;
using Infra;
using Infra.Service;
using Infra.TypeExtension;
using DataTransfer.DTO;

namespace Domain.ContabilidadeGerencial
{
	/// <summary>
	/// Classe que encapsula a regra de criação de lançamentos contábeis de várias origens.
	/// </summary>
	public class LancamentoContabilFactory
	{       
        /// <summary>
        /// Starts from a copy of the model entry made by Atualiza, then rebinds it to the given
        /// payable: its emission date, its id as origin and its principal as value. The partidas
        /// come only from the model.
        /// </summary>
        public LancamentoContabilBO Cria(LancamentoContabilDTO modelo, ContaAPagar contaAPagar)
        {
			LancamentoContabilBO lancamento = new LancamentoContabilBO();
			lancamento.Atualiza(modelo);

			// Clearing TimeStamp lets the copy be handled as a new entry rather than as the model
			// it was copied from.
			lancamento.TimeStamp = null;
			// Any due-date text is first stripped from the copied history and the payable's own
			// due date is appended, so reusing a model never leaves two due dates in the text. The
			// "dd/MM/yyyy" format uses the current culture's date separator.
			lancamento.Historico = new HistoricoContabilParser().RemoveVencimento(lancamento.Historico) + string.Format(" VENCIMENTO {0:dd/MM/yyyy}", contaAPagar.DataVencimento );
			// DataEmissao is nullable, and .Value throws InvalidOperationException when the
			// payable has no emission date.
			lancamento.DataReferencia = contaAPagar.DataEmissao.Value;
			lancamento.IdOrigem = contaAPagar.Id;
			lancamento.Valor = contaAPagar.ValorPrincipal;

			return lancamento;
        }

        /// <summary>
        /// Same steps as the payable overload, applied to a receivable: new due date in the
        /// history, its emission date, its id and its principal.
        /// </summary>
        public LancamentoContabilBO Cria(LancamentoContabilDTO modelo, ContaAReceber contaAReceber)
        {
			LancamentoContabilBO lancamento = new LancamentoContabilBO();
			lancamento.Atualiza(modelo);

			lancamento.TimeStamp = null;
			lancamento.Historico = new HistoricoContabilParser().RemoveVencimento(lancamento.Historico) + string.Format(" VENCIMENTO {0:dd/MM/yyyy}", contaAReceber.DataVencimento);
			lancamento.DataReferencia = contaAReceber.DataEmissao.Value;
			lancamento.IdOrigem = contaAReceber.Id;
			lancamento.Valor = contaAReceber.ValorPrincipal;

			return lancamento;
        }

		/// <summary>
		/// The entry value is the smaller of the bill's total and its remaining advance-billing
		/// balance. For example, a total of 1000 with a balance of 400 posts 400, and a total of
		/// 300 with a balance of 400 posts 300. Dated today, not on the bill's date.
		/// </summary>
		public LancamentoContabilBO Cria(FaturavelDTO faturavel, int idAnoAgricola, int idContaDebito)
		{
			LancamentoContabilBO lancamento = new LancamentoContabilBO
			{
				DataReferencia = DateTime.Today,
				Historico = "COMPENSAÇÃO DE FATURAMENTO ANTECIPADO DE SERVIÇOS",
				IdAnoAgricola = idAnoAgricola,
				IdEmpresa = faturavel.IdEmpresa,
				IdOrigem = faturavel.Id,
				Origem = "Compensação Fat. Antecipado",
				Valor = (faturavel.ValorTotal > faturavel.SaldoFaturamentoAntecipado) ? (faturavel.SaldoFaturamentoAntecipado) : (faturavel.ValorTotal)
			};

			// Debit on the given account, tied to the billed party. The credit on the revenue
			// account carries the business unit, so both sides post the same capped value.
			LancamentoContabilBO.Partida partidaDebito = new LancamentoContabilBO.Partida
			{
				IdContaContabil = idContaDebito,
				ValorDebito = lancamento.Valor,
				IdClienteFornecedor = faturavel.IdSacado
			};
			lancamento.AdicionaPartida(partidaDebito);

			LancamentoContabilBO.Partida partidaCredito = new LancamentoContabilBO.Partida
			{
				IdContaContabil = faturavel.IdContaDeReceita,
				IdUnidadeDeNegocios = faturavel.IdUnidadeDeNegocio,
				ValorCredito = lancamento.Valor
			};
			lancamento.AdicionaPartida(partidaCredito);

			return lancamento;
		}

		/// <summary>
		/// One credit of the full amount to the source account, then one debit per contract on that
		/// same account, each linked to the contract. The debits are not reconciled to ValorARatear
		/// here, so their sum matches the credit only if the contract values already add up to it.
		/// </summary>
		public LancamentoContabilBO Cria(RateioPorContratoDTO rateio)
		{
			// SpecifyKind only relabels the date as UTC and does not shift its clock value.
			// IdOrigem is 0 because an allocation has no single source record.
			LancamentoContabilBO lancamento = new LancamentoContabilBO
			{
				DataReferencia = DateTime.SpecifyKind(rateio.DataDeReferencia, DateTimeKind.Utc),
				Historico = "Rateio",
				IdAnoAgricola = rateio.IdAnoAgricola,
				IdEmpresa = rateio.IdEmpresa,
				IdOrigem = 0,
				Origem = "Rateio",
				Valor = rateio.ValorARatear
			};

			LancamentoContabilBO.Partida partidaCredito = new LancamentoContabilBO.Partida
			{
				IdCentroDeCustos = rateio.IdCentroDeCustos,
				IdUnidadeDeNegocios = rateio.IdUnidadeDeNegocio,
				IdContaContabil = rateio.ContaDeOrigem.Id,
				ValorCredito = rateio.ValorARatear
			};
			lancamento.AdicionaPartida(partidaCredito);

			// Contracts with a zero value are skipped, so no empty debit lines are posted.
			foreach (var contrato in rateio.Contratos.Where(c => c.Valor != 0).AsEnumerable())
			{
				var partidaDebito = new LancamentoContabilBO.Partida
				{
					IdContaContabil = rateio.ContaDeOrigem.Id,
					IdUnidadeDeNegocios = contrato.IdUnidadeDeNegocio,
					IdVinculo = contrato.IdContrato,
					TipoDeVinculo = "Contrato de serviços",
					ValorDebito = contrato.Valor
				};
				lancamento.AdicionaPartida(partidaDebito);
			}

			return lancamento;
		}

		/// <summary>
		/// Allocates one origin's amount to the destinations by percentage. The credit and all
		/// debits use the origin's account and differ only in cost center or contract link.
		/// </summary>
		public LancamentoContabilBO Cria(RateioDTO rateio, RateioDTO.Origem origem)
		{
			LancamentoContabilBO lancamento = new LancamentoContabilBO
			{
				DataReferencia = rateio.DataDeReferencia,
				Historico = "Rateio",
				IdAnoAgricola = rateio.IdAnoAgricola,
				IdEmpresa = rateio.IdEmpresa,
				IdOrigem = 0,
				Origem = "Rateio",
				Valor = origem.ValorARatear
			};

			var partidaCredito = new LancamentoContabilBO.Partida
			{
				IdCentroDeCustos = rateio.IdCentroDeCustos,
				IdUnidadeDeNegocios = rateio.IdUnidadeDeNegocio,
				IdContaContabil = origem.IdContaContabil,
				ValorCredito = origem.ValorARatear
			};
			lancamento.AdicionaPartida(partidaCredito);

			// TipoDeDestino 1 means the destination id is a cost center. Any other type means it
			// is a service-contract link. Percentagem is read as a value out of 100, and each
			// debit is rounded to cents.
			foreach (var destino in rateio.Destinos)
			{
				var partidaDebito = new LancamentoContabilBO.Partida
				{
					IdContaContabil = origem.IdContaContabil,
					IdCentroDeCustos = destino.TipoDeDestino == 1 ? (int?)destino.IdDestino : null,
					IdUnidadeDeNegocios = destino.IdUnidadeDeNegocio,
					IdVinculo = destino.TipoDeDestino != 1 ? (int?)destino.IdDestino : null,
					TipoDeVinculo = destino.TipoDeDestino == 1 ? null : "Contrato de serviços",
					ValorDebito = decimal.Round(origem.ValorARatear * (destino.Percentagem / 100), 2)
				};

				lancamento.AdicionaPartida(partidaDebito);
			}

			// Sum skips the credit partida's null ValorDebito, so this is the origin amount minus
			// the rounded debits. Example: 100.00 split 33.33% three ways gives 33.33 each, a sum
			// of 99.99 and a difference of 0.01.
			decimal? diferenca = origem.ValorARatear - lancamento.Partidas.Sum(p => p.ValorDebito);

			if (diferenca != 0)
			{
				//Jogo as diferenças de arredondamento entre os destinos no último débito.
				var ultimo = lancamento.Partidas.Last();
				// Because the credit was added first, the last partida is the final destination's
				// debit whenever there is at least one destination. In the example it becomes
				// 33.34 and the debits total 100.00.
				ultimo.ValorDebito += diferenca;
			}

			return lancamento;
		}

		/// <summary>
		/// Processing consumes raw material and produces goods. The first "SAIDA" movement supplies
		/// the value and history and is credited to the raw material group's account. Each
		/// "ENTRADA" movement is debited to its own item group's account at its own value.
		/// </summary>
		public LancamentoContabilBO Cria(BeneficiamentoDTO beneficiamento, IEnumerable<MovimentoDeEstoqueDTO> movimentosDeEstoque, AnoAgricolaBO anoAgricola)
		{
			// Only the first outgoing movement is used. Produced items are all the incoming ones,
			// and movements of any other nature are ignored.
			var movimentoDeEstoqueBeneficiado = movimentosDeEstoque.FirstOrDefault(m => m.Natureza == "SAIDA");
			var movimentosDeEstoqueGerados = movimentosDeEstoque.Where(m => m.Natureza == "ENTRADA").ToList();

			var lancamento = new LancamentoContabilBO
			{
				IdOrigem = beneficiamento.Id,
				Origem = "Beneficiamento",
				DataReferencia = beneficiamento.Data,
				Historico = movimentoDeEstoqueBeneficiado.Historico,
				IdAnoAgricola = anoAgricola.Id,
				IdEmpresa = beneficiamento.LocalDeArmazenagemDaMateriaPrima.IdEmpresa,
				NumeroDocumento = string.Format("Beneficiamento {0}", beneficiamento.Id),
				Valor = movimentoDeEstoqueBeneficiado.Valor,
			};

			var partidaCredito = new LancamentoContabilBO.Partida
			{
				IdContaContabil = beneficiamento.MateriaPrima.Grupo.IdContaContabil,
				ValorCredito = movimentoDeEstoqueBeneficiado.Valor
			};
			lancamento.AdicionaPartida(partidaCredito);

			foreach (var movimento in movimentosDeEstoqueGerados)
			{
				var partidaDebito = new LancamentoContabilBO.Partida
				{
					IdContaContabil = movimento.ItemDeEstoque.Grupo.IdContaContabil,
					ValorDebito = movimento.Valor
				};

				lancamento.AdicionaPartida(partidaDebito);
			}

			return lancamento;
		}

		/// <summary>
		/// Charges a service order to the crop fields it covers. The total is price per hectare
		/// times the order's total area, rounded to cents, and one debit per field uses that
		/// field's area. The company comes from the first field, so the order needs at least one
		/// field.
		/// </summary>
		public LancamentoContabilBO Cria(OrdemDeServicoBO ordem, int idContaDebito)
		{
			var lancamento = new LancamentoContabilBO
			{
				DataReferencia = ordem.DataDeEmissao,
				Historico = "SERVIÇOS DE " + ordem.Operacao.Nome + " - " + ordem.Cultura.Nome + " SAFRA " + ordem.AnoAgricola.AnoFormatado + " " + ordem.Safra,
				IdAnoAgricola = ordem.IdAnoAgricola,
				IdEmpresa = ordem.Lavouras.First().Lavoura.IdEmpresa,
				IdOrigem = ordem.Id,
				NumeroDocumento = string.Format("OS {0}", ordem.Id),
				Origem = "Ordem de serviço",
				Valor = decimal.Round(ordem.ValorPorHa.Value * ordem.AreaTotal, 2)
			};

			// Each field's debit is rounded separately. Example: 10.005 per ha on two fields of 1
			// ha gives a total of 20.01. decimal.Round uses banker's rounding, so each field gets
			// 10.00, and the debits add up to 20.00.
			foreach (var lavoura in ordem.Lavouras)
			{
				var partida = new LancamentoContabilBO.Partida
				{
					IdCentroDeCustos = lavoura.Lavoura.IdCentroDeCusto,
					IdContaContabil = idContaDebito,
					IdUnidadeDeNegocios = lavoura.Lavoura.CentroDeCusto.IdUnidade,					
					ValorDebito = decimal.Round(ordem.ValorPorHa.Value * lavoura.Area, 2)
				};

				lancamento.AdicionaPartida(partida);
			}

			// At this point Partidas holds only the field debits, so the list handed to
			// AjustaDebitos with the entry total excludes the credit added next.
			lancamento.AjustaDebitos(lancamento.Partidas.ToList(), lancamento.Valor.Value);

			// The credit goes to the contract supplier's payable account for the full total. The
			// supplier must have IdContaFornecedor set, or .Value throws.
			var partidaCredito = new LancamentoContabilBO.Partida
			{
				IdContaContabil = ordem.ContratoDeServico.Fornecedor.IdContaFornecedor.Value,
				IdClienteFornecedor = ordem.ContratoDeServico.IdFornecedor,
				ValorCredito = lancamento.Valor
			};
			lancamento.AdicionaPartida(partidaCredito);

			return lancamento;
		}

		/// <summary>
		/// Books one feed-consumption event: debit the stock group's cost account under the
		/// consuming cost center and its business unit, and credit the group's stock account, both
		/// at the stock movement's value.
		/// </summary>
		public LancamentoContabilBO Cria(ConsumoDeRacaoDTO consumo, MovimentoDeEstoqueBO movimentoDeEstoque, CentroDeCustoBO centroDeCusto)
		{
			// The check runs before anything is built, so a group without a cost account yields no
			// entry at all.
			if (movimentoDeEstoque.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa == null)
			{
				throw new Exception("Conta de custo não definida para o grupo de estoque " + movimentoDeEstoque.ItemDeEstoque.GrupoDeEstoque.Nome + "!");
			}

			// The "###0" format writes the consumption id as a plain integer with no group
			// separators.
			LancamentoContabilBO lancamento = new LancamentoContabilBO
			{
				IdOrigem = consumo.Id,
				Origem = "ConsumoDiarioDeRacao",
				DataReferencia = consumo.DataDeReferencia,
				Historico = "CONSUMO DE " + consumo.NomeDoItemDeEstoque + " EM " + consumo.NomeDoCentroDeCusto + " NESTA DATA",
				IdAnoAgricola = consumo.IdAnoAgricola,
				IdEmpresa = movimentoDeEstoque.LocalDeArmazenagem.IdEmpresa,
				NumeroDocumento = consumo.Id.ToString("###0"),
				Valor = movimentoDeEstoque.Valor
			};

			LancamentoContabilBO.Partida partidaDebito = new LancamentoContabilBO.Partida
			{
				IdContaContabil = movimentoDeEstoque.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa.Value,
				IdCentroDeCustos = consumo.IdCentroDeCusto,
				IdUnidadeDeNegocios = centroDeCusto.IdUnidade,
				ValorDebito = movimentoDeEstoque.Valor
			};
			lancamento.AdicionaPartida(partidaDebito);

			LancamentoContabilBO.Partida partidaCredito = new LancamentoContabilBO.Partida()
			{
				IdContaContabil = movimentoDeEstoque.ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
				ValorCredito = movimentoDeEstoque.Valor
			};
			lancamento.AdicionaPartida(partidaCredito);

			return lancamento;
		}

		/// <summary>
		/// Converts a stock movement's stored partidas into entry partidas, then adds one balancing
		/// partida on the movement's counterpart account.
		/// </summary>
		public LancamentoContabilBO Cria(MovimentoDeEstoque movimentoDeEstoque, IEnumerable<CentroDeCustoBO> centrosDeCustos)
		{
			// Cost centers are indexed by Id to find each partida's business unit. ToDictionary
			// throws ArgumentException if two centers share an Id.
			Dictionary<int, CentroDeCustoBO> centrosDeCustosDic = centrosDeCustos.ToDictionary(c => c.Id);

			LancamentoContabilBO lancamento = new LancamentoContabilBO {
				IdEmpresa = movimentoDeEstoque.IdEmpresa,
				IdAnoAgricola = movimentoDeEstoque.IdAnoAgricola,
				Valor = movimentoDeEstoque.Valor,
				NumeroDocumento = movimentoDeEstoque.NumeroDocumento,
				Origem = "MovimentoDeEstoque",
				IdOrigem = movimentoDeEstoque.Id,
				DataReferencia = movimentoDeEstoque.DataReferencia.Value,
				Historico = movimentoDeEstoque.Historico
			};			

			// A partida's single Valor becomes a credit when Natureza is "CREDITO" and a debit
			// when it is "DEBITO". Any other nature leaves both null. The business unit stays null
			// when the partida has no cost center or the center is not in the list.
			foreach (PartidaContabil partida in movimentoDeEstoque.Partidas)
			{
				var novaPartida = new LancamentoContabilBO.Partida {
					Historico = partida.Historico,
					Id = partida.Id,
					IdCentroDeCustos = partida.IdCentroDeCusto,
					IdClienteFornecedor = partida.IdClienteFornecedor,
					IdContaContabil = partida.IdContaContabil,
					IdLancamento = partida.IdLancamento,
					IdUnidadeDeNegocios = partida.IdCentroDeCusto != null && centrosDeCustosDic.ContainsKey(partida.IdCentroDeCusto.Value) ? centrosDeCustosDic[partida.IdCentroDeCusto.Value].IdUnidade : (int?)null,
					IdVinculo = partida.IdVinculo,
					IsPrevisao = partida.IsPrevisao,
					Quantidade = partida.Quantidade,
					TimeStamp = partida.TimeStamp,
					TipoDeVinculo = partida.TipoDeVinculo,
					ValorCredito = partida.Natureza == "CREDITO" ? partida.Valor : (decimal?) null,
					ValorDebito = partida.Natureza == "DEBITO" ? partida.Valor : (decimal?) null
				};

				lancamento.AdicionaPartida(novaPartida);
			}

			// For "ENTRADA" the counterpart is debited and for "SAIDA" it is credited, always at
			// the movement's full value. Any other nature leaves both sides null. IdContraPartida
			// must have a value or .Value throws.
			LancamentoContabilBO.Partida partidaComplementar = new LancamentoContabilBO.Partida {
				IdContaContabil = movimentoDeEstoque.IdContaContabilContraPartida.Value,
				IdClienteFornecedor = 0,
				ValorDebito = movimentoDeEstoque.Natureza == "ENTRADA" ? movimentoDeEstoque.Valor : (decimal?) null,
				ValorCredito = movimentoDeEstoque.Natureza == "SAIDA" ? movimentoDeEstoque.Valor : (decimal?) null
			};

			lancamento.AdicionaPartida(partidaComplementar);

			return lancamento;
		}

		/// <summary>
		/// Receipt of harvested grain into stock: credit the crop's crops-in-formation account and
		/// debit the stock group's account at the incoming movement's value. The company comes from
		/// the field.
		/// </summary>
		public LancamentoContabilBO Cria(Romaneio romaneio, MovimentoDeEstoqueDTO entrada, GrupoDeEstoqueBO grupo, Lavoura lavoura, CulturaBO cultura)
		{
			var lancamento = new LancamentoContabilBO
			{
				DataReferencia = romaneio.DataDaSaida.Date,
				Historico = entrada.Historico,
				NumeroDocumento = "ORIGEM: NF " + romaneio.NumeroNotaFiscalOrigem + ", DESTINO: NF " + romaneio.NumeroNotaFiscalDestino,
				IdAnoAgricola = romaneio.IdAnoAgricola,
				IdEmpresa = lavoura.IdEmpresa,
				IdOrigem = romaneio.Id,
				Origem = "Romaneio",
				Valor = entrada.Valor
			};

			var partidaCredito = new LancamentoContabilBO.Partida
			{
				IdContaContabil = cultura.IdContaCulturasEmFormacao.Value,
				ValorCredito = entrada.Valor
			};
			lancamento.AdicionaPartida(partidaCredito);

			var partidaDebito = new LancamentoContabilBO.Partida
			{
				IdContaContabil = grupo.IdContaContabil,
				ValorDebito = entrada.Valor
			};
			lancamento.AdicionaPartida(partidaDebito);

			return lancamento;
		}

		/// <summary>
		/// Transfer between storage locations: the same stock-group account is credited and debited
		/// by the same amount, and the entry is flagged IsTransferenciaDeSaldo.
		/// </summary>
		public LancamentoContabilBO Cria(Romaneio romaneio, MovimentoDeEstoqueDTO saida, GrupoDeEstoqueBO grupoDeEstoque, LocalDeArmazenagemBO localDeArmazenagem)
		{
			var lancamento = new LancamentoContabilBO
			{
				DataReferencia = romaneio.DataDaSaida.Date,
				Historico = saida.Historico,
				NumeroDocumento = "ORIGEM: NF " + romaneio.NumeroNotaFiscalOrigem + ", DESTINO: NF " + romaneio.NumeroNotaFiscalDestino,
				IsTransferenciaDeSaldo = true,
				IdAnoAgricola = romaneio.IdAnoAgricola,
				IdEmpresa = localDeArmazenagem.IdEmpresa,
				IdOrigem = romaneio.Id,
				Origem = "Romaneio",
				Valor = saida.Valor
			};
			var partidaCredito = new LancamentoContabilBO.Partida()
			{
				IdContaContabil = grupoDeEstoque.IdContaContabil,
				ValorCredito = saida.Valor
			};
			lancamento.AdicionaPartida(partidaCredito);

			var partidaDebito = new LancamentoContabilBO.Partida()
			{
				IdContaContabil = grupoDeEstoque.IdContaContabil,
				ValorDebito = saida.Valor
			};
			lancamento.AdicionaPartida(partidaDebito);

			return lancamento;
		}

		/// <summary>
		/// Outgoing grain booked as cost of goods sold: credit the stock group's account and debit
		/// the crop's CMV account under the storage location's business unit.
		/// </summary>
		public LancamentoContabilBO Cria(Romaneio romaneio, MovimentoDeEstoqueDTO saida, GrupoDeEstoqueBO grupoDeEstoque, LocalDeArmazenagemBO localDeArmazenagem, CulturaBO cultura)
		{
			var lancamento = new LancamentoContabilBO
			{
				DataReferencia = romaneio.DataDaSaida.Date,
				Historico = saida.Historico,
				NumeroDocumento = "ORIGEM: NF " + romaneio.NumeroNotaFiscalOrigem + ", DESTINO: NF " + romaneio.NumeroNotaFiscalDestino,
				IdAnoAgricola = romaneio.IdAnoAgricola,
				IdEmpresa = localDeArmazenagem.IdEmpresa,
				IdOrigem = romaneio.Id,
				Origem = "Romaneio",
				Valor = saida.Valor
			};
			var partidaCredito = new LancamentoContabilBO.Partida()
			{
				IdContaContabil = grupoDeEstoque.IdContaContabil,
				ValorCredito = saida.Valor
			};
			lancamento.AdicionaPartida(partidaCredito);

			var partidaDebito = new LancamentoContabilBO.Partida()
			{
				IdUnidadeDeNegocios = localDeArmazenagem.IdUnidadeDeNegocio,
				IdContaContabil = cultura.IdContaCmv.Value,
				ValorDebito = saida.Valor
			};
			lancamento.AdicionaPartida(partidaDebito);

			return lancamento;
		}

		/// <summary>
		/// Shipment straight from a field, valued at the price list (PrecoDePauta) rather than from
		/// a stock movement. It moves value from crops-in-formation to the crop's CMV account.
		/// </summary>
		public LancamentoContabilBO Cria(Romaneio romaneio, ItemDeEstoqueBO itemDeEstoque, Lavoura lavoura, CulturaBO cultura)
		{
			decimal peso;

			// Destination weights are used once a final destination weight exists (greater than
			// 0). Otherwise origin weights are used. DeduzirDescontos picks the net weight after
			// discounts ("Final") over the plain net weight. The weight is rounded to whole
			// kilograms with banker's rounding, so 12344.5 becomes 12344.
			if (romaneio.PesoLiquidoFinalDestino > 0)
			{
				peso = decimal.Round(itemDeEstoque.DeduzirDescontos ? romaneio.PesoLiquidoFinalDestino : romaneio.PesoLiquidoDestino);
			}
			else
			{
				peso = decimal.Round(itemDeEstoque.DeduzirDescontos ? romaneio.PesoLiquidoFinalOrigem : romaneio.PesoLiquidoOrigem);
			}

			// The history is cut to 150 characters by Truncate. Valor is the rounded weight times
			// the price, rounded to cents. Example: 1000 kg at 1.2345 gives 1234.50.
			var lancamento = new LancamentoContabilBO
			{
				DataReferencia = romaneio.DataDaSaida.Date,
				Historico = string.Format("EMBARQUE DE {0} Kg DE {1} DE {2} PARA {3} {4} (CUSTO R$ {5}/Kg)",
                    peso, romaneio.NomeDoItemDeEstoque, romaneio.CaptionDoLocalDeOrigem, 
					romaneio.NomeDoCliente, romaneio.NomeDoLocalDeDestino, romaneio.PrecoDePauta).Truncate(150),
				NumeroDocumento = "ORIGEM: NF " + romaneio.NumeroNotaFiscalOrigem + ", DESTINO: NF " + romaneio.NumeroNotaFiscalDestino,
				IdAnoAgricola = romaneio.IdAnoAgricola,
				IdEmpresa = lavoura.IdEmpresa,
				IdOrigem = romaneio.Id,
				Origem = "Romaneio",
				Valor = decimal.Round(peso * romaneio.PrecoDePauta, 2)
			};

			var partidaCredito = new LancamentoContabilBO.Partida
			{
				IdContaContabil = cultura.IdContaCulturasEmFormacao.Value,
				ValorCredito = lancamento.Valor
			};
			lancamento.AdicionaPartida(partidaCredito);

			var partidaDebito = new LancamentoContabilBO.Partida
			{
				IdUnidadeDeNegocios = lavoura.IdUnidadeDeNegocio,
				IdContaContabil = cultura.IdContaCmv.Value,
				ValorDebito = lancamento.Valor
			};
			lancamento.AdicionaPartida(partidaDebito);

			return lancamento;
		}

		/// <summary>
		/// Freight bill for a shipment: credit the carrier's supplier account for the net freight,
		/// then copy each prepared freight debit from the shipment.
		/// </summary>
		public LancamentoContabilBO Cria(Romaneio romaneio, LocalDeArmazenagemBO localDeArmazenagem, ClienteFornecedorBO transportadora)
		{
			// Without a storage location the producer's id is used as the company id, and it must
			// then have a value.
			var lancamento = new LancamentoContabilBO
			{
				IdOrigem = romaneio.Id,
				Origem = "FreteDeGraos",
				DataReferencia = romaneio.DataDaSaida.Date,
				Historico = "CTRC " + romaneio.NumeroDoConhecimento + " DE " + romaneio.NomeDaTransportadora,
				IdAnoAgricola = romaneio.IdAnoAgricola,
				IdEmpresa = localDeArmazenagem != null
					? localDeArmazenagem.IdEmpresa
					: romaneio.IdProdutor.Value,
				NumeroDocumento = romaneio.NumeroDoConhecimento,
				Valor = romaneio.ValorLiquidoFrete
			};

			var partidaTransportadora = new LancamentoContabilBO.Partida
			{
				IdClienteFornecedor = romaneio.IdTransportadora.Value,
				IdContaContabil = transportadora.IdContaFornecedor.Value,
				ValorCredito = romaneio.ValorLiquidoFrete
			};
			lancamento.AdicionaPartida(partidaTransportadora);

			// Only cost center, account, business unit and debit value are copied from each
			// prepared debit. The debits are not checked against the freight credit.
			foreach (LancamentoContabilDTO.Partida partidaDebito in romaneio.DebitosDoFrete)
			{
				var debito = new LancamentoContabilBO.Partida
				{
					IdCentroDeCustos = partidaDebito.IdCentroDeCustos,
					IdContaContabil = partidaDebito.IdContaContabil,
					IdUnidadeDeNegocios = partidaDebito.IdUnidadeDeNegocios,
					ValorDebito = partidaDebito.ValorDebito
				};
				lancamento.AdicionaPartida(debito);
			}

			return lancamento;
		}

        /// <summary>
        /// Books the part of a payable's exchange-rate variation that has not yet been paid. A
        /// positive amount debits the deferred-expense account and credits the supplier account
        /// that holds the principal. A negative amount credits the deferred-revenue account and
        /// debits that supplier account.
        /// </summary>
        public LancamentoContabilBO CriaLancamentoDeVariacaoCambialARealizar(ContaAPagar contaAPagar, Dictionary<string, ContaContabilBO> contasContabeis)
		{
			// Example: a variation of 150 with 40 already paid leaves 110 to book. Zero falls into
			// the else branch, and then both partidas get null values.
			decimal valorDaVariacaoCambialARealizar = contaAPagar.ValorDaVariacaoCambial - contaAPagar.ValorDaVariacaoCambialPaga;

			ContaContabilBO contabilReduzAtivo = null;

			// Both account keys are looked up in the dictionary passed in, and a missing key
			// throws before any entry is built.
			if (valorDaVariacaoCambialARealizar > 0)
			{
				if (!contasContabeis.ContainsKey("CONTA_CONTABIL_DESPESAS_A_REALIZAR_VARIACAO_CAMBIAL"))
				{
					throw new Exception("Conta contábil de despesas de variação cambial a realizar não encontrada!");
				}

				contabilReduzAtivo = contasContabeis["CONTA_CONTABIL_DESPESAS_A_REALIZAR_VARIACAO_CAMBIAL"];
			}
			else
			{
				if (!contasContabeis.ContainsKey("CONTA_CONTABIL_RECEITAS_A_REALIZAR_VARIACAO_CAMBIAL"))
				{
					throw new Exception("Conta contábil de receitas de variação cambial a realizar não encontrada!");
				}

				contabilReduzAtivo = contasContabeis["CONTA_CONTABIL_RECEITAS_A_REALIZAR_VARIACAO_CAMBIAL"];
			}

			// The supplier account is taken from the payable's original entry, from the credit
			// that equals the principal.
			LancamentoContabilDTO.Partida creditoPrincipal = contaAPagar.LancamentoContabil.Partidas.Where(p => p.ValorCredito == contaAPagar.ValorPrincipal).FirstOrDefault();

			if (creditoPrincipal == null)
			{
				// Fallback: the largest credit of the original entry. If that entry has no credit
				// at all, Max throws InvalidOperationException before the null check below.
				decimal maiorCredito = contaAPagar.LancamentoContabil.Partidas.Where(p => p.ValorCredito.HasValue).Select(p => p.ValorCredito.Value).Max();

				creditoPrincipal = contaAPagar.LancamentoContabil.Partidas.Where(p => p.ValorCredito == maiorCredito).FirstOrDefault();
			}

			if (creditoPrincipal == null)
			{
				throw new Exception("Crédito do valor principal não encontrado!");
			}
			
			// The header value is always the absolute amount, while its sign decides which side
			// each partida takes.
			LancamentoContabilBO lancamento = new LancamentoContabilBO
			{
				DataReferencia = DateTime.Today,
				Historico = "VARIAÇÃO CAMBIAL A REALIZAR REF.CONTA A PAGAR A " + contaAPagar.NomeDoFornecedor + " " + contaAPagar.NumeroDocumento,
				IdAnoAgricola = contaAPagar.IdAnoAgricola,
				IdEmpresa = contaAPagar.IdEmpresa,
				IdOrigem = contaAPagar.Id,
				NumeroDocumento = contaAPagar.NumeroDocumento,
				Origem = "Variação cambial de conta a pagar",
				Valor = (valorDaVariacaoCambialARealizar > 0) ? valorDaVariacaoCambialARealizar : -valorDaVariacaoCambialARealizar
			};

			// The two partidas always sit on opposite sides for the same amount. Example: +110
			// debits the deferred-expense account and credits the supplier account, each by 110.
			var contraPartida = new LancamentoContabilBO.Partida
			{
				IdContaContabil = contabilReduzAtivo.Id,
				ValorCredito = (valorDaVariacaoCambialARealizar < 0) ? -valorDaVariacaoCambialARealizar : (decimal?) null,
				ValorDebito = (valorDaVariacaoCambialARealizar > 0) ? valorDaVariacaoCambialARealizar : (decimal?)null
			};
			lancamento.AdicionaPartida(contraPartida);

			var partida = new LancamentoContabilBO.Partida
			{
				IdClienteFornecedor = contaAPagar.IdFornecedor,
				IdContaContabil = creditoPrincipal.IdContaContabil,
				ValorCredito = (valorDaVariacaoCambialARealizar > 0) ? valorDaVariacaoCambialARealizar : (decimal?)null,
				ValorDebito = (valorDaVariacaoCambialARealizar < 0) ? -valorDaVariacaoCambialARealizar : (decimal?)null
			};
			lancamento.AdicionaPartida(partida);

			return lancamento;
		}

		/// <summary>
		/// Receivable counterpart of the payable version, using ValorDaVariacaoCambialAReceber as
		/// given, with no paid amount subtracted. A positive amount credits deferred revenue and
		/// debits the customer account of the principal. Otherwise it debits deferred expense and
		/// credits that account, and zero leaves both sides null.
		/// </summary>
		public LancamentoContabilBO CriaLancamentoDeVariacaoCambialARealizar(ContaAReceber contaAReceber, Dictionary<string, ContaContabilBO> contasContabeis)
		{
			ContaContabilBO contabilNovoSaldo;

			// The account choice is the mirror of the payable case: a gain on a receivable uses
			// the revenue account.
			if (contaAReceber.ValorDaVariacaoCambialAReceber > 0)
			{
				if (!contasContabeis.ContainsKey("CONTA_CONTABIL_RECEITAS_A_REALIZAR_VARIACAO_CAMBIAL"))
				{
					throw new Exception("Conta contábil de receita de variação cambial a realizar não encontrada!");
				}

				contabilNovoSaldo = contasContabeis["CONTA_CONTABIL_RECEITAS_A_REALIZAR_VARIACAO_CAMBIAL"];
			}
			else
			{
				if (!contasContabeis.ContainsKey("CONTA_CONTABIL_DESPESAS_A_REALIZAR_VARIACAO_CAMBIAL"))
				{
					throw new Exception("Conta contábil de despesas de variação cambial a realizar não encontrada!");
				}

				contabilNovoSaldo = contasContabeis["CONTA_CONTABIL_DESPESAS_A_REALIZAR_VARIACAO_CAMBIAL"];
			}

			// Only a debit exactly equal to the principal is accepted here, with no largest-debit
			// fallback.
			var debitoPrincipal = contaAReceber.LancamentoContabil.Partidas.Where(p => p.ValorDebito == contaAReceber.ValorPrincipal).FirstOrDefault();

			if (debitoPrincipal == null)
			{
				throw new Exception("Débito do valor principal não encontrado!");
			}

			LancamentoContabilBO lancamento = new LancamentoContabilBO
			{
				DataReferencia = DateTime.Today,
				Historico = "VARIAÇÃO CAMBIAL A REALIZAR REF.CONTA A RECEBER DE " + contaAReceber.NomeDoCliente + " " + contaAReceber.NumeroDocumento,
				IdAnoAgricola = contaAReceber.IdAnoAgricola,
				IdEmpresa = contaAReceber.IdEmpresa,
				IdOrigem = contaAReceber.Id,
				NumeroDocumento = contaAReceber.NumeroDocumento,
				Origem = "Variação cambial de conta a receber",
				Valor = (contaAReceber.ValorDaVariacaoCambialAReceber > 0) ? contaAReceber.ValorDaVariacaoCambialAReceber : -contaAReceber.ValorDaVariacaoCambialAReceber
			};

			// The same sign rule places the two partidas on opposite sides. Example: -25 debits
			// the deferred-expense account and credits the customer account by 25.
			var contraPartida = new LancamentoContabilBO.Partida
			{
				IdContaContabil = contabilNovoSaldo.Id,
				ValorCredito = (contaAReceber.ValorDaVariacaoCambialAReceber > 0) ? contaAReceber.ValorDaVariacaoCambialAReceber : (decimal?)null,
				ValorDebito = (contaAReceber.ValorDaVariacaoCambialAReceber < 0) ? -contaAReceber.ValorDaVariacaoCambialAReceber : (decimal?)null
			};
			lancamento.AdicionaPartida(contraPartida);

			var partida = new LancamentoContabilBO.Partida
			{
				IdClienteFornecedor = contaAReceber.IdCliente,
				IdContaContabil = debitoPrincipal.IdContaContabil,
				ValorCredito = (contaAReceber.ValorDaVariacaoCambialAReceber < 0) ? -contaAReceber.ValorDaVariacaoCambialAReceber : (decimal?)null,
				ValorDebito = (contaAReceber.ValorDaVariacaoCambialAReceber > 0) ? contaAReceber.ValorDaVariacaoCambialAReceber : (decimal?)null
			};
			lancamento.AdicionaPartida(partida);

			return lancamento;
		}

		/// <summary>
		/// Reverses part of an interest provision. Each credit of the provision becomes a
		/// proportional debit, and the provision's first debit account is credited with the amount
		/// written off.
		/// </summary>
		public LancamentoContabilBO CriaBaixaDeProvisaoDeJuros(CompensacaoDeContasAPagarDTO.Baixa baixa, LancamentoContabilBO provisaoABaixar, DateTime dataDaBaixa, int idEmpresa)
		{
			LancamentoContabilBO lancamento = new LancamentoContabilBO
			{
				DataReferencia = dataDaBaixa,
				Historico = string.Format("BAIXA DE JUROS PROVISIONADOS TÍTULO {0} DE {1}", baixa.IdContaAPagar, baixa.NomeDoFornecedor),
				IdAnoAgricola = baixa.IdAnoAgricola,
				IdEmpresa = idEmpresa,
				IdOrigem = baixa.IdContaAPagar,
				NumeroDocumento = baixa.NumeroDocumento,
				Origem = "BaixaDeProvisaoDeJuros",
				Valor = baixa.ValorBaixaProvisaoJuros
			};

			// Each debit is the credit's share of the provision times the write-off, rounded to
			// cents. Example: a provision of 200 with credits of 150 and 50 and a write-off of 80
			// gives 60 and 20. A null supplier becomes 0.
			foreach (LancamentoContabilBO.Partida partidaProvisao in provisaoABaixar.Partidas)
			{
				if (partidaProvisao.ValorCredito != null)
				{
					LancamentoContabilBO.Partida partidaBaixa = new LancamentoContabilBO.Partida
					{
						IdCentroDeCustos = partidaProvisao.IdCentroDeCustos,
						IdClienteFornecedor = partidaProvisao.IdClienteFornecedor ?? 0,
						IdContaContabil = partidaProvisao.IdContaContabil,
						IdUnidadeDeNegocios = partidaProvisao.IdUnidadeDeNegocios,
						Quantidade = partidaProvisao.Quantidade,
						ValorDebito = decimal.Round(partidaProvisao.ValorCredito.Value / provisaoABaixar.Valor.Value * baixa.ValorBaixaProvisaoJuros, 2)
					};

					lancamento.AdicionaPartida(partidaBaixa);
				}
			}
			// This one-argument overload gets only the total. It is called before the credit is
			// added, so at this point the entry holds only the proportional debits.
			lancamento.AjustaDebitos(lancamento.Valor.Value);

			// The credit reuses the account of the provision's first debit. A provision without
			// any debit throws.
			LancamentoContabilBO.Partida partidaDebitoProvisao = provisaoABaixar.Partidas.Where(partida => partida.ValorDebito != null).FirstOrDefault();

			if (partidaDebitoProvisao == null)
			{
				throw new Exception(string.Format("O débito contábil da provisão de juros do título {0} não foi encontrado!", baixa.IdContaAPagar));
			}

			LancamentoContabilBO.Partida partidaCreditoBaixa = new LancamentoContabilBO.Partida
			{
				IdContaContabil = partidaDebitoProvisao.IdContaContabil,
				ValorCredito = baixa.ValorBaixaProvisaoJuros
			};
			lancamento.AdicionaPartida(partidaCreditoBaixa);

			return lancamento;
		}
        /// <summary>
        /// Cria os lancamentos de retirada de material
        /// </summary>
        /// <param name="retirada">DTO da retirada</param>
        /// <param name="requisicao">DTO da requisição</param>
        /// <param name="localDeArmazenagem">Local de armazenagem</param>
        /// <param name="movimentosDeEstoque">Movimentos </param>
        /// <returns>Lista de objetos BO</returns>
		public List<LancamentoContabilBO> Cria(RetiradaDeMaterialDTO retirada, RequisicaoDeMaterialDTO requisicao, LocalDeArmazenagemBO localDeArmazenagem, IEnumerable<MovimentoDeEstoqueDTO> movimentosDeEstoque, IEnumerable<ItemDeEstoqueDTO> itensDeEstoque, IEnumerable<GrupoDeEstoqueDTO> gruposDeEstoque)
		{
			// Builds one entry per withdrawn item. The cost side is either one requesting cost
			// center or the request's fields split by area, and the item's stock-group account is
			// credited with the movement value.
			List<LancamentoContabilBO> lancamentos = new List<LancamentoContabilBO>();

			// Each lookup is keyed by id, with one stock movement per item. ToDictionary throws
			// ArgumentException on a repeated key.
			Dictionary<int, MovimentoDeEstoqueDTO> movimentosDic = movimentosDeEstoque.ToDictionary(m => m.IdItem);
			Dictionary<int, ItemDeEstoqueDTO> itensDic = itensDeEstoque.ToDictionary(i => i.Id);
			Dictionary<int, GrupoDeEstoqueDTO> gruposDic = gruposDeEstoque.ToDictionary(g => g.Id);

			// Every lookup is checked before use and names the item in its message. A missing
			// movement, item or group, or a group without a cost account, stops the whole call,
			// and none of the entries are returned.
			foreach (var movimento in retirada.Movimentos)
			{
				if(!movimentosDic.ContainsKey(movimento.IdItem)) throw new Exception("Movimento de estoque do material " + movimento.NomeDoItem + " não encontrado!");
				MovimentoDeEstoqueDTO m = movimentosDic[movimento.IdItem];

				if (!itensDic.ContainsKey(movimento.IdItem)) throw new Exception("Material " + movimento.NomeDoItem + " não encontrado!");
				ItemDeEstoqueDTO i = itensDic[movimento.IdItem];

				if (!gruposDic.ContainsKey(i.IdGrupo)) throw new Exception("Grupo de estoque do material " + movimento.NomeDoItem + " não encontrado!");
				GrupoDeEstoqueDTO g = gruposDic[i.IdGrupo];

				if (g.IdCustoDespesa == null)
				{
					throw new Exception("Conta de custos não definida para o grupo de estoque " + g.Nome + "!");
				}

				LancamentoContabilBO lancamento = new LancamentoContabilBO
				{
					IdOrigem = m.Id,
					Origem = "MovimentoDeEstoque",					
					DataReferencia = retirada.Data,
					Historico = string.Format("RETIRADA DE {0:#,##0.####} {1} DE {2} CFME REQUISIÇÃO NR. {3}", 
						movimento.Quantidade, movimento.NomeDaUnidade, movimento.NomeDoItem, retirada.IdRequisicaoDeMaterial),
					IdAnoAgricola = requisicao.IdAnoAgricola,
					IdEmpresa = localDeArmazenagem.IdEmpresa,
					NumeroDocumento = retirada.IdRequisicaoDeMaterial.ToString("#,000"),

					Valor = m.Valor,
				};

				// The list keeps a reference to the entry, so the partidas added afterwards show
				// up in the returned entry.
				lancamentos.Add(lancamento);

                // A request with a cost center charges the whole value to it. Otherwise the value
                // is split over the request's fields.
                if (requisicao.IdCentroDeCusto != null)
                {
                    LancamentoContabilBO.Partida partidaDebito = new LancamentoContabilBO.Partida
                    {
                        IdContaContabil = movimento.IdContaDebito,
                        IdCentroDeCustos = requisicao.IdCentroDeCusto,
                        IdUnidadeDeNegocios = requisicao.IdUnidadeDeNegocio,
                        ValorDebito = m.Valor
                    };
                    lancamento.AdicionaPartida(partidaDebito);
                }
                else
                {
                    // A zero total area throws before any division.
                    decimal areaTotal = requisicao.Lavouras.Sum(l => l.Area);

                    if (areaTotal == 0)
                    {
                        throw new Exception("Área total das lavouras igual a zero!");
                    }

                    foreach (var lavoura in requisicao.Lavouras)
                    {
                        // Each field's share is its area over the total. Example: fields of 30 ha
                        // and 70 ha on a movement worth 1000 get 300.00 and 700.00, and quantity
                        // is split the same way, rounded to two decimals.
                        decimal porcentagem = lavoura.Area / areaTotal;

                        LancamentoContabilBO.Partida partidaDebito = new LancamentoContabilBO.Partida
                        {
                            IdContaContabil = movimento.IdContaDebito,
                            IdCentroDeCustos = lavoura.IdCentroDeCusto,
                            IdUnidadeDeNegocios = lavoura.IdUnidadeDeNegocio,
                            Quantidade = decimal.Round(m.Quantidade * porcentagem, 2),
                            ValorDebito = decimal.Round(m.Valor * porcentagem, 2)
                        };
                        lancamento.AdicionaPartida(partidaDebito);
                    }

                    // Only the field debits are present when AjustaDebitos gets the list and the
                    // movement value. The stock credit is added after it.
                    lancamento.AjustaDebitos(lancamento.Partidas.ToList(), lancamento.Valor.Value);
                }

                // The credit goes to the stock group's stock account at the movement's full value,
                // in both branches.
                LancamentoContabilBO.Partida partidaCredito = new LancamentoContabilBO.Partida()
				{
					IdContaContabil = g.IdContaContabil,
					ValorCredito = m.Valor
				};
				lancamento.AdicionaPartida(partidaCredito);
			}

			return lancamentos;
		}

		/// <summary>
		/// Mirror of the withdrawal overload for returned material, with the same lookups, checks
		/// and area split but with the sides swapped: the cost side is credited and the stock-group
		/// account debited.
		/// </summary>
		public List<LancamentoContabilBO> Cria(DevolucaoDeMaterialDTO devolucao, RequisicaoDeMaterialDTO requisicao, LocalDeArmazenagemBO localDeArmazenagem, IEnumerable<MovimentoDeEstoqueDTO> movimentosDeEstoque, IEnumerable<ItemDeEstoqueDTO> itensDeEstoque, IEnumerable<GrupoDeEstoqueDTO> gruposDeEstoque)
		{
			List<LancamentoContabilBO> lancamentos = new List<LancamentoContabilBO>();

			Dictionary<int, MovimentoDeEstoqueDTO> movimentosDic = movimentosDeEstoque.ToDictionary(m => m.IdItem);
			Dictionary<int, ItemDeEstoqueDTO> itensDic = itensDeEstoque.ToDictionary(i => i.Id);
			Dictionary<int, GrupoDeEstoqueDTO> gruposDic = gruposDeEstoque.ToDictionary(g => g.Id);

			foreach (var movimento in devolucao.Movimentos)
			{
				if (!movimentosDic.ContainsKey(movimento.IdItem)) throw new Exception("Movimento de estoque do material " + movimento.NomeDoItem + " não encontrado!");
				MovimentoDeEstoqueDTO m = movimentosDic[movimento.IdItem];

				if (!itensDic.ContainsKey(movimento.IdItem)) throw new Exception("Material " + movimento.NomeDoItem + " não encontrado!");
				ItemDeEstoqueDTO i = itensDic[movimento.IdItem];

				if (!gruposDic.ContainsKey(i.IdGrupo)) throw new Exception("Grupo de estoque do material " + movimento.NomeDoItem + " não encontrado!");
				GrupoDeEstoqueDTO g = gruposDic[i.IdGrupo];

				if (g.IdCustoDespesa == null)
				{
					throw new Exception("Conta de custos não definida para o grupo de estoque " + g.Nome + "!");
				}

				LancamentoContabilBO lancamento = new LancamentoContabilBO
				{
					IdOrigem = m.Id,
					Origem = "MovimentoDeEstoque",
					DataReferencia = devolucao.Data,
					Historico = string.Format("DEVOLUÇÃO DE {0:#,##0.####} {1} DE {2} CFME REQUISIÇÃO NR. {3}", 
						movimento.Quantidade, movimento.NomeDaUnidade, movimento.NomeDoItem, devolucao.IdRequisicaoDeMaterial),
					IdAnoAgricola = requisicao.IdAnoAgricola,
					IdEmpresa = localDeArmazenagem.IdEmpresa,
					NumeroDocumento = devolucao.IdRequisicaoDeMaterial.ToString("#,000"),

					Valor = m.Valor,
				};

				lancamentos.Add(lancamento);

                // The returned value is credited to the account carried by the movement, under the
                // request's cost center or split by field area.
                if (requisicao.IdCentroDeCusto != null)
                {
                    LancamentoContabilBO.Partida partidaCredito = new LancamentoContabilBO.Partida
                    {
                        IdContaContabil = movimento.IdContaDebito,
                        IdCentroDeCustos = requisicao.IdCentroDeCusto,
                        IdUnidadeDeNegocios = requisicao.IdUnidadeDeNegocio,
                        ValorCredito = m.Valor
                    };
                    lancamento.AdicionaPartida(partidaCredito);
                }
                else
                {
                    decimal areaTotal = requisicao.Lavouras.Sum(l => l.Area);

                    if (areaTotal == 0)
                    {
                        throw new Exception("Área total das lavouras igual a zero!");
                    }

                    foreach (var lavoura in requisicao.Lavouras)
                    {
                        decimal porcentagem = lavoura.Area / areaTotal;

                        LancamentoContabilBO.Partida partidaCredito = new LancamentoContabilBO.Partida
                        {
                            IdContaContabil = movimento.IdContaDebito,
                            IdCentroDeCustos = lavoura.IdCentroDeCusto,
                            IdUnidadeDeNegocios = lavoura.IdUnidadeDeNegocio,
                            Quantidade = decimal.Round(m.Quantidade * porcentagem, 2),
                            ValorCredito = decimal.Round(m.Valor * porcentagem, 2)
                        };
                        lancamento.AdicionaPartida(partidaCredito);
                    }

                    // Only the field credits exist at this point, so AjustaCreditos gets just
                    // those, together with the movement value.
                    lancamento.AjustaCreditos(lancamento.Partidas.ToList(), lancamento.Valor.Value);
                }

                // The stock group's account is debited with the full movement value, which puts
                // the item back into stock.
                LancamentoContabilBO.Partida partidaDebito = new LancamentoContabilBO.Partida()
				{
					IdContaContabil = g.IdContaContabil,
					ValorDebito = m.Valor
				};
				lancamento.AdicionaPartida(partidaDebito);
			}

			return lancamentos;
		}
		/// <summary>
		/// Groups an application sheet into one entry per company. Inside each entry there is one
		/// credit per stock account, which collects its applications, and one debit per application
		/// on its cost account.
		/// </summary>
		public List<LancamentoContabilBO> Cria(FichaDeAplicacaoDeInsumosDTO ficha)
		{
			Dictionary<int, LancamentoContabilBO> lancamentosPorEmpresa = new Dictionary<int, LancamentoContabilBO>();

			foreach (var aplicacao in ficha.Aplicacoes)
			{
				LancamentoContabilBO lancamento;

				// The first application of a company creates its entry with Valor 0. Later ones
				// reuse it, so the values add up across applications.
				if (lancamentosPorEmpresa.ContainsKey(aplicacao.IdEmpresa))
				{
					lancamento = lancamentosPorEmpresa[aplicacao.IdEmpresa];
				}
				else
				{
                    lancamento = new LancamentoContabilBO
                    {
                        DataReferencia = DateTime.SpecifyKind(ficha.DataDaAplicacao, DateTimeKind.Utc),
                        Historico = string.Format("APLICAÇÃO DE INSUMOS EM LAVOURAS CONFORME FICHA DE APLICAÇÃO NÚMERO {0}", ficha.Id),
                        IdAnoAgricola = ficha.IdAnoAgricola,
                        IdEmpresa = aplicacao.IdEmpresa,
                        IdOrigem = ficha.Id,
                        NumeroDocumento = string.Format("Ficha {0}", ficha.Id),
                        Origem = "FichaDeAplicacaoDeInsumos",

                        Valor = 0
                    };
					lancamentosPorEmpresa.Add(aplicacao.IdEmpresa, lancamento);
				}

				// The credit for a stock account is found by account and non-null credit, and is
				// created at 0 when missing. This merges applications that draw on the same stock
				// account.
				LancamentoContabilBO.Partida partidaCredito = lancamento.Partidas.FirstOrDefault(p => p.IdContaContabil == aplicacao.IdContaContabilEstoque && p.ValorCredito != null);

				if (partidaCredito == null)
				{
					partidaCredito = new LancamentoContabilBO.Partida()
					{
						IdContaContabil = aplicacao.IdContaContabilEstoque,
						ValorCredito = 0
					};
					lancamento.AdicionaPartida(partidaCredito);
				}

				// Example: two applications of 100 and 50 from one stock account leave a single
				// credit of 150 and an entry Valor of 150.
				partidaCredito.ValorCredito += aplicacao.Valor;
				lancamento.Valor += aplicacao.Valor;

				// This check runs after the credit was already increased, but the exception ends
				// the call and no entries are returned.
				if (aplicacao.IdContaContabilCusto == null)
				{
					throw new Exception("Para realizar esta operação é necessário definir a conta de custos no cadastro do grupo de estoque");
				}

				LancamentoContabilBO.Partida partidaDebito = new LancamentoContabilBO.Partida()
				{
					IdCentroDeCustos = aplicacao.IdCentroDeCusto,
					IdUnidadeDeNegocios = aplicacao.IdUnidadeDeNegocio,
					IdContaContabil = aplicacao.IdContaContabilCusto.Value,
					Quantidade = aplicacao.QuantidadeTotal,
					ValorDebito = aplicacao.Valor
				};
				lancamento.AdicionaPartida(partidaDebito);
			}

			return lancamentosPorEmpresa.Values.ToList();
		}

		/// <summary>
		/// Writes off interest provisions for titles paid in one financial movement. Each payment
		/// with a write-off amount yields one entry built like CriaBaixaDeProvisaoDeJuros, from the
		/// provision found for its title.
		/// </summary>
		public List<LancamentoContabilBO> CriaBaixasDeProvisoesDeJuros(MovimentacaoFinanceiraBO movimentacaoFinanceira, IEnumerable<ContaAPagar> titulosPagos, IEnumerable<LancamentoContabilDTO> provisoes, int idAnoAgricola)
		{
			List<LancamentoContabilBO> lancamentosDeBaixaDeProvisaoDeJuros = new List<LancamentoContabilBO>();

			Dictionary<int, ContaAPagar> titulosDic = titulosPagos.ToDictionary(t => t.Id);

			foreach (PagamentoDeTituloBO pagamento in movimentacaoFinanceira.PagamentosDeTitulos)
			{
				// Payments with a zero write-off are skipped. Each remaining payment must have its
				// title among titulosPagos.
				if (pagamento.ValorBaixaProvisaoJuros != 0)
				{
					if (!titulosDic.ContainsKey(pagamento.IdContaAPagar))
					{
						throw new Exception(string.Format("Título {0} não encontrado!", pagamento.IdContaAPagar));
					}

					ContaAPagar titulo = titulosDic[pagamento.IdContaAPagar];

					// For financing titles the provision is found by the title's IdOrigem under
					// "Financiamento - Provisão Juros". For other titles it is found by the
					// title's own id under "ProvisaoDeJuros". The first match wins.
					LancamentoContabilDTO provisaoDeJuros = titulo.Origem == "Financiamento"
						? provisoes.FirstOrDefault(p => p.Origem == "Financiamento - Provisão Juros" && p.IdOrigem == titulo.IdOrigem)
						: provisoes.FirstOrDefault(p => p.Origem == "ProvisaoDeJuros" && p.IdOrigem == titulo.Id);

					if (provisaoDeJuros == null)
					{
						throw new Exception(string.Format("Provisão contábil dos juros do título {0} não encontrada!", titulo.Id));
					}

					// IdOrigem is the financial movement's id, not the title's, and the date is
					// the movement's date.
					LancamentoContabilBO lancamentoDeBaixaDeProvisaoDeJuros = new LancamentoContabilBO()
					{
						DataReferencia = movimentacaoFinanceira.Data,
						Historico = string.Format("BAIXA DE JUROS PROVISIONADOS TÍTULO {0} DE {1}", titulo.Id, titulo.NomeDoFornecedor),
						IdAnoAgricola = idAnoAgricola,
						IdEmpresa = titulo.IdEmpresa,
						IdOrigem = movimentacaoFinanceira.Id,
						NumeroDocumento = titulo.Id.ToString(),
						Origem = "BaixaDeProvisaoDeJuros",
						Valor = pagamento.ValorBaixaProvisaoJuros
					};

					lancamentosDeBaixaDeProvisaoDeJuros.Add(lancamentoDeBaixaDeProvisaoDeJuros);

					// The same proportional split as the single write-off: credit divided by the
					// provision total, times the write-off, rounded to cents. A provision with a
					// zero Valor would divide by zero here.
					foreach (LancamentoContabilDTO.Partida partidaProvisao in provisaoDeJuros.Partidas)
					{
						if (partidaProvisao.ValorCredito != null)
						{
							LancamentoContabilBO.Partida partidaBaixa = new LancamentoContabilBO.Partida
							{
								IdCentroDeCustos = partidaProvisao.IdCentroDeCustos,
								IdClienteFornecedor = partidaProvisao.IdClienteFornecedor ?? 0,
								IdContaContabil = partidaProvisao.IdContaContabil,
								IdUnidadeDeNegocios = partidaProvisao.IdUnidadeDeNegocios,
								Quantidade = partidaProvisao.Quantidade,
								ValorDebito = decimal.Round(partidaProvisao.ValorCredito.Value / provisaoDeJuros.Valor.Value * pagamento.ValorBaixaProvisaoJuros, 2)
							};

							lancamentoDeBaixaDeProvisaoDeJuros.AdicionaPartida(partidaBaixa);
						}
					}
					// The total-only AjustaDebitos overload is called while the entry holds only
					// the proportional debits.
					lancamentoDeBaixaDeProvisaoDeJuros.AjustaDebitos(lancamentoDeBaixaDeProvisaoDeJuros.Valor.Value);

					// The credit that closes the entry uses the account of the provision's first
					// debit and equals the full write-off.
					LancamentoContabilDTO.Partida partidaDebitoProvisao = provisaoDeJuros.Partidas.Where(partida => partida.ValorDebito != null).FirstOrDefault();

					if (partidaDebitoProvisao == null)
					{
						throw new Exception(string.Format("O débito contábil da provisão de juros do título {0} não foi encontrado!", titulo.Id));
					}

					// The write-off amount is credited to that account, and the entry is already
					// in the returned list.
					LancamentoContabilBO.Partida partidaCreditoBaixa = new LancamentoContabilBO.Partida
					{
						IdContaContabil = partidaDebitoProvisao.IdContaContabil,
						ValorCredito = pagamento.ValorBaixaProvisaoJuros
					};
					lancamentoDeBaixaDeProvisaoDeJuros.AdicionaPartida(partidaCreditoBaixa);
				}
			}

			return lancamentosDeBaixaDeProvisaoDeJuros;
		}
	}
}
