/*
 * Plain holder of a municipality's name, IBGE code and UnidadeDaFederacaoBO.
 */
namespace Domain.Financeiro
{
    public class MunicipioBO : BasicBO
    {
        public string Nome { get; set; }

        public string CodigoIBGE { get; set; }

        public UnidadeDaFederacaoBO Estado { get; set; }
    }
}
