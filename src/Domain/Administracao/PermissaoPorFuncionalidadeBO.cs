namespace Domain.Administracao
{
    // A permissão de um perfil de usuário para uma funcionalidade.
    public class PermissaoPorFuncionalidadeBO : BasicBO
    {
    }
}
