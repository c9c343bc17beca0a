/*
 * Holds a purchase requisition and its line items as change-notifying business objects. Each
 * property setter skips unchanged values and raises a change event only on real changes. Atualiza
 * validates a DTO, copies its fields in, and rebuilds the item list, reusing matching items.
 * Aprova, Cancela and the manual-closing methods are guarded transitions on the status text. Every
 * added item subscribes to the requisition's PropertyChanged, so later changes to the parent's Id
 * or Repositorio reach the items.
 */
using DataTransfer;
using DataTransfer.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Domain.Compras
{
    public class RequisicaoDeCompraBO : BasicBO
    {
        private DateTime _data;
        public DateTime Data
        {
            get { return _data; }
            set { if (DateTime.Equals(_data, value)) { return; } _data = value; OnPropertyChanged(nameof(Data)); }
        }

        private string _titulo;
        public string Titulo
        {
            get { return _titulo; }
            set { if (string.Equals(_titulo, value, StringComparison.Ordinal)) { return; } _titulo = value; OnPropertyChanged(nameof(Titulo)); }
        }

        private int _idUsuario;
        public int IdUsuario
        {
            get { return _idUsuario; }
            set { if ( _idUsuario == value) { return; } _idUsuario = value; OnPropertyChanged(nameof(IdUsuario)); }
        }

        private int _idEmpresa;
        public int IdEmpresa
        {
            get { return _idEmpresa; }
            set { if ( _idEmpresa == value) { return; } _idEmpresa = value; OnPropertyChanged(nameof(IdEmpresa)); }
        }

        private int? _idCentroDeCusto;
        public int? IdCentroDeCusto
        {
            get { return _idCentroDeCusto; }
            set { if (Nullable.Equals(_idCentroDeCusto, value)) { return; } _idCentroDeCusto = value; OnPropertyChanged(nameof(IdCentroDeCusto)); }
        }

        private string _situacaoDaRequisicao;
        public string SituacaoDaRequisicao
        {
            get { return _situacaoDaRequisicao; }
            // The three derived flags are notified before the status itself, since each of them is
            // computed from this string.
            set { if (string.Equals(_situacaoDaRequisicao, value, StringComparison.Ordinal)) { return; } _situacaoDaRequisicao = value; OnPropertyChanged(nameof(IsAguardandoAprovacao)); OnPropertyChanged(nameof(IsAprovada)); OnPropertyChanged(nameof(IsCancelada)); OnPropertyChanged(nameof(SituacaoDaRequisicao)); }
        }

        private string _nomeDoSolicitante;
        public string NomeDoSolicitante
        {
            get { return _nomeDoSolicitante; }
            set { if (string.Equals(_nomeDoSolicitante, value, StringComparison.Ordinal)) { return; } _nomeDoSolicitante = value; OnPropertyChanged(nameof(NomeDoSolicitante)); }
        }

        private bool _isCompraEncerradaManualmente;
        public bool IsCompraEncerradaManualmente
        {
            get { return _isCompraEncerradaManualmente; }
            set { if (_isCompraEncerradaManualmente == value) { return; } _isCompraEncerradaManualmente = value; OnPropertyChanged(nameof(IsCompraEncerradaManualmente)); }
        }

        /// <summary>
        /// Only AdicionaItem and Atualiza keep the event subscriptions and parent Id in step;
        /// adding to this list directly skips that wiring.
        /// </summary>
        public List<Item> Itens { get; } = new List<Item>();

        public bool IsAguardandoAprovacao
        {
            get
            {
                // An exact, case-sensitive comparison: any other status text, including null,
                // makes this false.
                return SituacaoDaRequisicao == "Aguardando aprovação";
            }
        }

        public bool IsAprovada
        {
            get
            {
                return SituacaoDaRequisicao == "Aprovada";
            }
        }

        public bool IsCancelada
        {
            get
            {
                return SituacaoDaRequisicao == "Cancelada";
            }
        }

        /// <summary>
        /// The item takes the requisition's current Id and repository and then follows later
        /// changes through RequisicaoChanged. Each call adds one more subscription, so adding the
        /// same instance twice subscribes it twice.
        /// </summary>
        public void AdicionaItem(Item item)
        {
            Itens.Add(item);
            item.IdRequisicaoDeCompra = Id;
            item.Repositorio = repositorio;
            this.PropertyChanged += item.RequisicaoChanged;
        }

        public void AdicionaItens(IEnumerable<Item> itens)
        {
            foreach (var item in itens)
            {
                AdicionaItem(item);
            }
        }

        /// <summary>
        /// Runs every validation first and throws once with all messages joined line by line, so a
        /// failing DTO leaves the requisition and its items untouched.
        /// </summary>
        public void Atualiza(RequisicaoDeCompraDTO requisicaoDTO)
        {
            StringBuilder errorPool = new StringBuilder();

            // SqlDateTime.MinValue is 1753-01-01, the lowest date SQL Server's datetime accepts; a
            // default(DateTime) of year 1 is rejected here.
            if (requisicaoDTO.Data <= (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue)
            {
                errorPool.AppendLine("Data de emissão inválida!");
            }

            if (requisicaoDTO.IdEmpresa == 0)
            {
                errorPool.AppendLine("Empresa não informada!");
            }

            // Uses the current status, read before the assignment below: a cancelled requisition
            // accepts only DTOs that are also cancelled.
            if (IsCancelada && !requisicaoDTO.IsCancelada)
            {
                errorPool.AppendLine("Alteração de situação não permitida!");
            }

            if (errorPool.Length > 0)
            {
                throw new Exception(errorPool.ToString());
            }

            Data = requisicaoDTO.Data;
            IdCentroDeCusto = requisicaoDTO.IdCentroDeCusto;
            IdEmpresa = requisicaoDTO.IdEmpresa;
            IdUsuario = requisicaoDTO.IdUsuario;
            IsCompraEncerradaManualmente = requisicaoDTO.IsCompraEncerradaManualmente;
            NomeDoSolicitante = requisicaoDTO.NomeDoSolicitante;
            SituacaoDaRequisicao = requisicaoDTO.SituacaoDaRequisicao;
            Titulo = requisicaoDTO.Titulo;
            TimeStamp = requisicaoDTO.TimeStamp;

            // Items with Id 0 are left out of the lookup, so they are never matched and are
            // dropped below. Two existing items with the same nonzero Id would make ToDictionary
            // throw.
            var itensExistentesPorId = Itens.Where(i => i.Id != 0).ToDictionary(i => i.Id);
            // Unsubscribing before Clear stops dropped items from still reacting to this
            // requisition. It also stops reused items, which AdicionaItem subscribes again, from
            // getting a second handler.
            foreach (var item in Itens) this.PropertyChanged -= item.RequisicaoChanged;
            Itens.Clear();

            // The new list follows the DTO's order. Existing items whose Id is missing from the
            // DTO are discarded.
            foreach (var itemDTO in requisicaoDTO.Itens)
            {
                // Example: existing items with Ids 5 and 7 and DTO items with Ids 7 and 0 give the
                // old instance 7 updated plus one new Item; instance 5 is gone.
                Item item = itensExistentesPorId.ContainsKey(itemDTO.Id) ? itensExistentesPorId[itemDTO.Id] : new Item();

                item.Aplicacao = itemDTO.Aplicacao;
                item.Destino = itemDTO.Destino;
                item.IdItemDeEstoque = itemDTO.IdItemDeEstoque;
                item.IdItemDeImobilizado = itemDTO.IdItemDeImobilizado;
                // AdicionaItem overwrites this with the requisition's own Id, so the DTO's value
                // does not survive.
                item.IdRequisicaoDeCompra = itemDTO.IdRequisicaoDeCompra;
                item.IdUnidadeDeMedida = itemDTO.IdUnidadeDeMedida;
                item.NomeDoItem = itemDTO.NomeDoItem;
                item.Observacoes = itemDTO.Observacoes;
                item.Prioridade = itemDTO.Prioridade;
                item.Quantidade = itemDTO.Quantidade;
                item.Referencia = itemDTO.Referencia;
                item.ReferenciaAlternativa = itemDTO.ReferenciaAlternativa;

                AdicionaItem(item);
            }
        }

        /// <summary>
        /// Only a requisition awaiting approval can be approved; approved, cancelled or any other
        /// status throws.
        /// </summary>
        public void Aprova()
        {
            if (SituacaoDaRequisicao != "Aguardando aprovação")
            {
                throw new Exception($"Operação não permitida para requisições que se encontram na situação '{SituacaoDaRequisicao}'!");
            }
            SituacaoDaRequisicao = "Aprovada";
        }

        /// <summary>
        /// Any status other than cancelled can be cancelled, including an approved one. The
        /// manual-closing flag is not cleared.
        /// </summary>
        public void Cancela()
        {
            if (IsCancelada)
            {
                throw new Exception("Requisição já cancelada anteriormente!");
            }
            SituacaoDaRequisicao = "Cancelada";
        }

        /// <summary>
        /// Allowed for every status except awaiting approval and cancelled, so approved and any
        /// unrecognised or null status pass.
        /// </summary>
        public void AtribuiSituacaoDeCompraEncerrada()
        {
            if (IsAguardandoAprovacao || IsCancelada)
            {
                throw new Exception($"Operação não permitida para requisição na situação '{SituacaoDaRequisicao}'!");
            }
            IsCompraEncerradaManualmente = true;
        }

        /// <summary>
        /// Only checks the flag, not the status, so a requisition cancelled after being closed can
        /// still be reopened here.
        /// </summary>
        public void DesfazSituacaoDeCompraEncerrada()
        {
            if (!IsCompraEncerradaManualmente)
            {
                throw new Exception($"A requisição não se encontra na situação de compra encerrada!");
            }
            IsCompraEncerradaManualmente = false;
        }

        /// <summary>
        /// A requisition line. It is kept linked to its parent through RequisicaoChanged, which
        /// AdicionaItem subscribes to the parent's PropertyChanged.
        /// </summary>
        public class Item : BasicBO
        {
            private int? _idItemDeEstoque;
            public int? IdItemDeEstoque
            {
                get { return _idItemDeEstoque; }
                set { if (Nullable.Equals(_idItemDeEstoque, value)) { return; } _idItemDeEstoque = value; OnPropertyChanged(nameof(IdItemDeEstoque)); }
            }

            private int _idRequisicaoDeCompra;
            public int IdRequisicaoDeCompra
            {
                get { return _idRequisicaoDeCompra; }
                set { if (_idRequisicaoDeCompra == value) { return; } _idRequisicaoDeCompra = value; OnPropertyChanged(nameof(IdRequisicaoDeCompra)); }
            }

            private string _prioridade;
            public string Prioridade
            {
                get { return _prioridade; }
                set { if (string.Equals(_prioridade, value, StringComparison.Ordinal)) { return; } _prioridade = value; OnPropertyChanged(nameof(Prioridade)); }
            }

            private decimal _quantidade;
            public decimal Quantidade
            {
                get { return _quantidade; }
                set { if (decimal.Equals(_quantidade, value)) { return; } _quantidade = value; OnPropertyChanged(nameof(Quantidade)); }
            }

            private string _referencia;
            public string Referencia
            {
                get { return _referencia; }
                set { if (string.Equals(_referencia, value, StringComparison.Ordinal)) { return; } _referencia = value; OnPropertyChanged(nameof(Referencia)); }
            }

            private string _observacoes;
            public string Observacoes
            {
                get { return _observacoes; }
                set { if (string.Equals(_observacoes, value, StringComparison.Ordinal)) { return; } _observacoes = value; OnPropertyChanged(nameof(Observacoes)); }
            }

            private string _nomeDoItem;
            public string NomeDoItem
            {
                get { return _nomeDoItem; }
                set { if (string.Equals(_nomeDoItem, value, StringComparison.Ordinal)) { return; } _nomeDoItem = value; OnPropertyChanged(nameof(NomeDoItem)); }
            }

            private int _idUnidadeDeMedida;
            public int IdUnidadeDeMedida
            {
                get { return _idUnidadeDeMedida; }
                set { if (_idUnidadeDeMedida == value) { return; } _idUnidadeDeMedida = value; OnPropertyChanged(nameof(IdUnidadeDeMedida)); }
            }

            private string _aplicacao;
            public string Aplicacao
            {
                get { return _aplicacao; }
                set { if (string.Equals(_aplicacao, value, StringComparison.Ordinal)) { return; } _aplicacao = value; OnPropertyChanged(nameof(Aplicacao)); }
            }

            private int? _idItemDeImobilizado;
            public int? IdItemDeImobilizado
            {
                get { return _idItemDeImobilizado; }
                set { if (Nullable.Equals(_idItemDeImobilizado, value)) { return; } _idItemDeImobilizado = value; OnPropertyChanged(nameof(IdItemDeImobilizado)); }
            }

            private string _referenciaAlternativa;
            public string ReferenciaAlternativa
            {
                get { return _referenciaAlternativa; }
                set { if (string.Equals(_referenciaAlternativa, value, StringComparison.Ordinal)) { return; } _referenciaAlternativa = value; OnPropertyChanged(nameof(ReferenciaAlternativa)); }
            }

            private string _destino;
            public string Destino
            {
                get { return _destino; }
                set { if (string.Equals(_destino, value, StringComparison.Ordinal)) { return; } _destino = value; OnPropertyChanged(nameof(Destino)); }
            }

            /// <summary>
            /// Reacts only to changes named Id or Repositorio and ignores every other parent
            /// property. Example: an item added while the parent's Id is 0 gets 0, and when the
            /// parent's Id later becomes 42 and that change is raised, the item's
            /// IdRequisicaoDeCompra becomes 42.
            /// </summary>
            public void RequisicaoChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case nameof(Id):
                        IdRequisicaoDeCompra = (sender as RequisicaoDeCompraBO).Id;
                        break;
                    case nameof(Repositorio):
                        // Assigns the field directly instead of the property, so this copy raises
                        // no change event of its own.
                        this.repositorio = (sender as RequisicaoDeCompraBO).Repositorio;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
