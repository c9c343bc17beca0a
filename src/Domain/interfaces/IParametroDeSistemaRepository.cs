namespace Domain.interfaces
{
    public interface IParametroDeSistemaRepository
    {
        string ValorDeParametro(string nomeDoParametro);

        bool ValorDeParametroAsBool(string nomeDoParametro);

        int ValorDeParametroAsInt(string nomeDoParametro);
    }
}
