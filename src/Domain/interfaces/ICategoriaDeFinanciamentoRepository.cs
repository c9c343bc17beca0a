/*
 * Declares lookup, save and delete of one CategoriaDeFinanciamentoBO, with lookup and delete keyed
 * by int id.
 */
using Domain.Financeiro;

namespace Domain.interfaces
{
    public interface ICategoriaDeFinanciamentoRepository
    {
        CategoriaDeFinanciamentoBO ConsultaCategoria(int idCategoria);

        void SalvaCategoria(CategoriaDeFinanciamentoBO categoria);

        void ExcluiCategoria(int idCategoria);
    }
}
