/*
 * Looks up a profile's permission for one feature.
 */
using Domain.Administracao;

namespace Domain.interfaces
{
    public interface IPermissaoPorFuncionalidadeRepository
    {
        PermissaoPorFuncionalidadeBO ConsultaPermissao(int idPerfil, int idFuncionalidade);
    }
}
