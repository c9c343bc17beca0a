using System;
using System.Data.Linq.Mapping;

namespace Domain.entity
{
    [Table]
    public class ContaAReceber : BasicEntity
    {
        [Column] public DateTime DataEmissao { get; set; }
        [Column] public decimal ValorPrincipalAReceber { get; set; }
    }
}
