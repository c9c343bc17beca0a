using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Infra.TypeExtension
{
    public static class StringExtension
    {
        // Os dígitos do texto como inteiro ("1234-" dá 1234); zero quando não há dígitos ou quando não cabem num inteiro.
        public static int ToInt(this string texto)
        {
            // Signs are dropped, so "-5" gives 5. A null texto gives zero too, because null
            // reaches TryParse.
            int.TryParse(texto.RemoveNonNumericChars(), out var numero);
            return numero;
        }

        // Os dígitos do texto como inteiro longo; zero quando não há dígitos.
        public static long ToLong(this string texto)
        {
            // Null texto and digit runs too long for a long also give zero; "-7" gives 7.
            long.TryParse(texto.RemoveNonNumericChars(), out var numero);
            return numero;
        }

        // Os últimos caracteres do texto.
        public static string Right(this string texto, int tamanho)
        {
            // Right("12345", 2) gives "45". Null and texts no longer than tamanho come back
            // unchanged.
            if (texto == null || texto.Length <= tamanho) return texto;
            return texto.Substring(texto.Length - tamanho);
        }

        // Os primeiros caracteres do texto.
        public static string Left(this string texto, int tamanho)
        {
            // Left("12345", 2) gives "12". Null and short texts come back unchanged.
            if (texto == null || texto.Length <= tamanho) return texto;
            return texto.Substring(0, tamanho);
        }

        // O texto sem os últimos caracteres.
        public static string RemoveRight(this string texto, int tamanho)
        {
            // Null stays null, but removing all the characters or more gives empty:
            // RemoveRight("abc", 5) is "".
            if (texto == null) return null;
            return texto.Length <= tamanho ? string.Empty : texto.Substring(0, texto.Length - tamanho);
        }

        // O texto cortado no tamanho máximo; vazio quando não há texto.
        public static string Truncate(this string texto, int tamanhoMaximo)
        {
            // Unlike Left, null becomes empty here, so the result is never null.
            if (texto == null) return string.Empty;
            if (texto.Length <= tamanhoMaximo) return texto;
            return texto.Substring(0, tamanhoMaximo);
        }

        // Somente os dígitos do texto.
        public static string RemoveNonNumericChars(this string texto)
        {
            // char.IsDigit accepts any Unicode decimal digit, not only 0 to 9.
            return texto == null ? null : new string(texto.Where(char.IsDigit).ToArray());
        }

        // O texto na máscara: cada '#' recebe o próximo caractere do texto ("##.###" com "12345" dá "12.345").
        public static string Formatted(this string texto, string mascara)
        {
            if (texto == null) return null;
            var resultado = new StringBuilder();
            var posicao = 0;
            foreach (var caractere in mascara)
            {
                // Stops once texto runs out, so later literals are dropped: "##.###" with "12"
                // gives "12". Characters beyond the mask's '#' count are dropped too.
                if (posicao >= texto.Length) break;
                resultado.Append(caractere == '#' ? texto[posicao++] : caractere);
            }
            return resultado.ToString();
        }

        // O texto como a codificação o representa: os caracteres que ela não tem viram '?'.
        public static string Encode(this string texto, string codificacao)
        {
            // An unknown encoding name makes GetEncoding throw, and a null texto makes GetBytes
            // throw.
            var encoding = Encoding.GetEncoding(codificacao);
            return encoding.GetString(encoding.GetBytes(texto));
        }

        // Junta os itens da lista num texto, com o separador entre eles.
        public static string FromList(this IEnumerable<string> lista, string separador)
        {
            // string.Join writes null items as empty text; a null lista throws.
            return string.Join(separador, lista);
        }
    }
}
