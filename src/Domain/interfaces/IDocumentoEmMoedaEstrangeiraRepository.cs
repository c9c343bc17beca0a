/*
 * Repository contract that looks up a foreign-currency document by an origin name and an id.
 */
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface IDocumentoEmMoedaEstrangeiraRepository
    {
        DocumentoEmMoedaEstrangeiraBO Consulta(string origem, int idOrigem);
    }
}
