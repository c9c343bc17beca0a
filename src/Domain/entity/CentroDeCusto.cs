/*
 * Maps a cost-centre row through LINQ to SQL and adds display-only values that are not columns.
 * The display values are unit, measure, crop year, stock item and company names, a checked flag
 * and an apportioning percentage. Each setter returns when the value is unchanged, then stores it
 * and calls Notify, often also for computed properties that read it, such as Caption, Situacao,
 * TextoCapacidade and TextoQuantidadeProduzida. IdUnidade and the cached Unidade DTO are linked:
 * changing the id drops the cached DTO. Clona and Copia copy values one property at a time, and
 * the order of those assignments matters.
 */
using DataTransfer.DTO;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
    [Table]
    public class CentroDeCusto : BasicEntity
    {
        /// <summary>
        /// Together with unidade this holds the foreign key and a cached DTO for it; the DTO is
        /// never loaded here and must be assigned from outside.
        /// </summary>
        private int? idUnidade;
        private UnidadeDeNegocioDTO unidade;
        private int idField;
        private byte[] timestampField;
        private string nomeField;
        private bool ativoField;
        private string tipoField;
        private int? idUnidadeDeMedidaField;
        private decimal? capacidadeField;
        private int? idItemDeEstoqueField;
        private decimal? quantidadeProduzidaField;
        private string periodoField;
        private string origemField;
        private int? idOrigemField;
        private int? idEmpresa;
        private string nomeDaUnidadeDeMedidaField;
        private string safraField;
        private string nomeDoAnoAgricolaField;
        private string nomeDoItemDeEstoqueField;
        private int? idUnidadedeMedidaNoProduto;
        private string abreviaturaDaUnidadeDeMedidaDoProduto;
        private bool isChecked;
        private decimal percentagemParaRateio;
        private string nomeDaEmpresaField;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public override int Id
        {
            get => idField;
            set
            {
                if (idField == value)
                    return;
                idField = value;
                Notify(nameof(Id));
            }
        }

        [Column(IsVersion = true)]
        public override byte[] TimeStamp
        {
            get => timestampField;
            set
            {
                // Byte arrays are compared by reference, so an equal-content but distinct row
                // version array is still stored and notified.
                if (object.Equals(timestampField, value))
                    return;
                timestampField = value;
                Notify("TimeStamp");
            }
        }

        [Column]
        public int? IdUnidade
        {
            get => idUnidade;
            set
            {
                // int.Equals on the nullable values treats null and null as equal, so assigning
                // null twice notifies once.
                if (int.Equals(idUnidade, value))
                    return;

                idUnidade = value;
                Notify(nameof(IdUnidade));
                // Clears the cached DTO so a new id is not shown with the old unit's name; no
                // Notify is raised for Unidade here, so bound views keep the old display until
                // something else notifies.
                unidade = null;
            }
        }

        [Column]
        public string Nome
        {
            get => nomeField;
            set
            {
                if (string.Equals(nomeField, value, System.StringComparison.Ordinal))
                    return;
                nomeField = value;
                // Caption, NomeDaUnidadeECentro and CodigoENome all read Nome, so they are
                // notified here as well.
                Notify(nameof(Caption));
                Notify("NomeDaUnidadeECentro");
                Notify("CodigoENome");                
                Notify("Nome");
            }
        }

        /// <summary>
        /// The bool is stored in an int column through the DbType override; Situacao reads it,
        /// hence the extra Notify.
        /// </summary>
        [Column(DbType = "int")]
        public bool Ativo
        {
            get => ativoField;
            set
            {
                if (ativoField == value)
                    return;
                ativoField = value;
                Notify("Situacao");
                Notify("Ativo");
            }
        }

        [Column]
        public string Tipo
        {
            get => tipoField;
            set
            {
                if (string.Equals(tipoField, value, System.StringComparison.Ordinal))
                    return;
                tipoField = value;
                Notify("Tipo");
            }
        }

        [Column]
        public int? IdUnidadeDeMedida
        {
            get => idUnidadeDeMedidaField;
            set
            {
                if (int.Equals(idUnidadeDeMedidaField, value))
                    return;
                idUnidadeDeMedidaField = value;
                Notify("IdUnidadeDeMedida");
            }
        }

        [Column]
        public decimal? Capacidade
        {
            get => capacidadeField;
            set
            {
                if (decimal.Equals(capacidadeField, value))
                    return;
                capacidadeField = value;
                // TextoCapacidade is built from Capacidade, so it is re-notified whenever the
                // value changes.
                Notify("TextoCapacidade");
                Notify(nameof(Capacidade));
            }
        }

        [Column]
        public int? IdItemDeEstoque
        {
            get => idItemDeEstoqueField;
            set
            {
                if (int.Equals(idItemDeEstoqueField, value))
                    return;
                idItemDeEstoqueField = value;
                Notify("IdItemDeEstoque");
            }
        }

        [Column]
        public decimal? QuantidadeProduzida
        {
            get => quantidadeProduzidaField;
            set
            {
                if (decimal.Equals(quantidadeProduzidaField, value))
                    return;
                quantidadeProduzidaField = value;
                Notify("TextoQuantidadeProduzida");
                Notify("QuantidadeProduzida");
            }
        }

        [Column]
        public string Periodo
        {
            get => periodoField;
            set
            {
                if (string.Equals(periodoField, value, System.StringComparison.Ordinal))
                    return;
                periodoField = value;
                Notify(nameof(Periodo));
            }
        }

        [Column]
        public string Origem
        {
            get => origemField;
            set
            {
                if (string.Equals(origemField, value, System.StringComparison.Ordinal))
                    return;
                origemField = value;
                Notify(nameof(Origem));
            }
        }

        [Column]
        public int? IdOrigem
        {
            get => idOrigemField;
            set
            {
                if (int.Equals(idOrigemField, value))
                    return;
                idOrigemField = value;
                Notify(nameof(IdOrigem));
            }
        }

        [Column]
        public int? IdEmpresa
        {
            get => idEmpresa;
            set
            {
                if (int.Equals(idEmpresa, value))
                    return;
                idEmpresa = value;
                Notify(nameof(IdEmpresa));
            }
        }

        /// <summary>
        /// Caption has no field of its own; it always returns Nome.
        /// </summary>
        public override string Caption => Nome;

        public UnidadeDeNegocioDTO Unidade
        {
            // The getter never returns null: with nothing cached it hands out a new empty DTO each
            // call, so changes made to that DTO are lost.
            get => unidade ?? new UnidadeDeNegocioDTO();
            set
            {
                if (object.Equals(unidade, value))
                    return;
                unidade = value;
                Notify(nameof(NomeDaUnidade));
                Notify(nameof(NomeDaUnidadeECentro));
                Notify(nameof(Unidade));

            }
        }

        public string NomeDaUnidade => Unidade.Nome;

        /// <summary>
        /// The result depends on the unit name. Example: unit "Sede" and Nome "Silo" give "Sede -
        /// Silo". An empty unit name gives just "Silo", and a null unit name gives null.
        /// </summary>
        public string NomeDaUnidadeECentro
        {
            get
            {
                // Because the Unidade getter never returns null, this check in practice tests only
                // the DTO's Nome.
                if (Unidade?.Nome == null)
                    return null;

                if (Unidade.Nome.Length == 0)
                    return Nome;

                return Unidade.Nome + " - " + Nome;
            }
        }

        /// <summary>
        /// Derived text for display; notified from the Ativo setter.
        /// </summary>
        public string Situacao => Ativo ? "ATIVO" : "INATIVO";

        /// <summary>
        /// This property and the ones below it carry no Column attribute, so LINQ to SQL neither
        /// loads nor saves them; callers fill them in.
        /// </summary>
        public string NomeDaUnidadeDeMedida
        {
            get => nomeDaUnidadeDeMedidaField;
            set
            {
                if (string.Equals(nomeDaUnidadeDeMedidaField, value, System.StringComparison.Ordinal))
                    return;
                nomeDaUnidadeDeMedidaField = value;
                Notify("TextoCapacidade");
                Notify("NomeDaUnidadeDeMedida");
            }
        }

        public string Safra
        {
            get => safraField;
            set
            {
                if (string.Equals(safraField, value, System.StringComparison.Ordinal))
                    return;
                safraField = value;
                Notify(nameof(Safra));
            }
        }

        public string NomeDoAnoAgricola
        {
            get => nomeDoAnoAgricolaField;
            set
            {
                if (string.Equals(nomeDoAnoAgricolaField, value, System.StringComparison.Ordinal))
                    return;
                nomeDoAnoAgricolaField = value;
                Notify(nameof(NomeDoAnoAgricola));
            }

        }

        /// <summary>
        /// Example: Id 7 and Nome "Silo" give "7 - Silo". Only the Nome setter notifies this
        /// property.
        /// </summary>
        public string CodigoENome => string.Format("{0} - {1}", Id, Nome);

        public string NomeDoItemDeEstoque
        {
            get => nomeDoItemDeEstoqueField;
            set
            {
                if (string.Equals(nomeDoItemDeEstoqueField, value, System.StringComparison.Ordinal))
                    return;
                nomeDoItemDeEstoqueField = value;
                Notify(nameof(NomeDoItemDeEstoque));
            }
        }

        public int? IdUnidadeDeMedidaDoProduto
        {
            get => idUnidadedeMedidaNoProduto;
            set
            {
                if (int.Equals(idUnidadedeMedidaNoProduto, value))
                    return;
                idUnidadedeMedidaNoProduto = value;
                Notify("IdUnidadeDeMedidaDoProduto");
            }
        }

        public string AbreviaturaDaUnidadeDeMedidaDoProduto
        {
            get => abreviaturaDaUnidadeDeMedidaDoProduto;
            set
            {
                if (string.Equals(abreviaturaDaUnidadeDeMedidaDoProduto, value, System.StringComparison.Ordinal))
                    return;
                abreviaturaDaUnidadeDeMedidaDoProduto = value;
                Notify("TextoQuantidadeProduzida");
                Notify("AbreviaturaDaUnidadeDeMedidaDoProduto");
            }
        }

        /// <summary>
        /// IsChecked is not a column and is not copied by Copia, so a clone starts unchecked.
        /// </summary>
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                Notify("IsChecked");
            }
        }

        public decimal PercentagemParaRateio
        {
            get => percentagemParaRateio;
            set
            {
                if (decimal.Equals(percentagemParaRateio, value))
                    return;
                percentagemParaRateio = value;
                Notify("PercentagemParaRateio");
            }
        }

        /// <summary>
        /// Example: Capacidade 10.5 with measure "t" gives "10.5 t", with the decimal separator of
        /// the current culture. A null Capacidade gives an empty string, and a null measure name
        /// leaves a trailing space.
        /// </summary>
        public string TextoCapacidade
            => Capacidade.HasValue ? string.Format("{0} {1}", Capacidade, NomeDaUnidadeDeMedida) : string.Empty;

        /// <summary>
        /// Like TextoCapacidade, it gives an empty string when QuantidadeProduzida is null; the
        /// abbreviation setter notifies it.
        /// </summary>
        public string TextoQuantidadeProduzida => QuantidadeProduzida.HasValue
            ? string.Format("{0} {1}", QuantidadeProduzida, AbreviaturaDaUnidadeDeMedidaDoProduto)
            : string.Empty;

        public string NomeDaEmpresa
        {
            get => nomeDaEmpresaField;
            set
            {
                if (string.Equals(nomeDaEmpresaField, value, System.StringComparison.Ordinal))
                    return;
                nomeDaEmpresaField = value;
                Notify(nameof(NomeDaEmpresa));
            }
        }

        /// <summary>
        /// Creates a new instance and fills it through Copia, so the clone gets every property
        /// Copia assigns, including Id and TimeStamp.
        /// </summary>
        public CentroDeCusto Clona()
        {
            var copia = new CentroDeCusto();
            Copia(this, copia);
            return copia;
        }

        /// <summary>
        /// Each property is assigned through its setter, so unchanged values send no notification
        /// and changed ones raise Notify on destino.
        /// </summary>
        public static void Copia(CentroDeCusto origem, CentroDeCusto destino)
        {
            destino.AbreviaturaDaUnidadeDeMedidaDoProduto = origem.AbreviaturaDaUnidadeDeMedidaDoProduto;
            destino.Ativo = origem.Ativo;
            destino.Capacidade = origem.Capacidade;
            destino.Caption = origem.Caption;
            destino.Id = origem.Id;
            destino.IdEmpresa = origem.IdEmpresa;
            destino.IdItemDeEstoque = origem.IdItemDeEstoque;
            destino.IdOrigem = origem.IdOrigem;
            // Reads the fields idUnidade and unidade rather than the properties, so a missing unit
            // stays null instead of being copied as a fresh empty DTO.
            destino.IdUnidade = origem.idUnidade;
            destino.IdUnidadeDeMedida = origem.IdUnidadeDeMedida;
            destino.IdUnidadeDeMedidaDoProduto = origem.IdUnidadeDeMedidaDoProduto;
            destino.Nome = origem.Nome;
            destino.NomeDaEmpresa = origem.NomeDaEmpresa;
            destino.NomeDaUnidadeDeMedida = origem.NomeDaUnidadeDeMedida;
            destino.NomeDoAnoAgricola = origem.NomeDoAnoAgricola;
            destino.NomeDoItemDeEstoque = origem.NomeDoItemDeEstoque;
            destino.Origem = origem.Origem;
            destino.Periodo = origem.Periodo;
            destino.QuantidadeProduzida = origem.QuantidadeProduzida;
            destino.Safra = origem.Safra;
            destino.TimeStamp = origem.TimeStamp;
            destino.Tipo = origem.Tipo;
            // This must follow the IdUnidade assignment, because the IdUnidade setter clears the
            // cached unit and would discard it if the order were reversed.
            destino.Unidade = origem.unidade;
            destino.PercentagemParaRateio = origem.PercentagemParaRateio;
        }

    }
}
