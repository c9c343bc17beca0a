/*
 * Tests for purchase requisitions and purchase orders. Builders make DTOs with fixed values, and
 * Ordem applies one through Atualiza and sets the Id to 5. Each fact then drives one workflow step
 * (update, discount, approval request, approval, cancellation, empenho check or approval report)
 * against an NSubstitute IRepositorio whose parameters switch the business rules on.
 * ReportaAprovacao runs end to end against a loopback TCP listener that speaks just enough SMTP to
 * capture one message. Parcel due dates are relative to DateTime.Today, so the overdue checks give
 * the same results on any day the tests run.
 */
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.Compras;
using Domain.Evento;
using Domain.Financeiro;
using Domain.interfaces;
using Newtonsoft.Json;
using NSubstitute;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Domain.Tests
{
    public class ComprasTests
    {
        /// <summary>
        /// Splits a combined validation message on Environment.NewLine and drops empty entries, so
        /// each error can be compared on its own.
        /// </summary>
        static string[] Linhas(Exception erro) => erro.Message.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Each id n becomes an item named "Item n" with quantity n, and calling it with no ids
        /// gives a requisition without items. The status starts as awaiting approval, which the
        /// approval tests depend on.
        /// </summary>
        static RequisicaoDeCompraDTO RequisicaoDTO(params int[] idsItens) => new RequisicaoDeCompraDTO
        {
            Data = new DateTime(2026, 4, 1), IdEmpresa = 2, Titulo = "Peças do trator", SituacaoDaRequisicao = "Aguardando aprovação",
            Itens = idsItens.Select(id => new RequisicaoDeCompraDTO.Item { Id = id, NomeDoItem = "Item " + id, Quantidade = id }).ToList()
        };

        [Fact]
        public void RequisicaoAtualizaMantendoOsItensExistentes()
        {
            var requisicao = new RequisicaoDeCompraBO { Id = 9 };
            requisicao.Atualiza(RequisicaoDTO(1));
            var existente = requisicao.Itens[0];
            // Giving the item Id 1 lets the next Atualiza match it to the DTO item with Id 1 and
            // keep the same instance.
            existente.Id = 1;

            requisicao.Atualiza(RequisicaoDTO(1, 2));

            Assert.Equal(new object[] { "Peças do trator", 2, true }, new object[] { requisicao.Titulo, requisicao.IdEmpresa, requisicao.IsAguardandoAprovacao });
            Assert.Same(existente, requisicao.Itens[0]);
            Assert.Equal(new[] { "Item 1", "Item 2" }, requisicao.Itens.Select(i => i.NomeDoItem));
            // Changing the requisition's Id afterwards carries through to every item's
            // IdRequisicaoDeCompra.
            requisicao.Id = 10;
            Assert.All(requisicao.Itens, i => Assert.Equal(10, i.IdRequisicaoDeCompra));
            // Items missing from the DTO are dropped, and the two zero-id items do not pile up
            // when the same DTO is applied twice, so the count stays at 2.
            requisicao.Atualiza(RequisicaoDTO(0, 0));
            requisicao.Atualiza(RequisicaoDTO(0, 0));
            Assert.Equal(2, requisicao.Itens.Count);

            requisicao.Cancela();
            // After Cancela, an empty DTO reports all three errors in one exception, one per line,
            // in this order: date, empresa, then the status change that is not allowed.
            Assert.Equal(new[] { "Data de emissão inválida!", "Empresa não informada!", "Alteração de situação não permitida!" },
                Linhas(Assert.Throws<Exception>(() => requisicao.Atualiza(new RequisicaoDeCompraDTO()))));
        }

        [Fact]
        public void RequisicaoAprovaCancelaEEncerraSoNaSituacaoCerta()
        {
            var requisicao = new RequisicaoDeCompraBO();
            requisicao.Atualiza(RequisicaoDTO());
            // Manual closing is refused while the requisition awaits approval, and undoing a
            // closing fails when none was made.
            Assert.Equal("Operação não permitida para requisição na situação 'Aguardando aprovação'!", Assert.Throws<Exception>(() => requisicao.AtribuiSituacaoDeCompraEncerrada()).Message);
            Assert.Equal("A requisição não se encontra na situação de compra encerrada!", Assert.Throws<Exception>(() => requisicao.DesfazSituacaoDeCompraEncerrada()).Message);

            requisicao.Aprova();
            Assert.True(requisicao.IsAprovada);
            // Approving twice is refused, while closing manually and undoing it simply toggle
            // IsCompraEncerradaManualmente.
            Assert.Equal("Operação não permitida para requisições que se encontram na situação 'Aprovada'!", Assert.Throws<Exception>(() => requisicao.Aprova()).Message);
            requisicao.AtribuiSituacaoDeCompraEncerrada();
            Assert.True(requisicao.IsCompraEncerradaManualmente);
            requisicao.DesfazSituacaoDeCompraEncerrada();
            Assert.False(requisicao.IsCompraEncerradaManualmente);

            requisicao.Cancela();
            Assert.Equal("Requisição já cancelada anteriormente!", Assert.Throws<Exception>(() => requisicao.Cancela()).Message);
        }

        /// <summary>
        /// The CEP is given with a hyphen; the order stores it as digits only (85800000).
        /// </summary>
        static OrdemDeCompraDTO.Endereco Endereco(string cidade) => new OrdemDeCompraDTO.Endereco { Logradouro = "Rua 1", Numero = "10", Bairro = "Centro", Cidade = cidade, Estado = "PR", Cep = "85800-000" };

        /// <summary>
        /// The item ValorBruto values add up to 180 (100 + 50 + 30), while Total is 160. The two
        /// parcels, 100 and 80, add up to 180 and fall 30 and 60 days from today, so they are only
        /// overdue when a test moves them. Only item 1 has an origin, requisition item 31.
        /// </summary>
        static OrdemDeCompraDTO OrdemDTO() => new OrdemDeCompraDTO
        {
            Data = new DateTime(2026, 4, 10), Empresa = new EmpresaDTO { Id = 2 }, Fornecedor = new ClienteFornecedorDTO { Id = 7 }, IdMoeda = 2, NumeroDoPedido = "P-77", Total = 160,
            EnderecoDeEntrega = Endereco("Toledo"), EnderecoDeFaturamento = Endereco("Cascavel"), EnderecoDeCobranca = Endereco("Curitiba"),
            Itens = new List<OrdemDeCompraDTO.Item>
            {
                new OrdemDeCompraDTO.Item { Id = 1, IdItemDeEstoque = 100, Quantidade = 2, ValorBruto = 100, ValorDaCompra = 100, Origens = new List<OrdemDeCompraDTO.OrigemDeItem> { new OrdemDeCompraDTO.OrigemDeItem { IdItemDeRequisicao = 31, Quantidade = 2 } } },
                new OrdemDeCompraDTO.Item { Id = 2, IdItemDeEstoque = 200, Quantidade = 1, ValorBruto = 50, ValorDaCompra = 50, Origens = new List<OrdemDeCompraDTO.OrigemDeItem>() },
                new OrdemDeCompraDTO.Item { Id = 3, IdItemDeEstoque = 300, Quantidade = 1, ValorBruto = 30, ValorDaCompra = 30, Origens = new List<OrdemDeCompraDTO.OrigemDeItem>() },
            },
            Parcelas = new List<OrdemDeCompraDTO.Parcela>
            {
                new OrdemDeCompraDTO.Parcela { IdParcela = 1, NumeroParcela = 1, DataVencimento = DateTime.Today.AddDays(30), Valor = 100 },
                new OrdemDeCompraDTO.Parcela { IdParcela = 2, NumeroParcela = 2, DataVencimento = DateTime.Today.AddDays(60), Valor = 80 },
            },
            DocumentoEmMoedaEstrangeira = new DocumentoEmMoedaEstrangeiraDTO { IdMoeda = 2, Cotacao = 5.1m, Valor = 35 }
        };

        static OrdemDeCompraBO Ordem(IRepositorio repositorio)
        {
            var ordem = new OrdemDeCompraBO { Repositorio = repositorio };
            ordem.Atualiza(OrdemDTO());
            // The Id is set after Atualiza, and the items still end up with IdOrdem 5, so setting
            // the order's Id carries through to its items.
            ordem.Id = 5;
            return ordem;
        }

        [Fact]
        public void OrdemAtualizaEnderecosItensOrigensEParcelas()
        {
            var ordem = Ordem(null);
            // Giving the items ids 1 to 3 and the parcels ids equal to their numbers lets the
            // second Atualiza match them to the DTO's Id and IdParcela values instead of creating
            // new objects.
            ordem.Itens.ForEach(i => i.Id = ordem.Itens.IndexOf(i) + 1);
            ordem.Parcelas.ForEach(p => p.Id = p.Numero);
            var item = ordem.Itens[0];
            var parcela = ordem.Parcelas[1];

            ordem.Atualiza(OrdemDTO());

            // ValorBruto is 180, the sum of the items' gross values, not the DTO Total of 160; the
            // billing CEP loses its hyphen.
            Assert.Equal(new object[] { "Toledo", "Cascavel", "Curitiba", "85800000", 2, 7, "P-77", 180m, true },
                new object[] { ordem.CidadeDeEntrega, ordem.CidadeDeFaturamento, ordem.CidadeDeCobranca, ordem.CepDeCobranca, ordem.IdEmpresa, ordem.IdFornecedor, ordem.NumeroDoPedido, ordem.ValorBruto, ordem.IsAguardandoAprovacao });
            Assert.Same(item, ordem.Itens[0]);
            Assert.Same(parcela, ordem.Parcelas[1]);
            Assert.Equal(new[] { 31 }, item.Origens.Select(o => o.IdItemDeRequisicao));
            Assert.All(ordem.Itens, i => Assert.Equal(5, i.IdOrdem));
            Assert.Equal(35m, ordem.DocumentoEmMoedaEstrangeira.Valor);
            Assert.Equal("Aguardando aprovação", ordem.DescricaoDaSituacao);
        }

        [Fact]
        public void DescontosDornevoVaoParaOsItensEADiferencaParaAPrimeiraParcela()
        {
            var repositorio = Substitute.For<IRepositorio>();
            // Stock item 100 is marked as parts and 200 as services, so item 300 falls under
            // neither and gets no discount.
            repositorio.ParametrosDeSistema.ValorDeParametroAsInt("DORNEVO_ID_ITEM_DE_ESTOQUE_PECAS").Returns(100);
            repositorio.ParametrosDeSistema.ValorDeParametroAsInt("DORNEVO_ID_ITEM_DE_ESTOQUE_SERVICOS").Returns(200);
            var ordem = Ordem(repositorio);

            ordem.AtualizaPercentagensDeDescontoDORNEVO(10, 20);

            // The discount is taken from each ValorBruto. Parts at 10% of 100 give 10 and leave
            // 90; services at 20% of 50 give 10 and leave 40; item 300 stays at 30.
            // ValorUnitarioMedio for item 1 is 90 / 2 = 45.
            Assert.Equal(new[] { 10m, 10m, 0m }, ordem.Itens.Select(i => i.Desconto));
            Assert.Equal(new[] { 90m, 40m, 30m }, ordem.Itens.Select(i => i.ValorDaCompra));
            Assert.Equal(45m, ordem.Itens[0].ValorUnitarioMedio);
            // The new total is 90 + 40 + 30 = 160, while ValorBruto stays at 180.
            Assert.Equal(new object[] { 160m, 160m, 180m }, new object[] { ordem.Total, ordem.ValorLiquidoEmMoedaCorrente, ordem.ValorBruto });
            // The parcels held 100 + 80 = 180. The whole 20 difference to the new 160 comes off
            // the first parcel, giving 80 and 80.
            Assert.Equal(new[] { 80m, 80m }, ordem.Parcelas.Select(p => p.Valor));
        }

        /// <summary>
        /// Configures everything the approval e-mails read: the database name and URL_BASE for the
        /// link, the template for empresa 2 pointing at e-mail account 3, and that account's SMTP
        /// host and port. portaSmtp lets the reporting test aim at its own listener.
        /// </summary>
        static IRepositorio RepositorioDeAprovacao(int portaSmtp = 25)
        {
            var repositorio = Substitute.For<IRepositorio>();
            repositorio.DatabaseName.Returns("fazenda");
            repositorio.ParametrosDeSistema.ValorDeParametro("URL_BASE").Returns("https://erp.local");
            repositorio.ModelosDeEmails.Consulta("Solicitacao de aprovacao de ordem de compra", 2).Returns(new ModeloDeEmailBO { IdConta = 3, Assunto = "Aprovar OC [Número da OC]", Texto = "Pedido [Número do Pedido]\n[Link]" });
            repositorio.ContasDeEmail.ConsultaConta(3).Returns(new ContaDeEmailBO { ServidorSMTP = "127.0.0.1", Porta = portaSmtp, Usuario = "compras@fazenda.com.br", Senha = "s" });
            // Users are built from the requested ids but only for ids below 100, so a request that
            // includes 100 gets back fewer users than it asked for.
            repositorio.Usuarios.ListaUsuarios(Arg.Any<IEnumerable<int>>()).Returns(c => c.Arg<IEnumerable<int>>().Where(id => id < 100).Select(id => new UsuarioBO { Id = id, Email = $"u{id}@fazenda.com.br" }).ToList());
            return repositorio;
        }

        [Fact]
        public void SolicitacoesDeAprovacaoUmEmailPorUsuario()
        {
            var repositorio = RepositorioDeAprovacao();
            var ordem = Ordem(repositorio);
            // A fixed Uid makes the approval link predictable, so it can be matched exactly.
            ordem.Uid = Guid.Parse("11111111-2222-3333-4444-555555555555");

            var emails = ordem.GeraSolicitacoesDeAprovacao(new[] { 1, 2 });

            // One e-mail per user id, each with a single recipient, in the order the ids were
            // given.
            Assert.Equal(new[] { "u1@fazenda.com.br", "u2@fazenda.com.br" }, emails.SelectMany(e => e.Destinatarios));
            // The template's [Número da OC] becomes the order Id, 5; the host and sender come from
            // e-mail account 3.
            Assert.All(emails, e => Assert.Equal(new object[] { "Aprovar OC 5", "127.0.0.1", "compras@fazenda.com.br" }, new object[] { e.Assunto, e.Host, e.Remetente }));
            // The link joins URL_BASE, a fixed path, DatabaseName, the order Uid and the
            // recipient's user id (2 for the second e-mail). [Número do Pedido] becomes P-77, and
            // the template's newline becomes <br/>.
            Assert.Contains("Pedido P-77<br/><a href=https://erp.local/Documentos/OrdensDeCompras/FormularioDeAprovacao/fazenda/11111111-2222-3333-4444-555555555555/2>", emails[1].Texto);

            Assert.Equal("Usuário(s) de destino não encontrado(s)!", Assert.Throws<Exception>(() => ordem.GeraSolicitacoesDeAprovacao(new[] { 1, 100 })).Message);
            repositorio.ParametrosDeSistema.ValorDeParametro("URL_BASE").Returns("");
            Assert.Equal("Url base não parametrizada!", Assert.Throws<Exception>(() => ordem.GeraSolicitacoesDeAprovacao(new[] { 1 })).Message);
            repositorio.ModelosDeEmails.Consulta(default, default).ReturnsForAnyArgs((ModeloDeEmailBO)null);
            Assert.Equal("Modelo de e-mail de solicitação não encontrado!", Assert.Throws<Exception>(() => ordem.GeraSolicitacoesDeAprovacao(new[] { 1 })).Message);
            repositorio.ParametrosDeSistema.ValorDeParametroAsBool("VERIFICAR_PARCELAS_VENCIDAS_ORDEM_DE_COMPRA").Returns(true);
            ordem.Parcelas[0].DataVencimento = DateTime.Today.AddDays(-1);
            // Earlier faults are left in place each time, so the messages show the check order:
            // overdue parcels come before the missing template, and the missing template before
            // the empty URL_BASE.
            Assert.Equal("A ordem possui 1 parcela(s) vencida(s)!", Assert.Throws<Exception>(() => ordem.GeraSolicitacoesDeAprovacao(new[] { 1 })).Message);
        }

        [Fact]
        public void AprovaVerificandoSituacaoParcelasEAlcada()
        {
            var repositorio = Substitute.For<IRepositorio>();
            var ordem = Ordem(repositorio);
            // The net value of 500 is what the approver's alçada is compared against.
            ordem.ValorLiquidoEmMoedaCorrente = 500;
            var aprovador = new UsuarioBO { Id = 4, Nome = "Rita", ValorAlcadaCompras = 400 };

            repositorio.ParametrosDeSistema.ValorDeParametroAsBool("UTILIZAR_ALCADA_ORDENS_DE_COMPRAS").Returns(true);
            Assert.Equal("Alçada insuficiente!", Assert.Throws<Exception>(() => ordem.Aprova(aprovador)).Message);
            repositorio.ParametrosDeSistema.ValorDeParametroAsBool("VERIFICAR_PARCELAS_VENCIDAS_ORDEM_DE_COMPRA").Returns(true);
            ordem.Parcelas[1].DataVencimento = DateTime.Today.AddDays(-3);
            // Both the alçada and the overdue parcel now fail, and the parcel message wins, so
            // parcels are checked first; the message includes the order id.
            Assert.Equal("A ordem 5 possui 1 parcela(s) vencida(s)!", Assert.Throws<Exception>(() => ordem.Aprova(aprovador)).Message);
            // A due date of today does not count as overdue, and an alçada equal to the net value,
            // 500, is enough.
            ordem.Parcelas[1].DataVencimento = DateTime.Today;
            aprovador.ValorAlcadaCompras = 500;

            var evento = ordem.Aprova(aprovador);

            Assert.True(ordem.IsAprovada);
            // The event's Classe names the event type, IdOrigem holds the order id and IdUsuario
            // the approver; Dados is JSON of OrdemDeCompraAprovada.
            Assert.Equal(new object[] { "OrdemDeCompraAprovada", 5, 4 }, new object[] { evento.Classe, evento.IdOrigem, evento.IdUsuario });
            var dados = JsonConvert.DeserializeObject<OrdemDeCompraAprovada>(evento.Dados);
            Assert.Equal(new object[] { 5, "Rita" }, new object[] { dados.IdOrdem, dados.NomeDoAprovador });
            Assert.Equal("A ordem 5 já foi aprovada!", Assert.Throws<Exception>(() => ordem.Aprova(aprovador)).Message);
        }

        [Fact]
        public void CancelaExigePermissaoParaOrdemAprovadaETiraAsOrigens()
        {
            var repositorio = Substitute.For<IRepositorio>();
            repositorio.Usuarios.ConsultaUsuarioDaSessao().Returns(new UsuarioBO { IdPerfil = 8 });
            var ordem = Ordem(repositorio);
            // The substitute returns false for unconfigured bool parameters, so the alçada and
            // parcel checks stay off and a blank user can approve.
            ordem.Aprova(new UsuarioBO());

            // Cancelling an approved order needs a permission record for the session user's
            // profile 8 and functionality 1; the substitute returns null until one is configured.
            Assert.Equal("Sem permissão para cancelar ordens já aprovadas!", Assert.Throws<Exception>(() => ordem.Cancela()).Message);
            repositorio.PermissoesPorFuncionalidade.ConsultaPermissao(8, 1).Returns(new PermissaoPorFuncionalidadeBO());
            ordem.Cancela();

            Assert.True(ordem.IsCancelada);
            // Cancelling removes the requisition origins from the items.
            Assert.Empty(ordem.Itens[0].Origens);
            Assert.Equal("Ordem já cancelada!", Assert.Throws<Exception>(() => ordem.Cancela()).Message);
            Assert.Equal("A ordem 5 está cancelada!", Assert.Throws<Exception>(() => ordem.Aprova(new UsuarioBO())).Message);
        }

        [Fact]
        public void ValidaOEmpenhoDaOrdem()
        {
            var repositorio = Substitute.For<IRepositorio>();
            var empenho = new EmpenhoBO { DataInicioVigencia = new DateTime(2026, 1, 1), DataTerminoVigencia = new DateTime(2026, 12, 31), SaldoPecas = 10, SaldoServicos = 10 };
            repositorio.Empenhos.ConsultaEmpenho(12).Returns(empenho);
            var ordem = Ordem(repositorio);
            string erro() => Assert.Throws<Exception>(() => ordem.ValidaEmpenho()).Message;

            Assert.Equal("Número da nota de empenho não informado!", erro());
            ordem.IdEmpenho = 12;
            // The order date of 10 April 2026 lies within the 2026 vigência and both balances are
            // 10, so this call passes.
            ordem.ValidaEmpenho();
            empenho.SaldoServicos = 0;
            Assert.Equal("Saldo do empenho insuficiente para compras de serviços!", erro());
            empenho.SaldoPecas = 0;
            // Zeroing services alone gives the services message; zeroing parts as well gives the
            // parts message, so parts are checked before services.
            Assert.Equal("Saldo do empenho insuficiente para compras de peças!", erro());
            ordem.DataDeElaboracao = new DateTime(2027, 1, 1);
            // With both balances zero, the vigência message wins, so the date is checked before
            // either balance.
            Assert.Equal("Ordem fora do período de vigência do empenho!", erro());
        }

        [Fact]
        public async Task ReportaAprovacaoEnviaOEmailAQuemPediu()
        {
            // Port 0 makes the OS pick a free port, which is then read back from LocalEndpoint and
            // passed to the e-mail account.
            var servidor = new TcpListener(IPAddress.Loopback, 0);
            servidor.Start();
            // The receive task starts before ReportaAprovacao, so something is accepting and
            // answering when the client connects.
            var recebido = RecebeUmEmail(servidor);
            var repositorio = RepositorioDeAprovacao(((IPEndPoint)servidor.LocalEndpoint).Port);
            // Only the user of the SOLICITAÇÃO DE APROVAÇÃO transaction, ana, is expected as
            // recipient; rui's ALTERAÇÃO is not used.
            repositorio.TransacoesRealizadas.ListaTransacoes("ORDENS DE COMPRAS", 5).Returns(new List<TransacaoRealizadaBO>
            {
                new TransacaoRealizadaBO { Id = 1, Transacao = "SOLICITAÇÃO DE APROVAÇÃO", NomeDoUsuario = "ana" },
                new TransacaoRealizadaBO { Id = 2, Transacao = "ALTERAÇÃO", NomeDoUsuario = "rui" },
            });
            repositorio.Usuarios.Consulta("ana").Returns(new UsuarioBO { Email = "ana@fazenda.com.br" });
            // The supplier name for id 7 goes into the body next to the approver's name.
            repositorio.ClientesFornecedores.Consulta(7).Returns(new ClienteFornecedorBO { Nome = "Casa do Trator" });
            var ordem = Ordem(repositorio);

            ordem.ReportaAprovacao("Rita");

            // WhenAny with a 20-second delay bounds the wait, so a missing e-mail fails the test
            // instead of hanging it.
            Assert.Same(recebido, await Task.WhenAny(recebido, Task.Delay(TimeSpan.FromSeconds(20))));
            servidor.Stop();
            var conversa = await recebido;
            Assert.Contains("RCPT TO:<ana@fazenda.com.br>", conversa);
            Assert.Contains("Subject: Ordem de compra 5 aprovada", conversa);
            // Removing "=\r\n" undoes quoted-printable soft line breaks, so the body can be
            // matched even when the encoder wrapped it.
            Assert.Contains("Fornecedor: Casa do Trator<br/>Aprovador: Rita", conversa.Replace("=\r\n", ""));
        }

        // Um servidor SMTP mínimo que recebe um e-mail e devolve a conversa.
        static Task<string> RecebeUmEmail(TcpListener servidor) => Task.Run(() =>
        {
            // Accepts one connection. Reader and writer share its stream in ASCII with CRLF line
            // ends, and AutoFlush sends each reply at once.
            using (var cliente = servidor.AcceptTcpClient())
            using (var leitor = new StreamReader(cliente.GetStream(), Encoding.ASCII))
            using (var escritor = new StreamWriter(cliente.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
            {
                var conversa = new StringBuilder();
                // The 220 greeting has to come first, because the client waits for it before
                // sending any command.
                escritor.WriteLine("220 localhost");
                string linha;
                while ((linha = leitor.ReadLine()) != null)
                {
                    conversa.AppendLine(linha);
                    // After DATA, the message lines are collected until the lone "." that ends the
                    // message, and only then is 250 sent.
                    if (linha.StartsWith("DATA"))
                    {
                        escritor.WriteLine("354 fim com <CRLF>.<CRLF>");
                        while ((linha = leitor.ReadLine()) != ".") conversa.Append(linha).Append("\r\n");
                        escritor.WriteLine("250 ok");
                    }
                    else if (linha.StartsWith("QUIT"))
                    {
                        escritor.WriteLine("221 tchau");
                        // QUIT ends the exchange; the transcript holds every command and message
                        // line received.
                        break;
                    }
                    else escritor.WriteLine("250 ok");
                }
                return conversa.ToString();
            }
        });
    }
}
