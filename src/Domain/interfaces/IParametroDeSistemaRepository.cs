namespace Domain.interfaces
{
    public interface IParametroDeSistemaRepository
    {
        bool ValorDeParametroAsBool(string nomeDoParametro);
    }
}
