/*
 * Holds a unit of measure whose setters raise OnPropertyChanged only when the new value differs
 * from the stored one. Both Atualiza overloads copy values through those setters, so copying equal
 * data raises no notification for those four properties; TimeStamp is assigned through the
 * inherited member.
 */
using DataTransfer.DTO;

namespace Domain.Estoques
{
    public class UnidadeDeMedidaBO : BasicBO
    {
        /// <summary>
        /// Starts at 1 rather than 0, so a unit never updated keeps a multiple of one.
        /// </summary>
        private decimal multiplo = 1;

        private string abreviatura;

        public string Abreviatura
        {
            get { return abreviatura; }
            set
            {
                // Ordinal comparison treats "kg" and "KG" as different and raises a notification;
                // null to null returns early.
                if (string.Equals(abreviatura, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                abreviatura = value;
                OnPropertyChanged(nameof(Abreviatura));
            }
        }

        private int? idUnidadeBasica;

        public int? IdUnidadeBasica
        {
            get { return idUnidadeBasica; }
            set
            {
                if (System.Nullable.Equals(idUnidadeBasica, value))
                {
                    return;
                }

                idUnidadeBasica = value;
                OnPropertyChanged(nameof(IdUnidadeBasica));
            }
        }

        public decimal Multiplo
        {
            get { return multiplo; }
            set
            {
                // decimal.Equals ignores scale, so changing 1.0 to 1.00 keeps the old value and
                // raises nothing.
                if (decimal.Equals(multiplo, value))
                {
                    return;
                }

                multiplo = value;
                OnPropertyChanged(nameof(Multiplo));
            }
        }

        private decimal? fatorDeConversaoParaKg;

        public decimal? FatorDeConversaoParaKg
        {
            get { return fatorDeConversaoParaKg; }
            set
            {
                if (System.Nullable.Equals(fatorDeConversaoParaKg, value))
                {
                    return;
                }

                fatorDeConversaoParaKg = value;
                OnPropertyChanged(nameof(FatorDeConversaoParaKg));
            }
        }

        /// <summary>
        /// A null unidadeDTO throws on the first line, before any property changes.
        /// </summary>
        public void Atualiza(UnidadeDeMedidaDTO unidadeDTO)
        {
            Abreviatura = unidadeDTO.Abreviatura;
            FatorDeConversaoParaKg = unidadeDTO.FatorDeConversaoParaKg;
            IdUnidadeBasica = unidadeDTO.IdUnidadeBasica;
            Multiplo = unidadeDTO.Multiplo;
            TimeStamp = unidadeDTO.TimeStamp;
        }

        public void Atualiza(UnidadeDeMedidaBO unidade)
        {
            Abreviatura = unidade.Abreviatura;
            FatorDeConversaoParaKg = unidade.FatorDeConversaoParaKg;
            IdUnidadeBasica = unidade.IdUnidadeBasica;
            Multiplo = unidade.Multiplo;
            TimeStamp = unidade.TimeStamp;
        }
    }
}
