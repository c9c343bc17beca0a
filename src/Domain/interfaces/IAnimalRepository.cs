/*
 * Declares AnimalBO storage: fetch many by ids, fetch one by int id or string codigo, save one or
 * many, and a parameterless bulk delete.
 */
using Domain.Pecuaria;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IAnimalRepository
    {
        List<AnimalBO> ListaAnimais(IEnumerable<int> idsAnimais);

        AnimalBO Consulta(int idAnimal);

        AnimalBO Consulta(string codigo);

        void SalvaAnimal(AnimalBO animal);

        void SalvaAnimais(IEnumerable<AnimalBO> animais);

        void ExcluiAnimaisSemMovimentacao();
    }
}
