/*
 * Keeps one storage-cost record for an item at a storage location in one Quinzena period. It holds
 * entry, exit, stock, calculation-base and technical-loss quantities plus reception and storage
 * costs. Changing Ano, Mes, NumeroDaQuinzena or IdItemDeEstoque drops the lazily built Quinzena or
 * ItemDeEstoque, so the next read rebuilds it from the current key. For a technical loss,
 * GeraQuebraTecnica first builds an outgoing stock movement from a balance, and
 * ContabilizaQuebraTecnica then turns that movement into a two-sided accounting entry.
 * ZeraQuebraTecnica clears the loss quantity only while no movement id is recorded.
 */
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Services;
using Infra;
using Infra.Type;
using System;

namespace Domain.Graos
{
    public class CustoDeArmazenagemBO : BasicBO
    {
        #region Propriedades  do banco
        private int ano;
        private int mes;
        private int numeroDaQuinzena;
        private int idItemDeEstoque;

        private int idLocalDeArmazenagem;
        public int IdLocalDeArmazenagem
        {
            get { return this.idLocalDeArmazenagem; }
            set { if (this.idLocalDeArmazenagem == value) return; this.idLocalDeArmazenagem = value; this.OnPropertyChanged(nameof(IdLocalDeArmazenagem)); }
        }

        /// <summary>
        /// Clears the cached item and notifies ItemDeEstoque before IdItemDeEstoque, so the next
        /// ItemDeEstoque read queries the repository for the new id.
        /// </summary>
        public int IdItemDeEstoque
        {
            get { return this.idItemDeEstoque; }
            set { if (this.idItemDeEstoque == value) return; this.idItemDeEstoque = value; this.itemDeEstoque = null; this.OnPropertyChanged(nameof(ItemDeEstoque)); this.OnPropertyChanged(nameof(IdItemDeEstoque)); }
        }

        /// <summary>
        /// Ano, Mes and NumeroDaQuinzena each null the cached Quinzena. Without that, a changed
        /// month would keep returning the period built for the old one.
        /// </summary>
        public int Ano
        {
            get { return this.ano; }
            set { if (this.ano == value) return; this.ano = value; this.quinzena = null; this.OnPropertyChanged(nameof(Quinzena)); this.OnPropertyChanged(nameof(Ano)); }
        }

        public int Mes
        {
            get { return this.mes; }
            set { if (this.mes == value) return; this.mes = value; this.quinzena = null; this.OnPropertyChanged(nameof(Quinzena)); this.OnPropertyChanged(nameof(Mes)); }
        }

        public int NumeroDaQuinzena
        {
            get { return this.numeroDaQuinzena; }
            set { if (this.numeroDaQuinzena == value) return; this.numeroDaQuinzena = value; this.quinzena = null; this.OnPropertyChanged(nameof(Quinzena)); this.OnPropertyChanged(nameof(NumeroDaQuinzena)); }
        }

        private int entradas;
        public int Entradas
        {
            get { return this.entradas; }
            set { if (this.entradas == value) return; this.entradas = value; this.OnPropertyChanged(nameof(Entradas)); }
        }

        private int saidas;
        public int Saidas
        {
            get { return this.saidas; }
            set { if (this.saidas == value) return; this.saidas = value; this.OnPropertyChanged(nameof(Saidas)); }
        }

        private int estoque;
        public int Estoque
        {
            get { return this.estoque; }
            set { if (this.estoque == value) return; this.estoque = value; this.OnPropertyChanged(nameof(Estoque)); }
        }

        private int baseDeCalculo;
        public int BaseDeCalculo
        {
            get { return this.baseDeCalculo; }
            set { if (this.baseDeCalculo == value) return; this.baseDeCalculo = value; this.OnPropertyChanged(nameof(BaseDeCalculo)); }
        }

        /// <summary>
        /// Integer loss quantity. GeraQuebraTecnica moves exactly this amount out of stock, and
        /// ZeraQuebraTecnica resets it to 0.
        /// </summary>
        private int quebraTecnica;
        public int QuebraTecnica
        {
            get { return this.quebraTecnica; }
            set { if (this.quebraTecnica == value) return; this.quebraTecnica = value; this.OnPropertyChanged(nameof(QuebraTecnica)); }
        }

        private decimal custoRecepcao;
        public decimal CustoRecepcao
        {
            get { return this.custoRecepcao; }
            set { if (decimal.Equals(this.custoRecepcao, value)) return; this.custoRecepcao = value; this.OnPropertyChanged(nameof(CustoRecepcao)); }
        }

        private decimal custoArmazenagem;
        public decimal CustoArmazenagem
        {
            get { return this.custoArmazenagem; }
            set { if (decimal.Equals(this.custoArmazenagem, value)) return; this.custoArmazenagem = value; this.OnPropertyChanged(nameof(CustoArmazenagem)); }
        }

        /// <summary>
        /// While this holds a value, ZeraQuebraTecnica throws. Nothing in this class assigns it.
        /// </summary>
        private int? idMovimentoQuebraTecnica;
        public int? IdMovimentoQuebraTecnica
        {
            get { return this.idMovimentoQuebraTecnica; }
            set { if (this.idMovimentoQuebraTecnica == value) return; this.idMovimentoQuebraTecnica = value; this.OnPropertyChanged(nameof(IdMovimentoQuebraTecnica)); }
        }
        #endregion

        #region Propriedades navegacionais
        /// <summary>
        /// Read-only. It is built on first access from the three key fields and rebuilt after any
        /// key setter drops it.
        /// </summary>
        private Quinzena quinzena;
        public Quinzena Quinzena
        {
            get
            {
                if (this.quinzena != null)
                    return this.quinzena;
                return this.quinzena = new Quinzena( this.ano, this.mes, this.numeroDaQuinzena);
            }
        }

        private ItemDeEstoqueBO itemDeEstoque;
        public ItemDeEstoqueBO ItemDeEstoque
        {
            get
            {
                if (this.itemDeEstoque != null)
                    return this.itemDeEstoque;
                // Queries the repository only on a cache miss. The loaded item gets this object's
                // repository only when its own is null.
                this.itemDeEstoque = this.repositorio.ItensDeEstoque.Consulta( this.idItemDeEstoque);
                this.itemDeEstoque.Repositorio = this.itemDeEstoque.Repositorio ?? this.repositorio;
                return this.itemDeEstoque;
            }
        }
        #endregion

        #region Chave de unicidade
        /// <summary>
        /// Hash of a zero-padded concatenation: local 7, item 123, month 3 and quinzena 2 give
        /// "007" + "00123" + a four-digit year + "03" + "2". Format widths are minimums, so longer
        /// values print in full. Reading Quinzena builds it if it is not cached.
        /// </summary>
        public override int GetHashCode()
        {
            string hashString = this.IdLocalDeArmazenagem.ToString( "000") +
                                this.IdItemDeEstoque.ToString( "00000") +
                                this.Quinzena.Ano.ToString( "0000") +
                                this.Quinzena.Mes.ToString( "00") +
                                this.Quinzena.Numero.ToString( "0");
            return hashString.GetHashCode();
        }
        #endregion

        #region Métodos de instância
        public MovimentoDeEstoqueBO GeraQuebraTecnica( SaldoDeEstoqueDTO saldo)
        {
            // When the loss equals the whole balance quantity, the balance's full Valor leaves and
            // no rounding residue remains. Otherwise quantity times average cost is rounded to two
            // places with decimal.Round's default to-even rounding: 1 × 2.345 gives 2.34, and 7 ×
            // 0.3333 gives 2.33.
            decimal valorDaQuebraTecnica = ( this.QuebraTecnica == saldo.Quantidade) ? saldo.Valor : decimal.Round( this.QuebraTecnica * saldo.CustoMedio, 2);
            // Only builds the movement; it is not saved here. It is dated to the period's final
            // date and stamped with the current time and session user. It uses the item's unit for
            // both measure and volume.
            MovimentoDeEstoqueBO movimento = new MovimentoDeEstoqueBO
            {
                CustoMedio = saldo.CustoMedio,
                DataEHora = DateTime.Now,
                DataReferencia = this.Quinzena.DataFinal,
                Historico = ( "QUEBRA TÉCNICA " + this.Quinzena.Descricao).ToUpper(),
                IdItem = this.IdItemDeEstoque,
                IdLocal = this.IdLocalDeArmazenagem,
                IdOrigem = this.Id,
                IdUnidadeDeMedida = this.ItemDeEstoque.IdUnidade,
                IdUnidadeDeVolume = this.ItemDeEstoque.IdUnidade,
                IdUsuario = this.repositorio.Usuarios.ConsultaUsuarioDaSessao().Id,
                Multiplo = 1,
                Natureza = "SAIDA",
                NumeroDeVolumes = 1,
                NumeroDoLote = null,
                Origem = "Custo quebra técnica",
                Quantidade = this.QuebraTecnica,
                Repositorio = this.repositorio,
                Valor = valorDaQuebraTecnica
            };

            return movimento;
        }

        /// <summary>
        /// Builds an entry with two partidas carrying the same movement value: a debit to
        /// idContaDebito tagged with the cost centre and its unit, and a credit to the item's stock
        /// group account. Debits therefore equal credits. The entry is returned unsaved.
        /// </summary>
        public LancamentoContabilBO ContabilizaQuebraTecnica( MovimentoDeEstoqueBO movimentoDeEstoque, int idAnoAgricola, int idContaDebito, CentroDeCustoBO centroDeCusto)
        {
            LancamentoContabilBO lancamentoCredito = new LancamentoContabilBO
            {
                DataReferencia = movimentoDeEstoque.DataReferencia,
                Historico = ( "QUEBRA TÉCNICA " + this.ItemDeEstoque.Nome + " " + movimentoDeEstoque.LocalDeArmazenagem.Nome + " " + this.Quinzena.Descricao).ToUpper(),
                IdAnoAgricola = idAnoAgricola,
                IdEmpresa = movimentoDeEstoque.LocalDeArmazenagem.IdEmpresa,
                IdOrigem = this.Id,
                Origem = "Custo quebra técnica",
                Repositorio = this.repositorio,
                Valor = movimentoDeEstoque.Valor
            };
            lancamentoCredito.AdicionaPartida(
                new LancamentoContabilBO.Partida
                {
                    IdCentroDeCustos = centroDeCusto.Id,
                    IdUnidadeDeNegocios = centroDeCusto.IdUnidade,
                    IdContaContabil = idContaDebito,
                    ValorDebito = movimentoDeEstoque.Valor
                }
            );
            // The credit side carries only the stock group account, with no cost centre or
            // business unit.
            lancamentoCredito.AdicionaPartida(
                new LancamentoContabilBO.Partida
                {
                    IdContaContabil = this.ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
                    ValorCredito = movimentoDeEstoque.Valor
                }
            );

            return lancamentoCredito;
        }

        public void ZeraQuebraTecnica()
        {
            // Once the loss has a movement id, the quantity can no longer be zeroed, and the
            // exception leaves QuebraTecnica unchanged.
            if( this.IdMovimentoQuebraTecnica.HasValue)
                throw new Exception( "Operação não permitida para quinzenas com quebra técnica já lançada na ficha de estoque!");
            
            this.QuebraTecnica = 0;
        }
        #endregion
    }
}
