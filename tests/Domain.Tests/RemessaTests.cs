/*
 * Builds CNAB 240 payment remittances from a payment authorization and checks both the object tree
 * and the serialized file. The factory groups authorized payables into lots by payment form and by
 * whether the payee's bank matches the paying bank. It derives header fields from the paying
 * account and company, and it numbers lots and records. The serializer then writes fixed
 * 240-character lines in each bank's layout. A shared NSubstitute repository answers the bank and
 * city lookups for suppliers, and the rejection cases, serializer errors and a cheque-sequence
 * factory are checked separately.
 */
using DataTransfer.DTO;
using Domain.Financeiro;
using Domain.interfaces;
using NSubstitute;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Domain.Tests
{
    public class RemessaTests
    {
        /// <summary>
        /// One stub shared by every supplier; its bank lookup echoes the id as a three-digit code,
        /// and any city id resolves to the same city and state, which segment B is expected to
        /// carry.
        /// </summary>
        static readonly IRepositorio Repositorio = CriaRepositorio();

        static IRepositorio CriaRepositorio()
        {
            var repositorio = Substitute.For<IRepositorio>();
            repositorio.Bancos.Consulta(Arg.Any<int>()).Returns(c => new BancoBO { Codigo = c.Arg<int>().ToString("000"), Nome = "Banco " + c.Arg<int>() });
            repositorio.Municipios.ConsultaMunicipio(Arg.Any<int>()).Returns(new MunicipioBO { Nome = "Toledo", Estado = new UnidadeDaFederacaoBO { Sigla = "PR" } });
            return repositorio;
        }

        /// <summary>
        /// Agency and account strings carry their check digit after a hyphen, which the header is
        /// expected to split, e.g. 1234-5 into 1234 and 5. The file counter starts at 6, and the
        /// header is expected to carry 7.
        /// </summary>
        internal static ContaCorrenteBO Conta(string codigoDoBanco, string convenio = "123456") => new ContaCorrenteBO
        {
            Banco = new BancoBO { Codigo = codigoDoBanco, Nome = "Banco " + codigoDoBanco },
            CodigoAgencia = "1234-5", Numero = "98765-4", CodigoDoConvenioDePagamentos = convenio, NumeroDoArquivoDePagamentos = 6,
            Empresa = new EmpresaBO
            {
                RazaoSocial = "Fazenda Boa Vista Ltda", IsJuridica = true, CnpjCpf = "12.345.678/0001-90",
                EnderecoDaSede = new EnderecoBO { Logradouro = "Rodovia BR 277", Numero = "100", Complemento = "Km 5", Cep = "85800-000", Municipio = new MunicipioBO { Nome = "Cascavel", Estado = new UnidadeDaFederacaoBO { Sigla = "PR" } } }
            }
        };

        static ClienteFornecedorBO Fornecedor(int id, int idBanco)
        {
            // The CNPJ is a base number plus the id, formatted with punctuation, so supplier 3
            // gets 98765432000193, which the boleto is expected to carry as digits only.
            var fornecedor = new ClienteFornecedorBO { Id = id, Nome = "Fornecedor " + id, Juridica = true, Cnpj = (98765432000190 + id).ToString(@"00\.000\.000\/0000\-00"), Logradouro = "Rua " + id, Numero = "1", Complemento = "", Bairro = "Centro", Cep = "85900000", IdMunicipio = 1, Repositorio = Repositorio };
            fornecedor.AdicionaContaCorrente(new ClienteFornecedorBO.ContaCorrente { IdBanco = idBanco, CodigoAgencia = "4321-0", Numero = "555-1" });
            return fornecedor;
        }

        /// <summary>
        /// The authorization id 50 and the payable id form the payer document number, e.g. 50/2 for
        /// item 2; the due day equals the id, so ids must stay between 1 and 31.
        /// </summary>
        static AutorizacaoDePagamentoBO.Item Item(int id, decimal valor, string forma, ClienteFornecedorBO fornecedor, string codigoDeBarras = null) => new AutorizacaoDePagamentoBO.Item
        {
            IdAutorizacao = 50, IdContaAPagar = id, ValorAutorizado = valor,
            ContaAPagar = new ContaAPagarBO { Id = id, IdFornecedor = fornecedor.Id, Fornecedor = fornecedor, FormaDeCobranca = forma, CodigoDeBarras = codigoDeBarras, ValorPrincipal = valor, DataVencimento = new DateTime(2026, 5, id) }
        };

        internal static AutorizacaoDePagamentoBO Autorizacao(ContaCorrenteBO conta)
        {
            // Item values 100 + 200 + 300 + 400 add up to the authorized 1000, which the factory
            // checks.
            var autorizacao = new AutorizacaoDePagamentoBO { ContaCorrente = conta, DataDeReferencia = new DateTime(2026, 5, 20), ValorAutorizado = 1000 };
            autorizacao.Itens.Add(Item(1, 100, "Depósito", Fornecedor(1, 341)));
            autorizacao.Itens.Add(Item(2, 200, "Depósito", Fornecedor(2, 237)));
            autorizacao.Itens.Add(Item(3, 300, "Boleto", Fornecedor(3, 1), "34191790010104351004791020150008291070026000"));
            autorizacao.Itens.Add(Item(4, 400, "Boleto", Fornecedor(4, 1), "23799755000000400003381260007827136950000633"));
            return autorizacao;
        }

        [Fact]
        public void CriaUmLotePorFormaDePagamento()
        {
            var conta = Conta("341");

            // With 341 as the paying bank, the deposits to 341 and to 237 fall into separate lots,
            // and so do the two boletos, giving four lots.
            var remessa = new RemessaDePagamentosFactory().CriaRemessa(conta, Autorizacao(conta));

            Assert.Equal(new object[] { 341, 80, "12345678000190", 1234, "5", 98765L, "4", 7 },
                new object[] { remessa.Cabecalho.CodigoDoBanco, remessa.Cabecalho.VersaoDoLayout, remessa.Cabecalho.InscricaoDaEmpresa, remessa.Cabecalho.CodigoDaAgencia,
                    remessa.Cabecalho.DigitoVerificadorDaAgencia, remessa.Cabecalho.NumeroDaContaCorrente, remessa.Cabecalho.DigitoVerificadorDaConta, remessa.Cabecalho.NumeroDoArquivo });
            // Lot codes run from 1 to 4 across deposits and boletos, and the expected payment
            // forms 1 and 41 separate the same-bank deposit from the other-bank one.
            Assert.Equal(new[] { "1:1:100", "2:41:200" }, remessa.LotesDeDepositos.Select(l => $"{l.Cabecalho.CodigoDoLote}:{l.Cabecalho.FormaDePagamento}:{l.Rodape.ValorDosPagamentos:0}"));
            Assert.Equal(new[] { "3:30:300", "4:31:400" }, remessa.LotesDeTitulos.Select(l => $"{l.Cabecalho.CodigoDoLote}:{l.Cabecalho.FormaDePagamento}:{l.Rodape.ValorDosPagamentos:0}"));
            // Expected clearing-chamber codes are 0 for the same-bank deposit and 18 for the
            // other-bank one.
            Assert.Equal(new[] { 0, 18 }, remessa.LotesDeDepositos.Select(l => l.Depositos.Single().SegmentoA.CodigoDaCamaraCentralizadora));
            var deposito = remessa.LotesDeDepositos[1].Depositos.Single();
            Assert.Equal(new object[] { 237, 4321, "0", 555L, "Toledo", "PR", "50/2" },
                new object[] { deposito.SegmentoA.CodigoDoBancoFavorecido, deposito.SegmentoA.CodigoDaAgenciaFavorecida, deposito.SegmentoA.DigitoVerificadorDaAgenciaFavorecida,
                    deposito.SegmentoA.NumeroDaContaFavorecida, deposito.SegmentoB.NomeDaCidade, deposito.SegmentoB.SiglaDoEstado, deposito.SegmentoA.NumeroDoDocumentoDoPagador });
            // The file trailer counts lots and records and carries lot code 9999.
            Assert.Equal(new[] { 4, 14, 9999 }, new[] { remessa.Rodape.QuantidadeDeLotes, remessa.Rodape.QuantidadeDeRegistros, remessa.Rodape.CodigoDoLote });

            // With 001 as the paying bank, both boletos come from other banks and share one lot,
            // expected to hold six records.
            var bancoDoBrasil = Conta("001");
            var remessaDoBB = new RemessaDePagamentosFactory().CriaRemessa(bancoDoBrasil, Autorizacao(bancoDoBrasil));
            Assert.Equal(new[] { 6 }, remessaDoBB.LotesDeTitulos.Select(l => l.Rodape.QuantidadeDeRegistros));
            var boleto = remessaDoBB.LotesDeTitulos[0].TitulosEmCobranca[0];
            // Supplier 3's formatted CNPJ with its punctuation stripped.
            Assert.Equal("98765432000193", boleto.InscricaoDoFavorecido);
            // A final beneficiary set after the factory runs must still reach the serialized J-52
            // record.
            boleto.TipoDeInscricaoDoBeneficiarioFinal = "2";
            boleto.InscricaoDoBeneficiarioFinal = "11222333000181";
            // Picks the first J segment line whose identifier at offsets 17–18 is 52.
            var j52 = new RemessaDePagamentosSerializer().SerializaCnab240("001", remessaDoBB).Split(new[] { Environment.NewLine }, StringSplitOptions.None).First(l => l.Length > 19 && l[13] == 'J' && l.Substring(17, 2) == "52");
            // Type 2 followed by the 14-digit CNPJ zero-padded to 15 digits: 2 + 011222333000181.
            Assert.Equal("2011222333000181", j52.Substring(131, 16));
        }

        [Fact]
        public void RemessaRecusaOQueOBancoNaoAceita()
        {
            var fabrica = new RemessaDePagamentosFactory();
            // Runs the factory and returns only the message of the exception it must throw.
            string erro(ContaCorrenteBO conta, AutorizacaoDePagamentoBO autorizacao) => Assert.Throws<Exception>(() => fabrica.CriaRemessa(conta, autorizacao)).Message;

            var conta = Conta("104");
            // The factory names the bank by its registered name, whereas the serializer test below
            // gets only the code.
            Assert.Equal("Ainda não há suporte a geração de arquivos de pagamentos para o banco Banco 104!", erro(conta, Autorizacao(conta)));
            conta = Conta("341");
            // An authorization with no items is rejected before any lot is built.
            Assert.Equal("Não há títulos para compor a remessa!", erro(conta, new AutorizacaoDePagamentoBO { ContaCorrente = conta }));
            var autorizacao = Autorizacao(conta);
            // Changing one item to a collection form outside deposit and boleto is rejected, with
            // details after the pinned prefix.
            autorizacao.Itens[0].ContaAPagar.FormaDeCobranca = "Cheque";
            Assert.StartsWith("A autorização possui títulos com forma de cobrança incompatível", erro(conta, autorizacao));
            // Removing the headquarters address on the same account object makes the next,
            // otherwise valid, authorization fail on the company address.
            conta.Empresa.EnderecoDaSede = null;
            Assert.Equal("Endereço da sede da empresa pagadora não cadastrado!", erro(conta, Autorizacao(conta)));
            // With bank 001 as payer, a null agreement code is rejected.
            conta = Conta("001", convenio: null);
            Assert.Equal("Código do convênio não informado no cadastro da conta corrente!", erro(conta, Autorizacao(conta)));
            conta = Conta("341");
            autorizacao = Autorizacao(conta);
            // 999 is authorized against items totalling 1000.
            autorizacao.ValorAutorizado = 999;
            Assert.StartsWith("O valor da remessa não confere com o valor autorizado!", erro(conta, autorizacao));
            autorizacao = Autorizacao(conta);
            // The third item is payable 3, a boleto, and the message names it by the payable id.
            autorizacao.Itens[2].ContaAPagar.CodigoDeBarras = null;
            Assert.Equal("Título 3 sem código de barras!", erro(conta, autorizacao));
        }

        // Depósitos no próprio banco (um fornecedor com dois títulos), um em outro banco, dois boletos do próprio banco e um de outro.
        static AutorizacaoDePagamentoBO AutorizacaoDeTodasAsFormas(ContaCorrenteBO conta)
        {
            // outroBanco is 341 when the payer is bank 1 and 1 otherwise, so the other-bank
            // deposit and boleto never match the payer.
            int banco = int.Parse(conta.Banco.Codigo), outroBanco = banco == 1 ? 341 : 1;
            var fornecedor = Fornecedor(1201, banco);
            // 30001800 = 100 + 150 + 200 + 250 + 300 + 800 + 30000000.
            var autorizacao = new AutorizacaoDePagamentoBO { ContaCorrente = conta, DataDeReferencia = new DateTime(2026, 5, 20), ValorAutorizado = 30001800 };
            // Barcodes are built with a bank code as prefix, so items 5 and 6 are boletos of the
            // paying bank and item 7 one of the other bank; item 7's value is what the lot-trailer
            // check below looks for.
            autorizacao.Itens.AddRange(new[] {
                Item(1, 100, "Depósito", fornecedor), Item(2, 150, "Depósito", fornecedor), Item(3, 200, "Depósito", Fornecedor(2, banco)), Item(4, 250, "Depósito", Fornecedor(3, outroBanco)),
                Item(5, 300, "Boleto", Fornecedor(4, 1), conta.Banco.Codigo + "91790010104351004791020150008291070026000"),
                Item(6, 800, "Boleto", Fornecedor(5, 1), conta.Banco.Codigo + "99755000000400003381260007827136950000633"),
                Item(7, 30000000, "Boleto", Fornecedor(6, 1), outroBanco.ToString("000") + "99755000000400003381260007827136950000633") });
            // Every item is re-tagged with authorization 310, overriding the 50 set by Item.
            autorizacao.Itens.ForEach(i => i.IdAutorizacao = 310);
            return autorizacao;
        }

        /// <summary>
        /// Each row gives the expected detail segment letters and lot-header layout versions for
        /// that bank; for 341 no B segments are expected, while for 001 each boleto brings a second
        /// J record.
        /// </summary>
        [Theory]
        [InlineData("341", "AAAJJJ", "040 040 030 030")]
        [InlineData("001", "ABABABJJJJJJ", "042 042 040 040")]
        [InlineData("237", "ABABABJJJ", "045 045 040 040")]
        public void SerializaOArquivoCnab240DoBanco(string banco, string segmentos, string versoesDosLotes)
        {
            var conta = Conta(banco);
            var remessa = new RemessaDePagamentosFactory().CriaRemessa(conta, AutorizacaoDeTodasAsFormas(conta));

            // RemoveEmptyEntries drops the empty piece after the final line break, so every
            // remaining line is a record.
            var linhas = new RemessaDePagamentosSerializer().SerializaCnab240(banco, remessa).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            Assert.All(linhas, l => Assert.Equal(240, l.Length));
            Assert.StartsWith(banco + "00000", linhas[0]);
            Assert.Equal("Fazenda Boa Vista Ltda", linhas[0].Substring(72, 30).Trim());
            // Details have record type 3 at offset 7 and their segment letter at offset 13.
            Assert.Equal(segmentos, string.Concat(linhas.Where(l => l[7] == '3').Select(l => l[13])));
            // Lot headers have record type 1, and the layout version sits at offsets 13–15.
            Assert.Equal(versoesDosLotes, string.Join(" ", linhas.Where(l => l[7] == '1').Select(l => l.Substring(13, 3))));
            // Groups every line between file header and file trailer by its four-digit lot code.
            var lotes = linhas.Skip(1).Take(linhas.Length - 2).GroupBy(l => l.Substring(3, 4)).ToList();
            Assert.All(lotes, lote =>
            {
                // Each lot trailer counts the lot's records, including its own header and trailer.
                Assert.Equal(lote.Count().ToString("000000"), lote.Last().Substring(17, 6));
                // Detail sequence numbers restart at 1 in each lot and run without gaps.
                Assert.Equal(Enumerable.Range(1, lote.Count() - 2).Select(n => n.ToString("00000")), lote.Skip(1).Take(lote.Count() - 2).Select(l => l.Substring(8, 5)));
            });
            // 30000000 with two implied decimals is 3000000000, zero-padded to 18 digits, the
            // total expected for the lot holding item 7.
            Assert.Contains(lotes, lote => lote.Last().Substring(23, 18) == "000000003000000000");
            Assert.StartsWith(banco + "99999", linhas.Last());
            // The file trailer holds the lot count followed by the total line count, header and
            // trailer included.
            Assert.Equal(lotes.Count.ToString("000000") + linhas.Length.ToString("000000"), linhas.Last().Substring(17, 12));
        }

        [Fact]
        public void SerializadorRecusaBancoSemSuporte()
        {
            // The serializer only has the code, so the message names bank 104 by code.
            Assert.Equal("Ainda não há suporte a geração de arquivos de pagamentos para o banco 104!",
                Assert.Throws<Exception>(() => new RemessaDePagamentosSerializer().SerializaCnab240("104", new RemessaDePagamentosDTO())).Message);
        }

        [Fact]
        public void SequenciaTemUmChequeNaoEmitidoPorNumero()
        {
            // The range from 101 to 104 is inclusive, giving four cheques.
            var sequencia = new SequenciaDeChequesFactory().CriaSequencia(new SequenciaDeChequesDTO { IdContaCorrente = 3, NumeroInicial = 101, NumeroFinal = 104, DataDeRegistro = new DateTime(2026, 1, 1) });

            Assert.Equal(new[] { 101, 102, 103, 104 }, sequencia.Cheques.Select(c => c.Numero));
            Assert.All(sequencia.Cheques, c => Assert.Equal("Não emitido", c.Situacao));
            Assert.Equal(3, sequencia.IdContaCorrente);
            // The sequence Id is assigned after creation and must reach every cheque.
            sequencia.Id = 9;
            Assert.All(sequencia.Cheques, c => Assert.Equal(9, c.IdSequencia));
        }
    }
}
