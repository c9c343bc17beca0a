/*
 * Tests the financial domain in three groups. ClienteFornecedorBO copies a DTO with categories and
 * bank accounts, refuses duplicate documents and lists SPED participant changes.
 * PagamentoDeTitulosDTO splits payments into installments, updates paid titles, and validates
 * accounting classifications and the payee email. RecebimentoDeTitulosDTO computes totals,
 * validates, and survives DataContract serialization. Validation failures arrive as one Exception
 * whose message joins every problem with Environment.NewLine. Contas is a shared three-account
 * chart whose grade and flags drive the classification rules, and Clifor and Recebimento return
 * fresh inputs so each test can mutate its own copy.
 */
using DataTransfer.DTO;
using Domain.dto;
using Domain.entity;
using Domain.Financeiro;
using Domain.interfaces;
using Infra.Type;
using NSubstitute;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Xunit;

namespace Domain.Tests
{
    public class FinanceiroTests
    {
        /// <summary>
        /// Splits a joined validation message back into its lines, dropping the empty entry left by
        /// a trailing newline.
        /// </summary>
        static string[] Linhas(Exception erro) => erro.Message.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// A legal entity with one category (3) and one bank account whose agency and account
        /// numbers end in a check digit after the hyphen.
        /// </summary>
        static ClienteFornecedorDTO Clifor() => new ClienteFornecedorDTO
        {
            Juridica = true, Cnpj = "12345678000190", Nome = "Agro Ltda", IdMunicipio = 4, Logradouro = "Rua A", Email = "a@b.com", IsFornecedor = true,
            IdsCategorias = new List<int> { 3 },
            ContasCorrentes = new List<ClienteFornecedorDTO.ContaCorrente> { new ClienteFornecedorDTO.ContaCorrente { IdBanco = 1, CodigoDaAgencia = "1234-5", NumeroDaConta = "9876-0", NomeDoFavorecido = "Agro" } }
        };

        [Fact]
        public void ClienteFornecedorAtualizaComCategoriasEContas()
        {
            var repositorio = Substitute.For<IRepositorio>();
            var clifor = new ClienteFornecedorBO { Id = 8, Repositorio = repositorio };

            clifor.Atualiza(Clifor());

            // The CNPJ is formatted with dots, slash and hyphen, and its first eight digits form
            // the root.
            Assert.Equal(new object[] { "Agro Ltda", "12345678000190", "12.345.678/0001-90", "12345678", 4, "a@b.com", true },
                new object[] { clifor.Nome, clifor.Cnpj, clifor.CpfCnpjFormatado, clifor.RaizDoCnpj, clifor.IdMunicipio, clifor.Email, clifor.IsFornecedor });
            var categoria = Assert.Single(clifor.Categorias);
            Assert.Equal(new[] { 3, 8 }, new[] { categoria.IdCategoria, categoria.IdClienteFornecedor });
            var conta = Assert.Single(clifor.ContasCorrentes);
            // "1234-5" splits into agency 1234 and digit "5", and "9876-0" yields account 9876.
            Assert.Equal(new object[] { 1, 1234, "5", 9876 }, new object[] { conta.IdBanco, conta.CodigoAgenciaSemDigitoVerificador, conta.DigitoVerificadorDaAgencia, conta.NumeroContaSemDigitoVerificador });

            // Changing Id and Repositorio on the owner propagates to the attached account and
            // category.
            var outro = Substitute.For<IRepositorio>();
            clifor.Id = 9;
            clifor.Repositorio = outro;
            Assert.Equal(9, conta.IdClienteFornecedor);
            Assert.Same(outro, categoria.Repositorio);

            // Once removed, the account no longer follows the owner, so setting Id 10 leaves it at
            // 9.
            clifor.RemoveContaCorrente(conta);
            clifor.RemoveCategorias(clifor.Categorias.ToList());
            clifor.Id = 10;
            Assert.Equal(9, conta.IdClienteFornecedor);
            Assert.Empty(clifor.Categorias);
        }

        [Fact]
        public void ClienteFornecedorRecusaCnpjOuCpfJaCadastrado()
        {
            var repositorio = Substitute.For<IRepositorio>();
            // The lookup returns a different record (Id 99) than this unsaved one, so the CNPJ
            // counts as taken.
            repositorio.ClientesFornecedores.ConsultaPeloCnpj("12345678000190").Returns(new ClienteFornecedorBO { Id = 99 });
            var clifor = new ClienteFornecedorBO { Repositorio = repositorio };
            Assert.Equal("Cnpj já cadastrado!", Assert.Throws<Exception>(() => clifor.Atualiza(Clifor())).Message);

            // The stored inscrição "12.345" matches the typed "12345". A repeated CPF is accepted
            // once the inscrição differs, as the "999" case shows.
            repositorio.ClientesFornecedores.ListaClientesFornecedoresPeloCpf("11122233344").Returns(new List<ClienteFornecedorBO> { new ClienteFornecedorBO { Id = 99, InscricaoEstadual = "12.345" } });
            var pessoa = new ClienteFornecedorDTO { Cpf = "11122233344", InscricaoEstadual = "12345", IdsCategorias = new List<int>(), ContasCorrentes = new List<ClienteFornecedorDTO.ContaCorrente>() };
            Assert.Equal("Cpf e inscrição estadual já cadastrados!", Assert.Throws<Exception>(() => clifor.Atualiza(pessoa)).Message);

            pessoa.InscricaoEstadual = "999";
            clifor.Atualiza(pessoa);
            Assert.Equal("111.222.333-44", clifor.CpfCnpjFormatado);
        }

        [Fact]
        public void DetectaAsAlteracoesDoParticipanteNoSped()
        {
            var repositorio = Substitute.For<IRepositorio>();
            // Only municipality 4 is stubbed, and its IBGE code is what a municipality change
            // reports as previous content.
            repositorio.Municipios.ConsultaMunicipio(4).Returns(new MunicipioBO { CodigoIBGE = "4106902" });
            var clifor = new ClienteFornecedorBO { Id = 8, Repositorio = repositorio };
            clifor.Atualiza(Clifor());

            Assert.Empty(clifor.DetectaAlteracoesSped(Clifor()));

            var alterado = Clifor();
            alterado.Nome = "Agro SA";
            alterado.IdMunicipio = 5;
            var alteracoes = clifor.DetectaAlteracoesSped(alterado);
            // Each change carries the SPED field number and the previous content: field 03 holds
            // the old name and field 08 the old IBGE code.
            Assert.Equal(new[] { "03:Agro Ltda", "08:4106902" }, alteracoes.Select(a => a.NumeroDoCampo + ":" + a.ConteudoAnterior));
            // Every change is stamped with the participant Id and today's date.
            Assert.All(alteracoes, a => Assert.Equal(new object[] { 8, DateTime.Today }, new object[] { a.IdClienteFornecedor, a.DataAlteracao }));
        }

        static PagamentoDeTitulosDTO.Pagamento Pagamento(int idTitulo, decimal principal, decimal juros)
            => new PagamentoDeTitulosDTO.Pagamento { IdContaAPagar = idTitulo, ValorPrincipal = principal, ValorDosJuros = juros };

        [Fact]
        public void PagamentoDivideEmParcelasComADiferencaNaUltima()
        {
            var pagamento = new PagamentoDeTitulosDTO
            {
                Pagamentos = new List<PagamentoDeTitulosDTO.Pagamento> { Pagamento(1, 100, 10), Pagamento(2, 50, 0) },
                Parcelamento = new ParcelamentoDTO
                {
                    NumeroDeParcelas = 3, ValorTotal = 90,
                    Parcelas = new List<ParcelamentoDTO.Parcela> { new ParcelamentoDTO.Parcela { Numero = 1, Valor = 30 }, new ParcelamentoDTO.Parcela { Numero = 2, Valor = 30 }, new ParcelamentoDTO.Parcela { Numero = 3, Valor = 30 } }
                }
            };

            pagamento.DivideEmParcelas();

            var parcelas = pagamento.Pagamentos[0].Parcelas;
            // Each payment is split into thirds rounded to cents, with the remainder on the last:
            // 100 gives 33.33, 33.33, 33.34 and interest 10 gives 3.33, 3.33, 3.34.
            Assert.Equal(new[] { 33.33m, 33.33m, 33.34m }, parcelas.Select(p => p.ValorPrincipal));
            Assert.Equal(new[] { 3.33m, 3.33m, 3.34m }, parcelas.Select(p => p.ValorDosJuros));
            Assert.Equal(new[] { "1/3", "2/3", "3/3" }, parcelas.Select(p => p.NumeroParcela));
            // Installment 2 collects that part of every payment: 33.33 from title 1 and 50/3 ≈
            // 16.67 from title 2.
            Assert.Equal(new[] { 33.33m, 16.67m }, pagamento.PagamentosDaParcela(2).Select(p => p.ValorPrincipal));
        }

        [Fact]
        public void PagamentoAtualizaOsTitulosPagos()
        {
            var titulo = new ContaAPagar { Id = 1, ValorPrincipal = 100 };
            var pagamento = new PagamentoDeTitulosDTO
            {
                DataDePagamento = new DateTime(2026, 3, 10),
                TitulosPagos = new List<ContaAPagar> { titulo },
                Pagamentos = new List<PagamentoDeTitulosDTO.Pagamento> { Pagamento(1, 100, 5) }
            };

            pagamento.AtualizaTitulos();

            // Principal 100 plus interest 5 gives 105 for both Valor and ValorPago, and the
            // payment date becomes DataDoUltimoPagamento.
            Assert.Equal(new object[] { 5m, 105m, 105m, 100m, new DateTime(2026, 3, 10) },
                new object[] { titulo.ValorDosJurosPagos, titulo.Valor, titulo.ValorPago, titulo.ValorPrincipalPago, titulo.DataDoUltimoPagamento });

            pagamento.Pagamentos.Add(Pagamento(2, 1, 0));
            // A payment whose title is not in TitulosPagos aborts with the title id in the
            // message.
            Assert.Equal("Título 2 não encontrado!", Assert.Throws<Exception>(() => pagamento.AtualizaTitulos()).Message);
        }

        /// <summary>
        /// Account 1 (grade 4) is rejected as not analytic. Account 2 needs a business unit, and
        /// account 3 needs both a unit and a cost center.
        /// </summary>
        static readonly List<ContaContabilDTO> Contas = new List<ContaContabilDTO>
        {
            new ContaContabilDTO { Id = 1, Grau = 4 },
            new ContaContabilDTO { Id = 2, Grau = 5, ExigeUnidadeDeNegocios = true },
            new ContaContabilDTO { Id = 3, Grau = 5, ExigeUnidadeDeNegocios = true, ExigeCentroDeCustos = true },
        };

        [Fact]
        public void ClassificacaoContabilDoPagamentoValidaAContaEOsRateios()
        {
            var classificacao = new PagamentoDeTitulosDTO.ClassificacaoContabil { Referencia = "juros" };
            // A missing account, an unknown account (9) and a non-analytic account each raise a
            // single message.
            Assert.Equal("Conta para juros não informada!", Assert.Throws<Exception>(() => classificacao.Valida(Contas)).Message);
            classificacao.IdConta = 9;
            Assert.Equal("A conta informada para juros não consta no cadastro!", Assert.Throws<Exception>(() => classificacao.Valida(Contas)).Message);
            classificacao.IdConta = 1;
            Assert.Equal("A conta informada para juros não é analítica!", Assert.Throws<Exception>(() => classificacao.Valida(Contas)).Message);
            classificacao.IdConta = 2;
            classificacao.IdCentroDeCusto = 7;
            // With account 2, the missing unit and the unneeded cost center are reported together.
            Assert.Equal(new[] { "Unidade de negócio para juros não informada!", "Centro de custos desnecessário para juros!" }, Linhas(Assert.Throws<Exception>(() => classificacao.Valida(Contas))));
            classificacao.IdConta = 3;
            classificacao.IdUnidadeDeNegocio = 1;
            classificacao.Valida(Contas);
            // IdsCentrosDeCustos gathers the cost center set on the interest classification.
            Assert.Equal(new[] { 7 }, new PagamentoDeTitulosDTO { ClassificacaoJuros = classificacao }.IdsCentrosDeCustos);
        }

        [Fact]
        public void FavorecidoPrecisaDeEmailValido()
        {
            var favorecido = new PagamentoDeTitulosDTO.Favorecido { Nome = "José" };
            // A missing email and one whose domain lacks a dot are each rejected, with the payee
            // name in the message.
            Assert.Equal(new[] { "Email do favorecido José não informado!" }, Linhas(Assert.Throws<Exception>(() => favorecido.Valida())));
            favorecido.Email = "jose@fazenda";
            Assert.Equal(new[] { "Email do favorecido José inválido!" }, Linhas(Assert.Throws<Exception>(() => favorecido.Valida())));
            favorecido.Email = "jose@fazenda.com.br";
            favorecido.Valida();
        }

        /// <summary>
        /// Title 1 has 100 to receive, paid in two parts: 60 with 2 interest and 1 discount, and 40
        /// with a 3 fine. Each charge is classified to an account whose requirements in Contas are
        /// met.
        /// </summary>
        static RecebimentoDeTitulosDTO Recebimento() => new RecebimentoDeTitulosDTO
        {
            DataDeRecebimento = new DateTime(2026, 2, 1),
            IdContaFavorecida = 1,
            TitulosRecebidos = new List<ContaAReceber> { new ContaAReceber { Id = 1, DataEmissao = new DateTime(2026, 1, 1), ValorPrincipalAReceber = 100 } },
            Recebimentos = new ExtendedBindingList<RecebimentoDeTitulo>
            {
                new RecebimentoDeTitulo { IdContaAReceber = 1, ValorPrincipal = 60, ValorDosJuros = 2, ValorDosDescontos = 1 },
                new RecebimentoDeTitulo { IdContaAReceber = 1, ValorPrincipal = 40, ValorDaMulta = 3 },
            },
            ClassificacaoDesconto = new RecebimentoDeTitulosDTO.ClassificacaoContabil { Referencia = "descontos", IdConta = 2, IdUnidadeDeNegocio = 1 },
            ClassificacaoMulta = new RecebimentoDeTitulosDTO.ClassificacaoContabil { Referencia = "multa", IdConta = 3, IdUnidadeDeNegocio = 1, IdCentroDeCusto = 4 },
            ClassificacaoJuros = new RecebimentoDeTitulosDTO.ClassificacaoContabil { Referencia = "juros", IdConta = 2, IdUnidadeDeNegocio = 1 },
        };

        [Fact]
        public void RecebimentoCalculaOsTotais()
        {
            var recebimento = Recebimento();
            recebimento.CalculaTotais();
            // Principal 60+40=100, and the amount received is 100 − 1 discount + 3 fine + 2
            // interest = 104.
            Assert.Equal(new[] { 100m, 1m, 3m, 2m, 104m },
                new[] { recebimento.ValorPrincipal, recebimento.ValorDosDescontos, recebimento.ValorDaMulta, recebimento.ValorDosJuros, recebimento.ValorParaRecebimento });
            recebimento.Valida(Contas);
        }

        [Fact]
        public void RecebimentoFazIdaEVoltaComoDataContract()
        {
            var serializador = new DataContractSerializer(typeof(RecebimentoDeTitulosDTO));
            var dados = new MemoryStream();
            serializador.WriteObject(dados, Recebimento());
            // The stream is rewound to 0 so ReadObject starts at the written data.
            dados.Position = 0;

            var recebimento = (RecebimentoDeTitulosDTO)serializador.ReadObject(dados);

            // Scalars, the receipt list and the nested classification all survive the round trip.
            Assert.Equal(new object[] { 1, 2, 62m, 4, "multa" }, new object[] { recebimento.IdContaFavorecida, recebimento.Recebimentos.Count, recebimento.Recebimentos[0].ValorPrincipal + recebimento.Recebimentos[0].ValorDosJuros,
                recebimento.ClassificacaoMulta.IdCentroDeCusto, recebimento.ClassificacaoMulta.Referencia });
        }

        [Fact]
        public void RecebimentoValidaJuntandoAsMensagens()
        {
            var recebimento = Recebimento();
            recebimento.DataDeRecebimento = new DateTime(2025, 12, 31);
            recebimento.Recebimentos[0].ValorPrincipal = 120;
            recebimento.Recebimentos[1].ValorDosDescontos = 50;
            recebimento.IdContaFavorecida = 0;
            recebimento.ValorDaMovimentacaoFinanceira = 50;
            recebimento.CalculaTotais();
            recebimento.ClassificacaoMulta.IdCentroDeCusto = null;
            recebimento.ClassificacaoJuros.IdConta = 0;

            // Each mutation yields one message, in this order: receipt before issue date; second
            // part 40 − 50 + 3 below zero; principal 120+40=160 over 100; no favored account;
            // movement 50 against total 160 − 51 + 3 + 2 = 114; multa account 3 without a cost
            // center; and juros without an account.
            Assert.Equal(new[] { "Data de recebimento inferior à data de emissão!", "Recebimento(s) com valor negativo!", "Valor principal superior ao saldo a receber!",
                "Conta favorecida não informada!", "Valor da baixa não corresponde ao valor do lançamento financeiro!", "Centro de custos para multa não informado!", "Conta para juros não informada!" },
                Linhas(Assert.Throws<Exception>(() => recebimento.Valida(Contas))));
        }
    }
}
