/*
 * Gets the session's user, a user by name, or the users for a set of ids.
 */
using Domain.Administracao;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IUsuarioRepository
    {
        UsuarioBO ConsultaUsuarioDaSessao();

        UsuarioBO Consulta(string nomeDoUsuario);

        List<UsuarioBO> ListaUsuarios(IEnumerable<int> idsUsuarios);
    }
}
