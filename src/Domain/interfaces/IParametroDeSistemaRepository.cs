/*
 * Reads a named system parameter as raw text or converted to bool, decimal or int.
 */
namespace Domain.interfaces
{
    public interface IParametroDeSistemaRepository
    {
        string ValorDeParametro(string nomeDoParametro);

        bool ValorDeParametroAsBool(string nomeDoParametro);

        decimal ValorDeParametroAsDecimal(string nomeDoParametro);

        int ValorDeParametroAsInt(string nomeDoParametro);
    }
}
