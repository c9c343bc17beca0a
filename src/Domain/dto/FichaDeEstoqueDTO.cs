/*
 * Holds the data for a stock card: a period, a storage location, a stock item, a lot number and a
 * list of detail rows. Every settable property skips its update when the new value equals the
 * stored one, and otherwise stores it and raises OnPropertyChanged from DTOBase. Some properties
 * are computed from other state, so setters also raise notifications for those computed
 * properties. CalculaSaldos walks the detail rows in list order, and each CalculaSaldo call
 * carries the previous row's quantity and value balances forward to derive the current row's
 * balances and average cost.
 */
using DataTransfer.DTO;
using Domain.entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Domain.dto
{
    public class FichaDeEstoqueDTO : DTOBase
    {
        /// <summary>
        /// Optional start and end dates for the card. Both setters tag the stored value with
        /// DateTimeKind.Utc.
        /// </summary>
        public class PeriodoClass : DTOBase
        {
            private DateTime? dataInicial;

            public DateTime? DataInicial
            {
                get
                {
                    return dataInicial;
                }

                set
                {
                    // DateTime equality compares ticks and ignores Kind, so a value that differs
                    // only in Kind returns here, and the stored Utc-tagged value stays with no
                    // notification.
                    if (Equals(dataInicial, value))
                        return;

                    // SpecifyKind only relabels the kind and does not convert the clock time: a
                    // local 10:00 is stored as 10:00 marked Utc, with no offset applied.
                    dataInicial = value.HasValue ?
                        (DateTime?)DateTime.SpecifyKind(value.Value, DateTimeKind.Utc) :
                        null;

                    OnPropertyChanged(nameof(DataInicial));
                }
            }

            private DateTime? dataFinal;

            public DateTime? DataFinal
            {
                get
                {
                    return dataFinal;
                }

                set
                {
                    // Same early return as DataInicial; a null stored value and a null incoming
                    // value count as equal, so clearing an already cleared date raises nothing.
                    if (Equals(dataFinal, value))
                        return;
                    dataFinal = value.HasValue ?
                        (DateTime?)DateTime.SpecifyKind(value.Value, DateTimeKind.Utc) :
                        null;

                    OnPropertyChanged(nameof(DataFinal));
                }
            }
        }

        private PeriodoClass periodo;

        /// <summary>
        /// Only replacing the whole PeriodoClass instance raises Periodo; changing DataInicial or
        /// DataFinal on the current instance raises only that instance's own events.
        /// </summary>
        public PeriodoClass Periodo
        {
            get
            {
                return periodo;
            }

            set
            {
                if (Equals(periodo, value))
                    return;

                periodo = value;

                OnPropertyChanged(nameof(Periodo));
            }
        }

        /// <summary>
        /// Identifies the storage location by id and name. The nested class raises its own change
        /// events, separately from the owning card's.
        /// </summary>
        public class LocalDeArmazenagemClass : DTOBase
        {
            private int id;

            public int Id
            {
                get
                {
                    return id;
                }

                set
                {
                    if (id == value)
                        return;

                    id = value;

                    OnPropertyChanged(nameof(Id));
                }
            }

            private string nome;

            public string Nome
            {
                get
                {
                    return nome;
                }

                set
                {
                    // Ordinal comparison is case-sensitive, so changing only letter case, such as
                    // "a" to "A", still counts as a change and raises the event.
                    if (string.Equals(nome, value, StringComparison.Ordinal))
                        return;

                    nome = value;

                    OnPropertyChanged(nameof(Nome));
                }
            }
        }

        private LocalDeArmazenagemClass localDeArmazenagem;

        public LocalDeArmazenagemClass LocalDeArmazenagem
        {
            get
            {
                return localDeArmazenagem;
            }

            set
            {
                if (Equals(localDeArmazenagem, value))
                    return;

                localDeArmazenagem = value;

                OnPropertyChanged(nameof(LocalDeArmazenagem));
            }
        }

        /// <summary>
        /// Identifies the stock item by id and name, plus the unit abbreviation shown next to its
        /// quantities.
        /// </summary>
        public class ItemDeEstoqueClass : DTOBase
        {
            private int id;

            public int Id
            {
                get
                {
                    return id;
                }

                set
                {
                    if (id == value)
                        return;

                    id = value;

                    OnPropertyChanged(nameof(Id));
                }
            }

            private string nome;

            public string Nome
            {
                get
                {
                    return nome;
                }

                set
                {
                    if (string.Equals(nome, value, StringComparison.Ordinal))
                        return;

                    nome = value;

                    OnPropertyChanged(nameof(Nome));
                }
            }

            private string abreviaturaDaUnidade;

            public string AbreviaturaDaUnidade
            {
                get
                {
                    return abreviaturaDaUnidade;
                }

                set
                {
                    if (string.Equals(abreviaturaDaUnidade, value, StringComparison.Ordinal))
                        return;

                    abreviaturaDaUnidade = value;

                    OnPropertyChanged(nameof(AbreviaturaDaUnidade));
                }
            }
        }

        private ItemDeEstoqueClass itemDeEstoque;

        public ItemDeEstoqueClass ItemDeEstoque
        {
            get
            {
                return itemDeEstoque;
            }

            set
            {
                if (Equals(itemDeEstoque, value))
                    return;

                itemDeEstoque = value;

                OnPropertyChanged(nameof(ItemDeEstoque));
            }
        }

        private string numeroDoLote;

        public string NumeroDoLote
        {
            get
            {
                return numeroDoLote;
            }

            set
            {
                // Ordinal comparison: null and an empty string are different values here, so
                // switching between them raises the event.
                if (string.Equals(numeroDoLote, value, StringComparison.Ordinal))
                    return;

                numeroDoLote = value;

                OnPropertyChanged(nameof(NumeroDoLote));
            }
        }

        /// <summary>
        /// One row of the stock card. It carries quantities and values for entry and exit, the
        /// running balances and average cost that CalculaSaldo fills in, flags for initial and
        /// final balance rows, and links to the movement and fuel supply behind the row.
        /// </summary>
        public class Detalhe : DTOBase
        {
            private DateTime? dataReferencia;
            private int idMovimento;
            private string origem;
            private int idOrigem;
            private string historico;
            private string numeroDocumento;
            private string nomeDoUsuario;
            private decimal? quantidadeEntrada;
            private decimal? quantidadeSaida;
            private decimal? quantidadeSaldo;
            private decimal? valorEntrada;
            private decimal? valorSaida;
            private decimal? valorSaldo;
            private decimal? custoMedio;
            private bool isSaldoFinal;
            private bool isSaldoInicial;
            private decimal? valorOriginalSaida;
            private MovimentoDeEstoque movimento;
            private AbastecimentoDeCombustivelDTO abastecimento;
            private int? finalidadeDaNotaFiscalDeSaida;

            public int IdMovimento
            {
                get
                {
                    return idMovimento;
                }

                set
                {
                    if (idMovimento == value)
                        return;

                    idMovimento = value;

                    OnPropertyChanged(nameof(IdMovimento));
                }
            }

            public string Origem
            {
                get
                {
                    return origem;
                }

                set
                {
                    if (string.Equals(origem, value, StringComparison.Ordinal))
                        return;

                    origem = value;

                    OnPropertyChanged(nameof(Origem));
                }
            }

            public int IdOrigem
            {
                get
                {
                    return idOrigem;
                }

                set
                {
                    if (idOrigem == value)
                        return;

                    idOrigem = value;

                    OnPropertyChanged(nameof(IdOrigem));
                }
            }

            public DateTime? DataReferencia
            {
                get
                {
                    return dataReferencia;
                }

                set
                {
                    if (Equals(dataReferencia, value))
                        return;

                    // As in PeriodoClass, the date is relabelled as Utc without converting its
                    // clock time.
                    dataReferencia = value.HasValue ?
                        (DateTime?)DateTime.SpecifyKind(value.Value, DateTimeKind.Utc) :
                        null;

                    OnPropertyChanged(nameof(DataReferencia));
                }
            }

            public string Historico
            {
                get
                {
                    return historico;
                }

                set
                {
                    if (string.Equals(historico, value, StringComparison.Ordinal))
                        return;

                    historico = value;

                    OnPropertyChanged(nameof(Historico));
                }
            }

            public string NumeroDocumento
            {
                get
                {
                    return numeroDocumento;
                }

                set
                {
                    if (string.Equals(numeroDocumento, value, StringComparison.Ordinal))
                        return;

                    numeroDocumento = value;

                    OnPropertyChanged(nameof(NumeroDocumento));
                }
            }

            public string NomeDoUsuario
            {
                get
                {
                    return nomeDoUsuario;
                }

                set
                {
                    if (string.Equals(nomeDoUsuario, value, StringComparison.Ordinal))
                        return;

                    nomeDoUsuario = value;

                    OnPropertyChanged(nameof(NomeDoUsuario));
                }
            }

            public decimal? QuantidadeEntrada
            {
                get
                {
                    return quantidadeEntrada;
                }

                set
                {
                    // Equals boxes both nullable decimals, and decimal equality ignores scale, so
                    // setting 1.00 over a stored 1.0 returns here and keeps the old scale.
                    if (Equals(quantidadeEntrada, value))
                        return;

                    quantidadeEntrada = value;

                    OnPropertyChanged(nameof(QuantidadeEntrada));
                }
            }

            public decimal? QuantidadeSaida
            {
                get
                {
                    return quantidadeSaida;
                }

                set
                {
                    if (Equals(quantidadeSaida, value))
                        return;

                    quantidadeSaida = value;

                    OnPropertyChanged(nameof(QuantidadeSaida));
                }
            }

            public decimal? QuantidadeSaldo
            {
                get
                {
                    return quantidadeSaldo;
                }

                set
                {
                    if (Equals(quantidadeSaldo, value))
                        return;

                    quantidadeSaldo = value;

                    OnPropertyChanged(nameof(QuantidadeSaldo));
                }
            }

            public decimal? ValorEntrada
            {
                get
                {
                    return valorEntrada;
                }

                set
                {
                    if (Equals(valorEntrada, value))
                        return;

                    valorEntrada = value;

                    OnPropertyChanged(nameof(ValorEntrada));
                }
            }

            public decimal? ValorSaida
            {
                get
                {
                    return valorSaida;
                }

                set
                {
                    if (Equals(valorSaida, value))
                        return;

                    valorSaida = value;

                    OnPropertyChanged(nameof(ValorSaida));
                }
            }

            public decimal? ValorSaldo
            {
                get
                {
                    return valorSaldo;
                }

                set
                {
                    if (Equals(valorSaldo, value))
                        return;

                    valorSaldo = value;

                    OnPropertyChanged(nameof(ValorSaldo));
                }
            }

            public decimal? CustoMedio
            {
                get
                {
                    return custoMedio;
                }

                set
                {
                    if (Equals(custoMedio, value))
                        return;

                    custoMedio = value;

                    OnPropertyChanged(nameof(CustoMedio));
                }
            }

            public bool IsSaldoFinal
            {
                get
                {
                    return isSaldoFinal;
                }

                set
                {
                    if (isSaldoFinal == value)
                        return;

                    isSaldoFinal = value;

                    OnPropertyChanged(nameof(IsSaldoFinal));
                }
            }

            public bool IsSaldoInicial
            {
                get
                {
                    return isSaldoInicial;
                }

                set
                {
                    if (isSaldoInicial == value)
                        return;

                    isSaldoInicial = value;

                    OnPropertyChanged(nameof(IsSaldoInicial));
                }
            }

            /// <summary>
            /// Computed on every read and has no backing field. It is true only when the linked
            /// movement has origin "RequisicaoDeMateriais" and nature "ENTRADA", and false when no
            /// movement is linked.
            /// </summary>
            public bool IsDevolucao
            {
                get
                {
                    if (Movimento == null)
                        return false;
                    // String == is an ordinal, case-sensitive comparison, so "entrada" in lower
                    // case does not match.
                    return Movimento.Origem == "RequisicaoDeMateriais" &&
                        Movimento.Natureza == "ENTRADA";
                }
            }

            public decimal? ValorOriginalSaida
            {
                get => valorOriginalSaida;
                set
                {
                    if (Equals(valorOriginalSaida, value))
                        return;

                    valorOriginalSaida = value;

                    OnPropertyChanged(nameof(ValorOriginalSaida));
                }
            }

            /// <summary>
            /// IgnoreDataMember keeps this property out of data-contract serialization. On a
            /// deserialized copy Movimento is null, so IsDevolucao on that copy reads false.
            /// </summary>
            [IgnoreDataMember]
            public MovimentoDeEstoque Movimento
            {
                get => movimento;
                set
                {
                    if (Equals(movimento, value))
                        return;

                    movimento = value;

                    // IsDevolucao depends only on Movimento and has no setter, so this setter must
                    // raise its notification for bound views to refresh it.
                    OnPropertyChanged(nameof(IsDevolucao));
                    OnPropertyChanged(nameof(Movimento));
                }
            }

            /// <summary>
            /// Also excluded from data-contract serialization, so it must be set again after a
            /// round trip.
            /// </summary>
            [IgnoreDataMember]
            public AbastecimentoDeCombustivelDTO Abastecimento
            {
                get => abastecimento;
                set
                {
                    if (Equals(abastecimento, value))
                        return;

                    abastecimento = value;

                    OnPropertyChanged(nameof(Abastecimento));
                }
            }

            [IgnoreDataMember]
            public int? FinalidadeDaNotaFiscalDeSaida
            {
                get => finalidadeDaNotaFiscalDeSaida;
                set
                {
                    if (Equals(finalidadeDaNotaFiscalDeSaida, value))
                        return;

                    finalidadeDaNotaFiscalDeSaida = value;

                    OnPropertyChanged(nameof(FinalidadeDaNotaFiscalDeSaida));
                }
            }
        }

        /// <summary>
        /// The rows in the order CalculaSaldos processes them, so the list order fixes the running
        /// balances.
        /// </summary>
        private List<Detalhe> detalhes;

        public List<Detalhe> Detalhes
        {
            get
            {
                return detalhes;
            }

            set
            {
                // Assigning the same list instance returns early. Adding or removing items in
                // place raises nothing, because List<T> has no change notification, and
                // ContemBateladasDeRacao and DataInicial will not be re-announced.
                if (Equals(detalhes, value))
                    return;

                detalhes = value;

                // Both computed properties read Detalhes, so a new list must re-announce them
                // along with Detalhes itself.
                OnPropertyChanged(nameof(ContemBateladasDeRacao));
                OnPropertyChanged(nameof(DataInicial));
                OnPropertyChanged(nameof(Detalhes));
            }
        }

        /// <summary>
        /// False for a null or empty list. Otherwise true as soon as any row's Origem is exactly
        /// "ProducaoDeRacao" (ordinal, case-sensitive).
        /// </summary>
        public bool ContemBateladasDeRacao => Detalhes != null && Detalhes.Any(d => d.Origem == "ProducaoDeRacao");

        /// <summary>
        /// Date of the first row, in list order, whose IdMovimento is positive. For rows with ids
        /// 0, 15, 16 it returns the date of the row with id 15. It returns null when the list is
        /// null or empty, when no row has a positive id, or when that row's date is null.
        /// </summary>
        public DateTime? DataInicial
        {
            get
            {
                if (Detalhes == null || !Detalhes.Any())
                    return null;

                return Detalhes.FirstOrDefault(d => d.IdMovimento > 0)?.DataReferencia;
            }
        }

        /// <summary>
        /// Starts at index 1: the first row's balances are taken as given and act as the seed. Each
        /// later row reads the balances just written into the row before it, so one pass carries
        /// the totals down the whole list. An empty or single-row list does nothing; a null
        /// Detalhes throws NullReferenceException.
        /// </summary>
        public void CalculaSaldos()
        {
            for (int i = 1; i < Detalhes.Count; i++)
            {
                var detalheAnterior = Detalhes[i - 1];

                var detalhe = Detalhes[i];

                CalculaSaldo(detalhe, detalheAnterior);
            }
        }

        /// <summary>
        /// Overwrites the current row's QuantidadeSaldo, ValorSaldo and CustoMedio. Its own entry
        /// and exit amounts are applied to the previous row's balances. Each assignment raises that
        /// row's change events.
        /// </summary>
        public void CalculaSaldo(Detalhe detalhe, Detalhe detalheAnterior)
        {
            // Average costs outside plus or minus 999,999,999,999 are treated as invalid and
            // replaced by zero below.
            const long MaximoDecimal = 999999999999;
            const long MinimoDecimal = -999999999999;

            // A missing previous balance counts as zero, which also makes both current balances
            // non-null, so the nullable += and -= below never yield null.
            detalhe.QuantidadeSaldo = detalheAnterior.QuantidadeSaldo ?? 0;
            detalhe.ValorSaldo = detalheAnterior.ValorSaldo ?? 0;

            // Absent amounts are skipped rather than treated as zero. Example: previous balance
            // 10, entry 5 and exit null give a quantity balance of 15.
            if (detalhe.QuantidadeEntrada.HasValue)
                detalhe.QuantidadeSaldo += detalhe.QuantidadeEntrada;

            if (detalhe.QuantidadeSaida.HasValue)
                detalhe.QuantidadeSaldo -= detalhe.QuantidadeSaida;

            if (detalhe.ValorEntrada.HasValue)
                detalhe.ValorSaldo += detalhe.ValorEntrada;

            if (detalhe.ValorSaida.HasValue)
                detalhe.ValorSaldo -= detalhe.ValorSaida;

            // Zero quantity yields zero cost instead of a division by zero. Example: value balance
            // 150 and quantity balance 4 give 37.5. A negative quantity balance gives a negative
            // cost.
            detalhe.CustoMedio = detalhe.QuantidadeSaldo == 0 ? 0 : detalhe.ValorSaldo / detalhe.QuantidadeSaldo;

            // Value is safe here because the line above always assigns a number. Math.Round on
            // decimal defaults to round-half-to-even at four places, so 1.23445 becomes 1.2344 and
            // 1.23455 becomes 1.2346.
            detalhe.CustoMedio = Math.Round(detalhe.CustoMedio.Value, 4);

            // Catches huge ratios from tiny remaining quantities. Example: value 10,000 over
            // quantity 0.000000001 gives 10^13, which is above the bound, so the cost becomes 0.
            if ((detalhe.CustoMedio > MaximoDecimal) || (detalhe.CustoMedio < MinimoDecimal))
                detalhe.CustoMedio = 0;
        }
    }
}
