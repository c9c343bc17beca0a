/*
 * A user with name, email, profile id and a purchase authority amount.
 */
namespace Domain.Administracao
{
    public class UsuarioBO : BasicBO
    {
        public string Nome { get; set; }
        public string Email { get; set; }
        public int IdPerfil { get; set; }
        public decimal ValorAlcadaCompras { get; set; }
    }
}
