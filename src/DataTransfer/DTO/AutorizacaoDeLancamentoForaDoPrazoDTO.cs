/*
 * A user's authorization to post entries outside the deadline, with its reference and validity
 * periods and reason.
 */
namespace DataTransfer.DTO
{
    public class AutorizacaoDeLancamentoForaDoPrazoDTO
    {
        public int IdUsuario { get; set; }
        public PeriodoDTO PeriodoDeReferencia { get; set; }
        public PeriodoDTO PeriodoDeVigencia { get; set; }
        public string Motivo { get; set; }
    }
}
