using DataTransfer.DTO;
using System;

namespace Domain.interfaces
{
    public interface ISaldoDeEstoqueRepository
    {
        SaldoDeEstoqueDTO ConsultaSaldo(int idLocal, int idItem, string numeroDoLote, DateTime data);
    }
}
