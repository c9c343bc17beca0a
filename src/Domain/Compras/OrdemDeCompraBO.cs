/*
 * Holds a purchase order in memory with its items, instalments and the links from each item to
 * requisition items, and keeps them consistent as the order changes. Every setter raises a change
 * notification only when the value really differs. The setters of IdEmpresa, IdFornecedor,
 * IdEmpenho, IdMoeda and the item's IdUnidadeDeMedida drop a cached related object, so the lazy
 * getters reload it from the shared repository. Children subscribe to their parent's
 * PropertyChanged when added, so a later change of the parent's Id or Repositorio is copied down
 * to items, instalments and item origins. Atualiza rebuilds the order from a DTO and reuses
 * children by Id. Approval runs through GeraSolicitacoesDeAprovacao, Aprova (which calls
 * VerificaAlcada) and ReportaAprovacao, while Cancela and ValidaEmpenho guard the other state
 * changes.
 */
using Constants.Enumeration;
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Evento;
using Domain.Financeiro;
using Infra.Email;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Domain.Compras
{
	/// <summary>
	/// Extends BasicBO, whose repositorio field, Id, Uid and OnPropertyChanged are used throughout;
	/// the lazy getters below assume repositorio has been set before they are read.
	/// </summary>
	public class OrdemDeCompraBO : BasicBO
	{
		private int idEmpresa;
		private int idFornecedor;
		/// <summary>
		/// Nullable because a commitment is optional; Empenho returns null while this is null.
		/// </summary>
		private int? idEmpenho;
		private int idMoeda;
		/// <summary>
		/// Cached related objects: each is filled on the first read of its property and reset to
		/// null by the matching id setter.
		/// </summary>
		private EmpresaBO empresa;
		private ClienteFornecedorBO fornecedor;
		private EmpenhoBO empenho;
		private DocumentoEmMoedaEstrangeiraBO documentoEmMoedaEstrangeira;
		/// <summary>
		/// Built once by Requisicoes and never reset in this class, so later changes to items or
		/// origins do not refresh it.
		/// </summary>
		private List<RequisicaoDeCompraBO> requisicoes;
		private DateTime dataDeElaboracao;
		private string enderecoDeEntrega;
		private string complementoDeEntrega;
		private string numeroDeEntrega;
		private string bairroDeEntrega;
		private string roteiroDeEntrega;
		private string cidadeDeEntrega;
		private string estadoDeEntrega;
		private string cepDeEntrega;
		private string enderecoDeFaturamento;
		private string complementoDeFaturamento;
		private string numeroDeFaturamento;
		private string bairroDeFaturamento;
		private string cidadeDeFaturamento;
		private string estadoDeFaturamento;
		private string cepDeFaturamento;
		private string enderecoDeCobranca;
		private string numeroDeCobranca;
		private string complementoDeCobranca;
		private string bairroDeCobranca;
		private string cidadeDeCobranca;
		private string estadoDeCobranca;
		private string cepDeCobranca;
		private string inscricaoEstadual;
		/// <summary>
		/// Stores a SituacaoDeOrdemDeCompra value as an int; the Is... properties and
		/// DescricaoDaSituacao cast it back.
		/// </summary>
		private int situacao;
		private int quantidadeDeItens;
		private string prazoDeEntrega;
		private string observacoes;
		private string condicaoDePagamento;
		private string numeroDoPedido;
		private int? idCultura;
		private decimal total;
		private int? idUnidadeDeNegocio;
		private string dadosBancarios;
		private string formaDePagamento;
		private string titulo;
		private bool paga;
		private decimal desconto;
		private decimal valorBruto;
		/// <summary>
		/// Set once by the IdMoeda setter, on the first real change of currency, and kept
		/// afterwards.
		/// </summary>
		private int? idMoedaOriginal;
		private decimal valorLiquidoEmMoedaCorrente;
		private decimal valorDaVariacaoCambial;
		private decimal valorAtualEmMoedaCorrente;
		private int? idCiente;
		private string origem;
		private int? idOrigem;
		private int? idAnoAgricola;
		private string tag1;

		public DateTime DataDeElaboracao
		{
			get
			{
				return this.dataDeElaboracao;
			}
			set
			{
				// DateTime.Equals compares ticks only, so a value that differs only in Kind counts
				// as unchanged and is not stored.
				if (DateTime.Equals(this.dataDeElaboracao, value)) return;

				this.dataDeElaboracao = value;
				this.OnPropertyChanged("DataDeElaboracao");
			}
		}
		public int IdEmpresa
		{
			get
			{
				return this.idEmpresa;
			}
			set
			{
				if (this.idEmpresa == value) return;

				this.idEmpresa = value;
				// Dropping the cached EmpresaBO makes the next read of Empresa query the
				// repository with the new id; the Empresa notification tells listeners that the
				// derived value changed too.
				this.empresa = null;
				this.OnPropertyChanged("Empresa");
				this.OnPropertyChanged("IdEmpresa");
			}
		}
		public int IdFornecedor
		{
			get
			{
				return this.idFornecedor;
			}
			set
			{
				if (this.idFornecedor == value) return;

				this.idFornecedor = value;
				// Same cache reset as IdEmpresa, so Fornecedor reloads the supplier for the new
				// id.
				this.fornecedor = null;
				this.OnPropertyChanged("Fornecedor");
				this.OnPropertyChanged("IdFornecedor");
			}
		}
		public string EnderecoDeEntrega
		{
			get
			{
				return this.enderecoDeEntrega;
			}
			set
			{
				// String.Equals here is ordinal and accepts nulls: null to null is no change,
				// while null to an empty string counts as a change and is stored.
				if (String.Equals(this.enderecoDeEntrega, value)) return;

				this.enderecoDeEntrega = value;
				this.OnPropertyChanged("EnderecoDeEntrega");
			}
		}
		public string ComplementoDeEntrega
		{
			get
			{
				return this.complementoDeEntrega;
			}
			set
			{
				if (String.Equals(this.complementoDeEntrega, value)) return;

				this.complementoDeEntrega = value;
				this.OnPropertyChanged("ComplementoDeEntrega");
			}
		}
		public string NumeroDeEntrega
		{
			get
			{
				return this.numeroDeEntrega;
			}
			set
			{
				if (String.Equals(this.numeroDeEntrega, value)) return;

				this.numeroDeEntrega = value;
				this.OnPropertyChanged("NumeroDeEntrega");
			}
		}
		public string BairroDeEntrega
		{
			get
			{
				return this.bairroDeEntrega;
			}
			set
			{
				if (String.Equals(this.bairroDeEntrega, value)) return;

				this.bairroDeEntrega = value;
				this.OnPropertyChanged("BairroDeEntrega");
			}
		}
		public string RoteiroDeEntrega
		{
			get
			{
				return this.roteiroDeEntrega;
			}
			set
			{
				if (String.Equals(this.roteiroDeEntrega, value)) return;

				this.roteiroDeEntrega = value;
				this.OnPropertyChanged("RoteiroDeEntrega");
			}
		}
		public string CidadeDeEntrega
		{
			get
			{
				return this.cidadeDeEntrega;
			}
			set
			{
				if (String.Equals(this.cidadeDeEntrega, value)) return;

				this.cidadeDeEntrega = value;
				this.OnPropertyChanged("CidadeDeEntrega");
			}
		}
		public string EstadoDeEntrega
		{
			get
			{
				return this.estadoDeEntrega;
			}
			set
			{
				if (String.Equals(this.estadoDeEntrega, value)) return;

				this.estadoDeEntrega = value;
				this.OnPropertyChanged("EstadoDeEntrega");
			}
		}
		public string CepDeEntrega
		{
			get
			{
				return this.cepDeEntrega;
			}
			set
			{
				if (String.Equals(this.cepDeEntrega, value)) return;

				this.cepDeEntrega = value;
				this.OnPropertyChanged("CepDeEntrega");
			}
		}
		public string EnderecoDeFaturamento
		{
			get
			{
				return this.enderecoDeFaturamento;
			}
			set
			{
				if (String.Equals(this.enderecoDeFaturamento, value)) return;

				this.enderecoDeFaturamento = value;
				this.OnPropertyChanged("EnderecoDeFaturamento");
			}
		}
		public string ComplementoDeFaturamento
		{
			get
			{
				return this.complementoDeFaturamento;
			}
			set
			{
				if (String.Equals(this.complementoDeFaturamento, value)) return;

				this.complementoDeFaturamento = value;
				this.OnPropertyChanged("ComplementoDeFaturamento");
			}
		}
		public string NumeroDeFaturamento
		{
			get
			{
				return this.numeroDeFaturamento;
			}
			set
			{
				if (String.Equals(this.numeroDeFaturamento, value)) return;

				this.numeroDeFaturamento = value;
				this.OnPropertyChanged("NumeroDeFaturamento");
			}
		}
		public string BairroDeFaturamento
		{
			get
			{
				return this.bairroDeFaturamento;
			}
			set
			{
				if (String.Equals(this.bairroDeFaturamento, value)) return;

				this.bairroDeFaturamento = value;
				this.OnPropertyChanged("BairroDeFaturamento");
			}
		}
		public string CidadeDeFaturamento
		{
			get
			{
				return this.cidadeDeFaturamento;
			}
			set
			{
				if (String.Equals(this.cidadeDeFaturamento, value)) return;

				this.cidadeDeFaturamento = value;
				this.OnPropertyChanged("CidadeDeFaturamento");
			}
		}
		public string EstadoDeFaturamento
		{
			get
			{
				return this.estadoDeFaturamento;
			}
			set
			{
				if (String.Equals(this.estadoDeFaturamento, value)) return;

				this.estadoDeFaturamento = value;
				this.OnPropertyChanged("EstadoDeFaturamento");
			}
		}
		public string CepDeFaturamento
		{
			get
			{
				return this.cepDeFaturamento;
			}
			set
			{
				if (String.Equals(this.cepDeFaturamento, value)) return;

				this.cepDeFaturamento = value;
				this.OnPropertyChanged("CepDeFaturamento");
			}
		}
		public string EnderecoDeCobranca
		{
			get
			{
				return this.enderecoDeCobranca;
			}
			set
			{
				if (String.Equals(this.enderecoDeCobranca, value)) return;

				this.enderecoDeCobranca = value;
				this.OnPropertyChanged("EnderecoDeCobranca");
			}
		}
		public string NumeroDeCobranca
		{
			get
			{
				return this.numeroDeCobranca;
			}
			set
			{
				if (String.Equals(this.numeroDeCobranca, value)) return;

				this.numeroDeCobranca = value;
				this.OnPropertyChanged("NumeroDeCobranca");
			}
		}
		public string ComplementoDeCobranca
		{
			get
			{
				return this.complementoDeCobranca;
			}
			set
			{
				if (String.Equals(this.complementoDeCobranca, value)) return;

				this.complementoDeCobranca = value;
				this.OnPropertyChanged("ComplementoDeCobranca");
			}
		}
		public string BairroDeCobranca
		{
			get
			{
				return this.bairroDeCobranca;
			}
			set
			{
				if (String.Equals(this.bairroDeCobranca, value)) return;

				this.bairroDeCobranca = value;
				this.OnPropertyChanged("BairroDeCobranca");
			}
		}
		public string CidadeDeCobranca
		{
			get
			{
				return this.cidadeDeCobranca;
			}
			set
			{
				if (String.Equals(this.cidadeDeCobranca, value)) return;

				this.cidadeDeCobranca = value;
				this.OnPropertyChanged("CidadeDeCobranca");
			}
		}
		public string EstadoDeCobranca
		{
			get
			{
				return this.estadoDeCobranca;
			}
			set
			{
				if (String.Equals(this.estadoDeCobranca, value)) return;

				this.estadoDeCobranca = value;
				this.OnPropertyChanged("EstadoDeCobranca");
			}
		}
		public string CepDeCobranca
		{
			get
			{
				return this.cepDeCobranca;
			}
			set
			{
				if (String.Equals(this.cepDeCobranca, value)) return;

				this.cepDeCobranca = value;
				this.OnPropertyChanged("CepDeCobranca");
			}
		}
		public string InscricaoEstadual
		{
			get
			{
				return this.inscricaoEstadual;
			}
			set
			{
				if (String.Equals(this.inscricaoEstadual, value)) return;

				this.inscricaoEstadual = value;
				this.OnPropertyChanged("InscricaoEstadual");
			}
		}
		public int Situacao
		{
			get
			{
				return this.situacao;
			}
			set
			{
				if (this.situacao == value) return;

				this.situacao = value;
				// The three Is... flags and the description are computed from situacao, so they
				// are announced as changed along with it.
				this.OnPropertyChanged("IsAguardandoAprovacao");
				this.OnPropertyChanged("IsAprovada");
				this.OnPropertyChanged("IsCancelada");
				this.OnPropertyChanged("DescricaoDaSituacao");
				this.OnPropertyChanged("Situacao");
			}
		}
		public int QuantidadeDeItens
		{
			get
			{
				return this.quantidadeDeItens;
			}
			set
			{
				if (this.quantidadeDeItens == value) return;

				this.quantidadeDeItens = value;
				this.OnPropertyChanged("QuantidadeDeItens");
			}
		}
		public string PrazoDeEntrega
		{
			get
			{
				return this.prazoDeEntrega;
			}
			set
			{
				if (String.Equals(this.prazoDeEntrega, value)) return;

				this.prazoDeEntrega = value;
				this.OnPropertyChanged("PrazoDeEntrega");
			}
		}
		public string Observacoes
		{
			get
			{
				return this.observacoes;
			}
			set
			{
				if (String.Equals(this.observacoes, value)) return;

				this.observacoes = value;
				this.OnPropertyChanged("Observacoes");
			}
		}
		public string CondicaoDePagamento
		{
			get
			{
				return this.condicaoDePagamento;
			}
			set
			{
				if (String.Equals(this.condicaoDePagamento, value)) return;

				this.condicaoDePagamento = value;
				this.OnPropertyChanged("CondicaoDePagamento");
			}
		}
		public string NumeroDoPedido
		{
			get
			{
				return this.numeroDoPedido;
			}
			set
			{
				if (String.Equals(this.numeroDoPedido, value)) return;

				this.numeroDoPedido = value;
				this.OnPropertyChanged("NumeroDoPedido");
			}
		}
		public int? IdCultura
		{
			get
			{
				return this.idCultura;
			}
			set
			{
				if (Nullable.Equals(this.idCultura, value)) return;

				this.idCultura = value;
				this.OnPropertyChanged("IdCultura");
			}
		}
		public decimal Total
		{
			get
			{
				return this.total;
			}
			set
			{
				if (Decimal.Equals(this.total, value)) return;

				this.total = value;
				this.OnPropertyChanged("Total");
			}
		}
		public int? IdUnidadeDeNegocio
		{
			get
			{
				return this.idUnidadeDeNegocio;
			}
			set
			{
				if (Nullable.Equals(this.idUnidadeDeNegocio, value)) return;

				this.idUnidadeDeNegocio = value;
				this.OnPropertyChanged("IdUnidadeDeNegocio");
			}
		}
		public string DadosBancarios
		{
			get
			{
				return this.dadosBancarios;
			}
			set
			{
				if (String.Equals(this.dadosBancarios, value)) return;

				this.dadosBancarios = value;
				this.OnPropertyChanged("DadosBancarios");
			}
		}
		public string FormaDePagamento
		{
			get
			{
				return this.formaDePagamento;
			}
			set
			{
				if (String.Equals(this.formaDePagamento, value)) return;

				this.formaDePagamento = value;
				this.OnPropertyChanged("FormaDePagamento");
			}
		}
		public string Titulo
		{
			get
			{
				return this.titulo;
			}
			set
			{
				if (String.Equals(this.titulo, value)) return;

				this.titulo = value;
				this.OnPropertyChanged("Titulo");
			}
		}
		public bool Paga
		{
			get
			{
				return this.paga;
			}
			set
			{
				if (this.paga == value) return;

				this.paga = value;
				this.OnPropertyChanged("Paga");
			}
		}
		public decimal Desconto
		{
			get
			{
				return this.desconto;
			}
			set
			{
				if (Decimal.Equals(this.desconto, value)) return;

				this.desconto = value;
				this.OnPropertyChanged("Desconto");
			}
		}
		public decimal ValorBruto
		{
			get
			{
				return this.valorBruto;
			}
			set
			{
				if (Decimal.Equals(this.valorBruto, value)) return;

				this.valorBruto = value;
				this.OnPropertyChanged("ValorBruto");
			}
		}
		public int IdMoeda
		{
			get
			{
				return this.idMoeda;
			}
			set
			{
				if (this.idMoeda == value) return;

				this.idMoeda = value;
				// The foreign-currency document is looked up per currency, so it is discarded here
				// and reloaded on the next read.
				this.documentoEmMoedaEstrangeira = null;
				this.OnPropertyChanged("DocumentoEmMoedaEstrangeira");
				this.OnPropertyChanged("IdMoeda");

				// Only the first currency assigned is recorded as the original. For example, a new
				// order set to 2 and later to 3 keeps IdMoedaOriginal at 2. Assigning 0 to a fresh
				// order returns early above and leaves it null.
				if (!this.IdMoedaOriginal.HasValue) this.IdMoedaOriginal = value;
			}
		}
		public int? IdMoedaOriginal
		{
			get
			{
				return this.idMoedaOriginal;
			}
			// Private: only the IdMoeda setter writes it.
			private set
			{
				if (Nullable.Equals(this.idMoedaOriginal, value)) return;

				this.idMoedaOriginal = value;
				this.OnPropertyChanged("IdMoedaOriginal");
			}
		}
		public decimal ValorLiquidoEmMoedaCorrente
		{
			get
			{
				return this.valorLiquidoEmMoedaCorrente;
			}
			set
			{
				if (Decimal.Equals(this.valorLiquidoEmMoedaCorrente, value)) return;

				this.valorLiquidoEmMoedaCorrente = value;
				this.OnPropertyChanged("ValorLiquidoEmMoedaCorrente");
			}
		}
		public decimal ValorDaVariacaoCambial
		{
			get
			{
				return this.valorDaVariacaoCambial;
			}
			set
			{
				if (Decimal.Equals(this.valorDaVariacaoCambial, value)) return;

				this.valorDaVariacaoCambial = value;
				this.OnPropertyChanged("ValorDaVariacaoCambial");
			}
		}
		public decimal ValorAtualEmMoedaCorrente
		{
			get
			{
				return this.valorAtualEmMoedaCorrente;
			}
			set
			{
				if (Decimal.Equals(this.valorAtualEmMoedaCorrente, value)) return;

				this.valorAtualEmMoedaCorrente = value;
				this.OnPropertyChanged("ValorAtualEmMoedaCorrente");
			}
		}
		public int? IdCiente
		{
			get
			{
				return this.idCiente;
			}
			set
			{
				if (Nullable.Equals(this.idCiente, value)) return;

				this.idCiente = value;
				this.OnPropertyChanged("IdCiente");
			}
		}
		public string Origem
		{
			get
			{
				return this.origem;
			}
			set
			{
				if (String.Equals(this.origem, value)) return;

				this.origem = value;
				this.OnPropertyChanged("Origem");
			}
		}
		public int? IdOrigem
		{
			get
			{
				return this.idOrigem;
			}
			set
			{
				if (Nullable.Equals(this.idOrigem, value)) return;

				this.idOrigem = value;
				this.OnPropertyChanged("IdOrigem");
			}
		}
		public int? IdEmpenho
		{
			get
			{
				return this.idEmpenho;
			}
			set
			{
				if (Nullable.Equals(this.idEmpenho, value)) return;

				this.idEmpenho = value;
				// A changed commitment id discards the loaded EmpenhoBO; ValidaEmpenho reads
				// Empenho and so fetches the new one.
				this.empenho = null;
				this.OnPropertyChanged("Empenho");
				this.OnPropertyChanged("IdEmpenho");
			}
		}
		public int? IdAnoAgricola
		{
			get
			{
				return this.idAnoAgricola;
			}
			set
			{
				if (Nullable.Equals(this.idAnoAgricola, value)) return;

				this.idAnoAgricola = value;
				this.OnPropertyChanged("IdAnoAgricola");
			}
		}
		public string Tag1
		{
			get
			{
				return this.tag1;
			}
			set
			{
				if (String.Equals(this.tag1, value)) return;

				this.tag1 = value;
				this.OnPropertyChanged("Tag1");
			}
		}

		/// <summary>
		/// Getter-only lists that callers may mutate directly, but AdicionaItem and AdicionaParcela
		/// are what give a child its IdOrdem, its repository and the change subscription.
		/// </summary>
		public List<OrdemDeCompraBO.Item> Itens { get; } = new List<OrdemDeCompraBO.Item>();
		public List<OrdemDeCompraBO.Parcela> Parcelas { get; } = new List<OrdemDeCompraBO.Parcela>();

		public ClienteFornecedorBO Fornecedor
		{
			get
			{
				if (this.fornecedor != null)
					return this.fornecedor;

				// A supplier that is not found is reported by exception rather than returned as
				// null, so callers such as ReportaAprovacao can use the result without a null
				// check.
				this.fornecedor = repositorio.ClientesFornecedores.Consulta(this.idFornecedor);

				if (this.fornecedor == null)
					throw new Exception("Fornecedor não encontrado!");

				// A repository already on the loaded object is kept; only a missing one is filled
				// with this order's.
				this.fornecedor.Repositorio = this.fornecedor.Repositorio ?? this.repositorio;

				return this.fornecedor;
			}
		}
		public EmpresaBO Empresa
		{
			get
			{
				if (this.empresa != null)
					return this.empresa;

				// Unlike the other lazy getters, Empresa checks for a repository first and fails
				// with a message if none is attached.
				if (repositorio == null)
					throw new Exception("Repositório não disponível!");

				this.empresa = repositorio.Empresas.ConsultaEmpresa(this.idEmpresa);

				if (this.empresa == null)
					throw new Exception("Empresa não encontrada!");

				this.empresa.Repositorio = this.empresa.Repositorio ?? this.repositorio;

				return this.empresa;
			}
		}
		public EmpenhoBO Empenho
		{
			get
			{
				if (this.empenho != null)
					return this.empenho;

				// Without a commitment id there is nothing to load, so null is returned instead of
				// throwing; an id that is set but not found throws.
				if (this.idEmpenho == null)
					return null;

				this.empenho = repositorio.Empenhos.ConsultaEmpenho(this.idEmpenho.Value);
				if (this.empenho == null)
					throw new Exception("Empenho não encontrado!");
				// Unlike Empresa and Fornecedor, the order's repository always replaces the one on
				// the loaded commitment.
				this.empenho.Repositorio = this.repositorio;
				return this.empenho;
			}
		}
		public DocumentoEmMoedaEstrangeiraBO DocumentoEmMoedaEstrangeira
		{
			get
			{
				if (this.documentoEmMoedaEstrangeira != null) return this.documentoEmMoedaEstrangeira;

				// When IdMoeda is 1, no document is looked up and null is returned.
				if (IdMoeda == 1) return null;

				// An unsaved order (Id 0) has no stored document yet, so the lookup is skipped and
				// Atualiza creates a new one.
				if (Id == 0) return null;

				// The document is keyed by the document-type text and this order's Id. A null
				// result is not cached, so each read repeats the query until a document exists.
				this.documentoEmMoedaEstrangeira = repositorio.DocumentosEmMoedaEstrangeira.Consulta("Ordem de Compra", Id);

				if (this.documentoEmMoedaEstrangeira != null)
					this.documentoEmMoedaEstrangeira.Repositorio = repositorio;

				return documentoEmMoedaEstrangeira;
			}
		}
		public List<RequisicaoDeCompraBO> Requisicoes
		{
			get
			{
				if (requisicoes != null)
					return requisicoes;

				// Collects the requisition item ids referenced by every item origin. For example,
				// origins pointing at requisition items 10, and 11 and 12, give [10, 11, 12], and
				// the repository is asked for the requisitions that contain any of them.
				List<int> idsItensDeRequisicao = new List<int>();
				foreach (OrdemDeCompraBO.Item i in Itens)
				{
					if (i.Origens == null)
						continue;

					if (!i.Origens.Any())
						continue;

					idsItensDeRequisicao.AddRange(i.Origens.Select(o => o.IdItemDeRequisicao));
				}

				// With no origins the repository is not called, and an empty list is cached.
				if (!idsItensDeRequisicao.Any())
				{
					requisicoes = new List<RequisicaoDeCompraBO>();
					return requisicoes;
				}

				requisicoes = repositorio.RequisicoesDeCompras.ListaRequisicoesContendo(idsItensDeRequisicao);
				repositorio.Associa(requisicoes);

				return requisicoes;
			}
		}
		/// <summary>
		/// Each compares the stored int with one enum member, so at most one of the three is true,
		/// and any other status makes all three false.
		/// </summary>
		public bool IsAguardandoAprovacao => this.Situacao == (int)SituacaoDeOrdemDeCompra.AguardandoAprovacao;
		public bool IsAprovada => this.Situacao == (int)SituacaoDeOrdemDeCompra.Aprovada;
		public bool IsCancelada => this.Situacao == (int)SituacaoDeOrdemDeCompra.Cancelada;
		public string DescricaoDaSituacao => DescriptionEnum.GetDescription((SituacaoDeOrdemDeCompra)this.Situacao);
		/// <summary>
		/// Only persisted items count: for items with ids 5, 0 and 7 the result is [5, 7].
		/// </summary>
		public List<int> IdsItens
		{
			get
			{
				var idsItens = new List<int>();
				if (Itens != null)
					idsItens = Itens.Where(i => i.Id > 0).Select(i => i.Id).ToList();
				return idsItens;
			}
		}

		/// <summary>
		/// Besides storing the item, stamps it with this order's Id and repository and subscribes
		/// it to this order's changes. When the order later raises an Id change, for example after
		/// being saved, the item's IdOrdem follows.
		/// </summary>
		public void AdicionaItem(Item item)
		{
			this.Itens.Add(item);
			item.IdOrdem = this.Id;
			item.Repositorio = this.repositorio;
			// Each call adds one subscription; Atualiza removes them before clearing the list so
			// replaced items stop listening.
			this.PropertyChanged += new PropertyChangedEventHandler(item.OrdemChanged);
		}
		/// <summary>
		/// Same wiring as AdicionaItem, for an instalment.
		/// </summary>
		public void AdicionaParcela(Parcela parcela)
		{
			this.Parcelas.Add(parcela);
			parcela.IdOrdem = this.Id;
			parcela.Repositorio = this.repositorio;
			this.PropertyChanged += new PropertyChangedEventHandler(parcela.OrdemChanged);
		}
		public void AdicionaItens(IEnumerable<Item> itens)
		{
			foreach (Item i in itens)
				AdicionaItem(i);
		}
		public void AdicionaParcelas(IEnumerable<Parcela> parcelas)
		{
			foreach (Parcela p in parcelas)
				AdicionaParcela(p);
		}
		/// <summary>
		/// Distributes a flat set of origins to items by matching OrigemDeItem.IdItemDeOrdem with
		/// Item.Id. Origins whose id matches no item are ignored, and an item with no match is left
		/// untouched because the lookup returns an empty group for a missing key.
		/// </summary>
		public void AdicionaOrigens(IEnumerable<OrigemDeItem> origens)
		{
			var ogs = origens.ToLookup(o => o.IdItemDeOrdem);

			foreach (Item i in this.Itens)
			{
				var its = ogs[i.Id];

				if (its.Any())
					i.AdicionaOrigens(its);
			}
		}

		/// <summary>
		/// Overwrites the order's header, items, instalments and foreign-currency document from the
		/// DTO. The three address blocks, Empresa, Fornecedor, Itens, Parcelas and each item's
		/// Origens are read without null checks, so the DTO must carry all of them.
		/// </summary>
		public void Atualiza(OrdemDeCompraDTO ordemDTO)
		{
			// Bloco de preenchimento dos campos da localização de entrega
			this.BairroDeEntrega = ordemDTO.EnderecoDeEntrega.Bairro;
			this.CepDeEntrega = ordemDTO.EnderecoDeEntrega.Cep;
			this.CidadeDeEntrega = ordemDTO.EnderecoDeEntrega.Cidade;
			this.ComplementoDeEntrega = ordemDTO.EnderecoDeEntrega.Complemento;
			this.EnderecoDeEntrega = ordemDTO.EnderecoDeEntrega.Logradouro;
			this.EstadoDeEntrega = ordemDTO.EnderecoDeEntrega.Estado;
			this.NumeroDeEntrega = ordemDTO.EnderecoDeEntrega.Numero;

			// Bloco de preenchimento dos campos da localização do faturamento
			this.BairroDeFaturamento = ordemDTO.EnderecoDeFaturamento.Bairro;
			this.CepDeFaturamento = ordemDTO.EnderecoDeFaturamento.Cep;
			this.CidadeDeFaturamento = ordemDTO.EnderecoDeFaturamento.Cidade;
			this.ComplementoDeFaturamento = ordemDTO.EnderecoDeFaturamento.Complemento;
			this.EnderecoDeFaturamento = ordemDTO.EnderecoDeFaturamento.Logradouro;
			this.EstadoDeFaturamento = ordemDTO.EnderecoDeFaturamento.Estado;
			this.NumeroDeFaturamento = ordemDTO.EnderecoDeFaturamento.Numero;

			// Endereço onde serão lançados cobrança
			this.BairroDeCobranca = ordemDTO.EnderecoDeCobranca.Bairro;
			// Only the billing postal code is normalised: dashes are removed and null or empty
			// becomes an empty string, so a value such as 01-23 becomes 0123.
			this.CepDeCobranca = string.IsNullOrEmpty(ordemDTO.EnderecoDeCobranca.Cep) ? string.Empty : ordemDTO.EnderecoDeCobranca.Cep.Replace("-", "");
			this.CidadeDeCobranca = ordemDTO.EnderecoDeCobranca.Cidade;
			this.ComplementoDeCobranca = ordemDTO.EnderecoDeCobranca.Complemento;
			this.EnderecoDeCobranca = ordemDTO.EnderecoDeCobranca.Logradouro;
			this.EstadoDeCobranca = ordemDTO.EnderecoDeCobranca.Estado;
			this.NumeroDeCobranca = ordemDTO.EnderecoDeCobranca.Numero;

			// Fim do bloco de preenchimento dos campos

			this.CondicaoDePagamento = ordemDTO.CondicaoDePagamento;
			this.DadosBancarios = ordemDTO.DadosBancarios;
			this.DataDeElaboracao = ordemDTO.Data;
			this.Desconto = ordemDTO.Desconto;
			this.FormaDePagamento = ordemDTO.FormaDePagamento;
			this.IdAnoAgricola = ordemDTO.IdAnoAgricola;
			this.IdCiente = ordemDTO.IdCliente;
			this.IdCultura = ordemDTO.IdCultura;
			this.IdEmpenho = ordemDTO.IdEmpenho;
			// Changing the company, supplier, commitment or currency ids here drops their cached
			// objects through the setters.
			this.IdEmpresa = ordemDTO.Empresa.Id;
			this.IdFornecedor = ordemDTO.Fornecedor.Id;
			this.IdMoeda = ordemDTO.IdMoeda;
			this.IdUnidadeDeNegocio = ordemDTO.IdUnidadeDeNegocio;
			this.InscricaoEstadual = ordemDTO.InscricaoEstadual;
			this.NumeroDoPedido = ordemDTO.NumeroDoPedido;
			this.Observacoes = ordemDTO.Observacoes;
			this.PrazoDeEntrega = ordemDTO.PrazoDeEntrega;
			// Counts the DTO lines, whether or not they are already persisted.
			this.QuantidadeDeItens = ordemDTO.Itens.Count;
			this.RoteiroDeEntrega = ordemDTO.Roteiro;
			// New status: Aprovar forces Aprovada. Otherwise a DTO for a new order (IdOrdem 0)
			// starts as AguardandoAprovacao, and any other order keeps its current status, so
			// editing a cancelled order without Aprovar leaves it cancelled.
			this.Situacao = (ordemDTO.Aprovar ? (int)SituacaoDeOrdemDeCompra.Aprovada : (ordemDTO.IdOrdem == 0 ? (int)SituacaoDeOrdemDeCompra.AguardandoAprovacao : this.Situacao));
			this.Tag1 = ordemDTO.Tag1;
			this.Titulo = ordemDTO.Titulo;
			this.Total = ordemDTO.Total;
			this.ValorAtualEmMoedaCorrente = ordemDTO.ValorAtualEmMoedaCorrente;
			this.ValorDaVariacaoCambial = ordemDTO.ValorDaVariacaoCambial;
			this.ValorLiquidoEmMoedaCorrente = ordemDTO.ValorLiquidoEmMoedaCorrente;
			// The header gross value is recomputed from the DTO lines instead of being read from a
			// header field: lines of 100 and 250 give 350. Total still comes from the DTO.
			this.ValorBruto = ordemDTO.Itens.Sum(i => i.ValorBruto);

			// O Valor bruto é o valor dos itens sem os descontos
			//	          E  
			// O Valor Líquido é o valor dos itens com os descontos

			var itensAtuais = Itens.Where(i => i.Id != 0).ToDictionary(i => i.Id);

			// Existing items with an Id were kept in itensAtuais, so matching DTO lines update the
			// same objects; ToDictionary throws if two of them share an Id. Handlers are detached
			// before the list is cleared so dropped items stop following this order, and an item
			// absent from the DTO simply disappears.
			foreach (var item in Itens) this.PropertyChanged -= item.OrdemChanged;
			Itens.Clear();

			foreach (OrdemDeCompraDTO.Item i in ordemDTO.Itens)
			{
				// A DTO line with Id 0 or an unknown Id gets a fresh item; a known Id reuses the
				// existing object, keeping its Id.
				var item = (itensAtuais.ContainsKey(i.Id) ? itensAtuais[i.Id] : new OrdemDeCompraBO.Item());

				item.Aplicacao = i.Aplicacao;
				item.Desconto = i.Desconto;
				item.Destino = i.Destino;
				item.Especificacao = i.Especificacao;
				item.IdItemDeEstoque = i.IdItemDeEstoque;
				item.IdItemDeImobilizado = i.IdItemDeImobilizado;
				// AdicionaItem below replaces this value with this order's Id.
				item.IdOrdem = i.IdOrdem;
				item.IdUnidadeDeMedida = i.IdUnidadeDeMedida;
				item.NomeDoItem = i.NomeDoItem;
				item.Observacoes = i.Observacoes;
				// A missing unit price becomes 0.
				item.PrecoUnitario = i.PrecoUnitario.GetValueOrDefault();
				item.Prioridade = i.Prioridade;
				item.Quantidade = i.Quantidade;
				item.Referencia = i.Referencia;
				item.ReferenciaAlternativa = i.ReferenciaAlternativa;
				item.ValorBruto = i.ValorBruto;
				item.ValorDaCompra = i.ValorDaCompra;
				item.ValorNaoReembolsavel = i.ValorNaoReembolsavel;
				item.ValorRateioDesconto = i.ValorRateioDesconto;
				item.ValorUnitarioMedio = i.ValorUnitarioMedio;

				// Clears the reused item's origins and their subscriptions so they are replaced
				// entirely by the DTO's. Passing Origens itself works because RemoveOrigens copies
				// the list first.
				item.RemoveOrigens(item.Origens);

				foreach (OrdemDeCompraDTO.OrigemDeItem o in i.Origens)
				{
					var origem = new OrdemDeCompraBO.OrigemDeItem
					{
						Id = o.Id,
						IdItemDeOrdem = o.IdItemDeOrdem,
						IdItemDeRequisicao = o.IdItemDeRequisicao,
						Quantidade = o.Quantidade
					};

					// AdicionaOrigem replaces the IdItemDeOrdem copied from the DTO with the
					// item's own Id.
					item.AdicionaOrigem(origem);
				}

				AdicionaItem(item);

			}

			var parcelasAtuais = Parcelas.Where(p => p.Id != 0).ToDictionary(p => p.Id);

			// Instalments follow the same reuse-by-id rule as items, matched on the DTO's
			// IdParcela.
			foreach (var parcela in Parcelas) this.PropertyChanged -= parcela.OrdemChanged;
			Parcelas.Clear();

			foreach (OrdemDeCompraDTO.Parcela p in ordemDTO.Parcelas)
			{
				var parcela = (parcelasAtuais.ContainsKey(p.IdParcela) ? parcelasAtuais[p.IdParcela] : new OrdemDeCompraBO.Parcela());

				parcela.DataVencimento = p.DataVencimento;
				// AdicionaParcela replaces this value with this order's Id.
				parcela.IdOrdem = p.IdOrdemDeCompra;
				parcela.Numero = p.NumeroParcela;
				parcela.Valor = p.Valor;

				AdicionaParcela(parcela);
			}

			if (ordemDTO.DocumentoEmMoedaEstrangeira != null)
			{
				// Reading the property may query the repository, or return null for currency 1 or
				// an unsaved order. When nothing is found, a new document is created and then
				// filled from the DTO. A null DTO document leaves the current one as it is.
				documentoEmMoedaEstrangeira = (DocumentoEmMoedaEstrangeira == null ? new DocumentoEmMoedaEstrangeiraBO() : DocumentoEmMoedaEstrangeira);
				documentoEmMoedaEstrangeira.Atualiza(ordemDTO.DocumentoEmMoedaEstrangeira);
			}
		}
		/// <summary>
		/// Applies separate discount percentages to two stock items whose ids come from system
		/// parameters, then recomputes the header totals and puts any gap against the instalments
		/// on the first instalment. Items with any other IdItemDeEstoque, including null, keep
		/// their values.
		/// </summary>
		public void AtualizaPercentagensDeDescontoDORNEVO(decimal percentagemDeDescontoPecas, decimal percentagemDeDescontoServicos)
		{
			var idItemDeEstoquePecas = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("DORNEVO_ID_ITEM_DE_ESTOQUE_PECAS");
			var idItemDeEstoqueServicos = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("DORNEVO_ID_ITEM_DE_ESTOQUE_SERVICOS");

			foreach (var item in this.Itens)
			{
				if (item.IdItemDeEstoque != idItemDeEstoquePecas && item.IdItemDeEstoque != idItemDeEstoqueServicos)
					continue;

				// The discount is the gross value times the percentage, rounded to 2 decimals with
				// decimal.Round's default banker's rounding. For example, gross 1000.00 at 12.5
				// gives 125.00, so ValorDaCompra is 875.00 and, for quantity 3, ValorUnitarioMedio
				// is 291.67. A quantity of 0 gives a unit value of 0 instead of a division by
				// zero.
				item.Desconto = (item.IdItemDeEstoque == idItemDeEstoquePecas ? decimal.Round(item.ValorBruto * percentagemDeDescontoPecas / 100, 2) : decimal.Round(item.ValorBruto * percentagemDeDescontoServicos / 100, 2));
				item.ValorDaCompra = item.ValorBruto - item.Desconto;
				item.ValorUnitarioMedio = (item.Quantidade == 0M ? 0M : decimal.Round(item.ValorDaCompra / item.Quantidade, 2));
			}

			// Header gross and total are sums over every item, including those outside the two
			// discounted stock items.
			this.ValorBruto = this.Itens.Sum(i => i.ValorBruto);
			this.Total = this.Itens.Sum(i => i.ValorDaCompra);
			// Both currency-converted values are set to the new total.
			this.ValorAtualEmMoedaCorrente = this.Total;
			this.ValorLiquidoEmMoedaCorrente = this.Total;

			var totalDasParcelas = this.Parcelas.Sum(p => p.Valor);
			// Instalments are not rescaled: the whole difference lands on the first. For example,
			// a total of 875 with instalments of 450 and 450 moves the first to 425. With no
			// instalments the difference is dropped.
			var diferencaDeParcelas = this.Total - totalDasParcelas;

			if (this.Parcelas.Any())
				this.Parcelas.First().Valor += diferencaDeParcelas;
		}
		/// <summary>
		/// Builds one approval-request e-mail per target user from the company's template; nothing
		/// is sent here. It throws when the optional overdue check finds an instalment due before
		/// today, when the template or the URL_BASE parameter is missing, or when fewer users come
		/// back than ids were given.
		/// </summary>
		public List<ParametrosParaEMail> GeraSolicitacoesDeAprovacao(IEnumerable<int> idsUsuarios)
		{
			if (repositorio.ParametrosDeSistema.ValorDeParametroAsBool("VERIFICAR_PARCELAS_VENCIDAS_ORDEM_DE_COMPRA"))
			{
				// The comparison is strictly before today, so an instalment due today is not
				// overdue.
				var parcelasVencidas = this.Parcelas.Where(p => p.DataVencimento < DateTime.Today).ToList();

				if (parcelasVencidas.Any())
					throw new Exception($"A ordem possui {parcelasVencidas.Count} parcela(s) vencida(s)!");
			}

			// The template is looked up by a fixed name for this order's company; ReportaAprovacao
			// reads the same template.
			var modelo = repositorio.ModelosDeEmails.Consulta("Solicitacao de aprovacao de ordem de compra", this.IdEmpresa);

			if (modelo == null)
				throw new Exception("Modelo de e-mail de solicitação não encontrado!");

			modelo.Repositorio = repositorio;

			var urlBase = repositorio.ParametrosDeSistema.ValorDeParametro("URL_BASE");

			if (string.IsNullOrEmpty(urlBase))
				throw new Exception("Url base não parametrizada!");

			var usuarios = repositorio.Usuarios.ListaUsuarios(idsUsuarios);

			// idsUsuarios is enumerated again here after ListaUsuarios, so a lazily produced
			// sequence is evaluated twice. A count mismatch aborts the whole batch.
			if (usuarios.Count != idsUsuarios.Count())
				throw new Exception("Usuário(s) de destino não encontrado(s)!");

			var emails = new List<ParametrosParaEMail>();

			foreach (var usuario in usuarios)
			{
				// SMTP settings and the sender come from the template's account, and the subject
				// placeholders for the order number and the order request number are filled in.
				var email = new ParametrosParaEMail
				{
					Host = modelo.Conta.ServidorSMTP,
					Porta = modelo.Conta.Porta,
					NomeDoUsuario = modelo.Conta.Usuario,
					Senha = modelo.Conta.Senha,
					Token = modelo.Conta.Token,
					IsSslHabilitado = modelo.Conta.IsSslHabilitado,
					Remetente = modelo.Conta.Usuario,
					Destinatarios = new List<string> { usuario.Email },
					EmailsParaResposta = modelo.Conta.EmailParaResposta,
					Assunto = modelo.Assunto.Replace("[Número da OC]", this.Id.ToString()).Replace("[Número do Pedido]", this.NumeroDoPedido)
				};

				// Newlines in the template become <br/> before the placeholders are replaced, so
				// line breaks inside replacement values are not converted.
				email.Texto = "<body style='font-family: Calibri,Tahoma, Arial; font-size: 11pt'>" + modelo.Texto;
				email.Texto = email.Texto.Replace("\n", "<br/>");
				email.Texto = email.Texto.Replace("[Número da OC]", this.Id.ToString());
				// If NumeroDoPedido is null, String.Replace removes the placeholder instead of
				// inserting text.
				email.Texto = email.Texto.Replace("[Número do Pedido]", this.NumeroDoPedido);
				// The link embeds URL_BASE, the database name, this order's Uid and the
				// recipient's user id, so each user's e-mail carries a different link.
				email.Texto = email.Texto.Replace("[Link]", $"<a href={urlBase}/Documentos/OrdensDeCompras/FormularioDeAprovacao/{repositorio.DatabaseName}/{Uid}/{usuario.Id}>Ver detalhes da ordem</a>");
				email.Texto = email.Texto + "</body>";
				emails.Add(email);
			}

			return emails;
		}
		/// <summary>
		/// Approves in memory and returns an event that describes the approval; nothing is stored
		/// here. Checks run in order: cancelled, already approved (only for a saved order), overdue
		/// instalments when enabled, then the user's approval limit. Any failure throws before
		/// Situacao changes.
		/// </summary>
		public EventoBO Aprova(UsuarioBO usuario)
		{
			if (this.IsCancelada)
				throw new Exception($"A ordem {this.Id:#} está cancelada!");

			// The Id > 0 guard lets an unsaved order that Atualiza already set to Aprovada
			// (Aprovar true) pass. For Id 0 the :# format prints no number in the messages.
			if (this.Id > 0 && this.IsAprovada)
				throw new Exception($"A ordem {this.Id:#} já foi aprovada!");

			if (repositorio.ParametrosDeSistema.ValorDeParametroAsBool("VERIFICAR_PARCELAS_VENCIDAS_ORDEM_DE_COMPRA"))
			{
				var parcelasVencidas = this.Parcelas.Where(p => p.DataVencimento < DateTime.Today).ToList();

				if (parcelasVencidas.Any())
					throw new Exception($"A ordem {this.Id:#} possui {parcelasVencidas.Count} parcela(s) vencida(s)!");
			}

			VerificaAlcada(usuario);

			Situacao = (int)SituacaoDeOrdemDeCompra.Aprovada;

			// The event payload is this object serialised as JSON, with the order id and the
			// approver's name.
			var aprovacao = new OrdemDeCompraAprovada { IdOrdem = this.Id, NomeDoAprovador = usuario.Nome };

			return new EventoBO
			{
				Classe = "OrdemDeCompraAprovada",
				Dados = JsonConvert.SerializeObject(aprovacao),
				DataEHoraDaCriacao = DateTime.Now,
				IdOrigem = this.Id,
				IdUsuario = usuario.Id,
				Origem = "OrdemDeCompraBO",
				Repositorio = this.Repositorio
			};
		}
		/// <summary>
		/// Sends a notice to the user recorded on the latest approval-request transaction for this
		/// order, using the template's SMTP account but a fixed subject and body. Every early exit
		/// and any exception, including a missing supplier or a send failure, ends the method
		/// silently, so callers never see an error from it.
		/// </summary>
		public void ReportaAprovacao(string nomeDoAprovador)
		{
			try
			{
				// The highest transaction Id is taken as the most recent request.
				var transacao = this.repositorio.TransacoesRealizadas.ListaTransacoes("ORDENS DE COMPRAS", this.Id).Where(t => t.Transacao == "SOLICITAÇÃO DE APROVAÇÃO").OrderByDescending(t => t.Id).FirstOrDefault();

				if (transacao == null)
					return;

				// The transaction stores a user name, so the user is looked up by name.
				var usuario = this.repositorio.Usuarios.Consulta(transacao.NomeDoUsuario);

				if (usuario == null || string.IsNullOrWhiteSpace(usuario.Email))
					return;

				var modelo = this.repositorio.ModelosDeEmails.Consulta("Solicitacao de aprovacao de ordem de compra", this.IdEmpresa);

				if (modelo == null)
					return;

				modelo.Repositorio = this.repositorio;

				var emailParaAprovador = new ParametrosParaEMail
				{
					Host = modelo.Conta.ServidorSMTP,
					Porta = modelo.Conta.Porta,
					NomeDoUsuario = modelo.Conta.Usuario,
					Senha = modelo.Conta.Senha,
					Token = modelo.Conta.Token,
					IsSslHabilitado = modelo.Conta.IsSslHabilitado,
					Remetente = modelo.Conta.Usuario,
					Destinatarios = new List<string> { usuario.Email },
					EmailsParaResposta = modelo.Conta.EmailParaResposta,
					Assunto = $"Ordem de compra {this.Id} aprovada",
					Texto = "<body style='font-family: Calibri,Tahoma, Arial; font-size: 11pt'><br/><br/>"
				};

				emailParaAprovador.Texto += $"Ordem: {this.Id}<br/>";
				emailParaAprovador.Texto = emailParaAprovador.Texto + "Pedido: " + this.NumeroDoPedido + "<br/>";
				emailParaAprovador.Texto = emailParaAprovador.Texto + "Fornecedor: " + this.Fornecedor.Nome + "<br/>";
				emailParaAprovador.Texto = emailParaAprovador.Texto + "Aprovador: " + nomeDoAprovador + "<br/>";
				emailParaAprovador.Texto = emailParaAprovador.Texto + "</body>";

				var sender = new EmailSender();
				sender.Send(emailParaAprovador, null);
			}
			catch { }
		}
		/// <summary>
		/// Active only when the UTILIZAR_ALCADA_ORDENS_DE_COMPRAS parameter is true. The comparison
		/// uses ValorLiquidoEmMoedaCorrente, not Total: with a limit of 3000, a net value of 3000
		/// passes and 3000.01 throws.
		/// </summary>
		public void VerificaAlcada(UsuarioBO usuario)
		{
			var verificaAlcada = repositorio.ParametrosDeSistema.ValorDeParametroAsBool("UTILIZAR_ALCADA_ORDENS_DE_COMPRAS");

			if (verificaAlcada && this.ValorLiquidoEmMoedaCorrente > usuario.ValorAlcadaCompras)
				throw new Exception("Alçada insuficiente!");
		}
		/// <summary>
		/// Cancels in memory. An approved order may be cancelled only when the session user's
		/// profile has the CancelarOrdensJaAprovadas permission; an order awaiting approval needs
		/// no permission.
		/// </summary>
		public void Cancela()
		{
			#region Confirma-se a situação

			if (this.IsCancelada)
				throw new Exception("Ordem já cancelada!");

			if (this.IsAprovada)
			{
				var usuario = repositorio.Usuarios.ConsultaUsuarioDaSessao();

				var permissao = repositorio.PermissoesPorFuncionalidade.ConsultaPermissao(usuario.IdPerfil, (int)Funcionalidade.CancelarOrdensJaAprovadas);

				if (permissao == null)
					throw new Exception("Sem permissão para cancelar ordens já aprovadas!");
			}

			#endregion

			// Dropping the origins detaches each item from its requisition items in this object;
			// the cached Requisicoes list is not refreshed.
			foreach (var i in this.Itens)
			{
				// Remove quaisquer origens
				i.RemoveOrigens(i.Origens);
			}

			Situacao = (int)SituacaoDeOrdemDeCompra.Cancelada;
		}
		/// <summary>
		/// Checks run in order and stop at the first failure: commitment id present,
		/// DataDeElaboracao within the validity dates with both ends inclusive, then positive
		/// balances for parts and for services. Both balances must be above zero whatever kinds of
		/// items the order holds, and reading Empenho throws if the id is not found.
		/// </summary>
		public void ValidaEmpenho()
		{
			if (this.IdEmpenho == null)
				throw new Exception("Número da nota de empenho não informado!");

			if (this.DataDeElaboracao < this.Empenho.DataInicioVigencia || this.DataDeElaboracao > this.Empenho.DataTerminoVigencia)
				throw new Exception("Ordem fora do período de vigência do empenho!");

			if (this.Empenho.SaldoPecas <= 0M)
				throw new Exception("Saldo do empenho insuficiente para compras de peças!");

			if (this.Empenho.SaldoServicos <= 0M)
				throw new Exception("Saldo do empenho insuficiente para compras de serviços!");
		}

		/// <summary>
		/// Order line. Its IdOrdem and repository are kept in step with the parent through
		/// OrdemChanged, and it is the parent in the same way for its OrigemDeItem children.
		/// </summary>
		public class Item : BasicBO
		{
			private int idUnidadeDeMedida;
			private UnidadeDeMedidaBO unidadeDeMedida;
			private decimal quantidade;
			private int idOrdem;
			private int? idItemDeEstoque;
			private string nomeDoItem;
			private string especificacao;
			private string referencia;
			private string observacoes;
			private decimal precoUnitario;
			private decimal valorDaCompra;
			private string prioridade;
			private string aplicacao;
			/// <summary>
			/// Backs IdItemDeImobilizado.
			/// </summary>
			private int? idImobilizado;
			private string referenciaAlternativa;
			private decimal desconto;
			private decimal valorBruto;
			private decimal valorRateioDesconto;
			private decimal valorUnitarioMedio;
			private string destino;
			private decimal valorNaoReembolsavel;

			public decimal Quantidade
			{
				get
				{
					return this.quantidade;
				}
				set
				{
					if (Decimal.Equals(this.quantidade, value)) return;

					this.quantidade = value;
					this.OnPropertyChanged("Quantidade");
				}
			}
			public int IdOrdem
			{
				get
				{
					return this.idOrdem;
				}
				set
				{
					if (this.idOrdem == value) return;

					this.idOrdem = value;
					this.OnPropertyChanged("IdOrdem");
				}
			}
			public int? IdItemDeEstoque
			{
				get
				{
					return this.idItemDeEstoque;
				}
				set
				{
					if (Nullable.Equals(this.idItemDeEstoque, value)) return;

					this.idItemDeEstoque = value;
					this.OnPropertyChanged("IdItemDeEstoque");
				}
			}
			public string NomeDoItem
			{
				get
				{
					return this.nomeDoItem;
				}
				set
				{
					if (String.Equals(this.nomeDoItem, value)) return;

					this.nomeDoItem = value;
					this.OnPropertyChanged("NomeDoItem");
				}
			}
			public string Especificacao
			{
				get
				{
					return this.especificacao;
				}
				set
				{
					if (String.Equals(this.especificacao, value)) return;

					this.especificacao = value;
					this.OnPropertyChanged("Especificacao");
				}
			}
			public string Referencia
			{
				get
				{
					return this.referencia;
				}
				set
				{
					if (String.Equals(this.referencia, value)) return;

					this.referencia = value;
					this.OnPropertyChanged("Referencia");
				}
			}
			public string Observacoes
			{
				get
				{
					return this.observacoes;
				}
				set
				{
					if (String.Equals(this.observacoes, value)) return;

					this.observacoes = value;
					this.OnPropertyChanged("Observacoes");
				}
			}
			public decimal PrecoUnitario
			{
				get
				{
					return this.precoUnitario;
				}
				set
				{
					if (Decimal.Equals(this.precoUnitario, value)) return;

					this.precoUnitario = value;
					this.OnPropertyChanged("PrecoUnitario");
				}
			}
			public decimal ValorDaCompra
			{
				get
				{
					return this.valorDaCompra;
				}
				set
				{
					if (Decimal.Equals(this.valorDaCompra, value)) return;

					this.valorDaCompra = value;
					this.OnPropertyChanged("ValorDaCompra");
				}
			}
			public int IdUnidadeDeMedida
			{
				get
				{
					return this.idUnidadeDeMedida;
				}
				set
				{
					if (this.idUnidadeDeMedida == value) return;

					this.idUnidadeDeMedida = value;
					// Clears the cached unit so UnidadeDeMedida reloads for the new id.
					this.unidadeDeMedida = null;
					this.OnPropertyChanged("UnidadeDeMedida");
					this.OnPropertyChanged("IdUnidadeDeMedida");
				}
			}
			public string Prioridade
			{
				get
				{
					return this.prioridade;
				}
				set
				{
					if (String.Equals(this.prioridade, value)) return;

					this.prioridade = value;
					this.OnPropertyChanged("Prioridade");
				}
			}
			public string Aplicacao
			{
				get
				{
					return this.aplicacao;
				}
				set
				{
					if (String.Equals(this.aplicacao, value)) return;

					this.aplicacao = value;
					this.OnPropertyChanged("Aplicacao");
				}
			}
			public int? IdItemDeImobilizado
			{
				get
				{
					return this.idImobilizado;
				}
				set
				{
					if (Nullable.Equals(this.idImobilizado, value)) return;

					this.idImobilizado = value;
					this.OnPropertyChanged("IdItemDeImobilizado");
				}
			}
			public string ReferenciaAlternativa
			{
				get
				{
					return this.referenciaAlternativa;
				}
				set
				{
					if (String.Equals(this.referenciaAlternativa, value)) return;

					this.referenciaAlternativa = value;
					this.OnPropertyChanged("ReferenciaAlternativa");
				}
			}
			public decimal Desconto
			{
				get
				{
					return this.desconto;
				}
				set
				{
					if (Decimal.Equals(this.desconto, value)) return;

					this.desconto = value;
					this.OnPropertyChanged("Desconto");
				}
			}
			public decimal ValorBruto
			{
				get
				{
					return this.valorBruto;
				}
				set
				{
					if (Decimal.Equals(this.valorBruto, value)) return;

					this.valorBruto = value;
					this.OnPropertyChanged("ValorBruto");
				}
			}
			public decimal ValorRateioDesconto
			{
				get
				{
					return this.valorRateioDesconto;
				}
				set
				{
					if (Decimal.Equals(this.valorRateioDesconto, value)) return;

					this.valorRateioDesconto = value;
					this.OnPropertyChanged("ValorRateioDesconto");
				}
			}
			public decimal ValorUnitarioMedio
			{
				get
				{
					return this.valorUnitarioMedio;
				}
				set
				{
					if (Decimal.Equals(this.valorUnitarioMedio, value)) return;

					this.valorUnitarioMedio = value;
					this.OnPropertyChanged("ValorUnitarioMedio");
				}
			}
			public string Destino
			{
				get
				{
					return this.destino;
				}
				set
				{
					if (String.Equals(this.destino, value)) return;

					this.destino = value;
					this.OnPropertyChanged("Destino");
				}
			}
			public decimal ValorNaoReembolsavel
			{
				get
				{
					return this.valorNaoReembolsavel;
				}
				set
				{
					if (Decimal.Equals(this.valorNaoReembolsavel, value)) return;

					this.valorNaoReembolsavel = value;
					this.OnPropertyChanged("ValorNaoReembolsavel");
				}
			}

			/// <summary>
			/// Links from this line to requisition items, with quantities; change them through
			/// AdicionaOrigem and RemoveOrigem so the subscriptions stay paired.
			/// </summary>
			public List<OrigemDeItem> Origens { get; } = new List<OrigemDeItem>();

			public UnidadeDeMedidaBO UnidadeDeMedida
			{
				get
				{
					if (this.unidadeDeMedida != null)
						return this.unidadeDeMedida;

					// Loaded on the first read and cached; a unit that is not found throws instead
					// of returning null.
					this.unidadeDeMedida = repositorio.UnidadesDeMedida.ConsultaUnidade(this.idUnidadeDeMedida);

					if (this.unidadeDeMedida == null)
						throw new Exception("Unidade de medida não encontrada!");

					this.unidadeDeMedida.Repositorio = this.unidadeDeMedida.Repositorio ?? this.repositorio;

					return this.unidadeDeMedida;
				}
			}

			public void AdicionaOrigem(OrigemDeItem origem)
			{
				Origens.Add(origem);
				// Stamps the origin with this item's Id. For a new item that is 0 until the item
				// raises an Id change, which ItemChanged then copies.
				origem.IdItemDeOrdem = this.Id;
				origem.Repositorio = this.repositorio;
				this.PropertyChanged += new PropertyChangedEventHandler(origem.ItemChanged);
			}
			public void AdicionaOrigens(IEnumerable<OrigemDeItem> origens)
			{
				foreach (OrigemDeItem o in origens)
					AdicionaOrigem(o);
			}
			/// <summary>
			/// Reacts only to the parent's Id and Repositorio notifications; every other property
			/// name is ignored.
			/// </summary>
			public void OrdemChanged(object sender, PropertyChangedEventArgs e)
			{
				switch (e.PropertyName)
				{
					case "Id":
						this.IdOrdem = (sender as OrdemDeCompraBO).Id;
						break;
					case "Repositorio":
						this.repositorio = (sender as OrdemDeCompraBO).Repositorio;
						break;
				}
			}
			public void RemoveOrigem(OrigemDeItem origem)
			{
				Origens.Remove(origem);

				try
				{
					// A new delegate for the same target and method compares equal, so this
					// removes the subscription added in AdicionaOrigem; removing one that is
					// absent does nothing. Any exception is discarded.
					this.PropertyChanged -= new PropertyChangedEventHandler(origem.ItemChanged);
				}
				catch { }
			}
			public void RemoveOrigens(IEnumerable<OrigemDeItem> origens)
			{
				// ToList copies first, so the collection being emptied can itself be passed in, as
				// Atualiza and Cancela do with Origens.
				foreach (var o in origens.ToList())
					RemoveOrigem(o);
			}
		}
		/// <summary>
		/// Payment instalment of the order, kept in step with its parent the same way as Item.
		/// </summary>
		public class Parcela : BasicBO
		{
			private int idOrdem;
			private int numero;
			private DateTime dataVencimento;
			private decimal valor;

			public int IdOrdem
			{
				get
				{
					return this.idOrdem;
				}
				set
				{
					if (this.idOrdem == value) return;

					this.idOrdem = value;
					this.OnPropertyChanged("IdOrdem");
				}
			}
			public int Numero
			{
				get
				{
					return this.numero;
				}
				set
				{
					if (this.numero == value) return;

					this.numero = value;
					this.OnPropertyChanged("Numero");
				}
			}
			public DateTime DataVencimento
			{
				get
				{
					return this.dataVencimento;
				}
				set
				{
					if (DateTime.Equals(this.dataVencimento, value)) return;

					// Only the Kind is changed to UTC and the clock value is kept, so 10:00 local
					// stays 10:00, now marked UTC.
					this.dataVencimento = DateTime.SpecifyKind(value, DateTimeKind.Utc);
					this.OnPropertyChanged("DataVencimento");
				}
			}
			public decimal Valor
			{
				get
				{
					return this.valor;
				}
				set
				{
					if (Decimal.Equals(this.valor, value)) return;

					this.valor = value;
					this.OnPropertyChanged("Valor");
				}
			}

			/// <summary>
			/// Copies the parent's new Id or repository; other notifications are ignored.
			/// </summary>
			public void OrdemChanged(object sender, PropertyChangedEventArgs e)
			{
				switch (e.PropertyName)
				{
					case "Id":
						this.IdOrdem = (sender as OrdemDeCompraBO).Id;
						break;
					case "Repositorio":
						this.repositorio = (sender as OrdemDeCompraBO).Repositorio;
						break;
				}
			}
		}
		/// <summary>
		/// Quantity taken from one requisition item into one order item; follows its Item through
		/// ItemChanged.
		/// </summary>
		public class OrigemDeItem : BasicBO
		{
			private int idItemDeOrdem;
			private int idItemDeRequisicao;
			private decimal quantidade;

			public int IdItemDeOrdem
			{
				get
				{
					return this.idItemDeOrdem;
				}
				set
				{
					if (this.idItemDeOrdem == value) return;

					this.idItemDeOrdem = value;
					this.OnPropertyChanged("IdItemDeOrdem");
				}
			}
			public int IdItemDeRequisicao
			{
				get
				{
					return this.idItemDeRequisicao;
				}
				set
				{
					if (this.idItemDeRequisicao == value) return;

					this.idItemDeRequisicao = value;
					this.OnPropertyChanged("IdItemDeRequisicao");
				}
			}
			public decimal Quantidade
			{
				get
				{
					return this.quantidade;
				}
				set
				{
					if (Decimal.Equals(this.quantidade, value)) return;

					this.quantidade = value;
					this.OnPropertyChanged("Quantidade");
				}
			}

			/// <summary>
			/// Copies the Item's new Id into IdItemDeOrdem, so origins keep pointing at their item
			/// after its Id changes.
			/// </summary>
			public void ItemChanged(object sender, PropertyChangedEventArgs e)
			{
				switch (e.PropertyName)
				{
					case "Id":
						this.IdItemDeOrdem = (sender as Item).Id;
						break;
					case "Repositorio":
						this.repositorio = (sender as Item).Repositorio;
						break;
				}
			}
		}
	}
}
