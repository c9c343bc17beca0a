/*
 * Holds the SMTP server and port, user and password, a token, the SSL flag and the reply-to
 * address, as plain settable properties.
 */
namespace Domain.Administracao
{
    // A conta de onde o sistema envia e-mails.
    public class ContaDeEmailBO : BasicBO
    {
        public string ServidorSMTP { get; set; }
        public int Porta { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public string Token { get; set; }
        public bool IsSslHabilitado { get; set; }
        public string EmailParaResposta { get; set; }
    }
}
