using System.Data.Linq.Mapping;

namespace Domain.entity
{
    // Um ingrediente da fórmula de ração de uma batelada.
    [Table]
    public class IngredienteDeBatelada : BasicEntity
    {
        /// <summary>
        /// IdProduto and Quantidade map to columns of the same names.
        /// </summary>
        [Column] public int IdProduto { get; set; }
        [Column] public decimal Quantidade { get; set; }
    }
}
