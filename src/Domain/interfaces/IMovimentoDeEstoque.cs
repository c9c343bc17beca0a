namespace Domain.interfaces
{
    // Um documento que movimenta o estoque.
    public interface IMovimentoDeEstoque
    {
    }
}
