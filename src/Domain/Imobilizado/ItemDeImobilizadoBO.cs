namespace Domain.Imobilizado
{
    // Um bem do imobilizado, como uma máquina.
    public class ItemDeImobilizadoBO : BasicBO
    {
        /// <summary>
        /// Plain auto-property, so setting it raises no change notification.
        /// </summary>
        public string Descricao { get; set; }
    }
}
