/*
 * Holds a service contract with its items (Item) and each item's installments (Parcela). Every
 * setter returns early when the new value equals the stored one, so OnPropertyChanged from BasicBO
 * fires only on real changes. AdicionaItem links an item to the contract: it copies the contract's
 * Id and repositorio, then subscribes the item's ContratoChanged to the contract's
 * PropertyChanged. Later changes to the contract's Id or Repositorio therefore reach every
 * attached item, and RemoveItem ends that link. Valor and FormaDeRemuneracao are recomputed from
 * Itens on each read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Infra.TypeExtension;
using static Domain.Servicos.ContratoDeServicosBO;


namespace Domain.Servicos
{

	public class ContratoDeServicosBO : BasicBO
	{
		DateTime dataContratacao;
		int idEmpresa;
		int idUnidadeDeNegocio;
		int idCliente;
		int? idRepresentante;
		string numeroContrato;
		DateTime dataInicio;
		DateTime dataTermino;
		Boolean ativo;
		string nomeDoProjeto;
		string situacaoDoProjeto;
		string nomeDoIndiceDeReajuste;
		DateTime? dataDoUltimoReajuste;
		string formaDeCobranca;
		string observacao;

		/// <summary>
		/// The list is created once and has no setter. Items should be added through AdicionaItem
		/// or AdicionaItens, because adding directly to the list skips setting IdContrato, the
		/// repositorio copy and the change subscription.
		/// </summary>
		public List<Item> Itens { get; } = new List<Item>();

		public DateTime DataContratacao
		{
			get => dataContratacao;
			set
			{
				// The equality guard here is the pattern every setter in this file follows, so
				// assigning the current value raises no PropertyChanged.
				if (DateTime.Equals(dataContratacao, value)) return;
				dataContratacao = value; OnPropertyChanged(nameof(DataContratacao));
			}
		}
		public int IdEmpresa { get => idEmpresa; set { if (idEmpresa == value) return; idEmpresa = value; OnPropertyChanged(nameof(IdEmpresa)); } }
		public int IdUnidadeDeNegocio { get => idUnidadeDeNegocio; set { if (idUnidadeDeNegocio == value) return; idUnidadeDeNegocio = value; OnPropertyChanged(nameof(IdUnidadeDeNegocio)); } }
		public int IdCliente { get => idCliente; set { if (idCliente == value) return; idCliente = value; OnPropertyChanged(nameof(IdCliente)); } }
		public int? IdRepresentante { get => idRepresentante; set { if (idRepresentante == value) return; idRepresentante = value; OnPropertyChanged(nameof(IdRepresentante)); } }
		public string NumeroContrato { get => numeroContrato; set { if (numeroContrato == value) return; numeroContrato = value; OnPropertyChanged(nameof(NumeroContrato)); } }
		public DateTime DataInicio
		{
			get => dataInicio;
			set
			{
				if (DateTime.Equals(dataInicio, value)) return;
				dataInicio = value; OnPropertyChanged(nameof(DataInicio));
			}
		}
		public DateTime DataTermino
		{
			get => dataTermino;
			set
			{
				if (DateTime.Equals(dataTermino, value)) return;
				dataTermino = value; OnPropertyChanged(nameof(DataTermino));
			}
		}
		public Boolean Ativo { get => ativo; set { if (ativo == value) return; ativo = value; OnPropertyChanged(nameof(Ativo)); } }
		public string NomeDoProjeto { get => nomeDoProjeto; set { if (nomeDoProjeto == value) return; nomeDoProjeto = value; OnPropertyChanged(nameof(NomeDoProjeto)); } }

		public string SituacaoDoProjeto { get => situacaoDoProjeto; set { if (situacaoDoProjeto == value) return; situacaoDoProjeto = value; OnPropertyChanged(nameof(SituacaoDoProjeto)); } }
		public string NomeDoIndiceDeReajuste { get => nomeDoIndiceDeReajuste; set { if (nomeDoIndiceDeReajuste == value) return; nomeDoIndiceDeReajuste = value; OnPropertyChanged(nameof(NomeDoIndiceDeReajuste)); } }
		public DateTime? DataDoUltimoReajuste { get => dataDoUltimoReajuste; set { if (DateTime.Equals(dataDoUltimoReajuste, value)) return; dataDoUltimoReajuste = value; OnPropertyChanged(nameof(DataDoUltimoReajuste)); } }
		public string FormaDeCobranca { get => formaDeCobranca; set { if (formaDeCobranca == value) return; formaDeCobranca = value; OnPropertyChanged(nameof(FormaDeCobranca)); } }
		public string Observacao { get => observacao; set { if (observacao == value) return; observacao = value; OnPropertyChanged(nameof(Observacao)); } }

		public decimal? Valor
		{
			get
			{
				// Returns null when the items cannot be summed under one remuneration form. With
				// no items, both checks pass and Sum gives 0, not null. Example: two items of 100
				// and 50 under one form outside the three listed gives 150. The same two items
				// under "Mensalidade fixa" give null, while a single "Mensalidade fixa" item of
				// 100 gives 100.
				if (Itens == null) return null;

				if (Itens.Select(i => i.FormaDeRemuneracao).Distinct().Count() > 1) return null;
				if (Itens.Count > 1 && (Itens.First().FormaDeRemuneracao == "Mensalidade fixa" || Itens.First().FormaDeRemuneracao == "Apuração mensal" || Itens.First().FormaDeRemuneracao == "Sem faturamento")) return null;
				return Itens.Sum(i => i.ValorTotal);

			}
		}

		public string FormaDeRemuneracao
		{
			get
			{
				if (Itens == null) return null;
				// Each distinct form appears once, and the forms are joined by the FromList
				// extension with a comma separator. With no items the list passed to FromList is
				// empty.
				return Itens.Select(i => i.FormaDeRemuneracao).Distinct().ToList().FromList(",");
			}
		}

		public class Item : BasicBO
		{
			int idContrato;
			int idServico;
			string descricaoParaNF;
			string formaDeRemuneracao;
			decimal valorTotal;
			int diaDeVencimento;
			DateTime? vencimentoPrimeiraFatura;
			decimal comissao;
			int idSacado;
			int idContaDeReceita;
			List<Parcela> parcelas = new List<Parcela>();

			public int IdContrato { get => idContrato; set { if (idContrato == value) return; idContrato = value; OnPropertyChanged(nameof(IdContrato)); } }
			public int IdServico { get => idServico; set { if (idServico == value) return; idServico = value; OnPropertyChanged(nameof(IdServico)); } }
			public string DescricaoParaNF { get => descricaoParaNF; set { if (descricaoParaNF == value) return; descricaoParaNF = value; OnPropertyChanged(nameof(DescricaoParaNF)); } }
			public string FormaDeRemuneracao { get => formaDeRemuneracao; set { if (formaDeRemuneracao == value) return; formaDeRemuneracao = value; OnPropertyChanged(nameof(FormaDeRemuneracao)); } }
			public decimal ValorTotal
			{
				get => valorTotal;
				set
				{
					if (decimal.Equals(valorTotal, value)) return;
					valorTotal = value; OnPropertyChanged(nameof(ValorTotal));
				}
			}
			public int DiaDeVencimento { get => diaDeVencimento; set { if (diaDeVencimento == value) return; diaDeVencimento = value; OnPropertyChanged(nameof(DiaDeVencimento)); } }
			public DateTime? VencimentoPrimeiraFatura { get => vencimentoPrimeiraFatura; set { if (DateTime.Equals(vencimentoPrimeiraFatura, value)) return; vencimentoPrimeiraFatura = value; OnPropertyChanged(nameof(VencimentoPrimeiraFatura)); } }
			public decimal Comissao { get => comissao; set { if (decimal.Equals(comissao, value)) return; comissao = value; OnPropertyChanged(nameof(Comissao)); } }
			public int IdSacado { get => idSacado; set { if (idSacado == value) return; idSacado = value; OnPropertyChanged(nameof(IdSacado)); } }
			public int IdContaDeReceita { get => idContaDeReceita; set { if (idContaDeReceita == value) return; idContaDeReceita = value; OnPropertyChanged(nameof(IdContaDeReceita)); } }

			public List<Parcela> Parcelas
			{
				get => parcelas;
				set
				{
					// List<T> does not override Equals, so this compares references. Assigning a
					// different list with the same contents still replaces the list and raises the
					// notification.
					if (Equals(parcelas, value)) return;
					parcelas = value;
					OnPropertyChanged(nameof(Parcelas));
				}
			}
			public void AdicionaParcelas(IEnumerable<Parcela> parcelas)
			{
				// Appends to the current Parcelas list without setting IdItem on the installments.
				// No PropertyChanged is raised, because the list reference does not change.
				foreach (var parcela in parcelas)
				{
					Parcelas.Add(parcela);
				}


			}
			public void AdicionaParcela(Parcela parcela)
			{
				Parcelas.Add(parcela);

			}
			public void ContratoChanged(object sender, PropertyChangedEventArgs e)
			{
				// Subscribed by AdicionaItem to the contract's PropertyChanged, and sender is cast
				// with as to ContratoDeServicosBO. A change of Id is copied into IdContrato. A
				// change of Repositorio is written straight to the repositorio field. Changes to
				// any other contract property are ignored.
				switch (e.PropertyName)
				{
					case nameof(Id):
						IdContrato = (sender as ContratoDeServicosBO).Id;
						break;
					case nameof(Repositorio):
						repositorio = (sender as ContratoDeServicosBO).Repositorio;
						break;

				}
			}
		}

		/// <summary>
		/// A single installment holding the due date, status, invoice number, amount and payer.
		/// AdicionaParcela does not fill in IdItem, so the caller must set it.
		/// </summary>
		public class Parcela : BasicBO
		{
			int idItem;
			DateTime dataDeVencimento;
			string situacao;
			string numeroDaNotaFiscal;
			decimal valor;
			int idSacado;
			public int IdItem { get => idItem; set { if (idItem == value) return; idItem = value; OnPropertyChanged(nameof(IdItem)); } }
			public DateTime DataDeVencimento
			{
				get => dataDeVencimento;
				set
				{
					if (DateTime.Equals(dataDeVencimento, value)) return;
					dataDeVencimento = value; OnPropertyChanged(nameof(DataDeVencimento));

				}
			}
			public string Situacao { get => situacao; set { if (situacao == value) return; situacao = value; OnPropertyChanged(nameof(Situacao)); } }
			public string NumeroDaNotaFiscal
			{
				get => numeroDaNotaFiscal;
				set
				{
					if (numeroDaNotaFiscal == value) return;
					numeroDaNotaFiscal = value; OnPropertyChanged(nameof(NumeroDaNotaFiscal));

				}
			}
			public decimal Valor
			{
				get => valor;
				set
				{
					if (decimal.Equals(valor, value)) return;
					valor = value; OnPropertyChanged(nameof(Valor));
				}
			}
			public int IdSacado { get => idSacado; set { if (idSacado == value) return; idSacado = value; OnPropertyChanged(nameof(IdSacado)); } }
		}

		public void AdicionaItem(Item item)
		{
			// IdContrato is copied now because ContratoChanged only reports later changes to Id.
			// Adding the same item twice lists it twice and subscribes its handler twice.
			item.IdContrato = Id;
			Itens.Add(item);
			item.Repositorio = repositorio;
			PropertyChanged += item.ContratoChanged;

		}

		public void AdicionaItens(IEnumerable<Item> itensaAdicionar)
		{
			foreach (Item itemaAdicionar in itensaAdicionar)
			{
				AdicionaItem(itemaAdicionar);

			}

		}

		public void RemoveItem(Item item)
		{
			// Unsubscribing first means the removed item no longer follows the contract's Id or
			// Repositorio. List.Remove drops only the first occurrence of the item.
			PropertyChanged -= item.ContratoChanged;
			Itens.Remove(item);

		}

		public void RemoveItens()
		{
			// ToList takes a snapshot because RemoveItem changes Itens during the loop.
			// Enumerating Itens directly would throw InvalidOperationException after the first
			// removal.
			foreach (Item item in Itens.ToList())
			{
				RemoveItem(item);

			}

		}
	}
}
