/*
 * Builds the in-memory model of a bank payment remittance file from a payment authorization and
 * the paying company's current account. CriaRemessa validates the bank and the authorization, then
 * fills the file header. It asks the two private builders for up to two deposit lots and up to two
 * boleto lots, numbering them in sequence through one shared counter. Each builder returns a lot
 * with its own trailer. CriaRemessa adds up those record counts and amounts into the file trailer
 * and checks the total against the authorized value.
 */
using System.Linq;
using Constants;
using Constants.VO;
using DataTransfer.DTO;
using Domain.Financeiro;
using Infra.TypeExtension;
using System;
using System.Collections.Generic;

namespace Domain.Financeiro {
    public class RemessaDePagamentosFactory {
        /// <summary>
        /// Set on each CriaRemessa call, so an instance keeps the last bank it resolved. The lot
        /// builders take the bank as a parameter, which hides this field inside them.
        /// </summary>
        BancoVO banco;
        /// <summary>
        /// Throws a plain Exception with a user-facing message on the first failed check. The
        /// checks run in this order: unsupported bank, no items, items with an incompatible
        /// charging form, missing head-office address, and, for Banco do Brasil, a missing
        /// agreement code. The total mismatch is checked only after all lots are built.
        /// </summary>
        public RemessaDePagamentosDTO CriaRemessa(ContaCorrenteBO contaCorrente, AutorizacaoDePagamentoBO autorizacao) {
            // A null result from Bancos.Banco is treated as a bank without remittance support.
            banco = Constants.Constants.Bancos.Banco(contaCorrente.Banco.Codigo);
            if (banco == null)
                throw new Exception("Ainda não há suporte a geração de arquivos de pagamentos para o banco " + contaCorrente.Banco.Nome + "!");
            
            if (!autorizacao.Itens.Any())
                throw new Exception("Não há títulos para compor a remessa!");

            // Every item has to be a deposit or a boleto. With 5 items, 2 deposits and 2 boletos,
            // 5 - 4 = 1 > 0, so the remittance is refused.
            var total = autorizacao.Itens.Count;
            var emPagamentoEletronico = autorizacao.DepositosEmContaCorrente.Count + autorizacao.TitulosEmCobranca.Count;
            if (total - emPagamentoEletronico > 0)
                throw new Exception("A autorização possui títulos com forma de cobrança incompatível com remessa bancária!\nOs tipos compatíveis são Boleto e Depósito.");

            // Checked here because both lot builders read the address's street, number,
            // complement, city, CEP and state without a null check of their own.
            if (contaCorrente.Empresa.EnderecoDaSede == null)
                throw new Exception("Endereço da sede da empresa pagadora não cadastrado!");

            // Compares BancoVO instances taken from Constants.Constants.Bancos. Only Banco do
            // Brasil requires the agreement code.
            if (banco == Constants.Constants.Bancos.BancoDoBrasil)
                if (string.IsNullOrEmpty(contaCorrente.CodigoDoConvenioDePagamentos))
                    throw new Exception("Código do convênio não informado no cadastro da conta corrente!");

            // The file header splits CodigoAgencia and Numero with RemoveRight(1) and Right(1)
            // into number and check-digit fields, while the lot headers use the account's
            // ready-made SemDigitoVerificador and DigitoVerificador properties. NumeroDoArquivo is
            // the account's counter plus one, and the counter itself is left unchanged here.
            // TipoDeInscricaoDaEmpresa is 2 for a legal entity and 1 otherwise.
            var dto = new RemessaDePagamentosDTO() {
                Cabecalho = new RemessaDePagamentosDTO.CabecalhoDeArquivo() {
                    CodigoDoBanco = contaCorrente.Banco.Codigo.ToInt(),
                    VersaoDoLayout = banco.VersaoDoLayoutDoArquivoDePagamentos,
                    TipoDeInscricaoDaEmpresa = contaCorrente.Empresa.IsJuridica ? 2 : 1,
                    InscricaoDaEmpresa = contaCorrente.Empresa.CnpjCpf.RemoveNonNumericChars(),
                    CodigoDoConvenio = contaCorrente.CodigoDoConvenioDePagamentos,
                    CodigoDaAgencia = contaCorrente.CodigoAgencia.RemoveRight(1).ToInt(),
                    DigitoVerificadorDaAgencia = contaCorrente.CodigoAgencia.Right(1),
                    NumeroDaContaCorrente = contaCorrente.Numero.RemoveRight(1).ToLong(),
                    DigitoVerificadorDaConta = contaCorrente.Numero.Right(1),
                    NomeDaEmpresa = contaCorrente.Empresa.RazaoSocial.Truncate(30),
                    NomeDoBanco = contaCorrente.Banco.Nome.Truncate(30),
                    CodigoRemessaRetorno = 1,
                    DataEHoraDaGeracao = DateTime.Now,
                    NumeroDoArquivo = contaCorrente.NumeroDoArquivoDePagamentos + 1,
                    DensidadeDeGravacao = 0
                },
                LotesDeDepositos = new List<RemessaDePagamentosDTO.LoteDeDepositos>(),
                LotesDeTitulos = new List<RemessaDePagamentosDTO.LoteDeTitulos>()
            };

            // Shared lot counter, pre-incremented per lot, so lots are numbered from 1 in a fixed
            // order: own-bank deposits, other-bank deposits, own-bank boletos, other-bank boletos,
            // skipping empty groups. For example, other-bank deposits plus both boleto groups give
            // lots 1, 2 and 3.
            var codigoDoLote = 0;
            // Each deposit subset becomes its own lot with a different payment form code taken
            // from FormaDePagamentoItauVO. The builder later uses that code to pick the clearing
            // code.
            if (autorizacao.DepositosEmContaCorrente.Any()) {
                if (autorizacao.DepositosEmContaCorrenteDoProprioBanco.Any())
                    dto.LotesDeDepositos.Add(criaLoteDeDepositosEmContaCorrente(++codigoDoLote, FormaDePagamentoItauVO.CreditoEmContaCorrenteProprioBanco.Codigo, autorizacao.DataDeReferencia, contaCorrente, banco, autorizacao.DepositosEmContaCorrenteDoProprioBanco));
                if (autorizacao.DepositosEmContaCorrenteDeOutrosBancos.Any())
                    dto.LotesDeDepositos.Add(criaLoteDeDepositosEmContaCorrente(++codigoDoLote, FormaDePagamentoItauVO.TedOutroTitular.Codigo, autorizacao.DataDeReferencia, contaCorrente, banco, autorizacao.DepositosEmContaCorrenteDeOutrosBancos));
            }

            // Boletos are split the same way into own-bank and other-bank lots, continuing the
            // numbering after the deposit lots.
            if (autorizacao.TitulosEmCobranca.Any()) {
                if (autorizacao.TitulosEmCobrancaNoProprioBanco.Any())
                    dto.LotesDeTitulos.Add(criaLoteDeTitulosEmCobranca(++codigoDoLote, FormaDePagamentoItauVO.TitulosProprioBanco.Codigo, autorizacao.DataDeReferencia, contaCorrente, banco, autorizacao.TitulosEmCobrancaNoProprioBanco));
                if (autorizacao.TitulosEmCobrancaEmOutrosBancos.Any())
                    dto.LotesDeTitulos.Add(criaLoteDeTitulosEmCobranca(++codigoDoLote, FormaDePagamentoItauVO.TitulosOutrosBancos.Codigo, autorizacao.DataDeReferencia, contaCorrente, banco, autorizacao.TitulosEmCobrancaEmOutrosBancos));
            }

            // QuantidadeDeRegistros adds each lot trailer's count, which already includes that
            // lot's header and trailer, plus 2 for the file's own header and trailer. For example,
            // a deposit lot of 6 and a boleto lot of 5 give 6 + 5 + 2 = 13.
            dto.Rodape = new RemessaDePagamentosDTO.RodapeDeArquivo() {
                CodigoDoBanco = contaCorrente.Banco.Codigo.ToInt(),
                CodigoDoLote = 9999,
                TipoDeRegistro = 9,
                QuantidadeDeLotes = dto.LotesDeDepositos.Count + dto.LotesDeTitulos.Count,
                // Header e Trailler contam como 2 registros:
                QuantidadeDeRegistros = dto.LotesDeDepositos.Sum(l => l.Rodape.QuantidadeDeRegistros) + dto.LotesDeTitulos.Sum(l => l.Rodape.QuantidadeDeRegistros) + 2,
                QuantidadeDeContasParaConciliacao = 0
            };

            // Each lot trailer's value is the sum of its own lines' ValorDoPagamento, so this is
            // the sum over every payment line.
            var totalRemessa = dto.LotesDeTitulos.Sum(l=>l.Rodape.ValorDosPagamentos) +
                               dto.LotesDeDepositos.Sum(l => l.Rodape.ValorDosPagamentos);

            // Exact decimal comparison with the authorization, so any difference aborts the
            // remittance. The message shows both values in the #,##0.00 pattern under the current
            // culture.
            if (totalRemessa != autorizacao.ValorAutorizado) {
                var mensagem = new System.Text.StringBuilder();
                mensagem.AppendLine("O valor da remessa não confere com o valor autorizado!");
                mensagem.AppendLine();
                mensagem.AppendLine(String.Format("Valor da remessa: R$ {0:#,##0.00}", totalRemessa));
                mensagem.AppendLine(String.Format("Valor autorizado: R$ {0:#,##0.00}", autorizacao.ValorAutorizado));
                throw new Exception(mensagem.ToString());
            }

            return dto;
        }

        /// <summary>
        /// Builds one deposit lot: a header with the paying company and its head-office address,
        /// then one A/B segment pair per creditor, then the lot trailer. TipoDePagamento is 98 for
        /// Banco do Brasil and 20 otherwise.
        /// </summary>
        RemessaDePagamentosDTO.LoteDeDepositos criaLoteDeDepositosEmContaCorrente(
            int codigoDoLote,
            int formaDePagamento,
            DateTime dataDePagamento,
            ContaCorrenteBO contaCorrente, 
            BancoVO banco,
            IEnumerable<AutorizacaoDePagamentoBO.Item> itens
            ) {
            var dto = new RemessaDePagamentosDTO.LoteDeDepositos() {
                Cabecalho = new RemessaDePagamentosDTO.LoteDeDepositos.CabecalhoDeLote() {
                    CodigoDoBanco = contaCorrente.Banco.Codigo.ToInt(),
                    CodigoDoLote = codigoDoLote,
                    TipoDeRegistro = 1,
                    TipoDeOperacao = "C",
                    TipoDePagamento = banco.Codigo == Constants.Constants.Bancos.BancoDoBrasil.Codigo ? 98 : 20,
                    FormaDePagamento = formaDePagamento,
                    VersaoDoLayout = banco.VersaoDoLayoutDoLoteDePagamentos,
                    TipoDeInscricaoDaEmpresa = contaCorrente.Empresa.IsJuridica ? 2 : 1,
                    InscricaoDaEmpresa = contaCorrente.Empresa.CnpjCpf.RemoveNonNumericChars(),
                    CodigoDoConvenio = contaCorrente.CodigoDoConvenioDePagamentos,
                    CodigoDaAgencia = contaCorrente.CodigoAgenciaSemDigitoVerificador,
                    DigitoVerificadorDaAgencia = contaCorrente.DigitoVerificadorDaAgencia,
                    NumeroDaContaCorrente = contaCorrente.NumeroContaSemDigitoVerificador,
                    DigitoVerificadorDaConta = contaCorrente.DigitoVerificadorDaConta,
                    DigitoVerificadorDaAgenciaConta = contaCorrente.DigitoVerificadorDaAgenciaConta,
                    NomeDaEmpresa = contaCorrente.Empresa.RazaoSocial.Truncate(30),
                    FinalidadeDoLote = String.Empty,
                    Historico = String.Empty,
                    EnderecoDaEmpresa = contaCorrente.Empresa.EnderecoDaSede.Logradouro.Truncate(30),
                    NumeroDoLocal = contaCorrente.Empresa.EnderecoDaSede.Numero.ToInt(),
                    ComplementoDoEndereco = contaCorrente.Empresa.EnderecoDaSede.Complemento.Truncate(15),
                    NomeDaCidade = contaCorrente.Empresa.EnderecoDaSede.Municipio.Nome.Truncate(20),
                    Cep = contaCorrente.Empresa.EnderecoDaSede.Cep.ToInt(),
                    SiglaDoEstado = contaCorrente.Empresa.EnderecoDaSede.Municipio.Estado.Sigla
                }
            };
            // Groups items by supplier, so several bills for one supplier become a single credit
            // whose value is the sum of their ValorAutorizado. The lookup keeps suppliers in the
            // order they first appear.
            var pagamentosPorCredor = itens.ToLookup(i => i.ContaAPagar.IdFornecedor);
            dto.Depositos = new List<RemessaDePagamentosDTO.LoteDeDepositos.Deposito>();
            // Running record number within the lot, shared by the A and B segments.
            var totalDeRegistros = 0;
            foreach (var pagamentos in pagamentosPorCredor) {
                // Supplier data and the supplier's first registered account come from the group's
                // first item. A supplier with no account stops the whole remittance.
                var favorecido = pagamentos.First().ContaAPagar.Fornecedor;
                if (favorecido.ContasCorrentes == null || !favorecido.ContasCorrentes.Any())
                    throw new Exception("O fornecedor " + favorecido.Nome + " não possui conta corrente cadastrada!");
                var cc = favorecido.ContasCorrentes.First();
                // Segment A carries the credit: clearing code 0 for the own-bank credit form and
                // 18 otherwise, currency REA when the paying bank is Itaú and BRL otherwise.
                // Segment B holds the favored party's address, the group's earliest due date and
                // its summed principal, discounts, provisioned interest and fines. For Itaú, B
                // reuses A's number, so two creditors give records 1, 1, 2, 2 and totalDeRegistros
                // 2; other banks give 1 to 4.
                var deposito = new RemessaDePagamentosDTO.LoteDeDepositos.Deposito() {
                    SegmentoA = new RemessaDePagamentosDTO.LoteDeDepositos.DepositoSegmentoA() {
                        CodigoDoBanco = contaCorrente.Banco.Codigo.ToInt(),
                        CodigoDoLote = codigoDoLote,
                        TipoDeRegistro = 3,
                        NumeroDoRegistro = ++totalDeRegistros,
                        Segmento = "A",
                        TipoDeMovimento = 0,
                        CodigoDaInstrucao = 0,
                        CodigoDaCamaraCentralizadora = formaDePagamento == FormaDePagamentoItauVO.CreditoEmContaCorrenteProprioBanco.Codigo ? 0 : 18,
                        CodigoDoBancoFavorecido = cc.Banco.Codigo.ToInt(),
                        CodigoDaAgenciaFavorecida = cc.CodigoAgenciaSemDigitoVerificador,
                        DigitoVerificadorDaAgenciaFavorecida = cc.DigitoVerificadorDaAgencia,
                        NumeroDaContaFavorecida = cc.NumeroContaSemDigitoVerificador,
                        DigitoVerificadorDaContaFavorecida = cc.DigitoVerificadorDaConta,
                        DigitoVerificadorDaAgenciaContaFavorecida = cc.DigitoVerificadorDaAgenciaConta,
                        NomeDoFavorecido = favorecido.Nome,
                        NumeroDoDocumentoDoPagador = String.Format("{0}/{1}", pagamentos.First().IdAutorizacao, pagamentos.First().ContaAPagar.IdFornecedor),
                        DataDePagamento = dataDePagamento,
                        TipoDeMoeda = contaCorrente.Banco.Codigo == Constants.Constants.Bancos.Itau.Codigo ? "REA" : "BRL",
                        QuantidadeDeMoeda = 0,
                        ValorDoPagamento = pagamentos.Sum(i => i.ValorAutorizado),
                        CodigoDaFinalidade = 5, // CRÉDITO EM CONTA CORRENTE
                        AvisoAoFavorecido = 0
                    },
                    SegmentoB = new RemessaDePagamentosDTO.LoteDeDepositos.DepositoSegmentoB() {
                        CodigoDoBanco = contaCorrente.Banco.Codigo.ToInt(),
                        CodigoDoLote = codigoDoLote,
                        TipoDeRegistro = 3,
                        NumeroDoRegistro = banco == Constants.Constants.Bancos.Itau ? totalDeRegistros : ++totalDeRegistros, // Itaú: o segmento B não é gravado
                        Segmento = "B",
                        TipoDeInscricaoDoFavorecido = favorecido.Juridica ? 2 : 1,
                        InscricaoDoFavorecido = favorecido.CnpjCpf.RemoveNonNumericChars(),
                        EnderecoDoFavorecido = favorecido.Logradouro.Truncate(30),
                        NumeroDoLocal = favorecido.Numero.ToInt(),
                        ComplementoDoEndereco = favorecido.Complemento.Truncate(15),
                        Bairro = favorecido.Bairro.Truncate(15),
                        NomeDaCidade = favorecido.Municipio.Nome.Truncate(20),
                        Cep = favorecido.Cep.ToInt(),
                        SiglaDoEstado = favorecido.Municipio.Estado.Sigla,
                        Email = favorecido.EmailNotificacaoPagamentos,
                        DataDeVencimento = pagamentos.Min(i => i.ContaAPagar.DataVencimento),
                        ValorDoDocumento = pagamentos.Sum(i => i.ContaAPagar.ValorPrincipal),
                        ValorDoAbatimento = 0,
                        ValorDoDesconto = pagamentos.Sum(i => i.ContaAPagar.ValorDosDescontos),
                        ValorDaMora = pagamentos.Sum(i => i.ContaAPagar.ValorDosJurosProvisionados),
                        ValorDaMulta = pagamentos.Sum(i => i.ContaAPagar.ValorDaMulta),
                        CodigoDoDocumentoDoFavorecido = String.Empty,
                        AvisoAoFavorecido = 0
                    }
                };
                dto.Depositos.Add(deposito);
            }

            // Two creditors give 4 + 2 = 6 records, or 2 + 2 = 4 for Itaú. ValorDosPagamentos sums
            // segment A only, and CriaRemessa compares that figure to the authorized value.
            dto.Rodape = new RemessaDePagamentosDTO.LoteDeDepositos.RodapeDeLote() {
                CodigoDoBanco = contaCorrente.Banco.Codigo.ToInt(),
                CodigoDoLote = codigoDoLote,
                TipoDeRegistro = 5,
                QuantidadeDeRegistros = totalDeRegistros + 2, // Header e Trailler contam como 2 registros:
                ValorDosPagamentos = dto.Depositos.Sum(d=>d.SegmentoA.ValorDoPagamento)
            };
            return dto;
        }

        /// <summary>
        /// Builds one boleto lot with the same header layout as the deposit lot, then one J segment
        /// per item, not grouped by supplier, then the trailer.
        /// </summary>
        RemessaDePagamentosDTO.LoteDeTitulos criaLoteDeTitulosEmCobranca(
            int codigoDoLote, 
            int formaDePagamento,
            DateTime dataDePagamento,
            ContaCorrenteBO contaCorrente,
            BancoVO banco, 
            IEnumerable<AutorizacaoDePagamentoBO.Item> itens
            ) {
            var dto = new RemessaDePagamentosDTO.LoteDeTitulos() {
                Cabecalho = new RemessaDePagamentosDTO.LoteDeTitulos.CabecalhoDeLote() {
                    CodigoDoBanco = contaCorrente.Banco.Codigo.ToInt(),
                    CodigoDoLote = codigoDoLote,
                    TipoDeRegistro = 1,
                    TipoDeOperacao = "C",
                    TipoDePagamento = banco.Codigo == Constants.Constants.Bancos.BancoDoBrasil.Codigo ? 98 : 20,
                    FormaDePagamento = formaDePagamento,
                    VersaoDoLayout = banco.VersaoDoLayoutDoLoteDePagamentos,
                    TipoDeInscricaoDaEmpresa = contaCorrente.Empresa.IsJuridica ? 2 : 1,
                    InscricaoDaEmpresa = contaCorrente.Empresa.CnpjCpf.RemoveNonNumericChars(),
                    CodigoDoConvenio = contaCorrente.CodigoDoConvenioDePagamentos,
                    CodigoDaAgencia = contaCorrente.CodigoAgenciaSemDigitoVerificador,
                    DigitoVerificadorDaAgencia = contaCorrente.DigitoVerificadorDaAgencia,
                    NumeroDaContaCorrente = contaCorrente.NumeroContaSemDigitoVerificador,
                    DigitoVerificadorDaConta = contaCorrente.DigitoVerificadorDaConta,
                    DigitoVerificadorDaAgenciaConta = contaCorrente.DigitoVerificadorDaAgenciaConta,
                    NomeDaEmpresa = contaCorrente.Empresa.RazaoSocial.Truncate(30),
                    FinalidadeDoLote = String.Empty,
                    Historico = String.Empty,
                    EnderecoDaEmpresa = contaCorrente.Empresa.EnderecoDaSede.Logradouro.Truncate(30),
                    NumeroDoLocal = contaCorrente.Empresa.EnderecoDaSede.Numero.ToInt(),
                    ComplementoDoEndereco = contaCorrente.Empresa.EnderecoDaSede.Complemento.Truncate(15),
                    NomeDaCidade = contaCorrente.Empresa.EnderecoDaSede.Municipio.Nome.Truncate(20),
                    Cep = contaCorrente.Empresa.EnderecoDaSede.Cep.ToInt(),
                    SiglaDoEstado = contaCorrente.Empresa.EnderecoDaSede.Municipio.Estado.Sigla
                }
            };
            var countRegistro = 0;
            dto.TitulosEmCobranca = new List<RemessaDePagamentosDTO.LoteDeTitulos.TituloEmCobranca>();
            // Each item needs a barcode. The first item without one aborts with the bill id, so no
            // partial lot is returned.
            foreach (var item in itens) {
                if (string.IsNullOrEmpty(item.ContaAPagar.CodigoDeBarras))
                    throw new Exception(String.Format("Título {0} sem código de barras!", item.ContaAPagar.Id));
                countRegistro++;
                // Nominal and paid value both equal the authorized value, with zero discounts and
                // surcharges. SeuNumero is the authorization id and bill id joined by a slash, and
                // no final-beneficiary data is filled.
                var registro = new RemessaDePagamentosDTO.LoteDeTitulos.TituloEmCobranca() {
                    CodigoDoBanco = contaCorrente.Banco.Codigo.ToInt(),
                    CodigoDoLote = codigoDoLote,
                    TipoDeRegistro = 3,
                    NumeroDoRegistro = countRegistro,
                    Segmento = "J",
                    TipoDeMovimento = 0,
                    CodigoDaInstrucao = 0,
                    NomeDoFavorecido = item.ContaAPagar.Fornecedor.Nome,
                    DataDeVencimento = item.ContaAPagar.DataVencimento,
                    ValorNominalDoTitulo = item.ValorAutorizado,
                    ValorDosDescontos = 0,
                    ValorDosAcrescimos = 0,    
                    DataDePagamento = dataDePagamento,
                    ValorDoPagamento = item.ValorAutorizado,
                    SeuNumero = String.Format("{0}/{1}", item.IdAutorizacao, item.IdContaAPagar),
                    CodigoDeBarras = item.ContaAPagar.CodigoDeBarras,
                    CodigoDaMoeda = 9,
                    TipoDeInscricaoDoFavorecido = item.ContaAPagar.Fornecedor.IsPessoaJuridica ? "2" : "1",
                    InscricaoDoFavorecido = item.ContaAPagar.Fornecedor.CnpjCpf.RemoveNonNumericChars(),
                    TipoDeInscricaoDoBeneficiarioFinal = "0",
                    InscricaoDoBeneficiarioFinal = null,
                    NomeDoBeneficiarioFinal = null
                };
                dto.TitulosEmCobranca.Add(registro);
            }

            // For Banco do Brasil each J line counts twice, so 3 bills give 3 * 2 + 2 = 8 records;
            // other banks give 3 + 2 = 5.
            dto.Rodape = new RemessaDePagamentosDTO.LoteDeTitulos.RodapeDeLote() {
                CodigoDoBanco = contaCorrente.Banco.Codigo.ToInt(),
                CodigoDoLote = codigoDoLote,
                TipoDeRegistro = 5,
                // BB: nos segmentos J há registros extras J-52 com beneficiario final:
                QuantidadeDeRegistros = contaCorrente.Banco.Codigo == Constants.Constants.Bancos.BancoDoBrasil.Codigo ? dto.TitulosEmCobranca.Count * 2 + 2 : dto.TitulosEmCobranca.Count + 2, // Header e Trailler contam como 2 registros:
                ValorDosPagamentos = dto.TitulosEmCobranca.Sum(d=>d.ValorDoPagamento)
            };
            return dto;
        }
    }
}
