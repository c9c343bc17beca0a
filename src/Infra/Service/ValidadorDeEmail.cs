using System.Text.RegularExpressions;

namespace Infra.Service
{
    public static class ValidadorDeEmail
    {
        /// <summary>
        /// Exactly one @, no whitespace anywhere, and the part after the last dot holds no dot.
        /// </summary>
        private static readonly Regex Formato = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]+$");

        // Se o texto é um endereço de e-mail: usuário, arroba e domínio com ponto, sem espaços.
        public static bool Valida(string email)
        {
            return email != null && Formato.IsMatch(email);
        }
    }
}
