/*
 * Stock balance lookups by location, item and lot, either as of a date or current, plus the
 * current balances of several items in one location.
 */
using DataTransfer.DTO;
using System;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface ISaldoDeEstoqueRepository
    {
        SaldoDeEstoqueDTO ConsultaSaldo(int idLocal, int idItem, string numeroDoLote, DateTime data);

        SaldoDeEstoqueDTO ConsultaSaldoAtual(int idLocal, int idItem, string numeroDoLote);

        List<SaldoDeEstoqueDTO> ListaSaldosAtuaisDoLocal(int idLocal, IEnumerable<int> idsItens);
    }
}
