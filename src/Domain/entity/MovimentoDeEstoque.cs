using System.Data.Linq.Mapping;

namespace Domain.entity
{
    [Table]
    public class MovimentoDeEstoque : BasicEntity
    {
        [Column]
        public string Origem { get; set; }

        [Column]
        public string Natureza { get; set; }
    }
}
