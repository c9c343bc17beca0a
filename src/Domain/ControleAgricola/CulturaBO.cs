/*
 * A crop with its name and two optional linked accounting account ids.
 */
namespace Domain.ControleAgricola
{
    public class CulturaBO : BasicBO
    {
        public string Nome { get; set; }

        public int? IdContaCulturasEmFormacao { get; set; }

        public int? IdContaCmv { get; set; }
    }
}
