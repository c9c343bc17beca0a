/*
 * Keeps a stock ledger for one storage location, stock item and lot: an opening quantity and
 * value, then a list of Item movements, each holding the running quantity and value balance after
 * it. CalculaSaldos and Recalcula sort the items and roll the balances forward from the opening
 * figures. Recalcula also reprices exits from certain origins at the running average cost, and it
 * returns an event for each saved movement whose value changed. MovimentosDeEstoque turns new or
 * repriced items into MovimentoDeEstoqueBO objects and links each one back, so an Id assigned
 * later reaches the item. The location, the stock item and the negative-stock parameter are loaded
 * lazily through the inherited repositorio, which must be set before those members are read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Domain.Evento;
using Domain.Administracao;

namespace Domain.Estoques
{
	/// <summary>
	/// Itens must be assigned before any balance, cost, validation or movement member is used,
	/// because they iterate it without a null check.
	/// </summary>
	public class FichaDeEstoqueBO : BasicBO
	{
        /// <summary>
        /// Serves both as a key and as its own equality comparer, so an instance, for example one
        /// made with the parameterless constructor, can be passed wherever an
        /// IEqualityComparer&lt;Chave&gt; is expected.
        /// </summary>
        public class Chave : IEqualityComparer<Chave>
        {
            public int IdLocalDeArmazenagem { get; set; }
            public int IdItemDeEstoque { get; set; }
            public string NumeroDoLote { get; set; }

            public Chave() { }
            public Chave(int idLocalDeArmazenagem, int idItemDeEstoque, string numeroDoLote)
            {
                this.IdLocalDeArmazenagem = idLocalDeArmazenagem;
                this.IdItemDeEstoque = idItemDeEstoque;
                this.NumeroDoLote = numeroDoLote;
            }

            /// <summary>
            /// Two keys match when location, item and lot are equal, and two null lots count as
            /// equal. Neither argument may be null, because both are dereferenced directly.
            /// </summary>
            public bool Equals(Chave x, Chave y)
            {
                return x.IdLocalDeArmazenagem == y.IdLocalDeArmazenagem &&
                       x.IdItemDeEstoque == y.IdItemDeEstoque &&
                       ((x.NumeroDoLote == null && y.NumeroDoLote == null) || x.NumeroDoLote == y.NumeroDoLote);
            }

            /// <summary>
            /// The two ids are XORed, and the lot's string hash is mixed in only when a lot is
            /// present. For example, location 3 and item 5 with no lot hash to 3 ^ 5 = 6.
            /// </summary>
            public int GetHashCode(Chave chave)
            {
                if (chave.NumeroDoLote == null)
                    return chave.IdLocalDeArmazenagem ^ chave.IdItemDeEstoque;
                else
                    return chave.IdLocalDeArmazenagem ^ chave.IdItemDeEstoque ^ (chave.NumeroDoLote ?? string.Empty).GetHashCode();
            }
        }

        /// <summary>
        /// One movement line of the ledger. It holds the movement's own quantity and value, plus
        /// the quantity and value balances that CalculaSaldos or Recalcula write into it.
        /// </summary>
        public class Item : BasicBO
        {
            int idLocalDeArmazenagem;
            int idItemDeEstoque;
            string numeroDoLote;
            int idUsuario;
            string origem;
            int idOrigem;
            DateTime dataReferencia;
            DateTime dataEHora;
            string natureza;
            string historico;
            string numeroDocumento;
            int idUnidadeDeMedida;
            decimal multiplo;
            decimal numeroDeVolumes;
            int idUnidadeDeVolume;
            int? idPesagem;
            decimal quantidadeMovimento;
            decimal valorMovimento;
            decimal quantidadeSaldo;
            decimal valorSaldo;

            public int IdLocalDeArmazenagem
            {
                get { return this.idLocalDeArmazenagem; }
                set
                {
                    if (this.idLocalDeArmazenagem != value)
                    {
                        this.idLocalDeArmazenagem = value;

                        this.OnPropertyChanged(nameof(IdLocalDeArmazenagem));
                    }
                }
            }
            public int IdItemDeEstoque 
            {
                get { return this.idItemDeEstoque; }
                set
                {
                    if (this.idItemDeEstoque != value)
                    {
                        this.idItemDeEstoque = value;

                        this.OnPropertyChanged(nameof(IdItemDeEstoque));
                    }
                }
            }
            public string NumeroDoLote 
            {
                get { return this.numeroDoLote; }
                set
                {
                    if (!string.Equals(this.numeroDoLote, value, StringComparison.Ordinal))
                    {
                        this.numeroDoLote = value;

                        this.OnPropertyChanged(nameof(NumeroDoLote));
                    }
                }
            }
            public int IdUsuario
            {
                get { return this.idUsuario; }
                set
                {
                    if (this.idUsuario != value)
                    {
                        this.idUsuario = value;

                        this.OnPropertyChanged(nameof(IdUsuario));
                    }
                }
            }
            public string Origem
            {
                get { return this.origem; }
                set
                {
                    if (!string.Equals(this.origem, value, StringComparison.Ordinal))
                    {
                        this.origem = value;

                        // IsDevolucao is derived from Origem and Natureza, so listeners are told
                        // that it may have changed whenever either of those changes.
                        this.OnPropertyChanged(nameof(IsDevolucao));
                        this.OnPropertyChanged(nameof(Origem));
                    }
                }
            }
            public int IdOrigem
            {
                get { return this.idOrigem; }
                set
                {
                    if (this.idOrigem != value)
                    {
                        this.idOrigem = value;

                        this.OnPropertyChanged(nameof(IdOrigem));
                    }
                }
            }
            public DateTime DataReferencia
            {
                get { return this.dataReferencia; }
                set
                {
                    if (!DateTime.Equals(this.dataReferencia, value))
                    {
                        this.dataReferencia = value;

                        this.OnPropertyChanged(nameof(DataReferencia));
                    }
                }
            }
            public DateTime DataEHora
            {
                get { return this.dataEHora; }
                set
                {
                    if (!DateTime.Equals(this.dataEHora, value))
                    {
                        this.dataEHora = value;

                        this.OnPropertyChanged(nameof(DataEHora));
                    }
                }
            }
            public string Natureza
            {
                get { return this.natureza; }
                set
                {
                    if (!string.Equals(this.natureza, value, StringComparison.Ordinal))
                    {
                        this.natureza = value;

                        this.OnPropertyChanged(nameof(IsDevolucao));
                        this.OnPropertyChanged(nameof(Natureza));
                    }
                }
            }
            public string Historico
            {
                get { return this.historico; }
                set
                {
                    if (!string.Equals(this.historico, value, StringComparison.Ordinal))
                    {
                        this.historico = value;

                        this.OnPropertyChanged(nameof(Historico));
                    }
                }
            }
            public string NumeroDocumento
            {
                get { return this.numeroDocumento; }
                set
                {
                    if (!string.Equals(this.numeroDocumento, value, StringComparison.Ordinal))
                    {
                        this.numeroDocumento = value;

                        this.OnPropertyChanged(nameof(NumeroDocumento));
                    }
                }
            }
            public int IdUnidadeDeMedida 
            {
                get { return this.idUnidadeDeMedida; }
                set
                {
                    if (this.idUnidadeDeMedida != value)
                    {
                        this.idUnidadeDeMedida = value;

                        this.OnPropertyChanged(nameof(IdUnidadeDeMedida));
                    }
                }
            }
            public decimal Multiplo 
            {
                get { return this.multiplo; }
                set
                {
                    if (!decimal.Equals(this.multiplo, value))
                    {
                        this.multiplo = value;

                        this.OnPropertyChanged(nameof(Multiplo));
                    }
                }
            }
            public decimal NumeroDeVolumes 
            {
                get { return this.numeroDeVolumes; }
                set
                {
                    if (!decimal.Equals(this.numeroDeVolumes, value))
                    {
                        this.numeroDeVolumes = value;

                        this.OnPropertyChanged(nameof(NumeroDeVolumes));
                    }
                }
            }
            public int IdUnidadeDeVolume 
            {
                get { return this.idUnidadeDeVolume; }
                set
                {
                    if (this.idUnidadeDeVolume != value)
                    {
                        this.idUnidadeDeVolume = value;

                        this.OnPropertyChanged(nameof(IdUnidadeDeVolume));
                    }
                }
            }
            public int? IdPesagem 
            {
                get { return this.idPesagem; }
                set
                {
                    if (!Nullable.Equals(this.idPesagem, value))
                    {
                        this.idPesagem = value;

                        this.OnPropertyChanged(nameof(IdPesagem));
                    }
                }
            }
            public decimal QuantidadeMovimento
            {
                get { return this.quantidadeMovimento; }
                set
                {
                    if (!decimal.Equals(this.quantidadeMovimento, value))
                    {
                        this.quantidadeMovimento = value;

                        this.OnPropertyChanged(nameof(QuantidadeMovimento));
                    }
                }
            }
            public decimal ValorMovimento
            {
                get { return this.valorMovimento; }
                set
                {
                    if (!decimal.Equals(this.valorMovimento, value))
                    {
                        this.valorMovimento = value;

                        this.OnPropertyChanged(nameof(ValorMovimento));
                    }
                }
            }
            public decimal QuantidadeSaldo
            {
                get { return this.quantidadeSaldo; }
                set
                {
                    if (!decimal.Equals(this.quantidadeSaldo, value))
                    {
                        this.quantidadeSaldo = value;

                        // CustoMedio is computed from both balances, so it is re-announced
                        // whenever either balance changes.
                        this.OnPropertyChanged(nameof(CustoMedio));
                        this.OnPropertyChanged(nameof(QuantidadeSaldo));
                    }
                }
            }
            public decimal ValorSaldo
            {
                get { return this.valorSaldo; }
                set
                {
                    if (!decimal.Equals(this.valorSaldo, value))
                    {
                        this.valorSaldo = value;

                        this.OnPropertyChanged(nameof(CustoMedio));
                        this.OnPropertyChanged(nameof(ValorSaldo));
                    }
                }
            }
            public decimal CustoMedio
            {
                // Returns 0 when the quantity balance is zero, which avoids a division by zero.
                // Otherwise the result is rounded to 4 places with banker's rounding; for example,
                // a value of 100 over a quantity of 3 gives 33.3333.
                get { return (this.QuantidadeSaldo == decimal.Zero) ? 0.0m : decimal.Round(this.ValorSaldo / this.QuantidadeSaldo, 4); }
            }

            /// <summary>
            /// True only for an entry whose origin is exactly "RequisicaoDeMateriais". Both
            /// comparisons are ordinal and case-sensitive.
            /// </summary>
            public bool IsDevolucao { get { return this.Origem == "RequisicaoDeMateriais" && this.Natureza == "ENTRADA"; } }

            decimal valorOriginalMovimento;

            /// <summary>
            /// The baseline for ValorMovimento. MovimentosDeEstoque skips saved items whose value
            /// still equals it, and Recalcula emits an event for saved items whose value no longer
            /// does.
            /// </summary>
            public decimal ValorOriginalMovimento
            {
                get { return this.valorOriginalMovimento; }
                set
                {
                    if (!decimal.Equals(this.valorOriginalMovimento, value))
                    {
                        this.valorOriginalMovimento = value;

                        this.OnPropertyChanged(nameof(ValorOriginalMovimento));
                    }
                }
            }

            /// <summary>
            /// Subscribed to each projected MovimentoDeEstoqueBO, so that when that movement's Id
            /// changes the id is copied onto this item. The sender must be a MovimentoDeEstoqueBO;
            /// any other sender makes the `as` cast yield null and the access throw.
            /// </summary>
            public void MovimentoChanged(object sender, PropertyChangedEventArgs e)
            {
                if(e.PropertyName == "Id")
                {
                    this.Id = (sender as MovimentoDeEstoqueBO).Id;
                }
            }
        }

        int idLocalDeArmazenagem;
        int idItemDeEstoque;
        LocalDeArmazenagemBO localDeArmazenagem;
        ItemDeEstoqueBO itemDeEstoque;
        /// <summary>
        /// Null until IsPermitirEstoqueNegativo is first read. After that the parameter value stays
        /// cached for the lifetime of this instance.
        /// </summary>
        bool? isPermitirEstoqueNegativo;
        string lockId;
        string numeroDoLote;
        DateTime dataInicial;
        decimal quantidadeInicial;
        decimal valorInicial;
        List<Item> itens;

        public string LockId
        {
            get { return this.lockId; }
            set
            {
                if (!string.Equals(this.lockId, value, StringComparison.Ordinal))
                {
                    this.lockId = value;

                    this.OnPropertyChanged(nameof(LockId));
                }
            }
        }
		public int IdLocalDeArmazenagem
		{
			get { return this.idLocalDeArmazenagem; }
			set
			{
                if (this.idLocalDeArmazenagem != value)
                {
                    this.idLocalDeArmazenagem = value;
                    // Dropping the cached location makes the next read of LocalDeArmazenagem
                    // reload it for the new id.
                    this.localDeArmazenagem = null;
                    this.OnPropertyChanged(nameof(LocalDeArmazenagem));
                    this.OnPropertyChanged(nameof(MovimentosDeEstoque));
                    this.OnPropertyChanged(nameof(IdLocalDeArmazenagem));
                }
			}
		}
		public int IdItemDeEstoque
		{
			get { return this.idItemDeEstoque; }
			set
			{
                if (this.idItemDeEstoque != value)
                {
                    this.idItemDeEstoque = value;
                    // Dropping the cached item makes the next read of ItemDeEstoque reload it for
                    // the new id.
                    this.itemDeEstoque = null;
                    this.OnPropertyChanged(nameof(ItemDeEstoque));
                    this.OnPropertyChanged(nameof(MovimentosDeEstoque));
                    this.OnPropertyChanged(nameof(IdItemDeEstoque));
                }
			}
		}
        public string NumeroDoLote 
        {
            get { return this.numeroDoLote; }
            set
            {
                if (!string.Equals(this.numeroDoLote, value, StringComparison.Ordinal))
                {
                    this.numeroDoLote = value;

                    // Projected movements copy this ficha's lot rather than any per-item lot, so
                    // MovimentosDeEstoque changes with it.
                    this.OnPropertyChanged(nameof(MovimentosDeEstoque));
                    this.OnPropertyChanged(nameof(NumeroDoLote));
                }
            }
        }
        public DateTime DataInicial
        {
            get { return this.dataInicial; }
            set
            {
                if (!DateTime.Equals(this.dataInicial, value))
                {
                    this.dataInicial = value;

                    this.OnPropertyChanged(nameof(DataInicial));
                }
            }
        }
        public decimal QuantidadeInicial
        {
            get { return this.quantidadeInicial; }
            set
            {
                if (!decimal.Equals(this.quantidadeInicial, value))
                {
                    this.quantidadeInicial = value;

                    // Both derived costs fall back on the opening figures, so they are
                    // re-announced whenever the opening quantity or value changes.
                    this.OnPropertyChanged(nameof(CustoMedioInicial));
                    this.OnPropertyChanged(nameof(UltimoCustoMedioDiferenteDeZero));
                    this.OnPropertyChanged(nameof(QuantidadeInicial));
                }
            }
        }
        public decimal ValorInicial
        {
            get { return this.valorInicial; }
            set
            {
                if (!decimal.Equals(this.valorInicial, value))
                {
                    this.valorInicial = value;

                    this.OnPropertyChanged(nameof(CustoMedioInicial));
                    this.OnPropertyChanged(nameof(UltimoCustoMedioDiferenteDeZero));
                    this.OnPropertyChanged(nameof(ValorInicial));
                }
            }
        }
        /// <summary>
        /// Uses the same zero guard and 4-place rounding as Item.CustoMedio. For example, a value
        /// of 250 over a quantity of 40 gives 6.25.
        /// </summary>
        public decimal CustoMedioInicial { get { return this.QuantidadeInicial == 0.0m ? 0.0m : Math.Round(this.ValorInicial / this.QuantidadeInicial, 4); } }
        public bool IsPermitirEstoqueNegativo
        {
            get
            {
                if (this.isPermitirEstoqueNegativo != null)
                    return this.isPermitirEstoqueNegativo.Value;

                // Read once from the system parameter "ESTOQUE_NEGATIVO". There is no setter, so a
                // later change to the parameter is not seen by this instance.
                this.isPermitirEstoqueNegativo = this.repositorio.ParametrosDeSistema.ValorDeParametroAsBool("ESTOQUE_NEGATIVO");

                return this.isPermitirEstoqueNegativo.Value;
            }
        }
        /// <summary>
        /// Walks the items from last to first and returns the first nonzero average cost it finds.
        /// If there is none, it falls back to the opening average. For example, item costs of 5.0,
        /// 0 and 0 give 5.0, and an empty list gives CustoMedioInicial.
        /// </summary>
        public decimal UltimoCustoMedioDiferenteDeZero { get
            {
                if (this.Itens.Any() && this.Itens.Last().CustoMedio != 0.0m)
                    return this.Itens.Last().CustoMedio;

                var revItens = this.Itens.ToList();
                revItens.Reverse();
                foreach(var item in revItens)
                {
                    if (item.CustoMedio != 0.0m)
                        return item.CustoMedio;
                }

                return this.CustoMedioInicial;
            } }
        public LocalDeArmazenagemBO LocalDeArmazenagem
        {
            get
            {
                if (this.localDeArmazenagem != null)
                    return this.localDeArmazenagem;

                // Loaded on first access and cached until IdLocalDeArmazenagem changes. The loaded
                // object receives this ficha's repository so its own lazy members work.
                this.localDeArmazenagem = this.repositorio.LocaisDeArmazenagem.ConsultaLocal(this.idLocalDeArmazenagem);

                if (this.localDeArmazenagem == null)
                    throw new Exception("Local de armazenagem não encontrado!");

                this.localDeArmazenagem.Repositorio = this.repositorio;

                return this.localDeArmazenagem;
            }
        }
        public ItemDeEstoqueBO ItemDeEstoque
        {
            get
            {
                if (this.itemDeEstoque != null)
                    return this.itemDeEstoque;

                // Same lazy-load-and-cache pattern as LocalDeArmazenagem. An unknown id throws
                // here, including when the name is only wanted for an error message.
                this.itemDeEstoque = this.repositorio.ItensDeEstoque.Consulta(this.idItemDeEstoque);

                if (this.itemDeEstoque == null)
                    throw new Exception("Item de estoque não encontrado!");

                this.itemDeEstoque.Repositorio = this.repositorio;

                return this.itemDeEstoque;
            }
        }
        public List<Item> Itens
        {
            get { return this.itens; }
            set
            {
                // Compares references only, so assigning a new list with identical contents still
                // raises the notifications. Changing the list in place, for example through
                // RemoveItem, raises none.
                if (!Equals(this.itens, value))
                {
                    this.itens = value;

                    this.OnPropertyChanged(nameof(UltimoCustoMedioDiferenteDeZero));
                    this.OnPropertyChanged(nameof(MovimentosDeEstoque));
                    this.OnPropertyChanged(nameof(Itens));
                }
            }
        }
        /// <summary>
        /// Builds a fresh list of new movement objects on every read, so repeated reads produce
        /// separate instances and separate event subscriptions.
        /// </summary>
        public List<MovimentoDeEstoqueBO> MovimentosDeEstoque
        {
            get
            {
                var movimentos = new List<MovimentoDeEstoqueBO>();

                foreach (var i in this.Itens)
                {
                    // Saved items (Id > 0) whose value still matches the original are left out.
                    // What remains are unsaved items (Id 0 or less) and saved items whose value
                    // Recalcula changed.
                    if (i.Id > 0 && i.ValorMovimento == i.ValorOriginalMovimento)
                        continue;

                    // Each movement takes the item's own Id, which is 0 for unsaved items.
                    // DataEHora is set to the current time rather than copied from the item, and
                    // the movement's average cost is the item's balance-based CustoMedio.
                    var m = new MovimentoDeEstoqueBO
                    {
                        CustoMedio = i.CustoMedio,
                        DataEHora = DateTime.Now,
                        DataReferencia = i.DataReferencia,
                        Historico = i.Historico,
                        Id = i.Id,
                        IdItem = this.IdItemDeEstoque,
                        IdLocal = this.IdLocalDeArmazenagem,
                        IdOrigem = i.IdOrigem,
                        IdPesagem = i.IdPesagem,
                        IdUnidadeDeMedida = i.IdUnidadeDeMedida,
                        IdUnidadeDeVolume = i.IdUnidadeDeVolume,
                        IdUsuario = i.IdUsuario,
                        Multiplo = i.Multiplo,
                        Natureza = i.Natureza,
                        NumeroDeVolumes = i.NumeroDeVolumes,
                        NumeroDocumento = i.NumeroDocumento,
                        NumeroDoLote = this.NumeroDoLote,
                        Origem = i.Origem,
                        Quantidade = i.QuantidadeMovimento,
                        Valor = i.ValorMovimento,
                        Repositorio = this.repositorio
                    };

                    // Lets an Id assigned to the movement later flow back into the item through
                    // MovimentoChanged.
                    m.PropertyChanged += i.MovimentoChanged;

                    movimentos.Add(m);
                }

                return movimentos;
            }
        }

        /// <summary>
        /// Rolls quantity and value balances forward from the opening figures without touching any
        /// movement value. Use ValidaSaldos afterwards if negative stock must be rejected.
        /// </summary>
        public void CalculaSaldos()
        {
            decimal qtde = this.QuantidadeInicial;
            decimal valor = this.ValorInicial;

            // Orders items by reference date, then by the Natureza text, then by Id, so unsaved
            // items (Id 0) come first among ties. Replacing the list raises the Itens
            // notifications.
            this.Itens = this.Itens
                             .OrderBy(i => i.DataReferencia)
                             .ThenBy(i => i.Natureza)
                             .ThenBy(i => i.Id)
                             .ToList();

            foreach (Item i in this.Itens)
            {
                // Only Natureza "ENTRADA" adds, and every other natureza subtracts. For example,
                // opening at 10 units / 100 gives 15 / 160 after an entry of 5 / 60, and 12 / 130
                // after a following exit of 3 / 30.
                i.QuantidadeSaldo = qtde + ((i.Natureza == "ENTRADA") ? i.QuantidadeMovimento : -i.QuantidadeMovimento);
                i.ValorSaldo = valor + ((i.Natureza == "ENTRADA") ? i.ValorMovimento : -i.ValorMovimento);

                qtde = i.QuantidadeSaldo;
                valor = i.ValorSaldo;
            }
        }
        /// <summary>
        /// Like CalculaSaldos, but it also reprices qualifying exits and checks balances while it
        /// goes. If it throws part way, the items already visited keep their new balances and
        /// values.
        /// </summary>
        public List<Domain.Evento.EventoBO> Recalcula()
        {
            var retorno = new List<Domain.Evento.EventoBO>();
            decimal qtde = this.QuantidadeInicial;
            decimal valor = this.ValorInicial;
            decimal custoMedio = this.CustoMedioInicial;

            // Here unsaved items (Id 0) are moved to int.MaxValue, so they sort after saved items
            // with the same date and natureza, the opposite of CalculaSaldos.
            this.Itens = this.Itens
                             .OrderBy(i => i.DataReferencia)
                             .ThenBy(i => i.Natureza)
                             .ThenBy(i => i.Id == 0 ? int.MaxValue : i.Id)
                             .ToList();

            // Exits from these origins are valued at the average cost before the exit rather than
            // at the value they arrived with. Matching is exact and case-sensitive.
            var origensQueUsamCustoAntesDaMovimentacao = new List<string> { "AplicacaoDeInsumos", "AbastecimentoDeCombustivel", "Apontamento de OS", "Item de Pedido de Venda", "Consumo de rações da pecuária", "ConsumoDeRacao" };

            foreach (Item i in this.Itens)
            {
                i.QuantidadeSaldo = qtde + ((i.Natureza == "ENTRADA") ? i.QuantidadeMovimento : -i.QuantidadeMovimento);
                // Entries, and exits from other origins, keep their value. A qualifying exit that
                // leaves the quantity at zero takes the whole remaining value, so the value
                // balance ends at exactly 0. Otherwise it takes quantity times the previous
                // average, rounded to 2 places. For example, with a balance of 10 / 100 at cost
                // 10, an exit of 4 gets 40.00 (balance 6 / 60), and an exit of 6 after that gets
                // 60.
                i.ValorMovimento = (i.Natureza == "ENTRADA" || !origensQueUsamCustoAntesDaMovimentacao.Contains(i.Origem)) ? i.ValorMovimento : ((i.QuantidadeSaldo == decimal.Zero) ? valor : decimal.Round(i.QuantidadeMovimento * custoMedio, 2));
                i.ValorSaldo = valor + ((i.Natureza == "ENTRADA") ? i.ValorMovimento : -i.ValorMovimento);

                qtde = i.QuantidadeSaldo;
                valor = i.ValorSaldo;
                // The average carried to the next item comes from this item's new balances. Once
                // the quantity balance reaches zero it becomes 0, so later qualifying exits are
                // valued at 0 until an entry raises the balance again.
                custoMedio = i.CustoMedio;

                // Runs on every iteration and scans the whole list, including items later in the
                // order that still hold balances from before this pass. It reports the first
                // negative quantity, and only after that the first negative value.
                if (!this.IsPermitirEstoqueNegativo)
                {
                    var m = this.Itens.FirstOrDefault(j => j.QuantidadeSaldo < 0.0m);
                    if (m != null)
                        throw new Exception(string.Format("Quantidade insuficiente de {0} em {1} no dia {2:dd/MM/yyyy}!", this.ItemDeEstoque.Nome, this.LocalDeArmazenagem.Nome, m.DataReferencia));

                    m = this.Itens.FirstOrDefault(j => j.ValorSaldo < 0.0m);
                    if (m != null)
                        throw new Exception(string.Format("Valor insuficiente de {0} em {1} no dia {2:dd/MM/yyyy}!", this.ItemDeEstoque.Nome, this.LocalDeArmazenagem.Nome, m.DataReferencia));
                }

                // A saved movement whose value changed is recorded as an event so the change can
                // be traced. Unsaved items never produce one.
                if (i.Id > 0 && i.ValorMovimento != i.ValorOriginalMovimento)
                {
                    var dados = new ValorDeSaidaDeEstoqueAlterado
                    {
                        IdMovimento = i.Id,
                        IdOrigem = i.IdOrigem,
                        Origem = i.Origem,
                        Quantidade = i.QuantidadeMovimento,
                        NovoValor = i.ValorMovimento,
                        ValorOriginal = i.ValorOriginalMovimento
                    };

                    // The event is attributed to the session user. The events are only collected
                    // into the returned list; this method does not store them.
                    var usuario = this.repositorio.Usuarios.ConsultaUsuarioDaSessao();
                    var evento = new EventoBO
                    {
                        Classe = "ValorDeSaidaDeEstoqueAlterado",
                        Dados = JsonConvert.SerializeObject(dados),
                        DataEHoraDaCriacao = DateTime.Now,
                        IdOrigem = i.Id,
                        IdUsuario = usuario.Id,
                        Origem = "MovimentoDeEstoqueBO",
                        Repositorio = this.Repositorio
                    };

                    retorno.Add(evento);
                }
            }

            return retorno;
        }
        /// <summary>
        /// Standalone version of the balance check, meant for use after CalculaSaldos. It does
        /// nothing when negative stock is allowed, and it throws on the first negative quantity
        /// before looking at values.
        /// </summary>
        public void ValidaSaldos()
        {
            if (this.IsPermitirEstoqueNegativo) return;

            var m = this.Itens.FirstOrDefault(j => j.QuantidadeSaldo < 0.0m);
            if (m != null)
                throw new Exception(string.Format("Quantidade insuficiente de {0} em {1} no dia {2:dd/MM/yyyy}!", this.ItemDeEstoque.Nome, this.LocalDeArmazenagem.Nome, m.DataReferencia));

            m = this.Itens.FirstOrDefault(j => j.ValorSaldo < 0.0m);
            if (m != null)
                throw new Exception(string.Format("Valor insuficiente de {0} em {1} no dia {2:dd/MM/yyyy}!", this.ItemDeEstoque.Nome, this.LocalDeArmazenagem.Nome, m.DataReferencia));
        }
        /// <summary>
        /// Returns the first item matching both origin and origin id, or null when none matches.
        /// The origin comparison is ordinal.
        /// </summary>
        public Item RecuperaItem(string origem, int idOrigem)
        {
            return this.Itens.FirstOrDefault(i => i.Origem == origem && i.IdOrigem == idOrigem);
        }
        /// <summary>
        /// Removes only the first match, and does nothing when there is none. The list is changed
        /// in place, so no property notification is raised.
        /// </summary>
        public void RemoveItem(string origem, int idOrigem)
        {
            var i = this.Itens.FirstOrDefault(j => j.Origem == origem && j.IdOrigem == idOrigem);
            if(i != null)
            {
                this.Itens.Remove(i);
            }
        }
        /// <summary>
        /// Removes the first occurrence by equality. An item that is not in the list is silently
        /// ignored.
        /// </summary>
        public void RemoveItem(Item item)
        {
            this.Itens.Remove(item);
        }
    }
}
