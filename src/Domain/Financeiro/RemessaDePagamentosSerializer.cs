/*
 * Turns a RemessaDePagamentosDTO into the text of a fixed-width payment batch file for one of
 * three banks. SerializaCnab240 looks the bank up by its code and hands the DTO to one private
 * builder per bank. Each builder writes, in this order, a file header line, then a lot header,
 * detail lines and a lot trailer for every deposit lot, then the same for every title lot, and
 * finally a file trailer. Every line is built by appending fields to one string, so a column's
 * position depends only on the order and width of the appends before it. Money goes through
 * decimalParaInteiro and is written as whole cents, while counts, totals and record numbers are
 * copied from the DTO rather than computed here, except for one locally counted sequence in the
 * Banco do Brasil title lines.
 */
using System;
using System.Text;
using DataTransfer.DTO;
using Infra.TypeExtension;
using Constants;

namespace Domain.Financeiro {
    /// <summary>
    /// Holds no fields. Each call builds its output from a new StringBuilder, so one instance can
    /// serialize any number of remessas.
    /// </summary>
    public class RemessaDePagamentosSerializer {
        public string SerializaCnab240(string codigoDoBanco, RemessaDePagamentosDTO remessa) {
            // Constants.Bancos.Banco resolves the code. A null result is the only case that is
            // rejected with an exception, and its message names the unknown code.
            var banco = Constants.Constants.Bancos.Banco(codigoDoBanco);

            if (banco == null) {
                throw new Exception("Ainda não há suporte a geração de arquivos de pagamentos para o banco " + codigoDoBanco + "!");
            }

            // Dispatch compares the resolved bank against the three known instances in turn. The
            // first match picks the builder, and each builder returns its own text without falling
            // through to the next check.
            if (banco == Constants.Constants.Bancos.Itau) {
                return serializaCnab240Itau(remessa);
            }

            if (banco == Constants.Constants.Bancos.BancoDoBrasil) {
                return serializaCnab240BancoDoBrasil(remessa);
            }

            if (banco == Constants.Constants.Bancos.Bradesco) {
                return serializaCnab240Bradesco(remessa);
            }

            // Reached when Banco returns a bank that is not one of the three handled above. The
            // caller then gets an empty string rather than an exception, so an empty result is the
            // only sign that this bank has no layout here.
            return string.Empty;
        }

        /// <summary>
        /// Writes each deposit as a single segment A line with no separate segment B line. The one
        /// segment B value it uses, the payee's inscription, is folded into that line, so SegmentoB
        /// must still be non-null. Title lots get one line per title. Record numbers come from each
        /// DTO's NumeroDoRegistro, and the result is returned without any re-encoding.
        /// </summary>
        private string serializaCnab240Itau(RemessaDePagamentosDTO remessa) {
            var sb = new StringBuilder();
            var registro = string.Empty;

            // A custom pattern of zeros sets only a minimum width. A bank code of 1 becomes "001",
            // but a value with more digits than the pattern prints every digit and shifts all
            // later columns to the right. The same holds for every numeric field in this class.
            registro += remessa.Cabecalho.CodigoDoBanco.ToString("000");
            registro += remessa.Cabecalho.CodigoDoLote.ToString("0000");
            registro += remessa.Cabecalho.TipoDeRegistro.ToString("0");
            // These six blanks sit before VersaoDoLayout. The Banco do Brasil and Bradesco headers
            // instead write nine blanks here and put the layout version near the end of the line.
            registro += new string(' ', 6);
            registro += remessa.Cabecalho.VersaoDoLayout.ToString("000");
            registro += remessa.Cabecalho.TipoDeInscricaoDaEmpresa.ToString("0");
            // PadLeft right-aligns the inscription with leading zeros, so "123" becomes eleven
            // zeros followed by "123". It never shortens a longer value, and a null inscription
            // makes it throw.
            registro += remessa.Cabecalho.InscricaoDaEmpresa.PadLeft(14, '0');
            registro += new string(' ', 20);
            registro += remessa.Cabecalho.CodigoDaAgencia.ToString("00000");
            registro += new string(' ', 1);
            registro += remessa.Cabecalho.NumeroDaContaCorrente.ToString("000000000000");
            registro += new string(' ', 1);
            // Appended as is, so it takes as many columns as its text has characters. Every field
            // after it lines up only if it holds exactly the width the layout reserves for it.
            registro += remessa.Cabecalho.DigitoVerificadorDaConta;
            // PadRight fills with trailing spaces up to 30 but never cuts. Unlike the payee names
            // in the detail lines, there is no Truncate in front of it, so a company or bank name
            // longer than 30 characters widens the whole line.
            registro += remessa.Cabecalho.NomeDaEmpresa.PadRight(30);
            registro += remessa.Cabecalho.NomeDoBanco.PadRight(30);
            registro += new string(' ', 10);
            registro += remessa.Cabecalho.CodigoRemessaRetorno.ToString("0");
            // The generation timestamp is written twice: first as a zero-padded two-digit day,
            // two-digit month and four-digit year, then as hour on a 24-hour clock, minutes and
            // seconds.
            registro += remessa.Cabecalho.DataEHoraDaGeracao.ToString("ddMMyyyy");
            registro += remessa.Cabecalho.DataEHoraDaGeracao.ToString("HHmmss");
            // These nine zeros fill the columns where the other two banks write NumeroDoArquivo (6
            // digits) and VersaoDoLayout (3 digits).
            registro += new string('0', 9);
            registro += remessa.Cabecalho.DensidadeDeGravacao.ToString("00000");
            registro += new string(' ', 69);
            sb.AppendLine(registro);

            // All deposit lots are written before any title lot, whatever CodigoDoLote values they
            // carry. Lot numbers are copied from the DTO and never assigned or checked here.
            foreach (var lote in remessa.LotesDeDepositos) {
                registro = string.Empty;
                registro += lote.Cabecalho.CodigoDoBanco.ToString("000");
                registro += lote.Cabecalho.CodigoDoLote.ToString("0000");
                registro += lote.Cabecalho.TipoDeRegistro.ToString("0");
                // The operation letter "C" and "040" are literals in this lot header. The Itaú
                // title lot header reads TipoDeOperacao and VersaoDoLayout from the DTO instead,
                // so changing them for deposits means editing this code. The "1707" below is also
                // a fixed literal.
                registro += "C";
                registro += lote.Cabecalho.TipoDePagamento.ToString("00");
                registro += lote.Cabecalho.FormaDePagamento.ToString("00");
                registro += "040";
                registro += new string(' ', 1);
                registro += lote.Cabecalho.TipoDeInscricaoDaEmpresa.ToString("0");
                registro += lote.Cabecalho.InscricaoDaEmpresa.PadLeft(14, '0');
                registro += "1707";
                registro += new string(' ', 16);
                registro += lote.Cabecalho.CodigoDaAgencia.ToString("00000");
                registro += new string(' ', 1);
                registro += lote.Cabecalho.NumeroDaContaCorrente.ToString("000000000000");
                registro += new string(' ', 1);
                registro += lote.Cabecalho.DigitoVerificadorDaAgenciaConta;
                registro += lote.Cabecalho.NomeDaEmpresa.PadRight(30);
                // These 30 and 10 blanks cover the columns where the title lot header writes
                // FinalidadeDoLote and Historico.
                registro += new string(' ', 30);
                registro += new string(' ', 10);
                registro += lote.Cabecalho.EnderecoDaEmpresa.PadRight(30);
                registro += lote.Cabecalho.NumeroDoLocal.ToString("00000");
                registro += lote.Cabecalho.ComplementoDoEndereco.PadRight(15);
                registro += lote.Cabecalho.NomeDaCidade.PadRight(20);
                registro += lote.Cabecalho.Cep.ToString("00000000");
                // Appended without padding, like the check digits above, so its length must match
                // the reserved width.
                registro += lote.Cabecalho.SiglaDoEstado;
                registro += new string(' ', 8);
                registro += new string('0', 10);
                sb.AppendLine(registro);

                // Produces exactly one line per deposit. NumeroDoRegistro is taken from the DTO,
                // so the caller must number the lines consecutively within each lot.
                foreach (var deposito in lote.Depositos) {
                    registro = string.Empty;
                    registro += deposito.SegmentoA.CodigoDoBanco.ToString("000");
                    registro += deposito.SegmentoA.CodigoDoLote.ToString("0000");
                    registro += deposito.SegmentoA.TipoDeRegistro.ToString("0");
                    registro += deposito.SegmentoA.NumeroDoRegistro.ToString("00000");
                    registro += deposito.SegmentoA.Segmento;
                    registro += deposito.SegmentoA.TipoDeMovimento.ToString("000");
                    registro += new string('0', 3);
                    registro += deposito.SegmentoA.CodigoDoBancoFavorecido.ToString("000");
                    // When the payee's bank is Itaú itself, agency and account are printed with 4
                    // and 5 digits plus literal zero fillers; otherwise they use 5 and 12 digits.
                    // Both forms are 19 characters plus the check digit. With agency 123, account
                    // 45678 and digit "9", both give "00123 000000045678 9". They differ only when
                    // the agency exceeds four digits or the account exceeds five, because then the
                    // Itaú form grows wider.
                    registro += deposito.SegmentoA.CodigoDoBancoFavorecido == Constants.Constants.Bancos.Itau.Codigo.ToInt() ? string.Format("0{0:0000} 0000000{1:00000} {2}", deposito.SegmentoA.CodigoDaAgenciaFavorecida, deposito.SegmentoA.NumeroDaContaFavorecida, deposito.SegmentoA.DigitoVerificadorDaAgenciaContaFavorecida) : string.Format("{0:00000} {1:000000000000} {2}", deposito.SegmentoA.CodigoDaAgenciaFavorecida, deposito.SegmentoA.NumeroDaContaFavorecida, deposito.SegmentoA.DigitoVerificadorDaAgenciaContaFavorecida);
                    // PadRight after Truncate keeps the name at 30 columns even when it is
                    // shorter. Fields that skip the Truncate call, like the header names, depend
                    // on the DTO text already fitting.
                    registro += deposito.SegmentoA.NomeDoFavorecido.Truncate(30).PadRight(30);
                    registro += deposito.SegmentoA.NumeroDoDocumentoDoPagador.Truncate(20).PadRight(20);
                    registro += deposito.SegmentoA.DataDePagamento.ToString("ddMMyyyy");
                    registro += deposito.SegmentoA.TipoDeMoeda;
                    registro += new string(' ', 8);
                    registro += new string(' ', 2);
                    registro += new string('0', 5);
                    // The amount is converted to cents and zero-padded to 15 digits. For example,
                    // 1234.56 becomes 123456 and is written as "000000000123456".
                    registro += this.decimalParaInteiro(deposito.SegmentoA.ValorDoPagamento).ToString("000000000000000");
                    registro += new string(' ', 15);
                    registro += new string(' ', 5);
                    registro += new string('0', 8);
                    registro += new string('0', 15);
                    registro += new string(' ', 20);
                    registro += new string('0', 6);
                    // The payee inscription comes from SegmentoB even though only a segment A line
                    // is written, so a null SegmentoB or a null inscription throws here.
                    registro += deposito.SegmentoB.InscricaoDoFavorecido.PadLeft(14, '0');
                    registro += new string(' ', 2);
                    registro += deposito.SegmentoA.CodigoDaFinalidade.ToString("00000");
                    registro += new string(' ', 5);
                    registro += deposito.SegmentoA.AvisoAoFavorecido.ToString("0");
                    registro += new string('0', 10);
                    sb.AppendLine(registro);
                }

                // Lot trailer. QuantidadeDeRegistros and ValorDosPagamentos are read from the DTO,
                // so they match the lines above only if the caller built them to agree.
                registro = string.Empty;
                registro += lote.Rodape.CodigoDoBanco.ToString("000");
                registro += lote.Rodape.CodigoDoLote.ToString("0000");
                registro += lote.Rodape.TipoDeRegistro.ToString("0");
                registro += new string(' ', 9);
                registro += lote.Rodape.QuantidadeDeRegistros.ToString("000000");
                // The lot total uses an 18-digit field, three digits wider than the individual
                // payment amounts, and is also written in cents.
                registro += this.decimalParaInteiro(lote.Rodape.ValorDosPagamentos).ToString("000000000000000000");
                registro += new string('0', 18);
                // The 171 and 10 blanks make up the same 181-column tail that the title lot
                // trailer fills with 6 zeros, 165 blanks and 10 zeros.
                registro += new string(' ', 171);
                registro += new string(' ', 10);
                sb.AppendLine(registro);
            }

            foreach (var lote in remessa.LotesDeTitulos) {
                registro = string.Empty;
                registro += lote.Cabecalho.CodigoDoBanco.ToString("000");
                registro += lote.Cabecalho.CodigoDoLote.ToString("0000");
                registro += lote.Cabecalho.TipoDeRegistro.ToString("0");
                // Only the first character of TipoDeOperacao is kept, so the field stays one
                // column wide no matter what the DTO holds.
                registro += lote.Cabecalho.TipoDeOperacao.Truncate(1);
                registro += lote.Cabecalho.TipoDePagamento.ToString("00");
                registro += lote.Cabecalho.FormaDePagamento.ToString("00");
                registro += lote.Cabecalho.VersaoDoLayout.ToString("000");
                registro += new string(' ', 1);
                registro += lote.Cabecalho.TipoDeInscricaoDaEmpresa.ToString("0");
                registro += lote.Cabecalho.InscricaoDaEmpresa.PadLeft(14, '0');
                registro += new string(' ', 20);
                registro += lote.Cabecalho.CodigoDaAgencia.ToString("00000");
                registro += new string(' ', 1);                
                registro += lote.Cabecalho.NumeroDaContaCorrente.ToString("000000000000");
                registro += new string(' ', 1);
                registro += lote.Cabecalho.DigitoVerificadorDaConta;
                registro += lote.Cabecalho.NomeDaEmpresa.PadRight(30);
                // Written here only for title lots. The deposit lot header leaves these 40 columns
                // blank.
                registro += lote.Cabecalho.FinalidadeDoLote.PadRight(30);
                registro += lote.Cabecalho.Historico.PadRight(10);
                registro += lote.Cabecalho.EnderecoDaEmpresa.PadRight(30);
                registro += lote.Cabecalho.NumeroDoLocal.ToString("00000");
                registro += lote.Cabecalho.ComplementoDoEndereco.PadRight(15);
                registro += lote.Cabecalho.NomeDaCidade.PadRight(20);
                registro += lote.Cabecalho.Cep.ToString("00000000");
                registro += lote.Cabecalho.SiglaDoEstado;
                registro += new string(' ', 8);
                registro += new string(' ', 10);
                sb.AppendLine(registro);

                // One line per title. Its record number is copied from titulo.NumeroDoRegistro,
                // unlike the Banco do Brasil builder, which counts record numbers itself.
                foreach (var titulo in lote.TitulosEmCobranca) {
                    registro = string.Empty;
                    registro += titulo.CodigoDoBanco.ToString("000");
                    registro += titulo.CodigoDoLote.ToString("0000");
                    registro += titulo.TipoDeRegistro.ToString("0");
                    registro += titulo.NumeroDoRegistro.ToString("00000");
                    registro += titulo.Segmento;
                    registro += titulo.TipoDeMovimento.ToString("000");
                    // The barcode is appended with no padding or truncation, so its length alone
                    // fixes where the payee name and every later field land.
                    registro += titulo.CodigoDeBarras;
                    registro += titulo.NomeDoFavorecido.Truncate(30).PadRight(30);
                    registro += titulo.DataDeVencimento.ToString("ddMMyyyy");
                    // Nominal value, discounts and additions are each converted to cents and
                    // written as three consecutive 15-digit fields.
                    registro += this.decimalParaInteiro(titulo.ValorNominalDoTitulo).ToString("000000000000000");
                    registro += this.decimalParaInteiro(titulo.ValorDosDescontos).ToString("000000000000000");
                    registro += this.decimalParaInteiro(titulo.ValorDosAcrescimos).ToString("000000000000000");
                    registro += titulo.DataDePagamento.ToString("ddMMyyyy");
                    // The paid amount is written separately from the nominal value, so a partial
                    // or adjusted payment can differ from the amount shown on the title.
                    registro += this.decimalParaInteiro(titulo.ValorDoPagamento).ToString("000000000000000");                    
                    registro += new string('0', 15);
                    registro += titulo.SeuNumero.Truncate(20).PadRight(20);
                    registro += new string('0', 13);
                    registro += new string(' ', 15);
                    registro += new string(' ', 10);
                    sb.AppendLine(registro);
                }

                // Same layout as the deposit lot trailer, except that its 181-column tail is 6
                // zeros, 165 blanks and 10 zeros.
                registro = string.Empty;
                registro += lote.Rodape.CodigoDoBanco.ToString("000");
                registro += lote.Rodape.CodigoDoLote.ToString("0000");
                registro += lote.Rodape.TipoDeRegistro.ToString("0");
                registro += new string(' ', 9);
                registro += lote.Rodape.QuantidadeDeRegistros.ToString("000000");
                registro += this.decimalParaInteiro(lote.Rodape.ValorDosPagamentos).ToString("000000000000000000");
                registro += new string('0', 18);
                registro += new string('0', 6);
                registro += new string(' ', 165);
                registro += new string('0', 10);
                sb.AppendLine(registro);
            }

            // File trailer. Lot and record counts come from remessa.Rodape, not from counting the
            // lines written above.
            registro = string.Empty;
            registro += remessa.Rodape.CodigoDoBanco.ToString("000");
            registro += remessa.Rodape.CodigoDoLote.ToString("0000");
            // The record type is the literal "9" here, while the other two builders read
            // remessa.Rodape.TipoDeRegistro.
            registro += "9";
            registro += new string(' ', 9);
            registro += remessa.Rodape.QuantidadeDeLotes.ToString("000000");
            registro += remessa.Rodape.QuantidadeDeRegistros.ToString("000000");
            registro += new string('0', 6);
            registro += new string(' ', 205);
            sb.AppendLine(registro);
            // The extra AppendLine leaves an empty line after the trailer, so Itaú output ends
            // with two line breaks. The other two builders end with one. AppendLine uses
            // Environment.NewLine, so the line ending depends on the platform.
            sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Writes every deposit as a segment A line followed by a segment B line, and every title
        /// as two lines whose record numbers are counted here. This is the only builder whose final
        /// text is passed through Encode before it is returned.
        /// </summary>
        private string serializaCnab240BancoDoBrasil(RemessaDePagamentosDTO remessa) {
            var sb = new StringBuilder();
            var registro = string.Empty;

            registro += remessa.Cabecalho.CodigoDoBanco.ToString("000");
            registro += remessa.Cabecalho.CodigoDoLote.ToString("0000");
            registro += remessa.Cabecalho.TipoDeRegistro.ToString("0");
            registro += new string(' ', 9);
            registro += remessa.Cabecalho.TipoDeInscricaoDaEmpresa.ToString("0");
            registro += remessa.Cabecalho.InscricaoDaEmpresa.PadLeft(14, '0');
            // The agreement code zero-padded to 9 digits, the literal "0126" and seven blanks take
            // 20 columns in all. That is the same span Bradesco fills with
            // CodigoDoConvenio.PadRight(20), so the columns after it line up in both banks.
            registro += remessa.Cabecalho.CodigoDoConvenio.PadLeft(9, '0');
            registro += "0126";
            registro += new string(' ', 7);
            registro += remessa.Cabecalho.CodigoDaAgencia.ToString("00000");
            // The check digits are upper-cased only in this file header. The lot headers below
            // append them exactly as stored.
            registro += remessa.Cabecalho.DigitoVerificadorDaAgencia.ToUpper();
            registro += remessa.Cabecalho.NumeroDaContaCorrente.ToString("000000000000");
            registro += remessa.Cabecalho.DigitoVerificadorDaConta.ToUpper();
            // The combined agency/account digit is the literal "0" in the file header, while the
            // lot headers write DigitoVerificadorDaAgenciaConta in the same position.
            registro += "0";
            registro += remessa.Cabecalho.NomeDaEmpresa.PadRight(30);
            registro += remessa.Cabecalho.NomeDoBanco.PadRight(30);
            registro += new string(' ', 10);
            registro += remessa.Cabecalho.CodigoRemessaRetorno.ToString("0");
            registro += remessa.Cabecalho.DataEHoraDaGeracao.ToString("ddMMyyyy");
            registro += remessa.Cabecalho.DataEHoraDaGeracao.ToString("HHmmss");
            registro += remessa.Cabecalho.NumeroDoArquivo.ToString("000000");
            registro += remessa.Cabecalho.VersaoDoLayout.ToString("000");
            registro += remessa.Cabecalho.DensidadeDeGravacao.ToString("00000");
            // The closing filler is 20, 20, 11 and 3 blanks followed by "000", "00" and ten zeros,
            // 69 columns in all. Bradesco ends its header with 69 blanks instead.
            registro += new string(' ', 20);
            registro += new string(' ', 20);            
            registro += new string(' ', 11);
            registro += new string(' ', 3);
            registro += "000";
            registro += "00";                        
            registro += "0000000000";                        
            sb.AppendLine(registro);

            foreach (var lote in remessa.LotesDeDepositos) {
                registro = string.Empty;
                registro += lote.Cabecalho.CodigoDoBanco.ToString("000");
                registro += lote.Cabecalho.CodigoDoLote.ToString("0000");
                registro += lote.Cabecalho.TipoDeRegistro.ToString("0");
                registro += "C";
                registro += lote.Cabecalho.TipoDePagamento.ToString("00");
                registro += lote.Cabecalho.FormaDePagamento.ToString("00");
                // The deposit lot header carries "042" here, while this builder's title lot header
                // uses "040" and Bradesco's deposit lot header uses "045". All three are literals,
                // not DTO values.
                registro += "042";
                registro += new string(' ', 1);
                registro += lote.Cabecalho.TipoDeInscricaoDaEmpresa.ToString("0");
                registro += lote.Cabecalho.InscricaoDaEmpresa.PadLeft(14, '0');
                registro += lote.Cabecalho.CodigoDoConvenio.PadLeft(9, '0');
                registro += "0126";
                registro += new string(' ', 7);
                registro += lote.Cabecalho.CodigoDaAgencia.ToString("00000");
                registro += lote.Cabecalho.DigitoVerificadorDaAgencia;
                registro += lote.Cabecalho.NumeroDaContaCorrente.ToString("000000000000");
                registro += lote.Cabecalho.DigitoVerificadorDaConta;
                registro += lote.Cabecalho.DigitoVerificadorDaAgenciaConta;
                registro += lote.Cabecalho.NomeDaEmpresa.PadRight(30);
                // These 40 blanks replace the FinalidadeDoLote and Historico fields that the title
                // lot header writes in the same columns.
                registro += new string(' ', 40);
                registro += lote.Cabecalho.EnderecoDaEmpresa.PadRight(30);
                registro += lote.Cabecalho.NumeroDoLocal.ToString("00000");
                registro += lote.Cabecalho.ComplementoDoEndereco.PadRight(15);
                registro += lote.Cabecalho.NomeDaCidade.PadRight(20);
                registro += lote.Cabecalho.Cep.ToString("00000000");
                registro += lote.Cabecalho.SiglaDoEstado;
                registro += new string(' ', 8);
                registro += new string('0', 10);
                sb.AppendLine(registro);

                // Writes two lines per deposit, first segment A and then segment B. Both record
                // numbers come from the DTO, so the caller must give each deposit two consecutive
                // numbers and count both lines in the lot trailer.
                foreach (var deposito in lote.Depositos) {
                    registro = string.Empty;
                    registro += deposito.SegmentoA.CodigoDoBanco.ToString("000");
                    registro += deposito.SegmentoA.CodigoDoLote.ToString("0000");
                    registro += deposito.SegmentoA.TipoDeRegistro.ToString("0");
                    registro += deposito.SegmentoA.NumeroDoRegistro.ToString("00000");
                    registro += deposito.SegmentoA.Segmento;
                    // A one-digit TipoDeMovimento plus a two-digit CodigoDaInstrucao fill the
                    // three columns that the Itaú builder fills with
                    // TipoDeMovimento.ToString("000"). CodigoDaCamaraCentralizadora then takes the
                    // three columns that Itaú fills with zeros.
                    registro += deposito.SegmentoA.TipoDeMovimento.ToString("0");
                    registro += deposito.SegmentoA.CodigoDaInstrucao.ToString("00");
                    registro += deposito.SegmentoA.CodigoDaCamaraCentralizadora.ToString("000");
                    registro += deposito.SegmentoA.CodigoDoBancoFavorecido.ToString("000");
                    // Agency, account and their check digits are written as separate fields here.
                    // Itaú builds them as one formatted string instead.
                    registro += deposito.SegmentoA.CodigoDaAgenciaFavorecida.ToString("00000");
                    registro += deposito.SegmentoA.DigitoVerificadorDaAgenciaFavorecida;
                    registro += deposito.SegmentoA.NumeroDaContaFavorecida.ToString("000000000000");
                    registro += deposito.SegmentoA.DigitoVerificadorDaContaFavorecida;
                    registro += deposito.SegmentoA.DigitoVerificadorDaAgenciaContaFavorecida;
                    registro += deposito.SegmentoA.NomeDoFavorecido.Truncate(30).PadRight(30);
                    registro += new string(' ', 6);
                    // The payer document number is cut to 6 characters and placed between 6 and 8
                    // blanks, which is 20 columns in all. Bradesco writes the same field as a full
                    // 20-character value.
                    registro += deposito.SegmentoA.NumeroDoDocumentoDoPagador.Truncate(6).PadRight(6);
                    registro += new string(' ', 8);
                    registro += deposito.SegmentoA.DataDePagamento.ToString("ddMMyyyy");
                    registro += deposito.SegmentoA.TipoDeMoeda;
                    // QuantidadeDeMoeda also goes through decimalParaInteiro, so it is scaled by
                    // 100 just like a money amount. For example, 1.5 is written as 150.
                    registro += this.decimalParaInteiro(deposito.SegmentoA.QuantidadeDeMoeda).ToString("000000000000000");
                    registro += this.decimalParaInteiro(deposito.SegmentoA.ValorDoPagamento).ToString("000000000000000");
                    registro += new string(' ', 20);
                    registro += new string('0', 8);
                    registro += new string('0', 15);
                    registro += new string(' ', 40);
                    registro += new string(' ', 2);
                    registro += deposito.SegmentoA.CodigoDaFinalidade.ToString("00000");
                    registro += new string(' ', 2);
                    registro += new string(' ', 3);
                    registro += deposito.SegmentoA.AvisoAoFavorecido.ToString("0");
                    registro += new string('0', 10);
                    sb.AppendLine(registro);

                    // The segment B line shares the bank, lot and record-type fields with segment
                    // A but takes them from SegmentoB, so the two objects must agree on them.
                    registro = string.Empty;
                    registro += deposito.SegmentoB.CodigoDoBanco.ToString("000");
                    registro += deposito.SegmentoB.CodigoDoLote.ToString("0000");
                    registro += deposito.SegmentoB.TipoDeRegistro.ToString("0");
                    registro += deposito.SegmentoB.NumeroDoRegistro.ToString("00000");
                    registro += deposito.SegmentoB.Segmento;
                    registro += new string(' ', 3);
                    registro += deposito.SegmentoB.TipoDeInscricaoDoFavorecido.ToString("0");
                    registro += deposito.SegmentoB.InscricaoDoFavorecido.PadLeft(14, '0');
                    registro += deposito.SegmentoB.EnderecoDoFavorecido.PadRight(30);
                    registro += deposito.SegmentoB.NumeroDoLocal.ToString("00000");
                    registro += deposito.SegmentoB.ComplementoDoEndereco.PadRight(15);
                    registro += deposito.SegmentoB.Bairro.PadRight(15);
                    registro += deposito.SegmentoB.NomeDaCidade.PadRight(20);
                    registro += deposito.SegmentoB.Cep.ToString("00000000");
                    registro += deposito.SegmentoB.SiglaDoEstado;
                    registro += deposito.SegmentoB.DataDeVencimento.ToString("ddMMyyyy");
                    // Document value, rebate, discount, late interest and fine are written as five
                    // consecutive 15-digit amounts in cents.
                    registro += this.decimalParaInteiro(deposito.SegmentoB.ValorDoDocumento).ToString("000000000000000");
                    registro += this.decimalParaInteiro(deposito.SegmentoB.ValorDoAbatimento).ToString("000000000000000");
                    registro += this.decimalParaInteiro(deposito.SegmentoB.ValorDoDesconto).ToString("000000000000000");
                    registro += this.decimalParaInteiro(deposito.SegmentoB.ValorDaMora).ToString("000000000000000");
                    registro += this.decimalParaInteiro(deposito.SegmentoB.ValorDaMulta).ToString("000000000000000");
                    registro += deposito.SegmentoB.CodigoDoDocumentoDoFavorecido.PadRight(15);
                    // The payee notice flag in segment B is read from SegmentoA, so both lines of
                    // a deposit always carry the same value.
                    registro += deposito.SegmentoA.AvisoAoFavorecido.ToString("0");
                    registro += new string('0', 6);
                    registro += new string(' ', 8);
                    sb.AppendLine(registro);
                }

                registro = string.Empty;
                registro += lote.Rodape.CodigoDoBanco.ToString("000");
                registro += lote.Rodape.CodigoDoLote.ToString("0000");
                registro += lote.Rodape.TipoDeRegistro.ToString("0");
                registro += new string(' ', 9);
                registro += lote.Rodape.QuantidadeDeRegistros.ToString("000000");
                registro += this.decimalParaInteiro(lote.Rodape.ValorDosPagamentos).ToString("000000000000000000");
                registro += new string('0', 18);
                registro += new string('0', 6);
                registro += new string(' ', 165);
                registro += new string(' ', 10);
                sb.AppendLine(registro);
            }

            // Title lot header. Unlike the Itaú version, it fixes the operation letter and version
            // as the literals "C" and "040", and it writes the agreement code and agency-account
            // digit the same way as the deposit lot header.
            foreach (var lote in remessa.LotesDeTitulos) {
                registro = string.Empty;
                registro += lote.Cabecalho.CodigoDoBanco.ToString("000");
                registro += lote.Cabecalho.CodigoDoLote.ToString("0000");
                registro += lote.Cabecalho.TipoDeRegistro.ToString("0");
                registro += "C";
                registro += lote.Cabecalho.TipoDePagamento.ToString("00");
                registro += lote.Cabecalho.FormaDePagamento.ToString("00");
                registro += "040";
                registro += new string(' ', 1);
                registro += lote.Cabecalho.TipoDeInscricaoDaEmpresa.ToString("0");
                registro += lote.Cabecalho.InscricaoDaEmpresa.PadLeft(14, '0');
                registro += lote.Cabecalho.CodigoDoConvenio.PadLeft(9, '0');
                registro += "0126";
                registro += new string(' ', 7);
                registro += lote.Cabecalho.CodigoDaAgencia.ToString("00000");
                registro += lote.Cabecalho.DigitoVerificadorDaAgencia;
                registro += lote.Cabecalho.NumeroDaContaCorrente.ToString("000000000000");
                registro += lote.Cabecalho.DigitoVerificadorDaConta;
                registro += lote.Cabecalho.DigitoVerificadorDaAgenciaConta;
                registro += lote.Cabecalho.NomeDaEmpresa.PadRight(30);
                registro += lote.Cabecalho.FinalidadeDoLote.PadRight(30);
                registro += lote.Cabecalho.Historico.PadRight(10);
                registro += lote.Cabecalho.EnderecoDaEmpresa.PadRight(30);
                registro += lote.Cabecalho.NumeroDoLocal.ToString("00000");
                registro += lote.Cabecalho.ComplementoDoEndereco.PadRight(15);
                registro += lote.Cabecalho.NomeDaCidade.PadRight(20);
                registro += lote.Cabecalho.Cep.ToString("00000000");
                registro += lote.Cabecalho.SiglaDoEstado;
                registro += new string(' ', 8);
                registro += new string('0', 10);
                sb.AppendLine(registro);

                // A local counter, reset for each title lot. Each title uses two numbers: the
                // first title gets 1 and 2, the second gets 3 and 4. Any titulo.NumeroDoRegistro
                // in the DTO is ignored here.
                var numeroDoRegistro = 0;
                foreach (var titulo in lote.TitulosEmCobranca) {
                    numeroDoRegistro++;
                    registro = string.Empty;
                    registro += titulo.CodigoDoBanco.ToString("000");
                    registro += titulo.CodigoDoLote.ToString("0000");
                    registro += titulo.TipoDeRegistro.ToString("0");
                    registro += numeroDoRegistro.ToString("00000");
                    registro += titulo.Segmento;
                    registro += titulo.TipoDeMovimento.ToString("0");
                    registro += titulo.CodigoDaInstrucao.ToString("00");
                    // The barcode is written unpadded, as in the Itaú builder, so its length
                    // determines where all later fields begin.
                    registro += titulo.CodigoDeBarras;
                    registro += titulo.NomeDoFavorecido.Truncate(30).PadRight(30);
                    registro += titulo.DataDeVencimento.ToString("ddMMyyyy");
                    registro += this.decimalParaInteiro(titulo.ValorNominalDoTitulo).ToString("000000000000000");
                    registro += this.decimalParaInteiro(titulo.ValorDosDescontos).ToString("000000000000000");
                    registro += this.decimalParaInteiro(titulo.ValorDosAcrescimos).ToString("000000000000000");
                    registro += titulo.DataDePagamento.ToString("ddMMyyyy");
                    registro += this.decimalParaInteiro(titulo.ValorDoPagamento).ToString("000000000000000");
                    registro += new string('0', 15);
                    registro += titulo.SeuNumero.Truncate(20).PadRight(20);
                    registro += new string(' ', 20);
                    // Only Banco do Brasil and Bradesco write CodigoDaMoeda in the title line.
                    // Itaú uses zeros and blanks in this part of the line.
                    registro += titulo.CodigoDaMoeda.ToString("00");
                    registro += new string(' ', 6);
                    registro += new string(' ', 10);
                    sb.AppendLine(registro);
                    
                    // Second line for the same title. It reuses the counter, so its number is
                    // always one more than that of the title line written just before it.
                    numeroDoRegistro++;
                    registro = string.Empty;
                    registro += titulo.CodigoDoBanco.ToString("000");
                    registro += titulo.CodigoDoLote.ToString("0000");
                    registro += titulo.TipoDeRegistro.ToString("0");
                    registro += numeroDoRegistro.ToString("00000");
                    // This line repeats titulo.Segmento from the first line. No separate segment
                    // value exists for it in the DTO.
                    registro += titulo.Segmento;
                    registro += new string(' ', 1);
                    // "00" and "52" are fixed literals written for every title.
                    registro += "00";
                    registro += "52";
                    // Uses default formatting with no width pattern, so the field is as wide as
                    // the number's digits.
                    registro += lote.Cabecalho.TipoDeInscricaoDaEmpresa.ToString();
                    // The company and payee inscriptions are padded to 15 digits on this line, one
                    // more than the 14 used in the headers. The payee name is cut to 40 characters
                    // rather than 30.
                    registro += lote.Cabecalho.InscricaoDaEmpresa.PadLeft(15, '0');
                    registro += lote.Cabecalho.NomeDaEmpresa.Truncate(40).PadRight(40);
                    registro += titulo.TipoDeInscricaoDoFavorecido;
                    registro += titulo.InscricaoDoFavorecido.PadLeft(15, '0');
                    registro += titulo.NomeDoFavorecido.Truncate(40).PadRight(40);
                    registro += titulo.TipoDeInscricaoDoBeneficiarioFinal;
                    // This is the only inscription that is null-guarded. A missing final
                    // beneficiary yields fifteen zeros, while a null value in any other PadLeft or
                    // PadRight call throws.
                    registro += (titulo.InscricaoDoBeneficiarioFinal ?? string.Empty).PadLeft(15, '0');
                    registro += titulo.NomeDoBeneficiarioFinal.Truncate(40).PadRight(40);
                    registro += new string(' ', 53);
                    sb.AppendLine(registro);
                }

                // The lot trailer's record count comes from the DTO. It has to include the two
                // lines per title numbered above, but nothing here checks that.
                registro = string.Empty;
                registro += lote.Rodape.CodigoDoBanco.ToString("000");
                registro += lote.Rodape.CodigoDoLote.ToString("0000");
                registro += lote.Rodape.TipoDeRegistro.ToString("0");
                registro += new string(' ', 9);
                registro += lote.Rodape.QuantidadeDeRegistros.ToString("000000");
                registro += this.decimalParaInteiro(lote.Rodape.ValorDosPagamentos).ToString("000000000000000000");
                registro += new string('0', 18);
                registro += new string('0', 6);
                registro += new string(' ', 165);
                registro += new string(' ', 10);
                sb.AppendLine(registro);
            }

            registro = string.Empty;
            registro += remessa.Rodape.CodigoDoBanco.ToString("000");
            registro += remessa.Rodape.CodigoDoLote.ToString("0000");
            registro += remessa.Rodape.TipoDeRegistro.ToString("0");
            registro += new string(' ', 9);
            registro += remessa.Rodape.QuantidadeDeLotes.ToString("000000");
            registro += remessa.Rodape.QuantidadeDeRegistros.ToString("000000");
            // The field for the number of accounts for reconciliation is read from the DTO. The
            // Itaú trailer writes six zeros in this position.
            registro += remessa.Rodape.QuantidadeDeContasParaConciliacao.ToString("000000");
            registro += new string(' ', 205);
            // Append followed by a bare AppendLine ends the file with a single line break and no
            // empty line after it, unlike the Itaú builder.
            sb.Append(registro);
            sb.AppendLine();

            // usa esta codificação pra conseguir preservar os acentos
            return sb.ToString().Encode("ISO-8859-1");      
        }

        /// <summary>
        /// Has the same line structure as the Banco do Brasil builder for deposits: segment A and
        /// segment B lines with record numbers from the DTO. Titles get one line each, with the
        /// number from titulo.NumeroDoRegistro. The text is returned without Encode.
        /// </summary>
        private string serializaCnab240Bradesco(RemessaDePagamentosDTO remessa) {
            var sb = new StringBuilder();
            var registro = string.Empty;

            registro += remessa.Cabecalho.CodigoDoBanco.ToString("000");
            registro += remessa.Cabecalho.CodigoDoLote.ToString("0000");
            registro += remessa.Cabecalho.TipoDeRegistro.ToString("0");
            registro += new string(' ', 9);
            registro += remessa.Cabecalho.TipoDeInscricaoDaEmpresa.ToString("0");
            registro += remessa.Cabecalho.InscricaoDaEmpresa.PadLeft(14, '0');
            // The agreement code is left-aligned and space-padded to 20 columns, taking the span
            // that Banco do Brasil splits into a 9-digit code, "0126" and seven blanks.
            registro += remessa.Cabecalho.CodigoDoConvenio.PadRight(20);
            registro += remessa.Cabecalho.CodigoDaAgencia.ToString("00000");
            registro += remessa.Cabecalho.DigitoVerificadorDaAgencia.ToUpper();
            registro += remessa.Cabecalho.NumeroDaContaCorrente.ToString("000000000000");
            registro += remessa.Cabecalho.DigitoVerificadorDaConta.ToUpper();
            registro += "0";
            registro += remessa.Cabecalho.NomeDaEmpresa.PadRight(30);
            registro += remessa.Cabecalho.NomeDoBanco.PadRight(30);
            registro += new string(' ', 10);
            registro += remessa.Cabecalho.CodigoRemessaRetorno.ToString("0");
            registro += remessa.Cabecalho.DataEHoraDaGeracao.ToString("ddMMyyyy");
            registro += remessa.Cabecalho.DataEHoraDaGeracao.ToString("HHmmss");
            registro += remessa.Cabecalho.NumeroDoArquivo.ToString("000000");
            registro += remessa.Cabecalho.VersaoDoLayout.ToString("000");
            registro += remessa.Cabecalho.DensidadeDeGravacao.ToString("00000");
            registro += new string(' ', 20);
            registro += new string(' ', 20);
            // The 20, 20 and 29 blanks end the header in the 69 columns that Banco do Brasil
            // partly fills with literals.
            registro += new string(' ', 29);
            sb.AppendLine(registro);

            foreach (var lote in remessa.LotesDeDepositos) {
                registro = string.Empty;
                registro += lote.Cabecalho.CodigoDoBanco.ToString("000");
                registro += lote.Cabecalho.CodigoDoLote.ToString("0000");
                registro += lote.Cabecalho.TipoDeRegistro.ToString("0");
                registro += "C";
                registro += lote.Cabecalho.TipoDePagamento.ToString("00");
                registro += lote.Cabecalho.FormaDePagamento.ToString("00");
                registro += "045";
                registro += new string(' ', 1);
                registro += lote.Cabecalho.TipoDeInscricaoDaEmpresa.ToString("0");
                registro += lote.Cabecalho.InscricaoDaEmpresa.PadLeft(14, '0');
                registro += lote.Cabecalho.CodigoDoConvenio.PadRight(20);
                registro += lote.Cabecalho.CodigoDaAgencia.ToString("00000");
                registro += lote.Cabecalho.DigitoVerificadorDaAgencia;
                registro += lote.Cabecalho.NumeroDaContaCorrente.ToString("000000000000");
                registro += lote.Cabecalho.DigitoVerificadorDaConta;
                registro += lote.Cabecalho.DigitoVerificadorDaAgenciaConta;
                registro += lote.Cabecalho.NomeDaEmpresa.PadRight(30);
                registro += new string(' ', 40);
                registro += lote.Cabecalho.EnderecoDaEmpresa.PadRight(30);
                registro += lote.Cabecalho.NumeroDoLocal.ToString("00000");
                registro += lote.Cabecalho.ComplementoDoEndereco.PadRight(15);
                registro += lote.Cabecalho.NomeDaCidade.PadRight(20);
                registro += lote.Cabecalho.Cep.ToString("00000000");
                registro += lote.Cabecalho.SiglaDoEstado;
                // The literal "01" and six blanks fill the 8 columns that the other deposit lot
                // headers leave entirely blank.
                registro += "01";
                registro += new string(' ', 6);
                registro += new string('0', 10);
                sb.AppendLine(registro);

                foreach (var deposito in lote.Depositos) {
                    registro = string.Empty;
                    registro += deposito.SegmentoA.CodigoDoBanco.ToString("000");
                    registro += deposito.SegmentoA.CodigoDoLote.ToString("0000");
                    registro += deposito.SegmentoA.TipoDeRegistro.ToString("0");
                    registro += deposito.SegmentoA.NumeroDoRegistro.ToString("00000");
                    registro += deposito.SegmentoA.Segmento;
                    registro += deposito.SegmentoA.TipoDeMovimento.ToString("0");
                    registro += deposito.SegmentoA.CodigoDaInstrucao.ToString("00");
                    registro += deposito.SegmentoA.CodigoDaCamaraCentralizadora.ToString("000");
                    registro += deposito.SegmentoA.CodigoDoBancoFavorecido.ToString("000");
                    registro += deposito.SegmentoA.CodigoDaAgenciaFavorecida.ToString("00000");
                    registro += deposito.SegmentoA.DigitoVerificadorDaAgenciaFavorecida;
                    registro += deposito.SegmentoA.NumeroDaContaFavorecida.ToString("000000000000");
                    registro += deposito.SegmentoA.DigitoVerificadorDaContaFavorecida;
                    registro += deposito.SegmentoA.DigitoVerificadorDaAgenciaContaFavorecida;
                    registro += deposito.SegmentoA.NomeDoFavorecido.Truncate(30).PadRight(30);
                    // The payer document number keeps up to 20 characters here, where Banco do
                    // Brasil keeps only 6 surrounded by blanks.
                    registro += deposito.SegmentoA.NumeroDoDocumentoDoPagador.Truncate(20).PadRight(20);
                    registro += deposito.SegmentoA.DataDePagamento.ToString("ddMMyyyy");
                    registro += deposito.SegmentoA.TipoDeMoeda;
                    registro += this.decimalParaInteiro(deposito.SegmentoA.QuantidadeDeMoeda).ToString("000000000000000");
                    registro += this.decimalParaInteiro(deposito.SegmentoA.ValorDoPagamento).ToString("000000000000000");
                    registro += new string(' ', 20);
                    registro += new string('0', 8);
                    registro += new string('0', 15);
                    registro += new string(' ', 40);
                    registro += new string(' ', 2);
                    registro += deposito.SegmentoA.CodigoDaFinalidade.ToString("00000");
                    registro += new string(' ', 2);
                    registro += new string(' ', 3);
                    registro += deposito.SegmentoA.AvisoAoFavorecido.ToString("0");
                    registro += new string('0', 10);
                    sb.AppendLine(registro);

                    registro = string.Empty;
                    registro += deposito.SegmentoB.CodigoDoBanco.ToString("000");
                    registro += deposito.SegmentoB.CodigoDoLote.ToString("0000");
                    registro += deposito.SegmentoB.TipoDeRegistro.ToString("0");
                    registro += deposito.SegmentoB.NumeroDoRegistro.ToString("00000");
                    registro += deposito.SegmentoB.Segmento;
                    registro += new string(' ', 3);
                    registro += deposito.SegmentoB.TipoDeInscricaoDoFavorecido.ToString("0");
                    registro += deposito.SegmentoB.InscricaoDoFavorecido.PadLeft(14, '0');
                    registro += deposito.SegmentoB.EnderecoDoFavorecido.PadRight(30);
                    registro += deposito.SegmentoB.NumeroDoLocal.ToString("00000");
                    registro += deposito.SegmentoB.ComplementoDoEndereco.PadRight(15);
                    registro += deposito.SegmentoB.Bairro.PadRight(15);
                    registro += deposito.SegmentoB.NomeDaCidade.PadRight(20);
                    registro += deposito.SegmentoB.Cep.ToString("00000000");
                    registro += deposito.SegmentoB.SiglaDoEstado;
                    registro += deposito.SegmentoB.DataDeVencimento.ToString("ddMMyyyy");
                    registro += this.decimalParaInteiro(deposito.SegmentoB.ValorDoDocumento).ToString("000000000000000");
                    registro += this.decimalParaInteiro(deposito.SegmentoB.ValorDoAbatimento).ToString("000000000000000");
                    registro += this.decimalParaInteiro(deposito.SegmentoB.ValorDoDesconto).ToString("000000000000000");
                    registro += this.decimalParaInteiro(deposito.SegmentoB.ValorDaMora).ToString("000000000000000");
                    registro += this.decimalParaInteiro(deposito.SegmentoB.ValorDaMulta).ToString("000000000000000");
                    registro += deposito.SegmentoB.CodigoDoDocumentoDoFavorecido.PadRight(15);
                    // As in Banco do Brasil, the notice flag in segment B comes from SegmentoA.
                    registro += deposito.SegmentoA.AvisoAoFavorecido.ToString("0");
                    registro += new string('0', 6);
                    registro += new string(' ', 8);
                    sb.AppendLine(registro);
                }

                registro = string.Empty;
                registro += lote.Rodape.CodigoDoBanco.ToString("000");
                registro += lote.Rodape.CodigoDoLote.ToString("0000");
                registro += lote.Rodape.TipoDeRegistro.ToString("0");
                registro += new string(' ', 9);
                registro += lote.Rodape.QuantidadeDeRegistros.ToString("000000");
                registro += this.decimalParaInteiro(lote.Rodape.ValorDosPagamentos).ToString("000000000000000000");
                registro += new string('0', 18);
                registro += new string('0', 6);
                registro += new string(' ', 165);
                registro += new string(' ', 10);
                sb.AppendLine(registro);
            }

            // Title lot header. Like the deposit lot header, it writes 40 blanks where Banco do
            // Brasil places FinalidadeDoLote and Historico, so those DTO fields are not used for
            // Bradesco.
            foreach (var lote in remessa.LotesDeTitulos) {
                registro = string.Empty;
                registro += lote.Cabecalho.CodigoDoBanco.ToString("000");
                registro += lote.Cabecalho.CodigoDoLote.ToString("0000");
                registro += lote.Cabecalho.TipoDeRegistro.ToString("0");
                registro += "C";
                registro += lote.Cabecalho.TipoDePagamento.ToString("00");
                registro += lote.Cabecalho.FormaDePagamento.ToString("00");
                registro += "040";
                registro += new string(' ', 1);
                registro += lote.Cabecalho.TipoDeInscricaoDaEmpresa.ToString("0");
                registro += lote.Cabecalho.InscricaoDaEmpresa.PadLeft(14, '0');
                registro += lote.Cabecalho.CodigoDoConvenio.PadRight(20);
                registro += lote.Cabecalho.CodigoDaAgencia.ToString("00000");
                registro += lote.Cabecalho.DigitoVerificadorDaAgencia;
                registro += lote.Cabecalho.NumeroDaContaCorrente.ToString("000000000000");
                registro += lote.Cabecalho.DigitoVerificadorDaConta;
                registro += lote.Cabecalho.DigitoVerificadorDaAgenciaConta;
                registro += lote.Cabecalho.NomeDaEmpresa.PadRight(30);
                registro += new string(' ', 40);
                registro += lote.Cabecalho.EnderecoDaEmpresa.PadRight(30);
                registro += lote.Cabecalho.NumeroDoLocal.ToString("00000");
                registro += lote.Cabecalho.ComplementoDoEndereco.PadRight(15);
                registro += lote.Cabecalho.NomeDaCidade.PadRight(20);
                registro += lote.Cabecalho.Cep.ToString("00000000");
                registro += lote.Cabecalho.SiglaDoEstado;
                registro += new string(' ', 8);
                registro += new string('0', 10);
                sb.AppendLine(registro);

                // Writes one line per title, numbered from titulo.NumeroDoRegistro. Bradesco has
                // no second line with the company, payee and final beneficiary.
                foreach (var titulo in lote.TitulosEmCobranca) {
                    registro = string.Empty;
                    registro += titulo.CodigoDoBanco.ToString("000");
                    registro += titulo.CodigoDoLote.ToString("0000");
                    registro += titulo.TipoDeRegistro.ToString("0");
                    registro += titulo.NumeroDoRegistro.ToString("00000");
                    registro += titulo.Segmento;
                    registro += titulo.TipoDeMovimento.ToString("0");
                    registro += titulo.CodigoDaInstrucao.ToString("00");
                    registro += titulo.CodigoDeBarras;
                    registro += titulo.NomeDoFavorecido.Truncate(30).PadRight(30);
                    registro += titulo.DataDeVencimento.ToString("ddMMyyyy");
                    registro += this.decimalParaInteiro(titulo.ValorNominalDoTitulo).ToString("000000000000000");
                    registro += this.decimalParaInteiro(titulo.ValorDosDescontos).ToString("000000000000000");
                    registro += this.decimalParaInteiro(titulo.ValorDosAcrescimos).ToString("000000000000000");
                    registro += titulo.DataDePagamento.ToString("ddMMyyyy");
                    registro += this.decimalParaInteiro(titulo.ValorDoPagamento).ToString("000000000000000");
                    registro += new string('0', 15);
                    registro += titulo.SeuNumero.Truncate(20).PadRight(20);
                    registro += new string(' ', 20);
                    registro += titulo.CodigoDaMoeda.ToString("00");
                    registro += new string(' ', 6);
                    registro += new string(' ', 10);
                    sb.AppendLine(registro);
                }

                registro = string.Empty;
                registro += lote.Rodape.CodigoDoBanco.ToString("000");
                registro += lote.Rodape.CodigoDoLote.ToString("0000");
                registro += lote.Rodape.TipoDeRegistro.ToString("0");
                registro += new string(' ', 9);
                registro += lote.Rodape.QuantidadeDeRegistros.ToString("000000");
                registro += this.decimalParaInteiro(lote.Rodape.ValorDosPagamentos).ToString("000000000000000000");
                registro += new string('0', 18);
                registro += new string('0', 6);
                registro += new string(' ', 165);
                registro += new string(' ', 10);
                sb.AppendLine(registro);
            }

            registro = string.Empty;
            registro += remessa.Rodape.CodigoDoBanco.ToString("000");
            registro += remessa.Rodape.CodigoDoLote.ToString("0000");
            registro += remessa.Rodape.TipoDeRegistro.ToString("0");
            registro += new string(' ', 9);
            registro += remessa.Rodape.QuantidadeDeLotes.ToString("000000");
            registro += remessa.Rodape.QuantidadeDeRegistros.ToString("000000");
            registro += remessa.Rodape.QuantidadeDeContasParaConciliacao.ToString("000000");
            registro += new string(' ', 205);
            sb.Append(registro);
            sb.AppendLine();

            // Returned without the Encode step applied in the Banco do Brasil builder, so
            // conversion to bytes is left to the caller.
            return sb.ToString();
        }

        /// <summary>
        /// Scales to cents and rounds with decimal.Round's default banker's rounding, which sends a
        /// midpoint to the even neighbour. For example, 12.345 becomes 1234.5 and rounds to 1234,
        /// while 12.355 becomes 1235.5 and rounds to 1236. The cast to long keeps the sign, and the
        /// digit patterns used by callers only set a minimum width.
        /// </summary>
        private long decimalParaInteiro(decimal valor) {
            return (long)decimal.Round(valor * 100M, 0);
        }
    }
}
