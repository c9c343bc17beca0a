/*
 * Holds the data for paying one batch of payables (titles) and applies that payment to them. Each
 * Pagamento row carries amounts for one title, which it points to through IdContaAPagar. When a
 * Parcelamento is set, DivideEmParcelas splits every row into per-installment rows, and
 * PagamentosDaParcela then reads the same installment across all rows. AtualizaTitulos adds the
 * rows' amounts into the matching ContaAPagar objects in TitulosPagos. Each class raises
 * PropertyChanged only when a setter receives a new value, and derived properties are rebuilt on
 * every read.
 */
using Constants;
using DataTransfer.DTO;
using Domain.entity;
using Infra.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Domain.dto
{
    /// <summary>
    /// The class holds no logic beyond notifications and the three methods at the end. Each setter
    /// that feeds a computed property (IdsTitulosPagos, IsTitulosDeColigada, IdsCentrosDeCustos,
    /// FavorecidosComEmailAlterado) also raises that property's name, so bound views refresh the
    /// computed value as well.
    /// </summary>
    public class PagamentoDeTitulosDTO : INotifyPropertyChanged
    {
        #region Atributos

        /// <summary>
        /// Whenever it is set through DataDePagamento, this value is stored with Kind Utc. Until
        /// then it holds DateTime.MinValue, and AtualizaTitulos would stamp that value as each
        /// title's last payment date.
        /// </summary>
        private DateTime dataDePagamento;
        private bool isArquivoDePagamentos;
        private bool isConsolidado;
        /// <summary>
        /// For AtualizaTitulos to succeed, every row's IdContaAPagar must equal the Id of one entry
        /// in titulosPagos.
        /// </summary>
        private List<Pagamento> pagamentos;
        private List<ContaAPagar> titulosPagos;
        private int idContaSacada;
        private int idEmpresa;
        /// <summary>
        /// This is compared with idEmpresa to derive IsTitulosDeColigada. Both ints start at 0, so
        /// a new instance reports false.
        /// </summary>
        private int idEmpresaPagadora;
        private int? idImovelRural;
        private string formaDePagamento;
        private string numeroDoCheque;
        private string numeroDoComprovante;
        private bool notificarFavorecidos;
        private bool anexarRecibo;
        private int? idModeloDoRecibo;
        /// <summary>
        /// DivideEmParcelas needs this to be non-null. Its Parcelas and ValorTotal drive how each
        /// Pagamento is split.
        /// </summary>
        private ParcelamentoDTO parcelamento;
        private ClassificacaoContabil classificacaoDesconto;
        private ClassificacaoContabil classificacaoMulta;
        private ClassificacaoContabil classificacaoJuros;
        private ClassificacaoContabil classificacaoOutrosAcrescimos;
        private ClassificacaoContabil classificacaoVariacaoCambial;
        /// <summary>
        /// Favorecido equality ignores the email fields, so list operations that rely on Equals
        /// treat two entries with the same IdFornecedor as one entry.
        /// </summary>
        private List<Favorecido> favorecidos;
        private List<OrigemDeContaAPagarDTO> origens;
        private string nomeDoImovelRural;

        #endregion

        #region Construtores

        public PagamentoDeTitulosDTO()
        {

        }

        #endregion

        #region Eventos

        /// <summary>
        /// The attribute targets the event's compiler-generated delegate field. Serializers that
        /// honor NonSerialized therefore skip the subscriber list.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call does nothing when no handler is attached. Because it reads the
        /// field once, a handler removed on another thread cannot cause a null call between the
        /// check and the invoke.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Propriedades

        public bool IsArquivoDePagamentos
        {
            get { return isArquivoDePagamentos; }
            set
            {
                // This guard makes repeated assignments of the same value silent, so bindings that
                // write back the value they just read do not loop.
                if (isArquivoDePagamentos == value) return;
                isArquivoDePagamentos = value;
                OnPropertyChanged(nameof(IsArquivoDePagamentos));
            }
        }

        public bool IsConsolidado
        {
            get { return isConsolidado; }
            set
            {
                if (isConsolidado == value) return;
                isConsolidado = value;
                OnPropertyChanged(nameof(IsConsolidado));
            }
        }

        public List<Pagamento> Pagamentos
        {
            get { return pagamentos; }
            set
            {
                // List<T> does not override Equals, so this is a reference check. Assigning a new
                // list with the same items still raises the event, but adding to or removing from
                // the current list raises nothing.
                if (Equals(pagamentos, value)) return;
                pagamentos = value;
                OnPropertyChanged(nameof(Pagamentos));
            }
        }

        public List<ContaAPagar> TitulosPagos
        {
            get { return titulosPagos; }
            set
            {
                if (Equals(titulosPagos, value)) return;
                titulosPagos = value;
                // The computed id list is announced before the property itself, so both names
                // change whenever the list reference is replaced.
                OnPropertyChanged(nameof(IdsTitulosPagos));
                OnPropertyChanged(nameof(TitulosPagos));
            }
        }

        public List<int> IdsTitulosPagos
        {
            // A new list is built on every read, and a null or empty TitulosPagos yields an empty
            // list, never null. Changing the returned list has no effect on the titles.
            get { return TitulosPagos != null && TitulosPagos.Any() ? TitulosPagos.Select(t => t.Id).ToList() : new List<int>(); }
        }

        public bool IsTitulosDeColigada
        {
            // The value is recomputed on each read. For example, IdEmpresa 3 and IdEmpresaPagadora
            // 5 gives true, and equal ids give false.
            get { return IdEmpresaPagadora != IdEmpresa; }
        }

        public DateTime DataDePagamento
        {
            get { return dataDePagamento; }
            set
            {
                // DateTime.Equals compares ticks only and ignores Kind. An incoming value with the
                // same ticks but a different Kind is therefore dropped, and the stored Kind stays
                // as it was.
                if (DateTime.Equals(dataDePagamento, value)) return;
                // SpecifyKind relabels the value without converting the clock time. For example,
                // 10:00 Local is stored as 10:00 Utc.
                dataDePagamento = DateTime.SpecifyKind(value, DateTimeKind.Utc);
                OnPropertyChanged(nameof(DataDePagamento));
            }
        }

        public int IdContaSacada
        {
            get { return idContaSacada; }
            set
            {
                if (idContaSacada == value) return;
                idContaSacada = value;
                OnPropertyChanged(nameof(IdContaSacada));
            }
        }

        public int IdEmpresa
        {
            get { return idEmpresa; }
            set
            {
                if (idEmpresa == value) return;
                idEmpresa = value;
                // Changing either company id can flip IsTitulosDeColigada, so that name is raised
                // here and in IdEmpresaPagadora.
                OnPropertyChanged(nameof(IsTitulosDeColigada));
                OnPropertyChanged(nameof(IdEmpresa));
            }
        }

        public int IdEmpresaPagadora
        {
            get { return idEmpresaPagadora; }
            set
            {
                if (idEmpresaPagadora == value) return;
                idEmpresaPagadora = value;
                OnPropertyChanged(nameof(IsTitulosDeColigada));
                OnPropertyChanged(nameof(IdEmpresaPagadora));
            }
        }

        public int? IdImovelRural
        {
            get { return idImovelRural; }
            set
            {
                // The static Equals boxes both nullable ints. Null against null counts as equal,
                // and null against 0 counts as different.
                if (Equals(idImovelRural, value)) return;
                idImovelRural = value;
                OnPropertyChanged(nameof(IdImovelRural));
            }
        }

        public string FormaDePagamento
        {
            get { return formaDePagamento; }
            set
            {
                // The ordinal comparison is case-sensitive, so "Pix" replacing "PIX" counts as a
                // change and raises the event.
                if (string.Equals(formaDePagamento, value, StringComparison.Ordinal)) return;
                formaDePagamento = value;
                OnPropertyChanged(nameof(FormaDePagamento));
            }
        }

        public string NumeroDoCheque
        {
            get { return numeroDoCheque; }
            set
            {
                if (string.Equals(numeroDoCheque, value, StringComparison.Ordinal)) return;
                numeroDoCheque = value;
                OnPropertyChanged(nameof(NumeroDoCheque));
            }
        }

        public string NumeroDoComprovante
        {
            get { return numeroDoComprovante; }
            set
            {
                if (string.Equals(numeroDoComprovante, value, StringComparison.Ordinal)) return;
                numeroDoComprovante = value;
                OnPropertyChanged(nameof(NumeroDoComprovante));
            }
        }

        public bool NotificarFavorecidos
        {
            get { return notificarFavorecidos; }
            set
            {
                if (notificarFavorecidos == value) return;
                notificarFavorecidos = value;
                OnPropertyChanged(nameof(NotificarFavorecidos));
            }
        }

        public bool AnexarRecibo
        {
            get { return anexarRecibo; }
            set
            {
                if (anexarRecibo == value) return;
                anexarRecibo = value;
                OnPropertyChanged(nameof(AnexarRecibo));
            }
        }

        public int? IdModeloDoRecibo
        {
            get { return idModeloDoRecibo; }
            set
            {
                if (Equals(idModeloDoRecibo, value)) return;
                idModeloDoRecibo = value;
                OnPropertyChanged(nameof(IdModeloDoRecibo));
            }
        }

        public ParcelamentoDTO Parcelamento
        {
            get { return parcelamento; }
            set
            {
                if (Equals(parcelamento, value)) return;
                parcelamento = value;
                OnPropertyChanged(nameof(Parcelamento));
            }
        }

        public ClassificacaoContabil ClassificacaoDesconto
        {
            get { return classificacaoDesconto; }
            set
            {
                if (Equals(classificacaoDesconto, value)) return;
                classificacaoDesconto = value;
                // All five classification setters raise IdsCentrosDeCustos, because any of them
                // can add or remove a cost-center id. Changing IdCentroDeCusto inside an already
                // assigned classification does not pass through here and raises nothing on this
                // object.
                OnPropertyChanged(nameof(IdsCentrosDeCustos));
                OnPropertyChanged(nameof(ClassificacaoDesconto));
            }
        }

        public ClassificacaoContabil ClassificacaoMulta
        {
            get { return classificacaoMulta; }
            set
            {
                if (Equals(classificacaoMulta, value)) return;
                classificacaoMulta = value;
                OnPropertyChanged(nameof(IdsCentrosDeCustos));
                OnPropertyChanged(nameof(ClassificacaoMulta));
            }
        }

        public ClassificacaoContabil ClassificacaoJuros
        {
            get { return classificacaoJuros; }
            set
            {
                if (Equals(classificacaoJuros, value)) return;
                classificacaoJuros = value;
                OnPropertyChanged(nameof(IdsCentrosDeCustos));
                OnPropertyChanged(nameof(ClassificacaoJuros));
            }
        }

        public ClassificacaoContabil ClassificacaoOutrosAcrescimos
        {
            get { return classificacaoOutrosAcrescimos; }
            set
            {
                if (Equals(classificacaoOutrosAcrescimos, value)) return;
                classificacaoOutrosAcrescimos = value;
                OnPropertyChanged(nameof(IdsCentrosDeCustos));
                OnPropertyChanged(nameof(ClassificacaoOutrosAcrescimos));
            }
        }

        public ClassificacaoContabil ClassificacaoVariacaoCambial
        {
            get { return classificacaoVariacaoCambial; }
            set
            {
                if (Equals(classificacaoVariacaoCambial, value)) return;
                classificacaoVariacaoCambial = value;
                OnPropertyChanged(nameof(IdsCentrosDeCustos));
                OnPropertyChanged(nameof(ClassificacaoVariacaoCambial));
            }
        }

        public List<int> IdsCentrosDeCustos
        {
            get
            {
                // The list is collected in a fixed order: desconto, multa, juros, outros
                // acréscimos, variação cambial. A null classification, or one without a cost
                // center, is skipped.
                var retorno = new List<int>();

                if (ClassificacaoDesconto?.IdCentroDeCusto.HasValue == true)
                    retorno.Add(ClassificacaoDesconto.IdCentroDeCusto.Value);

                if (ClassificacaoMulta?.IdCentroDeCusto.HasValue == true)
                    retorno.Add(ClassificacaoMulta.IdCentroDeCusto.Value);

                if (ClassificacaoJuros?.IdCentroDeCusto.HasValue == true)
                    retorno.Add(ClassificacaoJuros.IdCentroDeCusto.Value);

                if (ClassificacaoOutrosAcrescimos?.IdCentroDeCusto.HasValue == true)
                    retorno.Add(ClassificacaoOutrosAcrescimos.IdCentroDeCusto.Value);

                if (ClassificacaoVariacaoCambial?.IdCentroDeCusto.HasValue == true)
                    retorno.Add(ClassificacaoVariacaoCambial.IdCentroDeCusto.Value);

                // Distinct keeps the first occurrence of each id. For example, desconto 4, multa
                // null, juros 4 and variação 9 give [4, 9].
                if (retorno.Any())
                    retorno = retorno.Distinct().ToList();

                return retorno;
            }
        }

        public List<Favorecido> Favorecidos
        {
            get { return favorecidos; }
            set
            {
                if (Equals(favorecidos, value)) return;
                favorecidos = value;
                // Replacing the favorecidos list changes the set of altered emails, so that name
                // is raised first.
                OnPropertyChanged(nameof(FavorecidosComEmailAlterado));
                OnPropertyChanged(nameof(Favorecidos));
            }
        }

        public List<Favorecido> FavorecidosComEmailAlterado
        {
            // When Favorecidos is null this returns null, not an empty list. String != compares
            // values ordinally, so null against "" and "A@x" against "a@x" both count as altered.
            get { return Favorecidos?.Where(f => f.Email != f.EmailOriginal).ToList(); }
        }

        /// <summary>
        /// Serializers that honor IgnoreDataMember leave this list and NomeDoImovelRural out of the
        /// serialized form. Both properties then come back null after a round trip.
        /// </summary>
        [IgnoreDataMember]
        public List<OrigemDeContaAPagarDTO> Origens
        {
            get { return origens; }
            set
            {
                if (Equals(origens, value)) return;
                origens = value;
                OnPropertyChanged(nameof(Origens));
            }
        }

        [IgnoreDataMember]
        public string NomeDoImovelRural
        {
            get { return nomeDoImovelRural; }
            set
            {
                if (string.Equals(nomeDoImovelRural, value, StringComparison.Ordinal)) return;
                nomeDoImovelRural = value;
                OnPropertyChanged(nameof(NomeDoImovelRural));
            }
        }

        #endregion

        #region Classes

        /// <summary>
        /// A Pagamento is one payment line against a single title. It holds the principal and each
        /// adjustment separately so AtualizaTitulos can add each into its own total. After
        /// DivideEmParcelas, it also holds one child Pagamento per installment.
        /// </summary>
        public class Pagamento : INotifyPropertyChanged
        {
            #region Atributos

            private int id;
            private int idContaAPagar;
            private DateTime dataVencimento;
            private string numeroDocumento;
            private decimal valorPrincipal;
            private decimal valorDosJuros;
            private decimal valorDaMulta;
            private decimal valorDeOutrosAcrescimos;
            private decimal valorDaVariacaoCambial;
            private decimal valorDosDescontos;
            private decimal valorBaixaProvisaoJuros;
            private int? idMovimentacaoFinanceira;
            private int idFornecedor;
            private string nomeDoFornecedor;
            private int idAnoAgricola;
            private string numeroParcela;
            private int? idNotificacao;
            private string origemDaContaAPagar;
            private string formaDeCobranca;
            private decimal valorDoDepositoAoFornecedor;
            private string mensagemDeErro;
            /// <summary>
            /// This list stays null until DivideEmParcelas runs, and PagamentosDaParcela depends on
            /// it being filled.
            /// </summary>
            private List<Pagamento> parcelas;

            #endregion

            #region Eventos

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

            #region Propriedades

            public int Id
            {
                get { return id; }
                set
                {
                    if (id == value) return;
                    id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }

            public int IdContaAPagar
            {
                get { return idContaAPagar; }
                set
                {
                    if (idContaAPagar == value) return;
                    idContaAPagar = value;
                    OnPropertyChanged(nameof(IdContaAPagar));
                }
            }

            public DateTime DataVencimento
            {
                get { return dataVencimento; }
                set
                {
                    if (DateTime.Equals(dataVencimento, value)) return;
                    dataVencimento = value;
                    OnPropertyChanged(nameof(DataVencimento));
                }
            }

            public string NumeroDocumento
            {
                get { return numeroDocumento; }
                set
                {
                    if (string.Equals(numeroDocumento, value, StringComparison.Ordinal)) return;
                    numeroDocumento = value;
                    OnPropertyChanged(nameof(NumeroDocumento));
                }
            }

            public decimal ValorPrincipal
            {
                get { return valorPrincipal; }
                set
                {
                    if (decimal.Equals(valorPrincipal, value)) return;
                    valorPrincipal = value;
                    // Every amount used in ValorParaPagamento raises that name before its own, so
                    // a bound total stays current.
                    OnPropertyChanged(nameof(ValorParaPagamento));
                    OnPropertyChanged(nameof(ValorPrincipal));
                }
            }

            public decimal ValorDosJuros
            {
                get { return valorDosJuros; }
                set
                {
                    if (decimal.Equals(valorDosJuros, value)) return;
                    valorDosJuros = value;
                    OnPropertyChanged(nameof(ValorParaPagamento));
                    OnPropertyChanged(nameof(ValorDosJuros));
                }
            }

            public decimal ValorDaMulta
            {
                get { return valorDaMulta; }
                set
                {
                    if (decimal.Equals(valorDaMulta, value)) return;
                    valorDaMulta = value;
                    OnPropertyChanged(nameof(ValorParaPagamento));
                    OnPropertyChanged(nameof(ValorDaMulta));
                }
            }

            public decimal ValorDeOutrosAcrescimos
            {
                get { return valorDeOutrosAcrescimos; }
                set
                {
                    if (decimal.Equals(valorDeOutrosAcrescimos, value)) return;
                    valorDeOutrosAcrescimos = value;
                    OnPropertyChanged(nameof(ValorParaPagamento));
                    OnPropertyChanged(nameof(ValorDeOutrosAcrescimos));
                }
            }

            public decimal ValorDaVariacaoCambial
            {
                get { return valorDaVariacaoCambial; }
                set
                {
                    if (decimal.Equals(valorDaVariacaoCambial, value)) return;
                    valorDaVariacaoCambial = value;
                    OnPropertyChanged(nameof(ValorParaPagamento));
                    OnPropertyChanged(nameof(ValorDaVariacaoCambial));
                }
            }

            public decimal ValorDosDescontos
            {
                get { return valorDosDescontos; }
                set
                {
                    if (decimal.Equals(valorDosDescontos, value)) return;
                    valorDosDescontos = value;
                    OnPropertyChanged(nameof(ValorParaPagamento));
                    OnPropertyChanged(nameof(ValorDosDescontos));
                }
            }

            public decimal ValorBaixaProvisaoJuros
            {
                get { return valorBaixaProvisaoJuros; }
                set
                {
                    if (decimal.Equals(valorBaixaProvisaoJuros, value)) return;
                    // The provision write-off is not part of ValorParaPagamento, so only its own
                    // name is raised. AtualizaTitulos uses it only to lower the title's
                    // provisioned interest.
                    valorBaixaProvisaoJuros = value;
                    OnPropertyChanged(nameof(ValorBaixaProvisaoJuros));
                }
            }

            public decimal ValorParaPagamento
            {
                // Discounts are subtracted and every other adjustment is added. For example,
                // principal 1000, descontos 50, multa 20, juros 10, variação 0 and outros 5 give
                // 985.
                get { return ValorPrincipal - ValorDosDescontos + ValorDaMulta + ValorDosJuros + ValorDaVariacaoCambial + ValorDeOutrosAcrescimos; }
            }

            public int? IdMovimentacaoFinanceira
            {
                get { return idMovimentacaoFinanceira; }
                set
                {
                    if (Equals(idMovimentacaoFinanceira, value)) return;
                    idMovimentacaoFinanceira = value;
                    OnPropertyChanged(nameof(IdMovimentacaoFinanceira));
                }
            }

            public int IdFornecedor
            {
                get { return idFornecedor; }
                set
                {
                    if (idFornecedor == value) return;
                    idFornecedor = value;
                    OnPropertyChanged(nameof(IdFornecedor));
                }
            }

            public string NomeDoFornecedor
            {
                get { return nomeDoFornecedor; }
                set
                {
                    if (string.Equals(nomeDoFornecedor, value, StringComparison.Ordinal)) return;
                    nomeDoFornecedor = value;
                    OnPropertyChanged(nameof(NomeDoFornecedor));
                }
            }

            public int IdAnoAgricola
            {
                get { return idAnoAgricola; }
                set
                {
                    if (idAnoAgricola == value) return;
                    idAnoAgricola = value;
                    OnPropertyChanged(nameof(IdAnoAgricola));
                }
            }

            public string NumeroParcela
            {
                get { return numeroParcela; }
                set
                {
                    if (string.Equals(numeroParcela, value, StringComparison.Ordinal)) return;
                    numeroParcela = value;
                    OnPropertyChanged(nameof(NumeroParcela));
                }
            }

            public int? IdNotificacao
            {
                get { return idNotificacao; }
                set
                {
                    if (Equals(idNotificacao, value)) return;
                    idNotificacao = value;
                    OnPropertyChanged(nameof(IdNotificacao));
                }
            }

            public string OrigemDaContaAPagar
            {
                get { return origemDaContaAPagar; }
                set
                {
                    if (string.Equals(origemDaContaAPagar, value, StringComparison.Ordinal)) return;
                    origemDaContaAPagar = value;
                    OnPropertyChanged(nameof(OrigemDaContaAPagar));
                }
            }

            public string FormaDeCobranca
            {
                get { return formaDeCobranca; }
                set
                {
                    if (string.Equals(formaDeCobranca, value, StringComparison.Ordinal)) return;
                    formaDeCobranca = value;
                    OnPropertyChanged(nameof(FormaDeCobranca));
                }
            }

            public decimal ValorDoDepositoAoFornecedor
            {
                get { return valorDoDepositoAoFornecedor; }
                set
                {
                    if (decimal.Equals(valorDoDepositoAoFornecedor, value)) return;
                    valorDoDepositoAoFornecedor = value;
                    OnPropertyChanged(nameof(ValorDoDepositoAoFornecedor));
                }
            }

            public string MensagemDeErro
            {
                get { return mensagemDeErro; }
                set
                {
                    if (string.Equals(mensagemDeErro, value, StringComparison.Ordinal)) return;
                    mensagemDeErro = value;
                    OnPropertyChanged(nameof(MensagemDeErro));
                }
            }

            public List<Pagamento> Parcelas
            {
                get { return parcelas; }
                // The setter is private, so only DivideEmParcelas can replace the list. Adding
                // items to the list afterwards raises no event.
                private set
                {
                    if (Equals(parcelas, value)) return;
                    parcelas = value;
                    OnPropertyChanged(nameof(Parcelas));
                }
            }

            #endregion

            #region Métodos

            /// <summary>
            /// The method splits this payment into one child per installment in the parcelamento.
            /// Each amount is scaled by that installment's share of ValorTotal, and rounding
            /// leftovers are pushed onto the last child so each amount sums back exactly.
            /// </summary>
            public void DivideEmParcelas(ParcelamentoDTO parcelamento)
            {
                // A fresh list replaces any earlier split, so calling the method again with
                // another parcelamento discards the previous installments.
                Parcelas = new List<Pagamento>();
                foreach (var parcela in parcelamento.Parcelas)
                {
                    // The ratio is exact decimal division. A ValorTotal of 0 throws
                    // DivideByZeroException, and shares that do not add up to 1 make the last
                    // child absorb the gap.
                    var percentualParcela = parcela.Valor / parcelamento.ValorTotal;
                    var pagamento = new Pagamento();
                    // Every child keeps the parent's due date, not a date of its own installment.
                    // Id and IdMovimentacaoFinanceira are not copied and stay at their defaults.
                    pagamento.DataVencimento = DataVencimento;
                    pagamento.IdContaAPagar = IdContaAPagar;
                    pagamento.IdFornecedor = IdFornecedor;
                    pagamento.NomeDoFornecedor = NomeDoFornecedor;
                    pagamento.IdAnoAgricola = IdAnoAgricola;
                    pagamento.NumeroDocumento = NumeroDocumento;
                    // The label is installment number over the total count. For example, the
                    // second of three installments gives "2/3".
                    pagamento.NumeroParcela = $"{parcela.Numero}/{parcelamento.NumeroDeParcelas}";
                    // decimal.Round with two places uses banker's rounding (to even), so 0.125
                    // becomes 0.12 and 0.135 becomes 0.14.
                    pagamento.ValorPrincipal = decimal.Round(ValorPrincipal * percentualParcela, 2);
                    pagamento.ValorDosDescontos = decimal.Round(ValorDosDescontos * percentualParcela, 2);
                    pagamento.ValorDosJuros = decimal.Round(ValorDosJuros * percentualParcela, 2);
                    pagamento.ValorDaMulta = decimal.Round(ValorDaMulta * percentualParcela, 2);
                    pagamento.ValorDeOutrosAcrescimos = decimal.Round(ValorDeOutrosAcrescimos * percentualParcela, 2);
                    pagamento.ValorDaVariacaoCambial = decimal.Round(ValorDaVariacaoCambial * percentualParcela, 2);
                    pagamento.ValorBaixaProvisaoJuros = decimal.Round(ValorBaixaProvisaoJuros * percentualParcela, 2);
                    Parcelas.Add(pagamento);
                }

                // The Sum includes the last child itself, so the difference is the total rounding
                // gap. For example, 100.00 split in three equal shares rounds to 33.33 each, the
                // sum is 99.99, and the last child gets +0.01 to reach 33.34. An empty Parcelas
                // makes Last throw InvalidOperationException.
                Parcelas.Last().ValorPrincipal += ValorPrincipal - Parcelas.Sum(p => p.ValorPrincipal);
                Parcelas.Last().ValorDosDescontos += ValorDosDescontos - Parcelas.Sum(p => p.ValorDosDescontos);
                Parcelas.Last().ValorDosJuros += ValorDosJuros - Parcelas.Sum(p => p.ValorDosJuros);
                Parcelas.Last().ValorDaMulta += ValorDaMulta - Parcelas.Sum(p => p.ValorDaMulta);
                Parcelas.Last().ValorDeOutrosAcrescimos += ValorDeOutrosAcrescimos - Parcelas.Sum(p => p.ValorDeOutrosAcrescimos);
                Parcelas.Last().ValorDaVariacaoCambial += ValorDaVariacaoCambial - Parcelas.Sum(p => p.ValorDaVariacaoCambial);
                Parcelas.Last().ValorBaixaProvisaoJuros += ValorBaixaProvisaoJuros - Parcelas.Sum(p => p.ValorBaixaProvisaoJuros);
            }

            #endregion
        }

        /// <summary>
        /// A ClassificacaoContabil pairs an accounting account with an optional business unit and
        /// cost center. One is held for each payment adjustment: desconto, multa, juros, outros
        /// acréscimos and variação cambial. Referencia names that adjustment in the error messages.
        /// </summary>
        public class ClassificacaoContabil : INotifyPropertyChanged
        {
            #region Atributos

            private string referencia;
            private int idConta;
            private int codigoReduzidoDaConta;
            private string nomeDaConta;
            private bool exigeUnidadeDeNegocio;
            private bool exigeCentroDeCustos;
            private int? idUnidadeDeNegocio;
            private string nomeDaUnidadeDeNegocio;
            private int? idCentroDeCusto;
            private string nomeDoCentroDeCusto;

            #endregion

            #region Eventos

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

            #region Propriedades

            public string Referencia
            {
                get { return referencia; }
                set
                {
                    if (string.Equals(referencia, value, StringComparison.Ordinal)) return;
                    referencia = value;
                    OnPropertyChanged(nameof(Referencia));
                }
            }

            public int IdConta
            {
                get { return idConta; }
                set
                {
                    if (idConta == value) return;
                    idConta = value;
                    OnPropertyChanged(nameof(IdConta));
                }
            }

            public int CodigoReduzidoDaConta
            {
                get { return codigoReduzidoDaConta; }
                set
                {
                    if (codigoReduzidoDaConta == value) return;
                    codigoReduzidoDaConta = value;
                    OnPropertyChanged(nameof(CodigoReduzidoDaConta));
                }
            }

            public string NomeDaConta
            {
                get { return nomeDaConta; }
                set
                {
                    if (string.Equals(nomeDaConta, value, StringComparison.Ordinal)) return;
                    nomeDaConta = value;
                    OnPropertyChanged(nameof(NomeDaConta));
                }
            }

            public bool ExigeUnidadeDeNegocio
            {
                get { return exigeUnidadeDeNegocio; }
                set
                {
                    if (exigeUnidadeDeNegocio == value) return;
                    exigeUnidadeDeNegocio = value;
                    OnPropertyChanged(nameof(ExigeUnidadeDeNegocio));
                }
            }

            public bool ExigeCentroDeCustos
            {
                get { return exigeCentroDeCustos; }
                set
                {
                    if (exigeCentroDeCustos == value) return;
                    exigeCentroDeCustos = value;
                    OnPropertyChanged(nameof(ExigeCentroDeCustos));
                }
            }

            public int? IdUnidadeDeNegocio
            {
                get { return idUnidadeDeNegocio; }
                set
                {
                    if (Equals(idUnidadeDeNegocio, value)) return;
                    idUnidadeDeNegocio = value;
                    OnPropertyChanged(nameof(IdUnidadeDeNegocio));
                }
            }

            public string NomeDaUnidadeDeNegocio
            {
                get { return nomeDaUnidadeDeNegocio; }
                set
                {
                    if (string.Equals(nomeDaUnidadeDeNegocio, value, StringComparison.Ordinal)) return;
                    nomeDaUnidadeDeNegocio = value;
                    OnPropertyChanged(nameof(NomeDaUnidadeDeNegocio));
                }
            }

            public int? IdCentroDeCusto
            {
                get { return idCentroDeCusto; }
                set
                {
                    if (Equals(idCentroDeCusto, value)) return;
                    idCentroDeCusto = value;
                    OnPropertyChanged(nameof(IdCentroDeCusto));
                }
            }

            public string NomeDoCentroDeCusto
            {
                get { return nomeDoCentroDeCusto; }
                set
                {
                    if (string.Equals(nomeDoCentroDeCusto, value, StringComparison.Ordinal)) return;
                    nomeDoCentroDeCusto = value;
                    OnPropertyChanged(nameof(NomeDoCentroDeCusto));
                }
            }

            #endregion

            #region Métodos

            /// <summary>
            /// The checks run in two stages. The account-level checks throw at once with a single
            /// message. The business-unit and cost-center checks collect their messages and throw
            /// them together at the end.
            /// </summary>
            public void Valida(IEnumerable<ContaContabilDTO> contasContabeis)
            {
                var erros = new StringBuilder();

                // An IdConta of 0 means no account was chosen. The check stops before the list is
                // read.
                if (IdConta == 0)
                    throw new Exception("Conta para " + Referencia + " não informada!");

                // If the list is empty, this lookup yields null and the method throws here. That
                // happens before Max, which would otherwise fail on an empty sequence.
                var contaContabil = contasContabeis.Where(c => c.Id == IdConta).FirstOrDefault();
                if (contaContabil == null)
                    throw new Exception("A conta informada para " + Referencia + " não consta no cadastro!");

                // An account counts as analytical only if its Grau equals the deepest Grau in the
                // list passed in. The list must therefore cover the whole chart of accounts. For
                // example, with a maximum Grau of 5, an account at Grau 4 is rejected.
                var grauMaximoDaConta = contasContabeis.Select(c => c.Grau).Max();
                if (contaContabil.Grau < grauMaximoDaConta)
                    throw new Exception("A conta informada para " + Referencia + " não é analítica!");

                // A business unit is demanded only when the account requires one and does not also
                // require a cost center. When both are required, only the cost center check below
                // applies. A unit id of 0 counts as not provided.
                if (contaContabil.ExigeUnidadeDeNegocios && !contaContabil.ExigeCentroDeCustos)
                {
                    if (!IdUnidadeDeNegocio.HasValue || IdUnidadeDeNegocio.Value == 0)
                    {
                        erros.AppendLine("Unidade de negócio para " + Referencia + " não informada!");
                    }
                }

                // When the account does not require a unit, only a positive id is reported. Null,
                // 0 or a negative id passes.
                if (!contaContabil.ExigeUnidadeDeNegocios)
                {
                    if (IdUnidadeDeNegocio.HasValue)
                    {
                        if (IdUnidadeDeNegocio.Value > 0)
                        {
                            erros.AppendLine("Unidade de negócio desnecessária para " + Referencia + "!");
                        }
                    }
                }

                // As with the unit, a cost center id of null or 0 counts as missing.
                if (contaContabil.ExigeCentroDeCustos)
                {
                    if (!IdCentroDeCusto.HasValue || IdCentroDeCusto.Value == 0)
                    {
                        erros.AppendLine("Centro de custos para " + Referencia + " não informado!");
                    }
                }

                // For example, an account that requires neither, with IdCentroDeCusto 3, produces
                // "Centro de custos desnecessário".
                if (!contaContabil.ExigeCentroDeCustos)
                {
                    if (IdCentroDeCusto.HasValue)
                    {
                        if (IdCentroDeCusto.Value > 0)
                        {
                            erros.AppendLine("Centro de custos desnecessário para " + Referencia + "!");
                        }
                    }
                }

                // The collected messages are joined by AppendLine, so each problem sits on its own
                // line in one Exception message.
                if (erros.Length > 0) throw new Exception(erros.ToString());
            }

            #endregion
        }

        /// <summary>
        /// A Favorecido is a payee identified by supplier id. EmailOriginal holds the loaded
        /// address and Email holds the edited one, and comparing the two yields
        /// FavorecidosComEmailAlterado.
        /// </summary>
        public class Favorecido : INotifyPropertyChanged
        {
            #region Atibutos

            private int idFornecedor;
            private string nome;
            private string emailOriginal;
            private string email;

            #endregion

            #region Eventos

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

            #region Propriedades

            public int IdFornecedor
            {
                get { return idFornecedor; }
                set
                {
                    if (idFornecedor == value) return;
                    idFornecedor = value;
                    OnPropertyChanged(nameof(IdFornecedor));
                }
            }

            public string Nome
            {
                get { return nome; }
                set
                {
                    if (string.Equals(nome, value, StringComparison.Ordinal)) return;
                    nome = value;
                    OnPropertyChanged(nameof(Nome));
                }
            }

            public string EmailOriginal
            {
                get { return emailOriginal; }
                set
                {
                    if (string.Equals(emailOriginal, value, StringComparison.Ordinal)) return;
                    emailOriginal = value;
                    OnPropertyChanged(nameof(EmailOriginal));
                }
            }

            public string Email
            {
                get { return email; }
                set
                {
                    if (string.Equals(email, value, StringComparison.Ordinal)) return;
                    email = value;
                    OnPropertyChanged(nameof(Email));
                }
            }

            #endregion

            #region Métodos

            /// <summary>
            /// Identity is the supplier id alone, so name and email are ignored. GetHashCode below
            /// uses the same key to keep hashed collections consistent.
            /// </summary>
            public override bool Equals(object obj)
            {
                var outro = obj as Favorecido;
                return outro != null && outro.IdFornecedor == IdFornecedor;
            }

            public override int GetHashCode()
            {
                return IdFornecedor.GetHashCode();
            }

            /// <summary>
            /// The else-if chain stops at the first failing check, so at most one message is
            /// thrown. The format check is left to ValidadorDeEmail.Valida and runs only for
            /// non-empty addresses of 255 characters or fewer.
            /// </summary>
            public void Valida()
            {
                var erros = new StringBuilder();
                // Null and "" both fail here. A string of spaces is not empty and moves on to the
                // later checks.
                if (string.IsNullOrEmpty(Email))
                {
                    erros.AppendLine("Email do favorecido " + Nome + " não informado!");
                }
                else if (Email.Length > 255)
                {
                    // The limit is inclusive, so 255 characters pass and 256 fail.
                    erros.AppendLine("Email do favorecido " + Nome + " maior que 255 caracteres!");
                }
                else if (!ValidadorDeEmail.Valida(Email))
                {
                    erros.AppendLine("Email do favorecido " + Nome + " inválido!");
                }
                // Validation reports problems only by throwing, and returns normally when the
                // email passes.
                if (erros.Length > 0) throw new Exception(erros.ToString());
            }

            #endregion
        }

        #endregion

        #region Métodos

        /// <summary>
        /// The method applies each payment row to its title, adding adjustments and paid amounts
        /// and then recomputing the title's Valor. Several rows for the same title add up in turn.
        /// If a row's title is missing, the exception leaves every title updated earlier in the
        /// loop already changed.
        /// </summary>
        public void AtualizaTitulos()
        {
            // ToDictionary throws if TitulosPagos is null or holds two titles with the same Id.
            var titulos = TitulosPagos.ToDictionary(t => t.Id, t => t);

            foreach (var pagamento in Pagamentos)
            {
                // A row that points to a title not in TitulosPagos stops the whole loop, and the
                // error message carries its id.
                if (!titulos.ContainsKey(pagamento.IdContaAPagar))
                    throw new Exception($"Título {pagamento.IdContaAPagar} não encontrado!");

                var titulo = titulos[pagamento.IdContaAPagar];
                titulo.ValorDaMulta += pagamento.ValorDaMulta;
                titulo.ValorDeOutrosAcrescimos += pagamento.ValorDeOutrosAcrescimos;
                titulo.ValorDosDescontos += pagamento.ValorDosDescontos;
                titulo.ValorDosJurosPagos += pagamento.ValorDosJuros;
                // The provision write-off lowers provisioned interest, while juros pagos rise by
                // the interest actually paid. Both values feed into Valor below.
                titulo.ValorDosJurosProvisionados -= pagamento.ValorBaixaProvisaoJuros;
                // Only the first non-zero exchange-rate variation is copied onto a title. Once
                // set, later rows do not overwrite it. Their variation still counts in
                // ValorDaVariacaoCambialPaga.
                if (titulo.ValorDaVariacaoCambial == decimal.Zero && pagamento.ValorDaVariacaoCambial != decimal.Zero) titulo.ValorDaVariacaoCambial = pagamento.ValorDaVariacaoCambial;
                // Valor is rebuilt from the title's running totals after this row's additions. For
                // example, principal 1000, descontos 50, provisionados 30, pagos 10, multa 20,
                // outros 0 and variação 0 give 1010.
                titulo.Valor = titulo.ValorPrincipal - titulo.ValorDosDescontos + titulo.ValorDosJurosProvisionados + titulo.ValorDosJurosPagos + titulo.ValorDaMulta + titulo.ValorDeOutrosAcrescimos + titulo.ValorDaVariacaoCambial;
                // ValorPago grows by the row's full net amount (ValorParaPagamento), which
                // excludes the provision write-off.
                titulo.ValorPago += pagamento.ValorParaPagamento;
                titulo.ValorPrincipalPago += pagamento.ValorPrincipal;
                titulo.ValorDaMultaPaga += pagamento.ValorDaMulta;
                titulo.ValorDeOutrosAcrescimosPagos += pagamento.ValorDeOutrosAcrescimos;
                titulo.ValorDaVariacaoCambialPaga += pagamento.ValorDaVariacaoCambial;
                titulo.ValorDosDescontosAplicados += pagamento.ValorDosDescontos;
                // Every title touched gets the batch's date, so the date is not taken from any one
                // row.
                titulo.DataDoUltimoPagamento = DataDePagamento;
            }
        }

        /// <summary>
        /// Both Parcelamento and Pagamentos must be set first, since a null in either throws
        /// NullReferenceException. Every row is split by the same parcelamento, so each ends up
        /// with the same number of installments.
        /// </summary>
        public void DivideEmParcelas()
        {
            foreach (var p in Pagamentos)
            {
                p.DivideEmParcelas(Parcelamento);
            }
        }

        /// <summary>
        /// The number is 1-based, and the result lists the matching installment of each row in
        /// Pagamentos order. DivideEmParcelas must run first, because before that Parcelas is null.
        /// </summary>
        public List<Pagamento> PagamentosDaParcela(int numeroDaParcela)
        {
            var retorno = new List<Pagamento>();

            foreach (var p in Pagamentos)
            {
                // For example, installment 2 reads index 1. A number below 1 or above the count
                // throws ArgumentOutOfRangeException.
                retorno.Add(p.Parcelas[numeroDaParcela - 1]);
            }

            return retorno;
        }

        #endregion
    }
}
