using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.entity;
using Domain.Estoques;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Domain.Racoes
{
	/// <summary>
	/// Classe de negócios para o cadastro de bateladas de ração
	/// </summary>
	public class BateladaDeRacaoBO : BasicBO
	{
		#region Campos privados

		private int idItemDeEstoque;
		private ItemDeEstoqueBO itemDeEstoque;
		private DateTime? dataDeProducao;
		private AnoAgricolaBO anoAgricola;
		private int numeroDaBatelada;
		private bool isAvulsa;
		private string observacoes;
		private decimal quantidadeAProduzir;
		private decimal quantidadeProduzida;

		#endregion

		#region Propriedades públicas

		/// <summary>
		/// Lista de destinos da ração produzida na batelada
		/// </summary>
		public List<Destino> Destinos { get; } = new List<Destino>();

		/// <summary>
		/// Número da batelada
		/// </summary>
		public int NumeroDaBatelada
		{
			get
			{
				return numeroDaBatelada;
			}
			set
			{
				if (numeroDaBatelada == value)
				{
					return;
				}
				numeroDaBatelada = value;
				OnPropertyChanged(nameof(NumeroDaBatelada));
			}
		}

		/// <summary>
		/// Data de produção da ração na batelada
		/// </summary>
		public DateTime? DataDeProducao
		{
			get
			{
				return dataDeProducao;
			}
			set
			{
				if (dataDeProducao == value)
				{
					return;
				}
				dataDeProducao = value;
				// The ano agrícola depends on the production date, so the cached value is dropped
				// and listeners are told to re-read it.
				anoAgricola = null;
				OnPropertyChanged(nameof(AnoAgricola));
				OnPropertyChanged(nameof(DataDeProducao));
			}
		}

		/// <summary>
		/// Id no idem de estoque da ração produzida 
		/// </summary>
		public int IdItemDeEstoque
		{
			get
			{
				return idItemDeEstoque;
			}
			set
			{
				if (idItemDeEstoque == value)
				{
					return;
				}
				idItemDeEstoque = value;
				// Drops the cached item so the next read of ItemDeEstoque loads the one matching
				// the new id.
				itemDeEstoque = null;
				OnPropertyChanged(nameof(ItemDeEstoque));
				OnPropertyChanged(nameof(IdItemDeEstoque));
			}
		}

		/// <summary>
		/// Indica se a ração da batelada foi produzida para venda avulsa
		/// </summary>
		public bool IsAvulsa
		{
			get
			{
				return isAvulsa;
			}
			set
			{
				if (isAvulsa == value)
				{
					return;
				}
				isAvulsa = value;
				OnPropertyChanged(nameof(IsAvulsa));
			}
		}

		/// <summary>
		/// Observações sobre a batelada de ração
		/// </summary>
		public string Observacoes
		{
			get
			{
				return observacoes;
			}
			set
			{
				if (string.Equals(observacoes, value, StringComparison.Ordinal))
				{
					return;
				}
				observacoes = value;
				OnPropertyChanged(nameof(Observacoes));
			}
		}

		/// <summary>
		/// Quantidade de ração a ser produzida em kg
		/// </summary>
		public decimal QuantidadeAProduzir
		{
			get
			{
				return quantidadeAProduzir;
			}
			set
			{
				if (quantidadeAProduzir == value)
				{
					return;
				}
				quantidadeAProduzir = value;
				OnPropertyChanged(nameof(QuantidadeAProduzir));
			}
		}

		/// <summary>
		/// Quantidade de ração produzida na batelada em kg
		/// </summary>
		public decimal QuantidadeProduzida
		{
			get
			{
				return quantidadeProduzida;
			}
			set
			{
				if (quantidadeProduzida == value)
				{
					return;
				}
				quantidadeProduzida = value;
				OnPropertyChanged(nameof(QuantidadeProduzida));
			}
		}

		/// <summary>
		/// Quantidade de ração destinada para frangos ou venda
		/// </summary>
		public decimal QuantidadeDestinada
		{
			// Computed on each read and zero when there are no destinos; adding destinos raises no
			// notification for it.
			get { return Destinos.Sum(d => d.Quantidade); }
		}

		/// <summary>
		/// 
		/// </summary>
		/// Retorna o item de estoque público relativo à ração produzida na batelada
		/// Adiciona uma referência ao repositorio se a mesma ainda não tiver sido definida
		/// 
		public ItemDeEstoqueBO ItemDeEstoque
		{
			// Loads the item once and keeps it until IdItemDeEstoque changes. It needs a
			// repository, throws when the id is not found, and keeps a repository already set on
			// the item.
			get
			{
				// Retorna o valor em cache se já tiverr sido definido
				if (itemDeEstoque != null)
				{
					return itemDeEstoque;
				}

				// Consulta o objeto no banco
				itemDeEstoque = repositorio.ItensDeEstoque.Consulta(idItemDeEstoque);

				// Se não achou o objeto, pau no gato!
				if (itemDeEstoque == null)
				{
					throw new Exception(string.Format("Item de estoque {0} não encontrado!", idItemDeEstoque));
				}

				// Se necessário, associa um repositório ao objeto
				itemDeEstoque.Repositorio = (itemDeEstoque.Repositorio != null) ? itemDeEstoque.Repositorio : repositorio;

				return itemDeEstoque;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// Retorna o ano agrícola relativo à produção de ração,
		/// associando-o ao repositório atual
		/// 
		public AnoAgricolaBO AnoAgricola
		{
			// Queried again on every read, never served from the field. It throws when the
			// production date is unset or no ano agrícola covers it, and it always overwrites the
			// returned object's repository.
			get
			{
				// Se a data de produção ainda não tiver sido definida, pau no gato!
				if (!dataDeProducao.HasValue)
				{
					throw new Exception("Data de produção não definida!");
				}

				// Consulta o ano agrícola relativo à data de produção
				anoAgricola = repositorio.AnosAgricolas.ConsultaAno(dataDeProducao.Value);

				// Se não achou o objeto, pau no gato!
				if (anoAgricola == null)
				{
					throw new Exception("Ano agrícola relativo à data de produção não encontrado!");
				}

				// Associa oa objeto com o repositório atual
				anoAgricola.Repositorio = repositorio;

				return anoAgricola;
			}
		}

		#endregion

		#region Métodos públicos

		/// <summary>
		/// 
		/// </summary>
		/// Adiciona um destino para a ração da batelada
		/// 
		/// <param name="destino">Destino a ser adicionado</param>
		/// 
		public void AdicionaDestino(Destino destino)
		{
			// Define as referências do destino como as da batelada
			destino.IdBatelada = Id;
			// The destino also gets this batelada's repository. Adding the same destino twice
			// lists it twice and subscribes its handler twice.
			destino.Repositorio = repositorio;

			// Adiciona o destino à lista
			Destinos.Add(destino);

			// Associa um tratador de 'change notification' dos dados da batelada
			PropertyChanged += new PropertyChangedEventHandler(destino.BateladaChanged);
		}

		/// <summary>
		/// 
		/// </summary>
		/// Adiciona os destinos de uma batelada
		/// 
		/// <param name="destinos">Destinos a serem adicionados</param>
		/// 
		public void AdicionaDestinos(IEnumerable<Destino> destinos)
		{
			foreach (Destino destino in destinos)
			{
				AdicionaDestino(destino);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// Atualiza a batelada com a versão passada no DTO
		/// 
		/// <param name="bateladaDTO">DTO com os dados da batelada</param>
		/// 
		public void Atualiza(BateladaDeRacaoDTO bateladaDTO)
		{
			// Atualiza as propriedades da batelada
			DataDeProducao = bateladaDTO.DataDeProducao;
			// IdItemDeEstoque must be set through the property so the cached ItemDeEstoque is
			// dropped when the DTO points to another item.
			IdItemDeEstoque = bateladaDTO.IdItemDeEstoque;
			IsAvulsa = bateladaDTO.IsAvulsa;
			NumeroDaBatelada = bateladaDTO.NumeroDaBatelada;
			Observacoes = bateladaDTO.Observacoes;
			QuantidadeAProduzir = bateladaDTO.QuantidadeAProduzir;
			QuantidadeProduzida = bateladaDTO.QuantidadeProduzida;
			TimeStamp = bateladaDTO.TimeStamp;

			// Elimina as informaçãoes eventualmente já existentes sobre os destinos
			foreach (Destino destino in Destinos) PropertyChanged -= new PropertyChangedEventHandler(destino.BateladaChanged);
			// The handlers are removed before clearing; otherwise the discarded destinos would
			// keep following Id and Repositorio changes and stay referenced by the event.
			Destinos.Clear();

			// Atualiza os destinos de racão da batelada
			foreach (BateladaDeRacaoDTO.Destino destinoDTO in bateladaDTO.Destinos)
			{
				// Cria um destino de ração
				Destino destino = new Destino()
				{
					Id = destinoDTO.Id,
					IdBatelada = destinoDTO.IdBatelada,
					IdItemDePedido = destinoDTO.IdItemDePedido,
					Quantidade = destinoDTO.Quantidade
				};
				// AdicionaDestino overwrites the IdBatelada taken from the DTO with this
				// batelada's Id.
				AdicionaDestino(destino);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// Confirma a produção da ração da batelada
		/// 
		public void AtualizaQuantidadeProduzida()
		{
			// Tops a partial production up to the planned quantity. It throws when production has
			// already reached the plan, including when both are zero.
			if (QuantidadeProduzida >= QuantidadeAProduzir)
			{
				throw new Exception(string.Format("Produção já registrada para a batelada {0}!", NumeroDaBatelada));
			}

			QuantidadeProduzida = QuantidadeAProduzir;
		}

		/// <summary>
		/// 
		/// </summary>
		/// Gera movimentos de baixa de estoque dos produtos utilizados como ingredientes da ração produzida
		/// Obtém os preços ponderados dos produtos em 'saldosEmEstoque'
		/// 
		/// <param name="idLocalDeArmazenagem">Local de armazenagem de origem das mercadorias</param>
		/// <param name="ingredientes">Ingredientes a serem movimentados</param>
		/// 
		public List<MovimentoDeEstoqueBO> GeraBaixasDeEstoqueDeIngredientes(
			int idUsuario,
			int idLocalDeArmazenagem,
			IEnumerable<IngredienteDeBatelada> ingredientes,
			Dictionary<int, SaldoDeEstoqueDTO> saldosEmEstoque)
		{
			// Cria uma lista relacionar os movimentos de estoque
			List<MovimentoDeEstoqueBO> movimentosDeEstoque = new List<MovimentoDeEstoqueBO>();

			// Obtém a quantidade total da fórmula para calcular a proporção teórica de cada um dos ingredientes
			decimal quantidadeDaFormula = ingredientes.Sum(i => i.Quantidade);

			// Se a quantidade da fórmula for zerada, pau no gato!
			if (quantidadeDaFormula == 0M)
			{
				// A zero total would make the per-ingredient proportion below divide by zero.
				// ingredientes is enumerated twice, for the total and the loop, so it must yield
				// the same items each time.
				throw new Exception("A quantidade total de ingredientes da fórmula está zerada!");
			}

			// Percorre a lista de ingredientes 
			foreach (IngredienteDeBatelada ingrediente in ingredientes)
			{
				// Consulta o item de estoque deste ingrediente
				ItemDeEstoqueBO itemDeEstoque = repositorio.ItensDeEstoque.Consulta(ingrediente.IdProduto);

				// Se o item de estoque não foi encontrado, pau no gato!
				if (itemDeEstoque == null)
				{
					// A product missing from saldosEmEstoque is not an error; it gets a new, empty
					// balance instead.
					throw new Exception(string.Format("Item de estoque {0} não encontrado!", ingrediente.IdProduto));
				}

				// Associa o item de estoque do ingrediente ao repositório se necessário
				itemDeEstoque.Repositorio = repositorio;

				// Obtém os saldos deste ingrediente em estoque encontrados em 'GeraBaixaDeEstoqueDeProducaoDeRacao'
				SaldoDeEstoqueDTO saldo = saldosEmEstoque.ContainsKey(ingrediente.IdProduto)
					? saldosEmEstoque[ingrediente.IdProduto]
					: new SaldoDeEstoqueDTO();

				// Obtém a quantidade proporcional à produção feita
				decimal quantidade = decimal.Round(QuantidadeProduzida * (ingrediente.Quantidade / quantidadeDaFormula), 2);

				// Define o movimento de estoque relativo ao ingrediente
				MovimentoDeEstoqueBO movimento = new MovimentoDeEstoqueBO()
				{
					// Referências
					IdItem = ingrediente.IdProduto,
					IdLocal = idLocalDeArmazenagem,
					IdUsuario = idUsuario,

					// Propriedades do documento
					DataEHora = DateTime.Now,
					Natureza = "SAIDA",
					NumeroDocumento = string.Format("Batelada {0}", NumeroDaBatelada),

					// Informações sobre a quantidade movimentada
					DataReferencia = DataDeProducao.Value,
					NumeroDeVolumes = 1M,
					Quantidade = quantidade
				};

				// Se a quantidade proporcional coincidir com a quantidade total, o valor a debitar corresponde
				// ao valor em estoque deste ingrediente
				movimento.Valor = (quantidade == saldo.Quantidade) ? saldo.Valor : decimal.Round(quantidade * saldo.CustoMedio, 2);

				// Como último recurso, utiliza o custo médio ponderado
				movimento.CustoMedio = saldo.CustoMedio;

				// Informações sobre origem do movimento
				movimento.Historico = string.Format("Produção de {0} Kg de {1} em {2:dd/MM/yyyy}", QuantidadeProduzida, ItemDeEstoque.Nome, DataDeProducao);
				// The quantity above is QuantidadeProduzida times the ingredient's share of the
				// formula, rounded to 2 places. For example, 1000 kg with 30 of 200 gives 150.00.
				// When that equals the whole balance, the balance value is taken so rounding
				// leaves nothing behind. Otherwise the value is 150 × 2.3456 = 351.84. The
				// Historico names the produced ration (ItemDeEstoque), not the ingredient.
				movimento.Origem = "ProducaoDeRacao";
				movimento.IdOrigem = this.Id;

				// Informações sobre a unidade de medida
				movimento.IdUnidadeDeVolume = itemDeEstoque.IdUnidade;
				// Falls back to the item's own unit when it has no basic unit; Unidade itself must
				// not be null.
				movimento.IdUnidadeDeMedida = itemDeEstoque.Unidade.IdUnidadeBasica ?? itemDeEstoque.IdUnidade;
				movimento.Multiplo = itemDeEstoque.Unidade.Multiplo;

				// Associa o repositorio ao movimento
				movimento.Repositorio = repositorio;

				// Adiciona o movimento à lista
				movimentosDeEstoque.Add(movimento);
			}

			// Retorna a lista de movimentos
			return movimentosDeEstoque;
		}

		/// <summary>
		/// 
		/// </summary>
		/// Gera movimento de entrada de estoque do produto produzido
		/// Também define as referências ao repositório e aos dados do movimento
		/// 
		public MovimentoDeEstoqueBO GeraEntradaDeEstoqueDeProduto(int idUsuario, int idLocalDeArmazenagem, decimal valor)
		{
			// Define o movimento de estoque relativo à produto produzido
			MovimentoDeEstoqueBO movimentoDeEstoque = new MovimentoDeEstoqueBO()
			{
				// Referências
				IdItem = idItemDeEstoque,
				IdLocal = idLocalDeArmazenagem,
				IdUsuario = idUsuario,

				// Propriedades do documento
				DataEHora = DateTime.Now,
				Natureza = "ENTRADA",
				NumeroDocumento = string.Format("Batelada {0}", NumeroDaBatelada),

				// Informações sobre a quantidade movimentada
				DataReferencia = DataDeProducao.Value,
				Quantidade = QuantidadeProduzida,
				NumeroDeVolumes = 1M,

				// Valor total dos ingredientes
				Valor = valor
			};
			// Unit cost is valor divided by the quantity produced, to 4 places: 1759.20 / 1000 =
			// 1.7592. A zero quantity yields 0 instead of dividing by zero. DataDeProducao must be
			// set, or .Value throws.
			movimentoDeEstoque.CustoMedio = (QuantidadeProduzida > 0M) ? decimal.Round(valor / QuantidadeProduzida, 4) : 0M;

			// Redefine a origem do movimento
			movimentoDeEstoque.Historico = string.Format("Produção de {0} Kg de {1} em {2:dd/MM/yyyy}", QuantidadeProduzida, ItemDeEstoque.Nome, DataDeProducao.Value);
			movimentoDeEstoque.Origem = "ProducaoDeRacao";
			movimentoDeEstoque.IdOrigem = this.Id;

			// Informações sobre a unidade de medida
			movimentoDeEstoque.IdUnidadeDeVolume = ItemDeEstoque.IdUnidade;
			movimentoDeEstoque.IdUnidadeDeMedida = itemDeEstoque.Unidade.IdUnidadeBasica ?? itemDeEstoque.IdUnidade;
			movimentoDeEstoque.Multiplo = itemDeEstoque.Unidade.Multiplo;

			// Associa o repositorio ao movimento
			movimentoDeEstoque.Repositorio = repositorio;

			return movimentoDeEstoque;
		}

		/// <summary>
		/// 
		/// </summary>
		/// Gera um lançamento contábil relativo ao movimento da batelada de produção
		/// Também define as referências ao repositório e aos dados do lançamento
		/// 
		/// <param name="idEmpresa">Empresa à qual se vincula o lançamento</param>
		/// <param name="baixasDeEstoque">Movimento de baixa do estoque de ingredientes de acordo com fórmula</param>
		/// <param name="entradaDeEstoque">Moviment de entrada do produto produzido no estoque</param>
		/// 
		public LancamentoContabilBO GeraLancamentoContabil(int idEmpresa, IEnumerable<MovimentoDeEstoqueBO> baixasDeEstoque, MovimentoDeEstoqueBO entradaDeEstoque)
		{
			// Cria o lançamento contábil 
			LancamentoContabilBO lancamento = new LancamentoContabilBO()
			{
				IdEmpresa = idEmpresa,
				IdAnoAgricola = AnoAgricola.Id,
				DataReferencia = DataDeProducao,
				Historico = string.Format("Produção de {0} Kg de {1} em {2:dd/MM/yyyy}", QuantidadeProduzida, ItemDeEstoque.Nome, DataDeProducao),
				Valor = entradaDeEstoque.Valor,
				NumeroDocumento = string.Format("Batelada {0}", NumeroDaBatelada),

				// Origem do lançamento
				Origem = "BateladaDeRacao",
				IdOrigem = this.Id,

				// Associa o repositório ao objeto
				Repositorio = repositorio
			};

			// Cria a partida de débito relativa ao produto produzido a partir do movimento de estoque
			LancamentoContabilBO.Partida partidaDeDebito = new LancamentoContabilBO.Partida()
			{
				IdContaContabil = ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
				ValorDebito = entradaDeEstoque.Valor,
				Quantidade = QuantidadeProduzida
			};

			// Adiciona a partida ao lancamento
			lancamento.AdicionaPartida(partidaDeDebito);

			// Percorre os movimentos de baixa dos ingredientes
			foreach (MovimentoDeEstoqueBO baixaDeEstoque in baixasDeEstoque)
			{
				// Cria a partida de crédito relativa ao ingrediente a partir dos walores do movimento de estoque
				LancamentoContabilBO.Partida partidaDeCredito = new LancamentoContabilBO.Partida()
				{
					IdContaContabil = baixaDeEstoque.ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
					ValorCredito = baixaDeEstoque.Valor,
					Quantidade = baixaDeEstoque.Quantidade
				};

				// Adiciona a partida ao lancamento
				lancamento.AdicionaPartida(partidaDeCredito);
			}

			// Consolida as partidas e as valida
			lancamento.ConsolidaPartidas();
			// The debit is the entry's Valor and the credits are each baixa's Valor, so they match
			// only when the entry value equals the sum of the baixas. Partidas are consolidated
			// before being validated. AnoAgricola in the header throws if the production date is
			// unset.
			lancamento.Valida();

			return lancamento;
		}

		#endregion

		#region Classes internas

		/// <summary>
		/// Part of the batch assigned to an item de pedido. Through BateladaChanged it follows the
		/// batelada's Id and Repositorio after being added.
		/// </summary>
		public class Destino : BasicBO
		{
			#region Campos privados

			private int idBatelada;
			private int idItemDePedido;
			private decimal quantidade;

			#endregion

			#region Propriedades publicas

			/// <summary>
			/// Id da batelada de produção de ração
			/// </summary>
			public int IdBatelada
			{
				get
				{
					return idBatelada;
				}
				set
				{
					if (idBatelada == value)
					{
						return;
					}
					idBatelada = value;
					OnPropertyChanged(nameof(IdBatelada));
				}
			}

			/// <summary>
			/// Id do item de pedido a que este destino se refere
			/// </summary>
			public int IdItemDePedido
			{
				get
				{
					return idItemDePedido;
				}
				set
				{
					if (idItemDePedido == value)
					{
						return;
					}
					idItemDePedido = value;
					OnPropertyChanged(nameof(IdItemDePedido));
				}
			}

			/// <summary>
			/// Quantidade de ração do produto destinada para o item de pedido associado e com origem na batelada
			/// </summary>
			public decimal Quantidade
			{
				get
				{
					return quantidade;
				}
				set
				{
					// decimal.Equals ignores scale, so 1.0 replacing 1.00 raises no notification.
					if (decimal.Equals(quantidade, value))
					{
						return;
					}
					quantidade = value;
					OnPropertyChanged(nameof(Quantidade));
				}
			}

			#endregion

			#region Comportamentos

			/// <summary>
			/// Handler para a notificação de mudanças de propriedades da batelada
			/// </summary>
			public void BateladaChanged(object sender, PropertyChangedEventArgs e)
			{
				// Only these two property names are handled; they must match the names raised for
				// the batelada's Id and Repositorio.
				switch (e.PropertyName)
				{
					case "Id":
						// A sender that is not a BateladaDeRacaoBO makes the cast null and throws
						// NullReferenceException here.
						IdBatelada = (sender as BateladaDeRacaoBO).Id;
						break;

					case "Repositorio":
						repositorio = (sender as BateladaDeRacaoBO).Repositorio;
						break;
				}
			}

			#endregion
		}

		#endregion
	}
}
