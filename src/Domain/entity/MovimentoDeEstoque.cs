/*
 * LINQ to SQL row of a stock movement header, with its value and an optional counterpart ledger
 * account. Partidas has no [Column] attribute, so its ledger lines stay in memory and are not
 * persisted with this row.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
    [Table]
    public class MovimentoDeEstoque : BasicEntity
    {
        [Column] public int IdEmpresa { get; set; }
        [Column] public int IdAnoAgricola { get; set; }
        [Column] public DateTime? DataReferencia { get; set; }
        [Column] public string Origem { get; set; }
        [Column] public string Natureza { get; set; }
        [Column] public string Historico { get; set; }
        [Column] public string NumeroDocumento { get; set; }
        [Column] public decimal Valor { get; set; }
        [Column] public int? IdContaContabilContraPartida { get; set; }
        public List<PartidaContabil> Partidas { get; set; }
    }
}
