using System.Text.RegularExpressions;

namespace Infra.Service
{
    public class HistoricoContabilParser
    {
        private static readonly Regex Vencimento = new Regex(@"\s*VENCIMENTO\s+\d{2}/\d{2}/\d{4}", RegexOptions.IgnoreCase);

        // O histórico sem a data de vencimento (" VENCIMENTO dd/MM/aaaa") que um modelo de lançamento possa trazer.
        public string RemoveVencimento(string historico)
        {
            return historico == null ? string.Empty : Vencimento.Replace(historico, string.Empty);
        }
    }
}
