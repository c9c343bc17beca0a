/*
 * Holds a client, supplier or employee record, with identity documents, address, contacts, ledger
 * account ids, rebate and billing settings, plus child lists of categories and bank accounts.
 * Every setter skips equal values and raises PropertyChanged, both for the property itself and for
 * read-only properties derived from it. Municipio, UnidadeDeNegocio and each account's Banco are
 * loaded from the repository on first read and cached until their id changes. Categories and
 * accounts subscribe to the owner's PropertyChanged, so they follow its Id and Repositorio.
 * DetectaAlteracoesSped compares a DTO with the current values, so it must run before Atualiza
 * copies that DTO in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;
using Infra.TypeExtension;
using static Domain.Financeiro.ClienteFornecedorBO;

namespace Domain.Financeiro
{
    /// <summary>
    /// Setters compare strings ordinally and numbers, bools and nullables with equality. For
    /// example, changing Nome from "Ana" to "ana" raises an event, while assigning null over null
    /// does not.
    /// </summary>
    public class ClienteFornecedorBO : BasicBO
    {

        #region backings
        /// <summary>
        /// Backing fields, written only through the property setters below and through Atualiza,
        /// which itself goes through those setters.
        /// </summary>
        private string nome;
        private string nomeFantasia;
        private bool juridica;
        private string cnpj;
        private string cpf;
        private string rg;
        private string inscricaoEstadual;
        private string logradouro;
        private string numero;
        private string complemento;
        /// <summary>
        /// Non-nullable, so a new record starts at 0 and Municipio queries the repository with 0
        /// until an id is set.
        /// </summary>
        private int idMunicipio;
        private string cep;
        private string email;
        private string emailNotificacaoPagamentos;
        private string telefone;
        private string fax;
        private string telefone1;
        private string telefone2;
        private bool isCliente;
        private bool isFornecedor;
        private bool isFuncionario;
        private bool ativo;
        /// <summary>
        /// Nullable account ids: null and null compare equal in the setters, so clearing an already
        /// empty id raises nothing.
        /// </summary>
        private int? idContaCliente;
        private int? idContaFornecedor;
        private int? idContaFuncionario;
        private string bairro;
        private string inscricaoMunicipal;
        private string formaDeLancamentoDosRebates;
        private decimal percentagemDeRebateMateriais;
        private decimal percentagemDeRebateServicos;
        private int? idModeloNFServicos;
        private decimal taxaDeAdministracao;
        private string formaDeCobranca;
        private int? idContaDeReceita;
        private int? idUnidadeDeNegocio;
        private string emailNFe;
        private string pais;
        private bool isProtestar;
        private int diasProtesto;
        private string chavesPix;
        private bool isEnvioAutomaticoNFSe;

        /// <summary>
        /// Lazily loaded related objects, where null means not yet loaded. The IdMunicipio and
        /// IdUnidadeDeNegocio setters reset them so the next read fetches the new target.
        /// </summary>
        private MunicipioBO municipio;
        private UnidadeDeNegocioBO unidadeDeNegocio;
        #endregion

        #region Propriedades

        public string Nome
        {
            get { return this.nome; }
            set
            {
                // The early return keeps bindings and subscribed children from reacting to
                // assignments that change nothing, such as Atualiza copying an unchanged DTO.
                if (string.Equals(this.nome, value, StringComparison.Ordinal)) { return; }
                this.nome = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Nome));
            }
        }
        public string NomeFantasia
        {
            get { return this.nomeFantasia; }
            set
            {
                if (string.Equals(this.nomeFantasia, value, StringComparison.Ordinal)) { return; }
                this.nomeFantasia = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.NomeFantasia));
            }
        }
        /// <summary>
        /// Juridica decides which document CnpjCpf and CpfCnpjFormatado expose, so it notifies
        /// those and both IsPessoa flags before its own name.
        /// </summary>
        public bool Juridica
        {
            get { return this.juridica; }
            set
            {
                if (this.juridica == value) { return; }
                this.juridica = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.CnpjCpf));
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.CpfCnpjFormatado));
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IsPessoaJuridica));
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IsPessoaFisica));
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Juridica));
            }
        }
        /// <summary>
        /// Changing the CNPJ also changes CnpjCpf, the formatted text and the eight-character root,
        /// so all three are notified.
        /// </summary>
        public string Cnpj
        {
            get { return this.cnpj; }
            set
            {
                if (string.Equals(this.cnpj, value, StringComparison.Ordinal)) { return; }
                this.cnpj = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.CnpjCpf));
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.CpfCnpjFormatado));
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.RaizDoCnpj));
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Cnpj));
            }
        }
        public string Cpf
        {
            get { return this.cpf; }
            set
            {
                if (string.Equals(this.cpf, value, StringComparison.Ordinal)) { return; }
                this.cpf = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.CnpjCpf));
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.CpfCnpjFormatado));
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Cpf));
            }
        }
        /// <summary>
        /// The document that is not selected stays stored. Switching Juridica back shows the old
        /// value again, because nothing clears it.
        /// </summary>
        public string CnpjCpf { get { return this.Juridica ? this.Cnpj : this.Cpf; } }
        public string CpfCnpjFormatado
        {
            get
            {
                // Mask placeholders: the CNPJ mask has fourteen '#' positions and the CPF mask
                // eleven, so each expects the digit-only value of that length.
                return (this.Juridica
                    ? this.Cnpj.Formatted("##.###.###/####-##")
                    : this.Cpf.Formatted("###.###.###-##"));
            }
        }
        public string Rg
        {
            get { return this.rg; }
            set
            {
                if (string.Equals(this.rg, value, StringComparison.Ordinal)) { return; }
                this.rg = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Rg));
            }
        }
        /// <summary>
        /// The setter also notifies InscricaoEstadualSemFormatacao, which is derived from this
        /// value.
        /// </summary>
        public string InscricaoEstadual
        {
            get { return this.inscricaoEstadual; }
            set
            {
                if (string.Equals(this.inscricaoEstadual, value, StringComparison.Ordinal)) { return; }
                this.inscricaoEstadual = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.InscricaoEstadualSemFormatacao));
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.InscricaoEstadual));
            }
        }
        public string Logradouro
        {
            get { return this.logradouro; }
            set
            {
                if (string.Equals(this.logradouro, value, StringComparison.Ordinal)) { return; }
                this.logradouro = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Logradouro));
            }
        }
        public string Numero
        {
            get { return this.numero; }
            set
            {
                if (string.Equals(this.numero, value, StringComparison.Ordinal)) { return; }
                this.numero = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Numero));
            }
        }
        public string Complemento
        {
            get { return this.complemento; }
            set
            {
                if (string.Equals(this.complemento, value, StringComparison.Ordinal)) { return; }
                this.complemento = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Complemento));
            }
        }
        /// <summary>
        /// Nulling the municipio cache means a read after the id changes triggers a fresh
        /// repository query instead of returning the previous municipality.
        /// </summary>
        public int IdMunicipio
        {
            get { return this.idMunicipio; }
            set
            {
                if (this.idMunicipio == value) { return; }
                this.idMunicipio = value;
                this.municipio = null;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Municipio));
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IdMunicipio));
            }
        }
        public string Cep
        {
            get { return this.cep; }
            set
            {
                if (string.Equals(this.cep, value, StringComparison.Ordinal)) { return; }
                this.cep = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Cep));
            }
        }
        public string Email
        {
            get { return this.email; }
            set
            {
                if (string.Equals(this.email, value, StringComparison.Ordinal)) { return; }
                this.email = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Email));
            }
        }
        public string EmailNotificacaoPagamentos
        {
            get { return this.emailNotificacaoPagamentos; }
            set
            {
                if (string.Equals(this.emailNotificacaoPagamentos, value, StringComparison.Ordinal)) { return; }
                this.emailNotificacaoPagamentos = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.EmailNotificacaoPagamentos));
            }
        }
        public string Telefone
        {
            get { return this.telefone; }
            set
            {
                if (string.Equals(this.telefone, value, StringComparison.Ordinal)) { return; }
                this.telefone = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Telefone));
            }
        }
        public string Fax
        {
            get { return this.fax; }
            set
            {
                if (string.Equals(this.fax, value, StringComparison.Ordinal)) { return; }
                this.fax = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Fax));
            }
        }
        public string Telefone1
        {
            get { return this.telefone1; }
            set
            {
                if (string.Equals(this.telefone1, value, StringComparison.Ordinal)) { return; }
                this.telefone1 = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Telefone1));
            }
        }
        public string Telefone2
        {
            get { return this.telefone2; }
            set
            {
                if (string.Equals(this.telefone2, value, StringComparison.Ordinal)) { return; }
                this.telefone2 = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Telefone2));
            }
        }
        public bool IsCliente
        {
            get { return this.isCliente; }
            set
            {
                if (this.isCliente == value) { return; }
                this.isCliente = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IsCliente));
            }
        }
        public bool IsFornecedor
        {
            get { return this.isFornecedor; }
            set
            {
                if (this.isFornecedor == value) { return; }
                this.isFornecedor = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IsFornecedor));
            }
        }
        public bool IsFuncionario
        {
            get { return this.isFuncionario; }
            set
            {
                if (this.isFuncionario == value) { return; }
                this.isFuncionario = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IsFuncionario));
            }
        }
        public bool Ativo
        {
            get { return this.ativo; }
            set
            {
                if (this.ativo == value) { return; }
                this.ativo = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Ativo));
            }
        }
        /// <summary>
        /// The remaining setters follow the same skip-if-equal pattern. Nullable ids use lifted ==
        /// and decimals use decimal.Equals.
        /// </summary>
        public int? IdContaCliente
        {
            get { return this.idContaCliente; }
            set
            {
                if (this.idContaCliente == value) { return; }
                this.idContaCliente = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IdContaCliente));
            }
        }
        public int? IdContaFornecedor
        {
            get { return this.idContaFornecedor; }
            set
            {
                if (this.idContaFornecedor == value) { return; }
                this.idContaFornecedor = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IdContaFornecedor));
            }
        }
        public int? IdContaFuncionario
        {
            get { return this.idContaFuncionario; }
            set
            {
                if (this.idContaFuncionario == value) { return; }
                this.idContaFuncionario = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IdContaFuncionario));
            }
        }
        public string Bairro
        {
            get { return this.bairro; }
            set
            {
                if (string.Equals(this.bairro, value, StringComparison.Ordinal)) { return; }
                this.bairro = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Bairro));
            }
        }
        public string InscricaoMunicipal
        {
            get { return this.inscricaoMunicipal; }
            set
            {
                if (string.Equals(this.inscricaoMunicipal, value, StringComparison.Ordinal)) { return; }
                this.inscricaoMunicipal = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.InscricaoMunicipal));
            }
        }
        public string FormaDeLancamentoDosRebates
        {
            get { return this.formaDeLancamentoDosRebates; }
            set
            {
                if (string.Equals(this.formaDeLancamentoDosRebates, value, StringComparison.Ordinal)) { return; }
                this.formaDeLancamentoDosRebates = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.FormaDeLancamentoDosRebates));
            }
        }
        public decimal PercentagemDeRebateMateriais
        {
            get { return this.percentagemDeRebateMateriais; }
            set
            {
                // decimal.Equals compares numeric value, so replacing 1.0m with 1.00m counts as
                // equal and raises no event.
                if (decimal.Equals(this.percentagemDeRebateMateriais, value)) { return; }
                this.percentagemDeRebateMateriais = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.PercentagemDeRebateMateriais));
            }
        }
        public decimal PercentagemDeRebateServicos
        {
            get { return this.percentagemDeRebateServicos; }
            set
            {
                if (decimal.Equals(this.percentagemDeRebateServicos, value)) { return; }
                this.percentagemDeRebateServicos = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.PercentagemDeRebateServicos));
            }
        }
        public int? IdModeloNFServicos
        {
            get { return this.idModeloNFServicos; }
            set
            {
                if (this.idModeloNFServicos == value) { return; }
                this.idModeloNFServicos = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IdModeloNFServicos));
            }
        }
        public decimal TaxaDeAdministracao
        {
            get { return this.taxaDeAdministracao; }
            set
            {
                if (decimal.Equals(this.taxaDeAdministracao, value)) { return; }
                this.taxaDeAdministracao = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.TaxaDeAdministracao));
            }
        }
        public string FormaDeCobranca
        {
            get { return this.formaDeCobranca; }
            set
            {
                if (string.Equals(this.formaDeCobranca, value, StringComparison.Ordinal)) { return; }
                this.formaDeCobranca = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.FormaDeCobranca));
            }
        }
        public int? IdContaDeReceita
        {
            get { return this.idContaDeReceita; }
            set
            {
                if (this.idContaDeReceita == value) { return; }
                this.idContaDeReceita = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IdContaDeReceita));
            }
        }
        /// <summary>
        /// Like IdMunicipio, the cached business unit is dropped and UnidadeDeNegocio is notified
        /// as well.
        /// </summary>
        public int? IdUnidadeDeNegocio
        {
            get { return this.idUnidadeDeNegocio; }
            set
            {
                if (this.idUnidadeDeNegocio == value) { return; }
                this.idUnidadeDeNegocio = value;
                this.unidadeDeNegocio = null;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.UnidadeDeNegocio));
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IdUnidadeDeNegocio));
            }
        }
        public string EmailNFe
        {
            get { return this.emailNFe; }
            set
            {
                if (string.Equals(this.emailNFe, value, StringComparison.Ordinal)) { return; }
                this.emailNFe = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.EmailNFe));
            }
        }
        public string Pais
        {
            get { return this.pais; }
            set
            {
                if (string.Equals(this.pais, value, StringComparison.Ordinal)) { return; }
                this.pais = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Pais));
            }
        }
        public bool IsProtestar
        {
            get { return this.isProtestar; }
            // Same skip-if-equal pattern as the other setters, written on one line.
            set { if (this.isProtestar == value) return; this.isProtestar = value; this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IsProtestar)); }
        }
        public int DiasProtesto
        {
            get { return this.diasProtesto; }
            set
            {
                if (this.diasProtesto == value) return;
                this.diasProtesto = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.DiasProtesto));
            }
        }
        public string ChavesPix
        {
            get { return this.chavesPix; }
            set
            {
                if (string.Equals(this.chavesPix, value, StringComparison.Ordinal)) { return; }
                this.chavesPix = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.ChavesPix));
            }
        }
        public bool IsEnvioAutomaticoNFSe
        {
            get { return this.isEnvioAutomaticoNFSe; }
            set
            {
                if (this.isEnvioAutomaticoNFSe == value) return;
                this.isEnvioAutomaticoNFSe = value;
                this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IsEnvioAutomaticoNFSe));
            }
        }

        /// <summary>
        /// The getter hands out the mutable list. Adding directly with List.Add skips the owner id,
        /// repository and subscription that AdicionaContaCorrente sets up.
        /// </summary>
        public List<ContaCorrente> ContasCorrentes { get; } = new List<ContaCorrente>();
        /// <summary>
        /// Same rule as ContasCorrentes: go through AdicionaCategoria and RemoveCategoria so the
        /// event subscription stays in step with the list.
        /// </summary>
        public List<Categoria> Categorias { get; } = new List<Categoria>();

        //somente leitura
        public string RaizDoCnpj
        {
            get
            {
                // Null, empty and the fourteen-zero value all yield null. Otherwise the first
                // eight characters are returned, e.g. "12345678000195" gives "12345678".
                if (string.IsNullOrEmpty(this.Cnpj) || this.Cnpj == "00000000000000") { return null; }
                return this.Cnpj.Left(8);
            }
        }
        /// <summary>
        /// validaCpfEInscricaoEstadual compares this against the DTO's value passed through the
        /// same extension, so both sides get the same normalization.
        /// </summary>
        public string InscricaoEstadualSemFormatacao { get { return this.InscricaoEstadual.RemoveNonNumericChars(); } }
        /// <summary>
        /// IsPessoaJuridica and IsPessoaFisica are plain views of Juridica and are notified from
        /// its setter.
        /// </summary>
        public bool IsPessoaJuridica { get { return this.Juridica; } }
        public bool IsPessoaFisica { get { return !this.Juridica; } }
        /// <summary>
        /// Loaded once per id through the repository. A missing municipality throws instead of
        /// returning null, so any caller reading it, DetectaAlteracoesSped included, can fail here.
        /// </summary>
        public MunicipioBO Municipio
        {
            get
            {
                if (this.municipio != null) return this.municipio;
                this.municipio = this.repositorio.Municipios.ConsultaMunicipio(this.idMunicipio);
                if (this.municipio == null) throw new Exception($"Município {idMunicipio} não encontrado!");
                // An existing Repositorio on the loaded object is kept, and only a missing one is
                // filled with this object's repository.
                this.municipio.Repositorio = this.municipio.Repositorio ?? this.repositorio;
                return this.municipio;
            }
        }
        /// <summary>
        /// Unlike Municipio, a null id short-circuits to null without a query. A non-null id that
        /// matches nothing throws.
        /// </summary>
        public UnidadeDeNegocioBO UnidadeDeNegocio
        {
            get
            {
                if (this.unidadeDeNegocio != null) return this.unidadeDeNegocio;
                if (this.idUnidadeDeNegocio == null) return null;
                this.unidadeDeNegocio = this.repositorio.UnidadesDeNegocio.ConsultaUnidade(this.idUnidadeDeNegocio.Value);
                if (this.unidadeDeNegocio == null) throw new Exception($"Unidade de negócio não encontrada!");
                this.unidadeDeNegocio.Repositorio = this.unidadeDeNegocio.Repositorio ?? this.repositorio;
                return this.unidadeDeNegocio;
            }
        }

        #endregion

        /// <summary>
        /// The account gets this record's current Id and repository, then listens to
        /// PropertyChanged, so a later Id assignment on the owner (for a new record) reaches it.
        /// Adding the same instance twice subscribes it twice and lists it twice.
        /// </summary>
        public void AdicionaContaCorrente(ContaCorrente contaCorrente)
        {
            contaCorrente.IdClienteFornecedor = this.Id;
            contaCorrente.Repositorio = this.repositorio;
            this.PropertyChanged += contaCorrente.ClienteFornecedorChanged;
            this.ContasCorrentes.Add(contaCorrente);
        }
        /// <summary>
        /// Adds each account in order through AdicionaContaCorrente, so every one is wired the same
        /// way.
        /// </summary>
        public void AdicionaContasCorrentes(IEnumerable<ContaCorrente> contasCorrentes)
        {
            foreach (var conta in contasCorrentes) this.AdicionaContaCorrente(conta);
        }
        /// <summary>
        /// Unsubscribing before removal stops a detached account from following later owner
        /// changes. Removing an account not in the list changes nothing.
        /// </summary>
        public void RemoveContaCorrente(ContaCorrente contaCorrente)
        {
            this.PropertyChanged -= contaCorrente.ClienteFornecedorChanged;
            this.ContasCorrentes.Remove(contaCorrente);
        }
        /// <summary>
        /// Passing ContasCorrentes itself would modify the list while enumerating it, which
        /// List&lt;T&gt; rejects with InvalidOperationException. Atualiza therefore passes a
        /// ToList() copy.
        /// </summary>
        public void RemoveContasCorrentes(IEnumerable<ContaCorrente> contasCorrentes)
        {
            foreach (var conta in contasCorrentes) this.RemoveContaCorrente(conta);
        }

        /// <summary>
        /// Same wiring as AdicionaContaCorrente: owner id, repository and event subscription are
        /// set before the category joins the list.
        /// </summary>
        public void AdicionaCategoria(Categoria categoria)
        {
            categoria.IdClienteFornecedor = this.Id;
            categoria.Repositorio = this.repositorio;
            this.PropertyChanged += categoria.ClienteFornecedorChanged;
            this.Categorias.Add(categoria);
        }
        /// <summary>
        /// Adds each category in order through AdicionaCategoria.
        /// </summary>
        public void AdicionaCategorias(IEnumerable<Categoria> categorias)
        {
            foreach (var categoria in categorias) this.AdicionaCategoria(categoria);
        }
        /// <summary>
        /// Unsubscribes the category's handler and drops it from the list. A category not in the
        /// list is left alone.
        /// </summary>
        public void RemoveCategoria(Categoria categoria)
        {
            this.PropertyChanged -= categoria.ClienteFornecedorChanged;
            this.Categorias.Remove(categoria);
        }
        /// <summary>
        /// Like RemoveContasCorrentes, pass a copy when removing from Categorias itself.
        /// </summary>
        public void RemoveCategorias(IEnumerable<Categoria> categorias)
        {
            foreach (var categoria in categorias) this.RemoveCategoria(categoria);
        }



        /// <summary>
        /// Returns one entry per differing field, holding the value currently stored (the
        /// pre-update value). Example: stored Nome "A" and DTO Nome "B", with nothing else
        /// different, yields one entry with field "03" and ConteudoAnterior "A". Strings use the ==
        /// operator, so null and "" count as a difference.
        /// </summary>
        public List<AlteracaoParticipanteSpedBO> DetectaAlteracoesSped(ClienteFornecedorDTO cliforDTO)
        {

            // Each entry is stamped with today's local date and this record's Id. The numero
            // parameter is the field code chosen by the caller.
            AlteracaoParticipanteSpedBO geraAlteracao(string numeroDoCampo, string conteudoAnterior)
            {
                return new AlteracaoParticipanteSpedBO()
                {
                    ConteudoAnterior = conteudoAnterior,
                    DataAlteracao = DateTime.Today,
                    IdClienteFornecedor = this.Id,
                    NumeroDoCampo = numeroDoCampo
                };

            }

            var retorno = new List<AlteracaoParticipanteSpedBO>();
            // This list is only Nome, Cnpj, Cpf, municipality and the address lines. Other fields
            // changing produce no entry.
            if (cliforDTO.Nome != this.Nome) retorno.Add(geraAlteracao("03", this.Nome));
            if (cliforDTO.Cnpj != this.Cnpj) retorno.Add(geraAlteracao("05", this.Cnpj));
            if (cliforDTO.Cpf != this.Cpf) retorno.Add(geraAlteracao("06", this.Cpf));
            // The municipality entry stores the old municipality's CodigoIBGE, not the id. Because
            // IdMunicipio has not changed yet, the Municipio cache still refers to the stored id.
            if (cliforDTO.IdMunicipio != this.idMunicipio) retorno.Add(geraAlteracao("08", this.Municipio.CodigoIBGE));
            if (cliforDTO.Logradouro != this.Logradouro) retorno.Add(geraAlteracao("10", this.Logradouro));
            if (cliforDTO.Numero != this.Numero) retorno.Add(geraAlteracao("11", this.Numero));
            if (cliforDTO.Complemento != this.Complemento) retorno.Add(geraAlteracao("12", this.Complemento));
            if (cliforDTO.Bairro != this.Bairro) retorno.Add(geraAlteracao("13", this.Bairro));
            return retorno;

        }

        /// <summary>
        /// Validation runs first, so a duplicate document throws before any property is touched.
        /// Then every scalar is copied through its setter, and the categories and accounts are
        /// rebuilt from the DTO, reusing existing instances by key.
        /// </summary>
        public void Atualiza(ClienteFornecedorDTO cliforDTO)
        {

            //regras dos campos
            if (cliforDTO.Juridica) this.validaCnpj(cliforDTO.Cnpj, cliforDTO.Id); else this.validaCpfEInscricaoEstadual(cliforDTO.Cpf, cliforDTO.InscricaoEstadual, cliforDTO.Id);

            //principais
            this.Ativo = cliforDTO.Ativo;
            this.Bairro = cliforDTO.Bairro;
            this.Cep = cliforDTO.Cep;
            this.ChavesPix = cliforDTO.ChavesPix;
            // Cnpj and Cpf are both copied whatever Juridica says, so the unused document keeps
            // whatever the DTO carried.
            this.Cnpj = cliforDTO.Cnpj;
            this.Complemento = cliforDTO.Complemento;
            this.Cpf = cliforDTO.Cpf;
            this.DiasProtesto = cliforDTO.DiasProtesto;
            this.Email = cliforDTO.Email;
            this.EmailNFe = cliforDTO.EmailNFe;
            this.EmailNotificacaoPagamentos = cliforDTO.EmailNotificacaoPagamentos;
            this.Fax = cliforDTO.Fax;
            this.FormaDeCobranca = cliforDTO.FormaDeCobranca;
            this.FormaDeLancamentoDosRebates = cliforDTO.FormaDeLancamentoDosRebates;
            this.IdContaCliente = cliforDTO.IdContaCliente;
            this.IdContaDeReceita = cliforDTO.IdContaDeReceita;
            this.IdContaFornecedor = cliforDTO.IdContaFornecedor;
            this.IdContaFuncionario = cliforDTO.IdContaFuncionario;
            this.IdModeloNFServicos = cliforDTO.IdModeloNFServicos;
            // If the municipality changes, this resets the cached MunicipioBO. That is why
            // DetectaAlteracoesSped has to run before this method.
            this.IdMunicipio = cliforDTO.IdMunicipio;
            this.IdUnidadeDeNegocio = cliforDTO.IdUnidadeDeNegocio;
            this.InscricaoEstadual = cliforDTO.InscricaoEstadual;
            this.InscricaoMunicipal = cliforDTO.InscricaoMunicipal;
            this.IsCliente = cliforDTO.IsCliente;
            this.IsEnvioAutomaticoNFSe = cliforDTO.IsEnvioAutomaticoNFSe;
            this.IsFornecedor = cliforDTO.IsFornecedor;
            this.IsFuncionario = cliforDTO.IsFuncionario;
            this.IsProtestar = cliforDTO.IsProtestar;
            // Juridica is assigned after Cnpj and Cpf, so its notifications for CnpjCpf and
            // CpfCnpjFormatado reflect the new documents.
            this.Juridica = cliforDTO.Juridica;
            this.Logradouro = cliforDTO.Logradouro;
            this.Nome = cliforDTO.Nome;
            this.NomeFantasia = cliforDTO.NomeFantasia;
            this.Numero = cliforDTO.Numero;
            this.Pais = cliforDTO.Pais;
            this.PercentagemDeRebateMateriais = cliforDTO.PercentagemDeRebateMateriais;
            this.PercentagemDeRebateServicos = cliforDTO.PercentagemDeRebateServicos;
            this.Rg = cliforDTO.Rg;
            this.TaxaDeAdministracao = cliforDTO.TaxaDeAdministracao;
            this.Telefone = cliforDTO.Telefone;
            this.Telefone1 = cliforDTO.Telefone1;
            this.Telefone2 = cliforDTO.Telefone2;
            // The stored TimeStamp is replaced with the one the DTO carries.
            this.TimeStamp = cliforDTO.TimeStamp;

            //categorias
            var categoriasIndex = this.Categorias.ToDictionary(c => c.IdCategoria);
            // The index above is built before this removal and holds the old instances by
            // IdCategoria. Two existing categories with the same IdCategoria would make
            // ToDictionary throw ArgumentException.
            this.RemoveCategorias(this.Categorias.ToList());
            // Example: existing categories {5, 7} and DTO ids [7, 9]. Category 7 keeps its
            // instance and Id, 9 gets a new Categoria, and 5 stays detached and unsubscribed.
            foreach (var idCat in cliforDTO.IdsCategorias)
            {
                var categoria = categoriasIndex.ContainsKey(idCat) ? categoriasIndex[idCat] : new Categoria();
                // The category is attached before IdCategoria is set, so a new instance already
                // has the owner id and repository when its own change event fires.
                this.AdicionaCategoria(categoria);
                categoria.IdCategoria = idCat;
            }

            //contasCorrentes
            var contasIndex = this.ContasCorrentes.Where(c => c.Id != 0).ToDictionary(c => c.Id);
            // The index excludes accounts whose Id is 0, so unsaved accounts are dropped. A DTO
            // account with Id 0 always gets a new ContaCorrente, because no key 0 exists.
            this.RemoveContasCorrentes(this.ContasCorrentes.ToList());
            foreach (var conta in cliforDTO.ContasCorrentes)
            {
                // Reused accounts keep their own Id. Every listed field is then overwritten from
                // the DTO, whose names differ: CodigoDaAgencia feeds CodigoAgencia and
                // NumeroDaConta feeds Numero.
                var contaCorrente = contasIndex.ContainsKey(conta.Id) ? contasIndex[conta.Id] : new ContaCorrente();
                this.AdicionaContaCorrente(contaCorrente);
                contaCorrente.CodigoAgencia = conta.CodigoDaAgencia;
                contaCorrente.IdBanco = conta.IdBanco;
                contaCorrente.NomeDoFavorecido = conta.NomeDoFavorecido;
                contaCorrente.Numero = conta.NumeroDaConta;
                contaCorrente.Operacao = conta.Operacao;
                contaCorrente.TimeStamp = conta.TimeStamp;
                contaCorrente.TipoDeConta = conta.TipoDeConta;
                contaCorrente.Variacao = conta.Variacao;
            }
            
        }

        /// <summary>
        /// The fourteen-zero value skips the lookup, so many records can share it. Any other CNPJ
        /// found on a record with a different Id throws. Finding the record being edited (same Id)
        /// passes.
        /// </summary>
        private void validaCnpj(string cnpj, int id)
        {
            if (cnpj == "00000000000000") return;
            var achado = this.repositorio.ClientesFornecedores.ConsultaPeloCnpj(cnpj);
            if (achado != null && achado.Id != id) throw new Exception("Cnpj já cadastrado!");
        }

        /// <summary>
        /// The fourteen... rather the eleven-zero value skips the check. When other records share
        /// the CPF, the save is rejected only if one of them, with a different Id, has the same
        /// state registration.
        /// </summary>
        private void validaCpfEInscricaoEstadual(string cpf, string inscricaoEstadual, int id)
        {
            if (cpf == "00000000000") return;
            var cpfsAchados = this.repositorio.ClientesFornecedores.ListaClientesFornecedoresPeloCpf(cpf);
            // With no record using this CPF, the state registration is not examined at all.
            if (!cpfsAchados.Any()) return;
            // A null registration conflicts only with another record whose registration is also
            // null.
            if (inscricaoEstadual == null && cpfsAchados.Any(c => c.InscricaoEstadual == null && c.Id != id))
            {
                throw new Exception("Cpf e inscrição estadual já cadastrados!");
            }
            else if (cpfsAchados.Any(c => c.InscricaoEstadualSemFormatacao == inscricaoEstadual.RemoveNonNumericChars() && c.Id != id))
            {
                throw new Exception("Cpf e inscrição estadual já cadastrados!");
            }
        }

        #region Subclasses

        /// <summary>
        /// Links the owning record to one category id. Its IdClienteFornecedor and repository are
        /// set on attach and then kept current by ClienteFornecedorChanged.
        /// </summary>
        public class Categoria : BasicBO
        {
            #region Backings
            /// <summary>
            /// Set by AdicionaCategoria and updated whenever the owner raises a change named "Id".
            /// </summary>
            private int idClienteFornecedor;
            private int idCategoria;
            #endregion

            #region Propriedades
            public int IdClienteFornecedor
            {
                get { return this.idClienteFornecedor; }
                set
                {
                    if (this.idClienteFornecedor == value) { return; }
                    this.idClienteFornecedor = value;
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IdClienteFornecedor));
                }
            }
            public int IdCategoria
            {
                get { return this.idCategoria; }
                set
                {
                    if (this.idCategoria == value) { return; }
                    this.idCategoria = value;
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IdCategoria));
                }
            }
            #endregion

            /// <summary>
            /// Only the property names "Id" and "Repositorio" are acted on, and all others are
            /// ignored. The sender is cast with as ClienteFornecedorBO, so it must be the owning
            /// record.
            /// </summary>
            public void ClienteFornecedorChanged(object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "Id":
                        this.IdClienteFornecedor = (sender as ClienteFornecedorBO).Id;
                        break;
                    case "Repositorio":
                        // The child writes the repositorio field directly rather than a property,
                        // so the child raises no change event of its own here.
                        this.repositorio = (sender as ClienteFornecedorBO).Repositorio;
                        break;
                }
            }
        }
        /// <summary>
        /// Bank account owned by the record. The agency code and account number are free text,
        /// split at the first hyphen into a numeric part and a one-character check digit.
        /// </summary>
        public class ContaCorrente : BasicBO
        {
            #region BackingFields
            private int idClienteFornecedor;
            private int idBanco;
            private string codigoAgencia;
            private string nomeDoFavorecido;
            private string numero;
            private string tipoDeConta;
            private string operacao;
            private string variacao;

            /// <summary>
            /// Cache for Banco, cleared by the IdBanco setter so the next read loads the newly
            /// selected bank.
            /// </summary>
            private BancoBO banco;
            #endregion



            public int IdClienteFornecedor
            {
                get { return this.idClienteFornecedor; }
                set
                {
                    if (this.idClienteFornecedor == value) { return; }
                    this.idClienteFornecedor = value;
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IdClienteFornecedor));
                }
            }
            public int IdBanco
            {
                get { return this.idBanco; }
                set
                {
                    if (this.idBanco == value) { return; }
                    this.idBanco = value;
                    this.banco = null;
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Banco));
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.IdBanco));
                }
            }
            public string CodigoAgencia
            {
                get { return this.codigoAgencia; }
                set
                {
                    if (string.Equals(this.codigoAgencia, value, StringComparison.Ordinal)) { return; }
                    this.codigoAgencia = value;
                    // The agency's derived parts are read from this string, so both are notified
                    // along with CodigoAgencia.
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.CodigoAgenciaSemDigitoVerificador));
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.DigitoVerificadorDaAgencia));
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.CodigoAgencia));
                }
            }
            public string NomeDoFavorecido
            {
                get { return this.nomeDoFavorecido; }
                set
                {
                    if (string.Equals(this.nomeDoFavorecido, value, StringComparison.Ordinal)) { return; }
                    this.nomeDoFavorecido = value;
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.NomeDoFavorecido));
                }
            }
            public string Numero
            {
                get { return this.numero; }
                set
                {
                    if (string.Equals(this.numero, value, StringComparison.Ordinal)) { return; }
                    this.numero = value;
                    // Numero feeds three derived properties, each notified before the number
                    // itself.
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.NumeroContaSemDigitoVerificador));
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.DigitoVerificadorDaConta));
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.DigitoVerificadorDaAgenciaConta));
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Numero));
                }
            }
            public string TipoDeConta
            {
                get { return this.tipoDeConta; }
                set
                {
                    if (string.Equals(this.tipoDeConta, value, StringComparison.Ordinal)) { return; }
                    this.tipoDeConta = value;
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.TipoDeConta));
                }
            }
            public string Operacao
            {
                get { return this.operacao; }
                set
                {
                    if (string.Equals(this.operacao, value, StringComparison.Ordinal)) { return; }
                    this.operacao = value;
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Operacao));
                }
            }
            public string Variacao
            {
                get { return this.variacao; }
                set
                {
                    if (string.Equals(this.variacao, value, StringComparison.Ordinal)) { return; }
                    this.variacao = value;
                    this.OnPropertyChanged(HelperBO.GetPropertyName(() => this.Variacao));
                }
            }
            /// <summary>
            /// Null gives 0. When a hyphen exists past the first character, only the part before it
            /// goes to ToInt: "1234-5" has the hyphen at 4, so "1234" is converted. A leading
            /// hyphen, as in "-5", sends the whole string to ToInt.
            /// </summary>
            public int CodigoAgenciaSemDigitoVerificador
            {
                get
                {
                    if (this.codigoAgencia == null) return 0;
                    var pos = this.codigoAgencia.IndexOf("-", StringComparison.Ordinal);
                    if (pos > 0) return this.codigoAgencia.Left(pos).ToInt();
                    return this.codigoAgencia.ToInt();
                }
            }
            /// <summary>
            /// Returns the single character after the first hyphen: "1234-5" gives "5" and
            /// "1234-56" gives "5". Null, no hyphen, or a leading hyphen give one space.
            /// </summary>
            public string DigitoVerificadorDaAgencia
            {
                get
                {
                    if (this.codigoAgencia == null) return " ";
                    var pos = this.codigoAgencia.IndexOf("-", StringComparison.Ordinal);
                    if (pos <= 0) return " ";
                    // When the hyphen is the last character, as in "1234-", Substring throws
                    // ArgumentOutOfRangeException and the catch returns a single space instead.
                    try
                    { return this.codigoAgencia.Substring(pos + 1, 1); }
                    catch (Exception) { return " "; }
                }
            }
            /// <summary>
            /// Same split as CodigoAgenciaSemDigitoVerificador, applied to Numero: "98765-4" parses
            /// "98765" and null gives 0.
            /// </summary>
            public int NumeroContaSemDigitoVerificador
            {
                get
                {
                    if (this.Numero == null) return 0;
                    var pos = this.Numero.IndexOf("-", StringComparison.Ordinal);
                    if (pos > 0) return this.Numero.Left(pos).ToInt();
                    return this.Numero.ToInt();
                }
            }
            /// <summary>
            /// Same rules as DigitoVerificadorDaAgencia, applied to Numero. This getter always
            /// returns exactly one character, a space when no digit follows a hyphen.
            /// </summary>
            public string DigitoVerificadorDaConta
            {
                get
                {
                    if (this.Numero == null) return new string(' ', 1);
                    var pos = this.Numero.IndexOf("-", StringComparison.Ordinal);
                    if (pos <= 0) return new string(' ', 1);
                    try
                    { return this.Numero.Substring(pos + 1, 1); }
                    catch (Exception) { return new string(' ', 1); }
                }
            }
            /// <summary>
            /// Reads Numero with the same steps as DigitoVerificadorDaConta, so both return the
            /// same character for any value.
            /// </summary>
            public string DigitoVerificadorDaAgenciaConta
            {
                get
                {
                    if (this.Numero == null) return new string(' ', 1);
                    var pos = this.Numero.IndexOf("-", StringComparison.Ordinal);
                    if (pos <= 0) return new string(' ', 1);
                    try
                    { return this.Numero.Substring(pos + 1, 1); }
                    catch (Exception) { return new string(' ', 1); }
                }
            }
            #region RepositorioPropriedade
            /// <summary>
            /// Loaded on first read and cached. A missing bank throws with its id in the message.
            /// </summary>
            public BancoBO Banco
            {
                get
                {
                    if (this.banco != null) return this.banco;
                    this.banco = this.repositorio.Bancos.Consulta(this.idBanco);
                    if (this.banco == null) throw new Exception($"Banco {this.idBanco} não encontrado!");
                    // Unlike Municipio, this always overwrites the loaded bank's Repositorio with
                    // this account's repository.
                    this.banco.Repositorio = this.repositorio;
                    return this.banco;
                }
            }
            #endregion
            /// <summary>
            /// Same handler as Categoria's: the account follows the owner's Id and repository when
            /// those names are raised, and ignores every other property.
            /// </summary>
            public void ClienteFornecedorChanged(object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "Id":
                        this.IdClienteFornecedor = (sender as ClienteFornecedorBO).Id;
                        break;
                    case "Repositorio":
                        this.repositorio = (sender as ClienteFornecedorBO).Repositorio;
                        break;
                }
            }
        }

        #endregion
    }
}
