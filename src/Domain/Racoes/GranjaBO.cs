using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.Racoes
{
	/// <summary>
	/// Classe de negócios para granjas
	/// </summary>
	public class GranjaBO : BasicBO
	{
		#region Campos privados

		private int id;
		private byte[] timeStamp;
		private string nome;
		private int idUnidadeDeNegocio;
		private int? idLocalDeArmazenagem;
		private string situacao;
		private LocalDeArmazenagemBO localDeArmazenagem;
		private List<CentroDeCustoBO> centrosDeCustos;
		private CentroDeCustoBO centroDeCustoPrincipal;

		#endregion

		#region Construtores

		/// <summary>
		/// 
		/// </summary>
		/// Inicializa uma nova instância da classe 'GranjaBO'
		/// 
		public GranjaBO() : base()
		{
		}

		#endregion

		#region Propriedades públicas

		/// <summary>
		/// Id da granja
		/// </summary>
		public override int Id
		{
			get
			{
				return id;
			}
			set
			{
				if (id == value)
				{
					return;
				}
				id = value;
				OnPropertyChanged(nameof(Id));
			}
		}

		/// <summary>
		/// Time Stamp para controle de concorrência
		/// </summary>
		public override byte[] TimeStamp
		{
			get
			{
				return timeStamp;
			}
			set
			{
				// object.Equals on arrays compares references, so a new array with the same bytes
				// still notifies.
				if (object.Equals(timeStamp, value))
				{
					return;
				}
				timeStamp = value;
				OnPropertyChanged(nameof(TimeStamp));
			}
		}

		/// <summary>
		/// Nome da granja
		/// </summary>
		public string Nome
		{
			get
			{
				return nome;
			}
			set
			{
				if (string.Equals(nome, value, StringComparison.Ordinal))
				{
					return;
				}
				nome = value; 
				OnPropertyChanged(nameof(Nome));
			}
		}

		/// <summary>
		/// Id da unidade de negócio principal
		/// </summary>
		public int IdUnidadeDeNegocio
		{
			get
			{
				return idUnidadeDeNegocio;
			}
			set
			{
				if (idUnidadeDeNegocio == value)
				{
					return;
				}
				idUnidadeDeNegocio = value;
				OnPropertyChanged(nameof(IdUnidadeDeNegocio));
			}
		}

		/// <summary>
		/// Id do local de armazenagem principal
		/// </summary>
		public int? IdLocalDeArmazenagem
		{
			get
			{
				return idLocalDeArmazenagem;
			}
			set
			{
				if (idLocalDeArmazenagem == value)
				{
					return;
				}
				idLocalDeArmazenagem = value;
				// Drops the cached local so the next read loads the one for the new id.
				localDeArmazenagem = null;
				OnPropertyChanged(nameof(LocalDeArmazenagem));
				OnPropertyChanged(nameof(IdLocalDeArmazenagem));
			}
		}

		/// <summary>
		/// Situação da granja
		/// </summary>
		public string Situacao
		{
			get
			{
				return situacao;
			}
			set
			{
				if (string.Equals(situacao, value, StringComparison.Ordinal))
				{
					return;
				}
				situacao = value;
				// IsAtiva is derived from Situacao, so its listeners are notified too.
				OnPropertyChanged(nameof(IsAtiva));
				OnPropertyChanged(nameof(Situacao));
			}
		}

		/// <summary>
		/// Informa se a granja está ativa
		/// </summary>
		public bool IsAtiva
		{
			// Exact, case-sensitive match: "ativa" or "Ativa " counts as inactive.
			get { return Situacao == "Ativa"; }
		}

		/// <summary>
		/// 
		/// </summary>
		/// Retorna o local de armazenageml
		/// 
		public LocalDeArmazenagemBO LocalDeArmazenagem
		{
			get
			{
				// Retorna o valor em cache, se disponível
				if (localDeArmazenagem != null)
				{
					return localDeArmazenagem;
				}

				// Se não tiver local de armazenagem, retorna null
				if (idLocalDeArmazenagem == null)
				{
					// No id means no local and returns null, but an id that is not found throws.
					return null;
				}

				// Consulta o local de armazenagem
				localDeArmazenagem = repositorio.LocaisDeArmazenagem.ConsultaLocal(idLocalDeArmazenagem.Value);

				// Se não existe local de armazenagem para a granja, pau no gato!
				if (localDeArmazenagem == null)
				{
					throw new Exception("Local de armazenagem não encontrado!");
				}

				// Associa o repositório ao local de armazenagem
				localDeArmazenagem.Repositorio = repositorio;

				return localDeArmazenagem;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// Retorna os centros de custos relacionados à granja
		/// 
		public List<CentroDeCustoBO> CentrosDeCustos
		{
			get
			{
				// Retorna o valor em cache, se disponível
				if (centrosDeCustos != null)
				{
					// Loaded once and kept; changing Id later does not reload the list.
					return centrosDeCustos;
				}

				// Se não teem repositório, pau no gato!
				if (repositorio == null)
				{
					throw new Exception("Falha ao acessar o repósitorio de centros de custos!");
				}

				// Obtém a lista de centros de custos 'raíz' da granja
				centrosDeCustos = repositorio.Granjas.ListaCentrosDeCustos(this.Id);

				// Associa o repositório à lista de cetros de custos e de todos os seus descendentes
				repositorio.Associa(centrosDeCustos);

				return centrosDeCustos;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// Retorna o centro de custos principal da granja
		/// 
		public CentroDeCustoBO CentroDeCustosPrincipal
		{
			get
			{
				// Retorna o valor em cache, se disponível
				if (centroDeCustoPrincipal != null)
				{
					return centroDeCustoPrincipal;
				}

				// Consulta o primeiro centro de custos relacionado a uma unidade de negócios 
				centroDeCustoPrincipal = CentrosDeCustos.FirstOrDefault(c => c.IdUnidade != null);

				// Se não definiu o centro de custos, pau no gato!
				if (centroDeCustoPrincipal == null)
				{
					throw new Exception("A granja não possui um centro de custos relacionado a uma unidade de negócios!");
				}

				return centroDeCustoPrincipal;
			}
		}

		#endregion
	}
}
