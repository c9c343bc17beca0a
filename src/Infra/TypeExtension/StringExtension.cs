using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Infra.TypeExtension
{
    public static class StringExtension
    {
        // Converte o texto em inteiro; zero quando não é um número.
        public static int ToInt(this string texto)
        {
            int.TryParse(texto, out var numero);
            return numero;
        }

        // Converte o texto em inteiro longo; zero quando não é um número.
        public static long ToLong(this string texto)
        {
            long.TryParse(texto, out var numero);
            return numero;
        }

        // Os últimos caracteres do texto.
        public static string Right(this string texto, int tamanho)
        {
            if (texto == null || texto.Length <= tamanho) return texto;
            return texto.Substring(texto.Length - tamanho);
        }

        // Os primeiros caracteres do texto.
        public static string Left(this string texto, int tamanho)
        {
            if (texto == null || texto.Length <= tamanho) return texto;
            return texto.Substring(0, tamanho);
        }

        // O texto sem os últimos caracteres.
        public static string RemoveRight(this string texto, int tamanho)
        {
            if (texto == null) return null;
            return texto.Length <= tamanho ? string.Empty : texto.Substring(0, texto.Length - tamanho);
        }

        // O texto cortado no tamanho máximo.
        public static string Truncate(this string texto, int tamanhoMaximo)
        {
            if (texto == null || texto.Length <= tamanhoMaximo) return texto;
            return texto.Substring(0, tamanhoMaximo);
        }

        // Somente os dígitos do texto.
        public static string RemoveNonNumericChars(this string texto)
        {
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
                if (posicao >= texto.Length) break;
                resultado.Append(caractere == '#' ? texto[posicao++] : caractere);
            }
            return resultado.ToString();
        }

        // Junta os itens da lista num texto, com o separador entre eles.
        public static string FromList(this IEnumerable<string> lista, string separador)
        {
            return string.Join(separador, lista);
        }
    }
}
