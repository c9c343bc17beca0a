/*
 * LINQ to SQL mapped entity that stores a company id and an optional business-unit id.
 */
using System.Data.Linq.Mapping;

namespace Domain.entity
{
    [Table]
    public class Lavoura : BasicEntity
    {
        [Column] public int IdEmpresa { get; set; }
        [Column] public int? IdUnidadeDeNegocio { get; set; }
    }
}
