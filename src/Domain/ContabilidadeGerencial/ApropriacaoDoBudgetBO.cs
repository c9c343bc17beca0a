/*
 * Holds a budget appropriation with its header values and a list of items, and keeps the items in
 * step with it. Each property setter raises a change notification only when the new value differs
 * from the stored one. IncluiItem adds an item and subscribes its ApropriacaoChanged handler to
 * the parent's PropertyChanged event. Through that handler, an item copies the parent's Id or
 * Repositorio whenever the parent announces a change to either. Atualiza overwrites the header
 * from a DTO and rebuilds the item list, reusing existing items matched by nonzero Id and creating
 * new ones otherwise.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DataTransfer;
using DataTransfer.DTO;

namespace Domain.ContabilidadeGerencial
{
    public class ApropriacaoDoBudgetBO : BasicBO
    {
        public ApropriacaoDoBudgetBO()
        {
            // Itens has no setter, so this list instance is the only one; Atualiza clears and
            // refills it rather than replacing it.
            Itens = new List<Item>();
        }
        string mOrigem;

        public string Origem
        {
            get
            {
                return this.mOrigem;
            }
            set
            {
                if (this.mOrigem != value)
                {
                    mOrigem = value;
                    OnPropertyChanged(nameof(Origem));
                }
            }
        }

        int mIdOrigem;

        public int IdOrigem
        {
            get
            {
                return this.mIdOrigem;
            }
            set
            {
                if (this.mIdOrigem != value)
                {
                    mIdOrigem = value;
                    OnPropertyChanged(nameof(IdOrigem));
                }
            }
        }

        string mDescricao;

        public string Descricao
        {
            get
            {
                return this.mDescricao;
            }
            set
            {
                if (this.mDescricao != value)
                {
                    this.mDescricao = value;
                    OnPropertyChanged(nameof(Descricao));
                }
            }
        }

        decimal mValor;

        public decimal Valor
        {
            get
            {
                return this.mValor;
            }
            set
            {
                if (this.mValor != value)
                {
                    this.mValor = value;
                    OnPropertyChanged(nameof(Valor));
                }
            }
        }

        /// <summary>
        /// Items added to this list directly skip the subscription IncluiItem makes, so they never
        /// pick up the parent's Id or Repositorio changes.
        /// </summary>
        public List<Item> Itens { get; }

        public void IncluiItem(Item item)
        {
            this.Itens.Add(item);
            this.PropertyChanged += item.ApropriacaoChanged;
        }

        public void IncluiItens(IEnumerable<Item> itens)
        {
            foreach (var item in itens)
            {
                IncluiItem(item);
            }
        }

        public void Atualiza(ApropriacaoDoBudgetDTO apropriacaoDTO)
        {
            Descricao = apropriacaoDTO.Descricao;
            IdOrigem = apropriacaoDTO.IdOrigem;
            Origem = apropriacaoDTO.Origem;
            Valor = apropriacaoDTO.Valor;
            // Indexes the current items by Id before the list is cleared, leaving out items with
            // Id 0, so a DTO item with Id 0 always gets a fresh Item; ToDictionary throws if two
            // current items share a nonzero Id.
            var dictItens = Itens.Where(i => i.Id != 0).ToDictionary(i => i.Id);
            // Unsubscribes every current item first, so items missing from the DTO are detached
            // and stop following the parent.
            foreach (var item in Itens) this.PropertyChanged -= item.ApropriacaoChanged;
            Itens.Clear();
            foreach (var itemDTO in apropriacaoDTO.Itens)
            {
                // Example: current items with Ids 5 and 7 and DTO items with Ids 7 and 0 keep the
                // Item with Id 7, drop the one with Id 5 and create a new Item for the 0 entry.
                var item = dictItens.ContainsKey(itemDTO.Id) ? dictItens[itemDTO.Id] : new Item();
                item.Valor = itemDTO.Valor;
                item.IdApropriacao = itemDTO.IdApropriacao;
                item.Id = itemDTO.Id;
                item.IdConta = itemDTO.IdConta;
                item.Percentagem = itemDTO.Percentagem;
                // Re-adding through IncluiItem restores the subscription for reused and new items
                // alike.
                this.IncluiItem(item);
            }
        }

        public class Item : BasicBO
        {
            int mIdApropriacao;
            public int IdApropriacao
            {
                get
                {
                    return this.mIdApropriacao;
                }
                set
                {
                    if (this.mIdApropriacao != value)
                    {
                        this.mIdApropriacao = value;
                        OnPropertyChanged(nameof(IdApropriacao));
                    }
                }
            }

            int mIdConta;
            public int IdConta
            {
                get
                {
                    return this.mIdConta;
                }
                set
                {
                    if (this.mIdConta != value)
                    {
                        this.mIdConta = value;
                        OnPropertyChanged(nameof(IdConta));
                    }
                }
            }

            decimal mPercentagem;
            public decimal Percentagem
            {
                get
                {
                    return this.mPercentagem;
                }
                set
                {
                    if (this.mPercentagem != value)
                    {
                        this.mPercentagem = value;
                        OnPropertyChanged(nameof(Percentagem));
                    }
                }
            }

            decimal mValor;
            public decimal Valor
            {
                get
                {
                    return this.mValor;
                }
                set
                {
                    if (this.mValor != value)
                    {
                        this.mValor = value;
                        OnPropertyChanged(nameof(Valor));
                    }
                }
            }

            /// <summary>
            /// Runs on the parent's PropertyChanged for each included item and reads the new value
            /// back from the sender rather than from the event; property names other than Id and
            /// Repositorio are ignored.
            /// </summary>
            public void ApropriacaoChanged(object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "Id":
                        this.IdApropriacao = (sender as ApropriacaoDoBudgetBO).Id;
                        break;
                    case "Repositorio":
                        this.Repositorio = (sender as ApropriacaoDoBudgetBO).Repositorio;
                        break;
                }
            }
        }
    }
}
