namespace Domain.Estoques
{
    public class LocalDeArmazenagemBO : BasicBO
    {
    }
}
