/*
 * Plain holder of a field plot's code and name, both as text.
 */
namespace Domain.PlanejamentoAgricola
{
    public class TalhaoBO : BasicBO
    {
        public string Codigo { get; set; }

        public string Nome { get; set; }
    }
}
