/*
 * Splits the stored text into a numeric part and a trailing check character with the string
 * helpers.
 */
using Infra.TypeExtension;

namespace Domain.Financeiro
{
    // Uma conta corrente da empresa. A agência e o número terminam com o dígito verificador.
    public class ContaCorrenteBO : BasicBO
    {
        public BancoBO Banco { get; set; }
        public EmpresaBO Empresa { get; set; }
        public string CodigoAgencia { get; set; }
        public string Numero { get; set; }
        public string CodigoDoConvenioDePagamentos { get; set; }
        public int NumeroDoArquivoDePagamentos { get; set; }

        /// <summary>
        /// Example: CodigoAgencia "12345" gives 1234 here and "5" on the next line.
        /// </summary>
        public int CodigoAgenciaSemDigitoVerificador => CodigoAgencia.RemoveRight(1).ToInt();
        public string DigitoVerificadorDaAgencia => CodigoAgencia.Right(1);
        /// <summary>
        /// Example: Numero "987654" gives 98765, and DigitoVerificadorDaConta gives "4".
        /// </summary>
        public long NumeroContaSemDigitoVerificador => Numero.RemoveRight(1).ToLong();
        public string DigitoVerificadorDaConta => Numero.Right(1);
        public string DigitoVerificadorDaAgenciaConta => Numero.Right(1);
    }
}
