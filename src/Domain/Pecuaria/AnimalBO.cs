/*
 * Empty BasicBO subclass with no members or logic.
 */
namespace Domain.Pecuaria
{
    public class AnimalBO : BasicBO
    {
    }
}
