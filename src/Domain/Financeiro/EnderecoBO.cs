/*
 * Plain data holder for an address: street, number, complement and CEP as text, plus a linked
 * MunicipioBO.
 */
namespace Domain.Financeiro
{
    public class EnderecoBO : BasicBO
    {
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Cep { get; set; }
        public MunicipioBO Municipio { get; set; }
    }
}
