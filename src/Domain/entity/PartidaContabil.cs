/*
 * Mapped ledger line that, unlike LancamentoContabilBO.Partida, stores one Valor and records its
 * side in Natureza instead of separate debit and credit amounts. IdLancamento links the line to
 * its entry.
 */
using System.Data.Linq.Mapping;

namespace Domain.entity
{
    // Uma partida de lançamento contábil, de natureza "DEBITO" ou "CREDITO".
    [Table]
    public class PartidaContabil : BasicEntity
    {
        [Column] public int IdLancamento { get; set; }
        [Column] public int IdContaContabil { get; set; }
        [Column] public int? IdCentroDeCusto { get; set; }
        [Column] public int? IdClienteFornecedor { get; set; }
        [Column] public int? IdVinculo { get; set; }
        [Column] public string TipoDeVinculo { get; set; }
        [Column] public string Historico { get; set; }
        [Column] public string Natureza { get; set; }
        [Column] public decimal? Quantidade { get; set; }
        [Column] public decimal Valor { get; set; }
        [Column] public bool IsPrevisao { get; set; }
    }
}
