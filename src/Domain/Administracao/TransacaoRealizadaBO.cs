namespace Domain.Administracao
{
    // Uma transação que um usuário realizou num registro do sistema.
    public class TransacaoRealizadaBO : BasicBO
    {
        public string Transacao { get; set; }
        public string NomeDoUsuario { get; set; }
    }
}
