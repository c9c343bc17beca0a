namespace Constants.Enumeration
{
    // As funcionalidades que dependem de permissão do perfil do usuário.
    public enum Funcionalidade
    {
        CancelarOrdensJaAprovadas = 1
    }
}
