namespace Domain.Evento
{
    // Os dados do evento da aprovação de uma ordem de compra.
    public class OrdemDeCompraAprovada
    {
        public int IdOrdem { get; set; }
        /// <summary>
        /// The approver travels as a plain name, not as an id.
        /// </summary>
        public string NomeDoAprovador { get; set; }
    }
}
