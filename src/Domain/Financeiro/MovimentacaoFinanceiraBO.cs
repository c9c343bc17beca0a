using System;
using System.Collections.Generic;

namespace Domain.Financeiro
{
    // Uma movimentação de conta corrente, com os títulos que ela paga.
    public class MovimentacaoFinanceiraBO : BasicBO
    {
        public DateTime Data { get; set; }

        /// <summary>
        /// Get-only and created with the object, so it is never null.
        /// </summary>
        public List<PagamentoDeTituloBO> PagamentosDeTitulos { get; } = new List<PagamentoDeTituloBO>();
    }
}
