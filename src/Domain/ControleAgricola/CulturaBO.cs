namespace Domain.ControleAgricola
{
    public class CulturaBO : BasicBO
    {
        public string Nome { get; set; }
    }
}
