namespace DataTransfer.Interfaces
{
    // O filtro do fluxo de caixa projetado.
    public interface IFiltroDoFluxoDeCaixaProjetadoDTO
    {
    }
}
