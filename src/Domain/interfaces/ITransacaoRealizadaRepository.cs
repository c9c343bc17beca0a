/*
 * Lists the recorded transactions of one row, given its table and id.
 */
using Domain.Administracao;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface ITransacaoRealizadaRepository
    {
        List<TransacaoRealizadaBO> ListaTransacoes(string tabela, int idRegistro);
    }
}
