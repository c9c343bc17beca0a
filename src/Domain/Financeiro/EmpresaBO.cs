/*
 * Plain data holder for a company: RazaoSocial, the IsJuridica flag, CnpjCpf text and an
 * EnderecoBO, with no logic.
 */
namespace Domain.Financeiro
{
    public class EmpresaBO : BasicBO
    {
        public string RazaoSocial { get; set; }
        public bool IsJuridica { get; set; }
        public string CnpjCpf { get; set; }
        public EnderecoBO EnderecoDaSede { get; set; }
    }
}
