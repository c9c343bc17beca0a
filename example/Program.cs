/*
 * Builds a checking account at bank code "341" and a payment authorization for two boletos, then
 * has RemessaDePagamentosFactory.CriaRemessa turn them into a remittance. The remittance goes to
 * RemessaDePagamentosSerializer.SerializaCnab240 with the account's bank code, and the resulting
 * text is written to the console. The authorization must get its Id before Boleto is called,
 * because each item copies that Id.
 */
using Domain.Financeiro;
using System;

namespace Example
{
    // Gera o arquivo CNAB 240 de uma autorização de pagamento de dois boletos, pela conta da empresa no Itaú.
    public static class Program
    {
        public static void Main()
        {
            var conta = new ContaCorrenteBO
            {
                Banco = new BancoBO { Codigo = "341", Nome = "Itaú Unibanco" },
                CodigoAgencia = "0912-3",
                Numero = "45678-9",
                NumeroDoArquivoDePagamentos = 41,
                Empresa = new EmpresaBO
                {
                    RazaoSocial = "Agropecuária Boa Vista Ltda",
                    IsJuridica = true,
                    CnpjCpf = "12.345.678/0001-90",
                    EnderecoDaSede = new EnderecoBO
                    {
                        Logradouro = "Rodovia BR 277",
                        Numero = "1500",
                        Complemento = "Km 590",
                        Cep = "85818-560",
                        Municipio = new MunicipioBO { Nome = "Cascavel", Estado = new UnidadeDaFederacaoBO { Sigla = "PR" } }
                    }
                }
            };

            // The authorized total matches the two items: 1250.00 + 3071.50 = 4321.50.
            var autorizacao = new AutorizacaoDePagamentoBO { Id = 310, ContaCorrente = conta, DataDeReferencia = DateTime.Today, ValorAutorizado = 4321.50m };
            autorizacao.Itens.Add(Boleto(autorizacao, 1201, "Cooperativa Agroindustrial", "34191790010104351004791020150008291070026000", 1250.00m));
            autorizacao.Itens.Add(Boleto(autorizacao, 1202, "Sementes do Oeste S.A.", "23799755000000400003381260007827136950000633", 3071.50m));

            var remessa = new RemessaDePagamentosFactory().CriaRemessa(conta, autorizacao);
            Console.Write(new RemessaDePagamentosSerializer().SerializaCnab240(conta.Banco.Codigo, remessa));
        }

        /// <summary>
        /// Builds a boleto item whose payable is due in five days, for the full authorized value.
        /// The supplier CNPJ takes the last three digits of the id, since % binds before +: 1201 %
        /// 1000 = 201 gives "98765432000201".
        /// </summary>
        private static AutorizacaoDePagamentoBO.Item Boleto(AutorizacaoDePagamentoBO autorizacao, int idTitulo, string fornecedor, string codigoDeBarras, decimal valor)
        {
            return new AutorizacaoDePagamentoBO.Item
            {
                IdAutorizacao = autorizacao.Id,
                IdContaAPagar = idTitulo,
                ValorAutorizado = valor,
                ContaAPagar = new ContaAPagarBO
                {
                    Id = idTitulo,
                    Fornecedor = new ClienteFornecedorBO { Nome = fornecedor, Juridica = true, Cnpj = "98765432000" + idTitulo % 1000 },
                    FormaDeCobranca = "Boleto",
                    CodigoDeBarras = codigoDeBarras,
                    DataVencimento = DateTime.Today.AddDays(5),
                    ValorPrincipal = valor
                }
            };
        }
    }
}
