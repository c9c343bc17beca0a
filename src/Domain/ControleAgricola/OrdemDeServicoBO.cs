using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using DataTransfer.DTO;

using Domain.ContabilidadeGerencial;
using Domain.Estoques;
using Domain.Evento;
using Domain.PlanejamentoAgricola;

using Infra.TypeExtension;

using MobileDataTransfer.Events;

namespace Domain.ControleAgricola
{
    /// <summary>
    /// Root object of the order. Each settable property follows one pattern: return early when the
    /// new value equals the stored one, store it, clear any cached entity tied to it, then raise
    /// PropertyChanged for the dependent property first and the property itself second. Repository
    /// access goes through the inherited repositorio, which must be set before any lazy getter or
    /// any Baixa, Devolve or Contabiliza method runs, since those dereference it directly.
    /// </summary>
    public class OrdemDeServicoBO : BasicBO
    {
        private int? idContratoDeServico;
        private int idOperacaoAgricola;
        private int idCultura;
        private int idAnoAgricola;
        /// <summary>
        /// Cached entities filled on the first read of ContratoDeServico, Operacao, Cultura and
        /// AnoAgricola; the matching id setters reset them to null so the next read queries the
        /// repository again for the new id.
        /// </summary>
        private ContratoDeServicoAgricolaBO contratoDeServico;
        private OperacaoAgricolaBO operacao;
        private CulturaBO cultura;
        private Domain.ContabilidadeGerencial.AnoAgricolaBO anoAgricola;
        private string safra;
        private DateTime dataDeEmissao;
        private DateTime dataExecucaoInicial;
        private DateTime dataExecucaoFinal;
        private int idUsuario;
        private int idFazenda;
        private string situacao;
        private int quantidadeDeLavouras;
        /// <summary>
        /// Stored total area. Unlike Area, which sums the current Lavouras on every read, this
        /// value changes only through its setter; Atualiza fills it from the DTO's field areas, and
        /// the return, service and fuel accounting divide or multiply by it.
        /// </summary>
        private decimal areaTotal;
        private string observacao;
        private string numero;
        private decimal? valorPorHa;
        private DateTime? dataLiquidacao;
        private DateTime? dataCancelamento;
        private string motivoCancelamento;
        private int? idRequisicaoDeMaterial;
        private int? idAutorizacaoDePagamento;
        private int vazao;
        private int capacidadeDoTanque;
        private decimal numeroDeTanques;
        private decimal? umidadeRelativa;
        private decimal? temperatura;
        private decimal? velocidadeDoVento;
        private int? quantidadeDeAgua;

        public int IdAnoAgricola
        {
            get { return this.idAnoAgricola; }
            // Changing the year drops the cached anoAgricola so AnoAgricola reloads for the new
            // id; AnoAgricola is announced before IdAnoAgricola, and both notifications happen
            // after the new id is already stored.
            set
            {
                if (this.idAnoAgricola == value) return;
                this.idAnoAgricola = value;
                this.anoAgricola = null;
                OnPropertyChanged(nameof(AnoAgricola));
                OnPropertyChanged(nameof(IdAnoAgricola));
            }
        }

        public string Safra
        {
            get { return this.safra; }
            set
            {
                // Ordinal comparison, so values that differ only in letter case count as a change
                // and raise the notification.
                if (string.Equals(this.safra, value, StringComparison.Ordinal)) return;
                this.safra = value;
                OnPropertyChanged(nameof(Safra));
            }
        }

        public DateTime DataDeEmissao
        {
            get { return this.dataDeEmissao; }
            set
            {
                // The emission date is the lower bound that Cancela, BaixaEstoque(s) and
                // DevolveEstoque(s) compare their request dates against; an earlier date in any of
                // them throws.
                if (DateTime.Equals(this.dataDeEmissao, value)) return;
                this.dataDeEmissao = value;
                OnPropertyChanged(nameof(DataDeEmissao));
            }
        }

        public DateTime DataExecucaoInicial
        {
            get { return this.dataExecucaoInicial; }
            set
            {
                if (DateTime.Equals(this.dataExecucaoInicial, value)) return;
                this.dataExecucaoInicial = value;
                OnPropertyChanged(nameof(DataExecucaoInicial));
            }
        }

        public DateTime DataExecucaoFinal
        {
            get { return this.dataExecucaoFinal; }
            set
            {
                if (DateTime.Equals(this.dataExecucaoFinal, value)) return;
                this.dataExecucaoFinal = value;
                OnPropertyChanged(nameof(DataExecucaoFinal));
            }
        }

        public int IdUsuario
        {
            get { return this.idUsuario; }
            set
            {
                if (this.idUsuario == value) return;
                this.idUsuario = value;
                OnPropertyChanged(nameof(IdUsuario));
            }
        }

        public int IdFazenda
        {
            get { return this.idFazenda; }
            set
            {
                if (this.idFazenda == value) return;
                this.idFazenda = value;
                OnPropertyChanged(nameof(IdFazenda));
            }
        }

        public int IdOperacaoAgricola
        {
            get { return this.idOperacaoAgricola; }
            set
            {
                // Same reset-and-notify as IdAnoAgricola: the cached operation is discarded so
                // Operacao queries the repository again on its next read.
                if (this.idOperacaoAgricola == value) return;
                this.idOperacaoAgricola = value;
                this.operacao = null;
                OnPropertyChanged(nameof(Operacao));
                OnPropertyChanged(nameof(IdOperacaoAgricola));
            }
        }

        public int IdCultura
        {
            get { return this.idCultura; }
            set
            {
                // The cached crop is discarded here; every stock and accounting Historico reads
                // Cultura.Nome, so the next of those calls reloads it.
                if (this.idCultura == value) return;
                this.idCultura = value;
                this.cultura = null;
                OnPropertyChanged(nameof(Cultura));
                OnPropertyChanged(nameof(IdCultura));
            }
        }

        public string Situacao
        {
            get { return this.situacao; }
            set
            {
                // Holds the state strings the lifecycle methods compare with ordinal equality: "Em
                // Aberto", "Encerrada" and "Cancelada". The setter itself accepts any string, and
                // Reabre and Cancela treat unknown values as neither closed nor cancelled.
                if (string.Equals(this.situacao, value, StringComparison.Ordinal)) return;
                this.situacao = value;
                OnPropertyChanged(nameof(Situacao));
            }
        }

        public int QuantidadeDeLavouras
        {
            get { return this.quantidadeDeLavouras; }
            set
            {
                if (this.quantidadeDeLavouras == value) return;
                this.quantidadeDeLavouras = value;
                OnPropertyChanged(nameof(QuantidadeDeLavouras));
            }
        }

        public decimal AreaTotal
        {
            get { return this.areaTotal; }
            set
            {
                // Balanco is raised as well because the balance DTO copies AreaTotal; no balance
                // is cached, since Balanco builds a new one on every read.
                if (decimal.Equals(this.areaTotal, value)) return;
                this.areaTotal = value;
                OnPropertyChanged(nameof(Balanco));
                OnPropertyChanged(nameof(AreaTotal));
            }
        }

        public string Observacao
        {
            get { return this.observacao; }
            set
            {
                if (string.Equals(this.observacao, value, StringComparison.Ordinal)) return;
                this.observacao = value;
                OnPropertyChanged(nameof(Observacao));
            }
        }

        public string Numero
        {
            get { return this.numero; }
            set
            {
                if (string.Equals(this.numero, value, StringComparison.Ordinal)) return;
                this.numero = value;
                OnPropertyChanged(nameof(Numero));
            }
        }

        public decimal? ValorPorHa
        {
            get { return this.valorPorHa; }
            set
            {
                // Per-hectare price read by ContabilizaServicoDeTerceiro through ValorPorHa.Value,
                // so that method throws InvalidOperationException while this is null.
                if (Nullable.Equals(this.valorPorHa, value)) return;
                this.valorPorHa = value;
                OnPropertyChanged(nameof(ValorPorHa));
            }
        }

        public DateTime? DataLiquidacao
        {
            get { return this.dataLiquidacao; }
            set
            {
                if (Nullable.Equals(this.dataLiquidacao, value)) return;
                this.dataLiquidacao = value;
                OnPropertyChanged(nameof(DataLiquidacao));
            }
        }

        public DateTime? DataCancelamento
        {
            get { return this.dataCancelamento; }
            set
            {
                // Set by Cancela and cleared by DesfazCancelamento, always together with
                // MotivoCancelamento.
                if (Nullable.Equals(this.dataCancelamento, value)) return;
                this.dataCancelamento = value;
                OnPropertyChanged(nameof(DataCancelamento));
            }
        }

        public string MotivoCancelamento
        {
            get { return this.motivoCancelamento; }
            set
            {
                if (string.Equals(this.motivoCancelamento, value, StringComparison.Ordinal)) return;
                this.motivoCancelamento = value;
                OnPropertyChanged(nameof(MotivoCancelamento));
            }
        }

        public int? IdContratoDeServico
        {
            get { return this.idContratoDeServico; }
            set
            {
                // Clears the cached contract but, unlike the other id setters, raises only
                // IdContratoDeServico and not ContratoDeServico.
                if (Nullable.Equals(this.idContratoDeServico, value)) return;
                this.idContratoDeServico = value;
                this.contratoDeServico = null;
                OnPropertyChanged(nameof(IdContratoDeServico));
            }
        }

        public int? IdRequisicaoDeMaterial
        {
            get { return this.idRequisicaoDeMaterial; }
            set
            {
                if (Nullable.Equals(this.idRequisicaoDeMaterial, value)) return;
                this.idRequisicaoDeMaterial = value;
                OnPropertyChanged(nameof(IdRequisicaoDeMaterial));
            }
        }

        public int? IdAutorizacaoDePagamento
        {
            get { return this.idAutorizacaoDePagamento; }
            set
            {
                // Once this holds a value, Reabre refuses to reopen the order.
                if (Nullable.Equals(this.idAutorizacaoDePagamento, value)) return;
                this.idAutorizacaoDePagamento = value;
                OnPropertyChanged(nameof(IdAutorizacaoDePagamento));
            }
        }

        public int Vazao
        {
            get { return this.vazao; }
            set
            {
                if (this.vazao == value) return;
                this.vazao = value;
                OnPropertyChanged(nameof(Vazao));
            }
        }

        public int CapacidadeDoTanque
        {
            get { return this.capacidadeDoTanque; }
            set
            {
                if (this.capacidadeDoTanque == value) return;
                this.capacidadeDoTanque = value;
                OnPropertyChanged(nameof(CapacidadeDoTanque));
            }
        }

        public decimal NumeroDeTanques
        {
            get { return this.numeroDeTanques; }
            set
            {
                if (decimal.Equals(this.numeroDeTanques, value)) return;
                this.numeroDeTanques = value;
                OnPropertyChanged(nameof(NumeroDeTanques));
            }
        }

        public decimal? UmidadeRelativa
        {
            get { return this.umidadeRelativa; }
            set
            {
                if (Nullable.Equals(this.umidadeRelativa, value)) return;
                this.umidadeRelativa = value;
                OnPropertyChanged(nameof(UmidadeRelativa));
            }
        }

        public decimal? Temperatura
        {
            get { return this.temperatura; }
            set
            {
                if (Nullable.Equals(this.temperatura, value)) return;
                this.temperatura = value;
                OnPropertyChanged(nameof(Temperatura));
            }
        }

        public decimal? VelocidadeDoVento
        {
            get { return this.velocidadeDoVento; }
            set
            {
                if (Nullable.Equals(this.velocidadeDoVento, value)) return;
                this.velocidadeDoVento = value;
                OnPropertyChanged(nameof(VelocidadeDoVento));
            }
        }

        public int? QuantidadeDeAgua
        {
            get { return this.quantidadeDeAgua; }
            set
            {
                if (Nullable.Equals(this.quantidadeDeAgua, value)) return;
                this.quantidadeDeAgua = value;
                OnPropertyChanged(nameof(QuantidadeDeAgua));
            }
        }

        /// <summary>
        /// The child lists are get-only and created with the object. Items should enter through the
        /// Adiciona methods, which also set the parent Id, the repositorio and the event
        /// subscription that a bare Add skips.
        /// </summary>
        public List<LavouraAlvo> Lavouras { get; } = new List<LavouraAlvo>();

        public List<Insumo> Insumos { get; } = new List<Insumo>();

        public List<Maquina> Maquinas { get; } = new List<Maquina>();

        public List<Operador> Operadores { get; } = new List<Operador>();

        public List<Apontamento> Apontamentos { get; } = new List<Apontamento>();

        /// <summary>
        /// Live sum of the current Lavouras areas, recomputed on each read. The retirada accounting
        /// divides by this value while the devolução accounting divides by the stored AreaTotal;
        /// the two agree when AreaTotal was last set by Atualiza from the same field list.
        /// </summary>
        public decimal Area
        {
            get { return this.Lavouras == null ? 0 : this.Lavouras.Sum(l => l.Area);}
        }

        /// <summary>
        /// Stock item ids of all inputs in list order, repeats kept; BaixaEstoques passes them to
        /// the balance query so only those items' current balances at the location are read.
        /// </summary>
        public List<int> IdsItensDeEstoque
        {
            get
            {
                return this.Insumos == null ? new List<int>() : this.Insumos.Select(i => i.IdItemDeEstoque).ToList();
            }
        }

        public OperacaoAgricolaBO Operacao
        {
            // The first read queries the repository by idOperacaoAgricola and throws when nothing
            // is found, so an unknown operation id fails here instead of returning null. The
            // loaded entity receives this order's repositorio so its own lazy properties can load.
            get
            {
                if (this.operacao != null) return this.operacao;
                this.operacao = repositorio.OperacoesAgricolas.Consulta(this.idOperacaoAgricola);
                if (this.operacao == null)
                    throw new Exception(string.Format("Operação {0} não encontrada!", this.idOperacaoAgricola));
                this.operacao.Repositorio = repositorio;
                return this.operacao;
            }
        }

        public CulturaBO Cultura
        {
            // Same lazy pattern as Operacao; an unknown crop id throws here, which stops every
            // method that writes Cultura.Nome into a Historico.
            get
            {
                if (this.cultura != null) return this.cultura;
                this.cultura = repositorio.Culturas.Consulta(this.idCultura);
                if (this.cultura == null)
                    throw new Exception(string.Format("Cultura {0} não encontrada!", this.idCultura));
                this.cultura.Repositorio = repositorio;
                return this.cultura;
            }
        }

        public AnoAgricolaBO AnoAgricola
        {
            // Loaded through ConsultaAno and used by ContabilizaServicoDeTerceiro for AnoFormatado
            // in the entry's Historico; throws when the year is missing.
            get
            {
                if (this.anoAgricola != null) return this.anoAgricola;
                this.anoAgricola = repositorio.AnosAgricolas.ConsultaAno(this.idAnoAgricola);
                if (this.anoAgricola == null)
                    throw new Exception(string.Format("Ano agrícola {0} não encontrado!", this.idAnoAgricola));
                this.anoAgricola.Repositorio = repositorio;
                return this.anoAgricola;
            }
        }

        public ContratoDeServicoAgricolaBO ContratoDeServico
        {
            // Returns null without a query when no contract id is set. A lookup that finds nothing
            // also yields null and is not cached, so each later read queries again.
            // ContabilizaServicoDeTerceiro dereferences the result, so it needs an existing
            // contract.
            get
            {
                if (this.contratoDeServico != null) return this.contratoDeServico;
                if (!this.idContratoDeServico.HasValue) return null;
                this.contratoDeServico = repositorio
                    .ContratosDeServicosAgricolas
                    .Consulta(this.idContratoDeServico.Value);
                if (this.contratoDeServico != null)
                    this.contratoDeServico.Repositorio = repositorio;
                return this.contratoDeServico;
            }
        }

        /// <summary>
        /// Not cached: each read builds a new DTO, loads every input's stock item and runs a
        /// repository query for the order's movements, so reading it repeatedly costs one query per
        /// read.
        /// </summary>
        public BalancoDeOrdemDeServicoDTO Balanco { get { return this.consultaBalanco(); } }

        public string NomesDosTalhoes
        {
            get
            {
                // Distinct field-plot names joined by FromList with a comma; each Lavoura access
                // may load the field and its Talhao from the repository. An empty Lavouras list
                // gives an empty string.
                return this.Lavouras == null || !this.Lavouras.Any()
                    ? string.Empty
                    : this.Lavouras.Select(l => l.Lavoura.Talhao.Nome).Distinct().ToList().FromList(",");
            }
        }
        public string CodigosDosTalhoes
        {
            get
            {
                // Distinct plot codes joined with a comma; this is the text placed after TALHÃO in
                // the Historico of retirada movements and their ledger entries.
                return this.Lavouras == null || !this.Lavouras.Any()
                    ? string.Empty
                    : this.Lavouras.Select(l => l.Lavoura.Talhao.Codigo).Distinct().ToList().FromList(",");
            }
        }

        public string NomesDosOperadores
        {
            get
            {
                // Distinct operator names joined with a comma and a space; loading
                // CadastroDoOperador throws for an operator id that is not found.
                return this.Operadores == null || !this.Operadores.Any()
                    ? string.Empty
                    : this.Operadores.Select(o => o.CadastroDoOperador.Nome).Distinct().ToList().FromList(", ");
            }
        }

        /// <summary>
        /// True when any input shows a withdrawal or a return above zero; an order without inputs
        /// yields false.
        /// </summary>
        public bool ContemMovimentacoes { get { return this.Insumos.Any(i => i.QuantidadeRetirada > 0 || i.QuantidadeDevolvida > 0); } }

        public void AdicionaLavoura(LavouraAlvo lavoura)
        {
            // Stamps the child with the current order Id and the order's repositorio, then
            // subscribes its OrdemChanged to this order's PropertyChanged so a later Id or
            // Repositorio change on the order is copied into the child. Adding the same object
            // twice subscribes it twice and lists it twice.
            lavoura.IdOrdemDeServico = Id;
            lavoura.Repositorio = repositorio;
            PropertyChanged += lavoura.OrdemChanged;
            Lavouras.Add(lavoura);
        }

        public void AdicionaInsumo(Insumo insumo)
        {
            // Same wiring as AdicionaLavoura, for an input line.
            insumo.IdOrdemDeServico = Id;
            insumo.Repositorio = repositorio;
            PropertyChanged += insumo.OrdemChanged;
            Insumos.Add(insumo);
        }

        public void AdicionaMaquina(Maquina maquina)
        {
            // Same wiring as AdicionaLavoura, for a machine line.
            maquina.IdOrdemDeServico = Id;
            maquina.Repositorio = repositorio;
            PropertyChanged += maquina.OrdemChanged;
            Maquinas.Add(maquina);
        }

        public void AdicionaOperador(Operador operador)
        {
            // Same wiring as AdicionaLavoura, for an operator line.
            operador.IdOrdemDeServico = Id;
            operador.Repositorio = repositorio;
            PropertyChanged += operador.OrdemChanged;
            Operadores.Add(operador);
        }

        public void AdicionaApontamento(Apontamento apontamento)
        {
            // Same wiring as AdicionaLavoura, for a time entry; Atualiza never rebuilds this list,
            // so entries added here stay until ExcluiApontamentos removes them.
            apontamento.IdOrdemDeServico = Id;
            apontamento.Repositorio = repositorio;
            PropertyChanged += apontamento.OrdemChanged;
            Apontamentos.Add(apontamento);
        }

        public void AdicionaLavouras(IEnumerable<LavouraAlvo> lavouras)
        {
            // Adds each item through AdicionaLavoura in enumeration order; the sequence is
            // enumerated once and a null sequence throws.
            foreach (var lavoura in lavouras) AdicionaLavoura(lavoura);
        }

        public void AdicionaInsumos(IEnumerable<Insumo> insumos)
        {
            foreach (var insumo in insumos) AdicionaInsumo(insumo);
        }

        public void AdicionaMaquinas(IEnumerable<Maquina> maquinas)
        {
            foreach (var maquina in maquinas) AdicionaMaquina(maquina);
        }

        public void AdicionaOperadores(IEnumerable<Operador> operadores)
        {
            foreach (var operador in operadores) AdicionaOperador(operador);
        }

        public void AdicionaApontamentos(IEnumerable<Apontamento> apontamentos)
        {
            foreach (var apontamento in apontamentos) AdicionaApontamento(apontamento);
        }

        public void Atualiza(OrdemDeServicoDTO ordemDTO, int idUsuario)
        {
            // Header values go through the property setters, so each changed value raises its own
            // notification and id changes drop cached entities. AreaTotal is recalculated from the
            // DTO's field areas instead of copied: fields of 12.5 and 7.5 give 20. Apontamentos
            // are left untouched by this method.
            this.AreaTotal              = ordemDTO.Lavouras == null ? 0 : ordemDTO.Lavouras.Sum(l => l.Area);
            this.CapacidadeDoTanque     = ordemDTO.CapacidadeDoTanque;
            this.DataCancelamento       = ordemDTO.DataCancelamento;
            this.DataDeEmissao          = ordemDTO.DataDeEmissao;
            this.DataExecucaoFinal      = ordemDTO.DataExecucaoFinal;
            this.DataExecucaoInicial    = ordemDTO.DataExecucaoInicial;
            this.DataLiquidacao         = ordemDTO.DataLiquidacao;
            this.Id                     = ordemDTO.Id;
            this.IdAnoAgricola          = ordemDTO.IdAnoAgricola;
            this.IdContratoDeServico    = ordemDTO.IdContratoDeServico;
            this.IdCultura              = ordemDTO.IdCultura;
            this.IdFazenda              = ordemDTO.IdFazenda;
            this.IdOperacaoAgricola     = ordemDTO.IdOperacaoAgricola;
            this.IdRequisicaoDeMaterial = ordemDTO.IdRequisicaoDeMaterial;
            this.IdUsuario              = idUsuario;
            this.MotivoCancelamento     = ordemDTO.MotivoCancelamento;
            this.Numero                 = ordemDTO.Numero;
            this.NumeroDeTanques        = ordemDTO.NumeroDeTanques;
            this.Observacao             = ordemDTO.Observacao;
            this.QuantidadeDeAgua       = ordemDTO.QuantidadeDeAgua;
            this.Safra                  = ordemDTO.Safra;
            this.Situacao               = ordemDTO.Situacao;
            this.Temperatura            = ordemDTO.Temperatura;
            this.TimeStamp              = ordemDTO.TimeStamp;
            this.UmidadeRelativa        = ordemDTO.UmidadeRelativa;
            this.ValorPorHa             = ordemDTO.ValorPorHa;
            this.Vazao                  = ordemDTO.Vazao;
            this.VelocidadeDoVento      = ordemDTO.VelocidadeDoVento;

            // Existing children with a non-zero Id are indexed by Id so that a DTO item with a
            // matching Id updates the same object; DTO items with Id 0 or an unknown Id become new
            // LavouraAlvo instances, and old children absent from the DTO are dropped.
            var lavourasEmBanco = this.Lavouras.Where(l => l.Id != 0).ToDictionary(l => l.Id);
            // Each old child is unsubscribed before the list is cleared: objects not reused stop
            // hearing order events, and reused ones are subscribed again by AdicionaLavoura below,
            // once rather than twice.
            foreach (var lavoura in this.Lavouras) PropertyChanged -= lavoura.OrdemChanged;
            this.Lavouras.Clear();
            // This loop reads ordemDTO.Lavouras directly, so unlike the AreaTotal line above it
            // requires a non-null list.
            foreach (var lavoura in ordemDTO.Lavouras)
            {
                var alvo = lavourasEmBanco.ContainsKey(lavoura.Id) ? lavourasEmBanco[lavoura.Id] : new LavouraAlvo();
                alvo.Area            = lavoura.Area;
                alvo.Id              = lavoura.Id;
                alvo.IdLavoura       = lavoura.IdLavoura;
                // The DTO's IdOrdemDeServico is written here, but AdicionaLavoura then overwrites
                // it with this order's Id.
                alvo.IdOrdemDeServico = lavoura.IdOrdemDeServico;
                alvo.Sequencia        = lavoura.Sequencia;
                alvo.TimeStamp        = lavoura.TimeStamp;

                this.AdicionaLavoura(alvo);
            }

            // Inputs are matched by Id exactly as the fields are. ValorRetirado and ValorDevolvido
            // are not copied from the DTO, so a reused input keeps its current values and a new
            // one starts with the field defaults.
            var insumosEmBanco = this.Insumos.Where(i => i.Id != 0).ToDictionary(i => i.Id);
            foreach (var insumo in this.Insumos) PropertyChanged -= insumo.OrdemChanged;
            this.Insumos.Clear();
            foreach (var insumo in ordemDTO.Insumos)
            {
                var alvo = insumosEmBanco.ContainsKey(insumo.Id) ? insumosEmBanco[insumo.Id] : new Insumo();
                alvo.Dose                = insumo.Dose;
                alvo.DosePorTanque       = insumo.DosePorTanque;
                alvo.Id                  = insumo.Id;
                alvo.IdItemDeEstoque     = insumo.IdItemDeEstoque;
                alvo.IdOrdemDeServico    = insumo.IdOrdemDeServico;
                alvo.QuantidadeDevolvida = insumo.QuantidadeDevolvida;
                alvo.QuantidadeRetirada  = insumo.QuantidadeRetirada;
                alvo.QuantidadeTotal     = insumo.QuantidadeTotal;
                alvo.TimeStamp           = insumo.TimeStamp;

                this.AdicionaInsumo(alvo);
            }

            // Machines are matched by IdItemDeImobilizado, not by Id, so the same machine sent
            // again reuses its object. ToDictionary throws ArgumentException if the current list
            // holds two lines for one machine.
            var maquinasEmBanco = this.Maquinas.ToDictionary(i => i.IdItemDeImobilizado);
            foreach (var maquina in this.Maquinas) PropertyChanged -= maquina.OrdemChanged;
            this.Maquinas.Clear();
            foreach (var maquina in ordemDTO.Maquinas)
            {
                var alvo = maquinasEmBanco.ContainsKey(maquina.IdItemDeImobilizado) ? maquinasEmBanco[maquina.IdItemDeImobilizado] : new Maquina();
                // A reused machine keeps its positive stored Id; only a new or unsaved line takes
                // the Id sent in the DTO.
                alvo.Id                 = alvo.Id > 0 ? alvo.Id : maquina.Id;
                alvo.IdItemDeImobilizado = maquina.IdItemDeImobilizado;
                alvo.IdOrdemDeServico = maquina.IdOrdemDeServico;
                alvo.TimeStamp = maquina.TimeStamp;

                this.AdicionaMaquina(alvo);
            }

            // Operators are matched by IdOperador with the same reuse and duplicate-key behaviour
            // as the machines.
            var operadoresEmBanco = this.Operadores.ToDictionary(i => i.IdOperador);
            foreach (var operador in this.Operadores) PropertyChanged -= operador.OrdemChanged;
            this.Operadores.Clear();
            foreach (var operador in ordemDTO.Operadores)
            {
                var alvo = operadoresEmBanco.ContainsKey(operador.IdOperador) ? operadoresEmBanco[operador.IdOperador] : new Operador();
                // A reused operator line keeps its positive stored Id; otherwise the DTO's Id is
                // taken.
                alvo.Id                 = alvo.Id > 0 ? alvo.Id : operador.Id;
                alvo.IdOperador = operador.IdOperador;
                alvo.IdOrdemDeServico = operador.IdOrdemDeServico;
                alvo.TimeStamp = operador.TimeStamp;

                this.AdicionaOperador(alvo);
            }
        }

        public void ExcluiApontamentos(IEnumerable<int> idsApontamentos)
        {
            // All-or-nothing: every requested id must match a current time entry, otherwise
            // nothing is removed. The check compares matches with the count of ids, so repeating
            // an id also throws (ids 5 and 5 against one entry 5 give 1 match against 2).
            // idsApontamentos is enumerated more than once, so a lazy sequence is evaluated again
            // each time.
            var apontamentosExistentes = this.Apontamentos.Where(a => idsApontamentos.Contains(a.Id)).ToList();
            if (apontamentosExistentes.Count != idsApontamentos.Count())
                throw new Exception("Apontamento(s) não econtrado(s)!");

            foreach (var apontamento in apontamentosExistentes)
            {
                this.Apontamentos.Remove(apontamento);
            }
        }

        public void Cancela(CancelamentoDeOrdemDeServicoDTO cancelamento)
        {
            // Every input error is collected before throwing, so the caller gets all messages in
            // one exception, one per line. The state and withdrawal checks run only once the input
            // is valid.
            var erros = new StringBuilder();

            // The flag is true when a date later than DateTime.MinValue was given; only then is
            // the emission-date comparison made, so a missing date does not also produce the
            // emission-date message.
            var dataNaoInformada = cancelamento.Data > DateTime.MinValue;
            if (!dataNaoInformada) erros.AppendLine("Data não informada!");
            if (dataNaoInformada && cancelamento.Data < this.DataDeEmissao)
                erros.AppendLine("Data de cancelamento inferior à data de emissão da OS!");
            // DateTime.Today is the local date at midnight, so a Data carrying a time of day on
            // today's date already counts as future: today at 10:00 fails, today with no time part
            // passes.
            if (cancelamento.Data > DateTime.Today)
                erros.AppendLine("Data de cancelamento está no futuro!");
            if (string.IsNullOrEmpty(cancelamento.Motivo))
                erros.AppendLine("Motivo não informado!");

            if (erros.Length > 0) throw new Exception(erros.ToString());

            // Only Encerrada and Cancelada are rejected; any other Situacao, including Em Aberto,
            // can be cancelled.
            switch (this.Situacao)
            {
                case "Encerrada": throw new Exception("Operação não permitida para ordem encerrada!");
                case "Cancelada": throw new Exception("A ordem já está cancelada!");
            }

            // Reads Balanco, which queries the repository. The net withdrawal per input is
            // QuantidadeRetirada minus QuantidadeDevolvida, so an order whose withdrawals were
            // fully returned (40 out, 40 back, net 0) can still be cancelled.
            if (this.Balanco.Itens.Any(i => i.QuantidadeRetirada > 0))
                throw new Exception("A OS possui retiradas!");

            this.Situacao           = "Cancelada";
            this.DataCancelamento   = cancelamento.Data;
            this.MotivoCancelamento = cancelamento.Motivo;

            // The TimeStamp comes from the request and replaces the current one along with the
            // state change.
            this.TimeStamp          = cancelamento.TimeStamp;
        }

        public void DesfazCancelamento(byte[] timeStamp)
        {
            // Works only from Cancelada and always returns the order to Em Aberto, whatever state
            // it had before cancelling; date and reason are cleared and the TimeStamp replaced by
            // the given one.
            if (this.Situacao != "Cancelada") throw new Exception("Ordem não cancelada!");

            this.Situacao = "Em Aberto";
            this.DataCancelamento = null;
            this.MotivoCancelamento = null;
            this.TimeStamp = timeStamp;
        }

        public void Encerra()
        {
            // Closing requires a non-empty Apontamentos list, then at least one entry with
            // DataEHoraTermino and at least one entry with non-null, non-zero HorasTrabalhadas;
            // these two conditions may be met by different entries.
            switch (this.Situacao)
            {
                case "Encerrada": throw new Exception("A ordem já está encerrada!");
                case "Cancelada": throw new Exception("Operação não permitida para ordem cancelada!");
                default:
                    if(this.Apontamentos.Any() == false) throw new Exception("A ordem não possui apontamento(s)!");
                    break;
            }

            if(this.Apontamentos.All(a => a.DataEHoraTermino == null))
                throw new Exception("A ordem não possui apontamento com informação da data de término!");

            if(this.Apontamentos.All(a => a.HorasTrabalhadas == null || a.HorasTrabalhadas == 0))
                throw new Exception("A ordem não possui apontamento com informação de horas trabalhadas!");

            this.Situacao = "Encerrada";
        }

        public void Reabre()
        {
            // Only Cancelada and Em Aberto are rejected, so Encerrada, or any other state string,
            // passes on to the payment check.
            switch (this.Situacao)
            {
                case "Cancelada": throw new Exception("Operação não permitida para ordem cancelada!");
                case "Em Aberto": throw new Exception("Operação não permitida para ordem em aberto!");
            }

            if (this.IdAutorizacaoDePagamento.HasValue)
                throw new Exception("Ordem com pagamento já autorizado!");

            this.Situacao = "Em Aberto";
        }

        public List<MovimentoDeEstoqueBO> BaixaEstoques(MovimentacaoDeInsumosDTO retirada)
        {
            // Builds, without saving, one SAIDA movement per requested item; the caller can store
            // them and hand them to ContabilizaRetiradasDeEstoque. Each line is checked alone
            // against its input's balance, so two lines for one item in the same request are not
            // summed for the limit.
            var movimentos = new List<MovimentoDeEstoqueBO>();

            if (retirada.Data < DataDeEmissao)
                throw new Exception("Data da retirada inferior à data de emissão da ordem de serviço!");

            // The parameter is a percentage and is divided by 100: a stored 5 becomes 0.05.
            var percentagemTolerancia = repositorio
                .ParametrosDeSistema
                .ValorDeParametroAsDecimal("PERCENTAGEM_TOLERANCIA_RETIRADAS_ESTOQUE") / 100;

            // Current balances at the chosen location for the order's items, keyed by IdItem;
            // ToDictionary throws if the query returns two rows for one item.
            var saldos = repositorio
                .SaldosDeEstoque
                .ListaSaldosAtuaisDoLocal(retirada.IdLocalDeArmazenagem, IdsItensDeEstoque)
                .ToDictionary(s => s.IdItem);

            foreach (var item in retirada.Itens)
            {
                // When the order lists the same stock item more than once, the first matching
                // input is used.
                var insumoDaOrdem = this.Insumos.FirstOrDefault(i => i.IdItemDeEstoque == item.IdItem);
                if (insumoDaOrdem == null)
                    throw new Exception($"O insumo {item.IdItem} não consta na ordem de serviço!");

                // The limit is the remaining balance plus a tolerance on the planned total. With
                // QuantidadeTotal 100, QuantidadeRetirada 30, QuantidadeDevolvida 10 and 0.05
                // tolerance, SaldoARetirar is 80 and the limit 80 + 5 = 85, so 85 passes and 86
                // throws.
                if (item.Quantidade > insumoDaOrdem.SaldoARetirar + insumoDaOrdem.QuantidadeTotal * percentagemTolerancia)
                    throw new Exception("A quantidade de " + item.NomeDoItem + " está acima do saldo da ordem!");

                // An item with no balance row at this location gets a newly created
                // SaldoDeEstoqueDTO, whose values then feed CustoMedio and Valor.
                var saldo = saldos.ContainsKey(item.IdItem) ? saldos[item.IdItem] : new SaldoDeEstoqueDTO();

                // Valor: withdrawing the whole balance quantity or more moves the whole stored
                // balance value, otherwise quantity times average cost rounded to two places with
                // decimal.Round's default round-half-to-even. With a balance of 50 units worth
                // 1000.00 at 20.00 each, 10 units give 200.00 and 50 units give 1000.00. Each item
                // also queries the session user once.
                var retiradaDoEstoque = new MovimentoDeEstoqueBO
                {
                    CustoMedio            = saldo.CustoMedio,
                    DataEHora             = DateTime.Now,
                    DataReferencia        = retirada.Data,
                    Historico             = $"APLICAÇÃO DE {insumoDaOrdem.ItemDeEstoque.Nome.ToUpper()} EM {Cultura.Nome} TALHÃO {CodigosDosTalhoes}".Truncate(150),
                    IdItem                = item.IdItem,
                    IdLocal               = retirada.IdLocalDeArmazenagem,
                    IdOrigem              = Id,
                    IdPesagem             = item.IdPesagem,
                    IdUnidadeDeMedida     = insumoDaOrdem.ItemDeEstoque.IdUnidade,
                    IdUnidadeDeVolume     = insumoDaOrdem.ItemDeEstoque.IdUnidade,
                    IdUsuario             = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id,
                    Multiplo              = 1,
                    Natureza              = "SAIDA",
                    NumeroDocumento       = $"OS {this.Id}",
                    NumeroDeVolumes       = item.Quantidade,
                    Origem                = "Ordem de serviço",
                    Quantidade            = item.Quantidade,
                    Valor                 = item.Quantidade >= saldo.Quantidade ? saldo.Valor : decimal.Round(item.Quantidade * saldo.CustoMedio, 2),
                    Repositorio           = repositorio
                };
                
                movimentos.Add(retiradaDoEstoque);
            }


            return movimentos;
        }

        public MovimentoDeEstoqueBO BaixaEstoque(RetiradaDeInsumoIncluida retirada)
        {
            // Single-item form for a RetiradaDeInsumoIncluida: same date, input and tolerance
            // checks as BaixaEstoques, but the balance comes from ConsultaSaldoAtual for that one
            // item, the Historico is not passed through Truncate and no IdPesagem is set.
            if (retirada.DataReferencia < this.DataDeEmissao)
                throw new Exception("Data da retirada inferior à data de emissão da ordem de serviço!");

            var percentagemTolerancia = this.repositorio
                .ParametrosDeSistema
                .ValorDeParametroAsDecimal("PERCENTAGEM_TOLERANCIA_RETIRADAS_ESTOQUE") / 100;
            
            var insumoDaOrdem = this.Insumos.FirstOrDefault(i => i.IdItemDeEstoque == retirada.IdItemDeEstoque);
            if (insumoDaOrdem == null)
                throw new Exception($"O insumo {retirada.IdItemDeEstoque} não consta na ordem de serviço!");

            // Same limit as the batch form: SaldoARetirar plus QuantidadeTotal times the
            // tolerance.
            if (retirada.Quantidade > insumoDaOrdem.SaldoARetirar + insumoDaOrdem.QuantidadeTotal * percentagemTolerancia)
                throw new Exception("A quantidade retirada está acima do saldo da ordem!");

            var saldo = this.repositorio.SaldosDeEstoque.ConsultaSaldoAtual(retirada.IdLocalDeArmazenagem,
                retirada.IdItemDeEstoque, null);
                
            // Valor follows the batch rule: the whole balance value when the quantity reaches the
            // balance quantity, otherwise quantity times average cost rounded to two places.
            var retiradaDoEstoque = new MovimentoDeEstoqueBO
            {
                CustoMedio            = saldo.CustoMedio,
                DataEHora             = DateTime.Now,
                DataReferencia        = retirada.DataReferencia,
                Historico             = 
                    $"APLICAÇÃO DE {insumoDaOrdem.ItemDeEstoque.Nome.ToUpper()} EM {Cultura.Nome} TALHÃO {CodigosDosTalhoes}",
                IdItem                = retirada.IdItemDeEstoque,
                IdLocal               = retirada.IdLocalDeArmazenagem,
                IdOrigem              = Id,
                IdUnidadeDeMedida     = insumoDaOrdem.ItemDeEstoque.IdUnidade,
                IdUnidadeDeVolume     = insumoDaOrdem.ItemDeEstoque.IdUnidade,
                IdUsuario             = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id,
                Multiplo              = 1,
                Natureza              = "SAIDA",
                NumeroDocumento       = $"OS {this.Id}",
                NumeroDeVolumes       = retirada.Quantidade,
                Origem                = "Ordem de serviço",
                Quantidade            = retirada.Quantidade,
                Valor                 = retirada.Quantidade >= saldo.Quantidade ? saldo.Valor : decimal.Round(retirada.Quantidade * saldo.CustoMedio, 2),
                Repositorio           = repositorio
            };

            return retiradaDoEstoque;
        }

        public List<MovimentoDeEstoqueBO> DevolveEstoques(MovimentacaoDeInsumosDTO devolucao)
        {
            // Builds one ENTRADA movement per returned item, valued at the net average cost of
            // what this order withdrew, so stock comes back at the cost it left with. Each line is
            // checked against the stored movements only, so lines in one request do not reduce
            // each other's limit.
            var movimentos = new List<MovimentoDeEstoqueBO>();

            if (devolucao.Data < this.DataDeEmissao)
                throw new Exception("Data da devolução inferior à data de emissão da ordem de serviço!");

            // The location's Id is written to each movement; its result is dereferenced, so the
            // location must exist.
            var local = this.repositorio.LocaisDeArmazenagem.ConsultaLocal(devolucao.IdLocalDeArmazenagem);
            local.Repositorio = repositorio;
            
            // All movements stored with origin "Ordem de serviço" and this order's Id, grouped by
            // item; the lookup returns an empty group for an item never withdrawn.
            var retiradas = this.repositorio
                .MovimentosDeEstoque
                .Lista("Ordem de serviço", this.Id)
                .ToLookup(m => m.IdItem);

            foreach (var item in devolucao.Itens)
            {
                var insumoDaOrdem = this.Insumos.FirstOrDefault(i => i.IdItemDeEstoque == item.IdItem);
                if (insumoDaOrdem == null)
                    throw new Exception($"O insumo {item.IdItem} não consta na ordem de serviço!");

                var movimentosDaRetirada = retiradas[item.IdItem].ToList();
                // Net withdrawn quantity and value: SAIDA counts positive and any other nature
                // negative. SAIDA of 100 units for 2000.00 and an earlier ENTRADA of 20 units for
                // 400.00 give 80 units worth 1600.00.
                var quantidadeTotalRetirasa = movimentosDaRetirada.Sum(m => m.Natureza == "SAIDA" ? m.Quantidade : -m.Quantidade);
                var valorTotalRetirado      = movimentosDaRetirada.Sum(m => m.Natureza == "SAIDA" ? m.Valor : -m.Valor);

                // An empty group nets to 0 and is rejected here, which also keeps the division
                // below from dividing by zero. With 80 net units, returning 80 passes and 81
                // throws.
                if (quantidadeTotalRetirasa <= 0 || item.Quantidade > quantidadeTotalRetirasa)
                    throw new Exception("Devolução do material " + item.NomeDoItem + " excede a quantidade retirada!");

                // Cost per unit of the net withdrawal, 1600.00 / 80 = 20.00 in the example.
                // CustoMedio stores it rounded to four places, and Valor is quantity times the
                // unrounded cost rounded to two, so 10 units give 200.00.
                var custoDaDevolucao = valorTotalRetirado / quantidadeTotalRetirasa;
            
                var devolucaoDoEstoque = new MovimentoDeEstoqueBO
                {
                    CustoMedio            = decimal.Round( custoDaDevolucao, 4),
                    DataEHora             = DateTime.Now,
                    DataReferencia        = devolucao.Data,
                    Historico             = $"DEVOLUÇÃO DE { insumoDaOrdem.ItemDeEstoque.Nome.ToUpper()} CFME ORDEM DE SERVIÇO {this.Id}",
                    IdItem                = item.IdItem,
                    IdLocal               = local.Id,
                    IdOrigem              = Id,
                    IdPesagem             = item.IdPesagem,
                    IdUnidadeDeMedida     = insumoDaOrdem.ItemDeEstoque.IdUnidade,
                    IdUnidadeDeVolume     = insumoDaOrdem.ItemDeEstoque.IdUnidade,
                    IdUsuario             = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id,
                    Multiplo              = 1,
                    Natureza              = "ENTRADA",
                    NumeroDeVolumes       = item.Quantidade,
                    Origem                = "Ordem de serviço",
                    Quantidade            = item.Quantidade,
                    Valor                 = decimal.Round(item.Quantidade * custoDaDevolucao, 2)
                };
                movimentos.Add(devolucaoDoEstoque);
            }

            return movimentos;
        }

        public MovimentoDeEstoqueBO DevolveEstoque(DevolucaoDeInsumoIncluida devolucao)
        {
            // Single-item form of DevolveEstoques with the same net-withdrawal check and cost
            // rule; it reads all of the order's movements again on each call.
            if (devolucao.DataReferencia < this.DataDeEmissao)
                throw new Exception("Data da devolução inferior à data de emissão da ordem de serviço!");

            var local = this.repositorio.LocaisDeArmazenagem.ConsultaLocal(devolucao.IdLocalDeArmazenagem);
            local.Repositorio = repositorio;
            
            
            var retiradas = this.repositorio
                .MovimentosDeEstoque
                .Lista("Ordem de serviço", Id)
                .ToLookup(m => m.IdItem);

            var insumoDaOrdem = this.Insumos.FirstOrDefault(i => i.IdItemDeEstoque == devolucao.IdItemDeEstoque);
            if (insumoDaOrdem == null)
                throw new Exception("O insumo não consta na ordem de serviço!");

            var movimentosDaRetirada = retiradas[devolucao.IdItemDeEstoque].ToList();
            var quantidadeTotalRetirasa = movimentosDaRetirada.Sum(m => m.Natureza == "SAIDA" ? m.Quantidade : -m.Quantidade);
            var valorTotalRetirado      = movimentosDaRetirada.Sum(m => m.Natureza == "SAIDA" ? m.Valor : -m.Valor);

            // Nothing withdrawn, or more than the net withdrawn, throws before the division below.
            if (quantidadeTotalRetirasa <= 0 || devolucao.Quantidade > quantidadeTotalRetirasa)
                throw new Exception("Devolução do material excede a quantidade retirada!");

            var custoDaDevolucao = valorTotalRetirado / quantidadeTotalRetirasa;
            
            // Same valuation as the batch form: four-place CustoMedio, two-place Valor from the
            // unrounded unit cost.
            var devolucaoDoEstoque = new MovimentoDeEstoqueBO
            {
                CustoMedio            = decimal.Round( custoDaDevolucao, 4),
                DataEHora             = DateTime.Now,
                DataReferencia        = devolucao.DataReferencia,
                Historico             = $"DEVOLUÇÃO DE { insumoDaOrdem.ItemDeEstoque.Nome.ToUpper()} CFME ORDEM DE SERVIÇO {this.Id}",
                IdItem                = devolucao.IdItemDeEstoque,
                IdLocal               = local.Id,
                IdOrigem              = Id,
                IdUnidadeDeMedida     = insumoDaOrdem.ItemDeEstoque.IdUnidade,
                IdUnidadeDeVolume     = insumoDaOrdem.ItemDeEstoque.IdUnidade,
                IdUsuario             = repositorio.Usuarios.ConsultaUsuarioDaSessao().Id,
                Multiplo              = 1,
                Natureza              = "ENTRADA",
                NumeroDeVolumes       = devolucao.Quantidade,
                Origem                = "Ordem de serviço",
                Quantidade            = devolucao.Quantidade,
                Repositorio           = repositorio,
                Valor                 = decimal.Round(devolucao.Quantidade * custoDaDevolucao, 2)
            };

            return devolucaoDoEstoque;
        }

        public List<LancamentoContabilBO> ContabilizaRetiradasDeEstoque(MovimentacaoDeInsumosDTO retirada,
            IEnumerable<MovimentoDeEstoqueBO> movimentosDeEstoque)
        {
            // Turns the movements BaixaEstoques built for the same request into one ledger entry
            // per requested item: debits to the item group's cost account split over the fields by
            // area, and one credit to the group's stock account for the full movement value.
            // Movements are keyed by IdItem, so passing two for one item makes ToDictionary throw.
            var lancamentos = new List<LancamentoContabilBO>();

            var local = this.repositorio.LocaisDeArmazenagem.ConsultaLocal(retirada.IdLocalDeArmazenagem);
            local.Repositorio = repositorio;

            var movimentosAlvos = movimentosDeEstoque.ToDictionary( b => b.IdItem);
            foreach (var item in retirada.Itens)
            {
                var insumoDaOrdem = this.Insumos.FirstOrDefault(i => i.IdItemDeEstoque == item.IdItem);
                if (insumoDaOrdem == null)
                    throw new Exception($"O insumo {item.IdItem} não consta na ordem de serviço!");

                // A request line without a matching movement throws, so the movements must come
                // from the same request as the lines.
                if (!movimentosAlvos.ContainsKey(insumoDaOrdem.IdItemDeEstoque))
                {
                    throw new Exception($"Baixa de estoque de " + insumoDaOrdem.ItemDeEstoque.Nome +" não encontrada!");
                }

                var baixaDeEstoque = movimentosAlvos[insumoDaOrdem.IdItemDeEstoque];
                // An item whose stock group has no cost account cannot be charged to the fields
                // and stops the whole batch before its entry is built.
                if (insumoDaOrdem.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa == null)
                    throw new Exception("O insumo "+ insumoDaOrdem.ItemDeEstoque.Nome +" não está vinculado a uma conta de custos de produção!");

                // IdOrigem takes the movement's current Id; the OrigemChanged subscription further
                // down lets the entry hear later property changes on that movement.
                var lancamento = new LancamentoContabilBO
                {
                    IdOrigem        = baixaDeEstoque.Id,
                    Origem          = "MovimentoDeEstoque",
                    DataReferencia  = retirada.Data,
                    Historico       = $"APLICAÇÃO DE {item.Quantidade:#,##0.####} { insumoDaOrdem.ItemDeEstoque.Unidade.Abreviatura} DE {item.NomeDoItem} EM {Cultura.Nome} TALHÃO {CodigosDosTalhoes}".Truncate(150),
                    IdAnoAgricola   = this.IdAnoAgricola,
                    IdEmpresa       = local.IdEmpresa,
                    NumeroDocumento = $"OS {Id}",
                    Valor           = baixaDeEstoque.Valor,
                    Repositorio     = repositorio
                };

                // Checked before any debit because every field share below divides by Area.
                if (Area == 0) throw new Exception("Área total das lavouras igual a zero!");

                foreach (var lavoura in Lavouras)
                {
                    // Each field's share of the live area: fields of 30 and 70 ha give 0.3 and
                    // 0.7, so a 1000.00 movement yields debits of 300.00 and 700.00, with
                    // quantities split the same way. Shares are rounded one by one, so their sum
                    // can miss the total: three equal fields of a 100.00 value give 33.33 each,
                    // 99.99 together.
                    var proporcao = lavoura.Area / Area;

                    var partida = new LancamentoContabilBO.Partida
                    {
                        IdContaContabil = insumoDaOrdem.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa ?? 0,
                        IdCentroDeCustos= lavoura.Lavoura.IdCentroDeCusto,
                        IdUnidadeDeNegocios = lavoura.Lavoura.CentroDeCusto.IdUnidade,
                        Quantidade          = decimal.Round( baixaDeEstoque.Quantidade * proporcao, 2),
                        ValorDebito         = decimal.Round( baixaDeEstoque.Valor * proporcao, 2)
                    };
                    lancamento.AdicionaPartida(partida);
                }

                // Receives the header value, which the rounded field debits can differ from by
                // cents as in the example above; it runs before the credit line is added.
                lancamento.AjustaDebitos(lancamento.Valor ?? 0);
                
                // The single credit goes to the stock group's account for the full movement value,
                // opposite the field debits.
                var partidaCredito = new LancamentoContabilBO.Partida
                {
                    IdContaContabil = insumoDaOrdem.ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
                    ValorCredito = baixaDeEstoque.Valor
                };
                lancamento.AdicionaPartida(partidaCredito);

                // Subscribes the entry to the movement's later property changes.
                baixaDeEstoque.PropertyChanged += lancamento.OrigemChanged;

                // Validation runs only once all field debits and the credit are in place.
                lancamento.Valida();
                lancamentos.Add(lancamento);
            }
            return lancamentos;
        }

        public LancamentoContabilBO ContabilizaRetiradaDeEstoque(MovimentoDeEstoqueBO movimentoDeEstoque)
        {
            // Single-movement form of the retirada accounting: the movement supplies item,
            // quantity, value, date and location, and a missing location throws a message naming
            // its id.
            var local = this.repositorio.LocaisDeArmazenagem.ConsultaLocal(movimentoDeEstoque.IdLocal);
            if (local == null)
                throw new Exception($"Local de armazenagem {movimentoDeEstoque.IdLocal} não existe ou não permitido!");
            local.Repositorio = repositorio;

            // The movement's stock group must have a cost account before anything is built.
            if (movimentoDeEstoque.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa == null)
                throw new Exception("Conta de custos não parametrizada!");

            var lancamento = new LancamentoContabilBO
            {
                IdOrigem        = movimentoDeEstoque.Id,
                Origem          = "MovimentoDeEstoque",
                DataReferencia  = movimentoDeEstoque.DataReferencia,
                Historico       = $"APLICAÇÃO DE {movimentoDeEstoque.Quantidade:#,##0.####} { movimentoDeEstoque.ItemDeEstoque.Unidade.Abreviatura} DE {movimentoDeEstoque.ItemDeEstoque.Nome} EM {Cultura.Nome} TALHÃO {CodigosDosTalhoes}".Truncate(150),
                IdAnoAgricola   = this.IdAnoAgricola,
                IdEmpresa       = local.IdEmpresa,
                NumeroDocumento = $"OS {Id}",
                Valor           = movimentoDeEstoque.Valor,
                Repositorio     = repositorio
            };

            // Same zero-area guard, area split and per-share rounding as the batch form, over the
            // live Area.
            if (Area == 0) throw new Exception("Área total das lavouras igual a zero!");

            foreach (var lavoura in Lavouras)
            {
                var proporcao = lavoura.Area / Area;

                var partida = new LancamentoContabilBO.Partida
                {
                    IdContaContabil = movimentoDeEstoque.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa ?? 0,
                    IdCentroDeCustos= lavoura.Lavoura.IdCentroDeCusto,
                    IdUnidadeDeNegocios = lavoura.Lavoura.CentroDeCusto.IdUnidade,
                    Quantidade          = decimal.Round( movimentoDeEstoque.Quantidade * proporcao, 2),
                    ValorDebito         = decimal.Round( movimentoDeEstoque.Valor * proporcao, 2)
                };
                lancamento.AdicionaPartida(partida);
            }

            // Debits are reconciled against the movement value before the stock credit is added.
            lancamento.AjustaDebitos(lancamento.Valor ?? 0);
                
            var partidaCredito = new LancamentoContabilBO.Partida
            {
                IdContaContabil = movimentoDeEstoque.ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
                ValorCredito    = movimentoDeEstoque.Valor
            };
            lancamento.AdicionaPartida(partidaCredito);

            // The entry hears later property changes on the movement, as in the batch form.
            movimentoDeEstoque.PropertyChanged += lancamento.OrigemChanged;

            lancamento.Valida();
            return lancamento;
        }

        public List<LancamentoContabilBO> ContabilizaDevolucaoDeEstoque(MovimentacaoDeInsumosDTO devolucao,
            IEnumerable<MovimentoDeEstoqueBO> movimentosDeEstoque)
        {
            // Mirror of the retirada accounting for returns: each field's share is credited to the
            // cost account and the full value is debited back to the stock account, with
            // AjustaCreditos receiving the header value. Shares divide by the stored AreaTotal,
            // not the live Area.
            var lancamentos = new List<LancamentoContabilBO>();

            // Only IdEmpresa is read from this location; it is dereferenced, so the location must
            // exist.
            var local = this.repositorio.LocaisDeArmazenagem.ConsultaLocal(devolucao.IdLocalDeArmazenagem);

            var movimentosAlvos = movimentosDeEstoque.ToDictionary( b => b.IdItem);

            foreach (var item in devolucao.Itens)
            {
                var insumoDaOrdem = this.Insumos.FirstOrDefault(i => i.IdItemDeEstoque == item.IdItem);
                if (insumoDaOrdem == null)
                    throw new Exception($"O insumo {item.IdItem} não consta na ordem de serviço!");

                // A request line without its ENTRADA movement throws, so the movements must come
                // from the same DevolveEstoques call.
                if (!movimentosAlvos.ContainsKey(insumoDaOrdem.IdItemDeEstoque))
                    throw new Exception($"Devolução de estoque de " + insumoDaOrdem.ItemDeEstoque.Nome +" não encontrada!");

                var devolucaoDeEstoque = movimentosAlvos[insumoDaOrdem.IdItemDeEstoque];

                if (insumoDaOrdem.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa == null)
                    throw new Exception("O insumo "+ insumoDaOrdem.ItemDeEstoque.Nome +" não está vinculado a uma conta de custos de produção!");

                var lancamento = new LancamentoContabilBO
                {
                    IdOrigem        = devolucaoDeEstoque.Id,
                    Origem          = "MovimentoDeEstoque",
                    DataReferencia  = devolucao.Data,
                    Historico       = $"DEVOLUÇÃO DE {item.Quantidade:#,##0.####} {item.AbreviaturaDaUnidade} DE {item.NomeDoItem} CFME ORDEM DE SERVIÇO {Id}",
                    IdAnoAgricola   = IdAnoAgricola,
                    IdEmpresa       = local.IdEmpresa,
                    NumeroDocumento = $"OS {Id}",
                    Valor           = devolucaoDeEstoque.Valor,
                    Repositorio     = repositorio
                };

                // A zero AreaTotal throws before any division. AreaTotal 20 with fields of 5 and
                // 15 gives shares 0.25 and 0.75, so a 200.00 return credits 50.00 and 150.00.
                if (AreaTotal == 0) throw new Exception("Área total das lavouras igual a zero!");
                foreach (var lavoura in Lavouras)
                {
                    var proporcao = lavoura.Area / AreaTotal;

                    var partida = new LancamentoContabilBO.Partida
                    {
                        IdContaContabil = insumoDaOrdem.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa ?? 0,
                        IdCentroDeCustos= lavoura.Lavoura.IdCentroDeCusto,
                        IdUnidadeDeNegocios = lavoura.Lavoura.CentroDeCusto.IdUnidade,
                        Quantidade          = decimal.Round( devolucaoDeEstoque.Quantidade * proporcao, 2),
                        ValorCredito        = decimal.Round( devolucaoDeEstoque.Valor * proporcao, 2)
                    };
                    lancamento.AdicionaPartida(partida);
                }

                // Called after the field credits and before the stock debit, the same order the
                // retirada side uses for its debits and credit.
                lancamento.AjustaCreditos(lancamento.Valor ?? 0);
                
                var partidaDebito = new LancamentoContabilBO.Partida
                {
                    IdContaContabil = insumoDaOrdem.ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
                    ValorDebito     = devolucaoDeEstoque.Valor
                };
                lancamento.AdicionaPartida(partidaDebito);

                devolucaoDeEstoque.PropertyChanged += lancamento.OrigemChanged;

                lancamento.Valida();
                lancamentos.Add(lancamento);
            }
            return lancamentos;
        }

        public LancamentoContabilBO ContabilizaDevolucaoDeEstoque(MovimentoDeEstoqueBO movimentoDeEstoque)
        {
            // Single-movement form of the return accounting; the company comes from the movement's
            // own LocalDeArmazenagem instead of a location query.
            if (movimentoDeEstoque.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa == null)
                throw new Exception("O insumo não está vinculado a uma conta de custos de produção!");

            var lancamento = new LancamentoContabilBO
            {
                IdOrigem        = movimentoDeEstoque.Id,
                Origem          = "MovimentoDeEstoque",
                DataReferencia  = movimentoDeEstoque.DataReferencia,
                Historico       = $"DEVOLUÇÃO DE {movimentoDeEstoque.Quantidade:#,##0.####} {movimentoDeEstoque.ItemDeEstoque.Unidade.Abreviatura} DE {movimentoDeEstoque.ItemDeEstoque.Nome} CFME ORDEM DE SERVIÇO {Id}",
                IdAnoAgricola   = IdAnoAgricola,
                IdEmpresa       = movimentoDeEstoque.LocalDeArmazenagem.IdEmpresa,
                NumeroDocumento = $"OS {Id}",
                Valor           = movimentoDeEstoque.Valor,
                Repositorio     = repositorio
            };

            // Same AreaTotal guard and proportional credits as the batch form.
            if (AreaTotal == 0) throw new Exception("Área total das lavouras igual a zero!");
            foreach (var lavoura in Lavouras)
            {
                var proporcao = lavoura.Area / AreaTotal;

                var partida = new LancamentoContabilBO.Partida
                {
                    IdContaContabil     = movimentoDeEstoque.ItemDeEstoque.GrupoDeEstoque.IdCustoDespesa ?? 0,
                    IdCentroDeCustos    = lavoura.Lavoura.IdCentroDeCusto,
                    IdUnidadeDeNegocios = lavoura.Lavoura.CentroDeCusto.IdUnidade,
                    Quantidade          = decimal.Round( movimentoDeEstoque.Quantidade * proporcao, 2),
                    ValorCredito        = decimal.Round( movimentoDeEstoque.Valor * proporcao, 2)
                };
                lancamento.AdicionaPartida(partida);
            }

            lancamento.AjustaCreditos(lancamento.Valor ?? 0);
                
            var partidaDebito = new LancamentoContabilBO.Partida
            {
                IdContaContabil = movimentoDeEstoque.ItemDeEstoque.GrupoDeEstoque.IdContaContabil,
                ValorDebito     = movimentoDeEstoque.Valor
            };
            lancamento.AdicionaPartida(partidaDebito);

            movimentoDeEstoque.PropertyChanged += lancamento.OrigemChanged;

            lancamento.Valida();
            return lancamento;
        }

        public LancamentoContabilBO ContabilizaServicoDeTerceiro()
        {
            // Latest finish time among the entries that have one; its date, with the time dropped,
            // becomes the entry date.
            var ultimoApontamento = this.Apontamentos.Where(a => a.DataEHoraTermino.HasValue)
                .OrderByDescending(a => a.DataEHoraTermino).FirstOrDefault();

            // The debit account comes from the parameter CONTA_CONTABIL_SERVICOS_DE_TERCEIROS; a
            // missing account throws before anything is built.
            var contaDebito = this.repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_SERVICOS_DE_TERCEIROS");
            if (contaDebito == null)
                throw new Exception("Conta para débito de serviços de terceiros não encontrada!");

            // Builds the service entry. Preconditions, each failing with an exception otherwise:
            // at least one entry with DataEHoraTermino, ValorPorHa set, at least one field
            // (IdEmpresa comes from the first), and a contract whose supplier has
            // IdContaFornecedor. ValorPorHa 150.00 with AreaTotal 12.5 gives a value of 1875.00.
            var estornoDeCompromisso = new LancamentoContabilBO
            {
                 DataReferencia = ultimoApontamento.DataEHoraTermino.Value.Date,
                 Historico      = $"SERVIÇOS DE {Operacao.Nome} - {Cultura.Nome} SAFRA {this.AnoAgricola.AnoFormatado} {Safra}",
                 IdAnoAgricola  = this.IdAnoAgricola,
                 IdEmpresa      = Lavouras.First().Lavoura.IdEmpresa,
                 IdOrigem       = Id,
                 NumeroDocumento= $"OS {Id}",
                 Origem         = "Ordem de serviço",
                 Valor          = decimal.Round(ValorPorHa.Value * this.AreaTotal, 2),
                 Repositorio    = repositorio
            };

            // Each field is debited ValorPorHa times its own area: fields of 5 and 7.5 ha at
            // 150.00 give 750.00 and 1125.00.
            foreach (var lavoura in Lavouras)
            {
                var partidaDeDebito = new LancamentoContabilBO.Partida
                {
                    IdCentroDeCustos    = lavoura.Lavoura.IdCentroDeCusto,
                    IdContaContabil     = contaDebito.Id,
                    IdUnidadeDeNegocios = lavoura.Lavoura.CentroDeCusto.IdUnidade,
                    ValorDebito         = decimal.Round( ValorPorHa.Value * lavoura.Area, 2)
                };
                estornoDeCompromisso.AdicionaPartida(partidaDeDebito);
            }
            // The debits follow the live field areas while the header follows AreaTotal;
            // AjustaDebitos receives the current partidas and the header value.
            estornoDeCompromisso.AjustaDebitos(estornoDeCompromisso.Partidas.ToList(), estornoDeCompromisso.Valor ?? 0);

            // The credit carries both the supplier's account and the supplier id, for the full
            // header value.
            var partidaDeCredito = new LancamentoContabilBO.Partida
            {
                IdContaContabil = this.ContratoDeServico.Fornecedor.IdContaFornecedor.Value,
                IdClienteFornecedor = this.ContratoDeServico.IdFornecedor,
                ValorCredito = estornoDeCompromisso.Valor
            };
            estornoDeCompromisso.AdicionaPartida(partidaDeCredito);

            estornoDeCompromisso.Valida();

            return estornoDeCompromisso;
        }
        
        private void propagaId()
        {
            // Pushes the order Id into fields and inputs only; machines, operators and time
            // entries keep the value they received through Adiciona or OrdemChanged.
            foreach (var lavoura in Lavouras)
            {
                lavoura.IdOrdemDeServico = Id;
            }

            foreach (var insumo in Insumos)
            {
                insumo.IdOrdemDeServico = Id;
            }
        }
        
        private BalancoDeOrdemDeServicoDTO consultaBalanco()
        {
            // Balance per input: planned quantity, net withdrawn quantity and net value, plus
            // header area and names. 100 planned, 60 out and 15 back give QuantidadeRetirada 45.
            // Every input's ItemDeEstoque is loaded, and the stored movements are queried last.
            var balanco = new BalancoDeOrdemDeServicoDTO
                {
                    IdOrdemDeServico = this.Id,
                    AreaTotal = this.AreaTotal,
                    NomesDoTalhoes = this.NomesDosTalhoes,
                    NomesDosOperadores = this.NomesDosOperadores,
                    Itens = new List<BalancoDeOrdemDeServicoDTO.Item>()
                };

            foreach (var insumo in Insumos)
            {
                var itemDTO = new BalancoDeOrdemDeServicoDTO.Item
                {
                    AbreviaturaDaUnidadeDeMedida = insumo.ItemDeEstoque.Unidade.Abreviatura,
                    IdItemDeEstoque     = insumo.IdItemDeEstoque,
                    NomeDoItemDeEstoque = insumo.ItemDeEstoque.Nome,
                    Quantidade          = insumo.QuantidadeTotal,
                    QuantidadeRetirada  = insumo.QuantidadeRetirada - insumo.QuantidadeDevolvida,
                    ValorTotal          = insumo.ValorRetirado - insumo.ValorDevolvido
                };
                balanco.Itens.Add(itemDTO);
            }
            balanco.Movimentos = repositorio.MovimentosDeEstoque.ListaMovimentosDeOrdemDeServico(Id);
            return balanco;
        }
        public void EntityChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copies Id or TimeStamp from the sender by reflection, so the sender only needs
            // public properties with those names holding an int and a byte[]; a missing property
            // makes GetProperty return null and the call throws. A new Id is also pushed into
            // fields and inputs. Other property names are ignored.
            switch (e.PropertyName)
            {
                case "Id":
                    Id = (int)sender.GetType().GetProperty("Id").GetValue(sender,null);
                    propagaId();
                    break;
                case "TimeStamp":
                    TimeStamp = (byte[])sender.GetType().GetProperty("TimeStamp").GetValue(sender, null);
                    break;
            }
        }
        /// <summary>
        /// Field line of the order: ties a field (IdLavoura) to the Area used in the order's sums
        /// and in every proportional split of the accounting methods.
        /// </summary>
        public class LavouraAlvo : BasicBO
        {
            private int idOrdemDeServico;
            private int sequencia;
            private int idLavoura;
            private decimal area;
            private LavouraBO lavoura;

            public int IdOrdemDeServico
            {
                get { return this.idOrdemDeServico; }
                set
                {
                    if (this.idOrdemDeServico == value) return;
                    this.idOrdemDeServico = value;
                    OnPropertyChanged(nameof(IdOrdemDeServico));
                }
            }

            public int Sequencia
            {
                get { return this.sequencia; }
                set
                {
                    if (sequencia == value) return;
                    sequencia = value;
                    OnPropertyChanged(nameof(Sequencia));
                }
            }

            /// <summary>
            /// Changing the field drops the cached LavouraBO so the next read of Lavoura loads the
            /// new one.
            /// </summary>
            public int IdLavoura
            {
                get { return this.idLavoura; }
                set
                {
                    if (this.idLavoura == value) return;
                    this.idLavoura = value;
                    this.lavoura = null;
                    OnPropertyChanged(nameof(Lavoura));
                    OnPropertyChanged(nameof(IdLavoura));
                }
            }

            /// <summary>
            /// This value is the weight of the field in every split; a field with Area 0 receives
            /// zero shares.
            /// </summary>
            public decimal Area
            {
                get { return this.area; }
                set
                {
                    if (decimal.Equals(this.area, value)) return;
                    this.area = value;
                    OnPropertyChanged(nameof(Area));
                }
            }

            public LavouraBO Lavoura
            {
                // Lazy load by IdLavoura that throws when the field is missing. The accounting
                // methods read IdCentroDeCusto, CentroDeCusto.IdUnidade and IdEmpresa through it.
                get
                {
                    if (this.lavoura != null) return this.lavoura;
                    this.lavoura = repositorio.Lavouras.Consulta(IdLavoura);
                    if (this.lavoura == null)
                        throw new Exception("Lavoura não encontrada!");
                    this.lavoura.Repositorio = repositorio;
                    return this.lavoura;
                }
            }

            public void OrdemChanged(object sender, PropertyChangedEventArgs e)
            {
                // Keeps the child in step with its order: on Id it copies the order's Id, on
                // Repositorio the order's repositorio, and other names are ignored. The sender
                // must be an OrdemDeServicoBO; any other sender makes the as-cast null and the
                // property read throws.
                switch (e.PropertyName)
                {
                    case nameof(Id):
                        IdOrdemDeServico = (sender as OrdemDeServicoBO).Id;
                        break;
                    case nameof(Repositorio):
                        repositorio = (sender as OrdemDeServicoBO).Repositorio;
                        break;
                }
            }

            public void EntityChanged(object sender, PropertyChangedEventArgs e)
            {
                // Copies Id and TimeStamp from the sender by reflection, without the propagation
                // the order's own handler does.
                switch (e.PropertyName)
                {
                    case "Id":
                        Id = (int)sender.GetType().GetProperty("Id").GetValue(sender, null);
                        break;
                    case "TimeStamp":
                        TimeStamp = (byte[])sender.GetType().GetProperty("TimeStamp").GetValue(sender, null);
                        break;
                }
            }
        }

        /// <summary>
        /// Input line: a stock item with its planned QuantidadeTotal, dose data and running
        /// withdrawn and returned quantities and values, read by the balance, ContemMovimentacoes
        /// and the withdrawal limit.
        /// </summary>
        public class Insumo : BasicBO
        {
            private int idOrdemDeServico;
            private int idItemDeEstoque;
            private decimal dose;
            private decimal quantidadeTotal;
            private decimal dosePorTanque;
            private decimal quantidadeRetirada;
            private decimal quantidadeDevolvida;
            private decimal valorRetirado;
            private decimal valorDevolvido;
            private Domain.Estoques.ItemDeEstoqueBO itemDeEstoque;

            public int IdOrdemDeServico
            {
                get { return this.idOrdemDeServico; }
                set
                {
                    if (this.idOrdemDeServico == value) return;
                    this.idOrdemDeServico = value;
                    OnPropertyChanged(nameof(IdOrdemDeServico));
                }
            }

            public int IdItemDeEstoque
            {
                get { return this.idItemDeEstoque; }
                set
                {
                    // A new stock item id drops the cached ItemDeEstoque so names, units and
                    // accounts reload.
                    if (this.idItemDeEstoque == value) return;
                    this.idItemDeEstoque = value;
                    this.itemDeEstoque = null;
                    OnPropertyChanged(nameof(ItemDeEstoque));
                    OnPropertyChanged(nameof(IdItemDeEstoque));
                }
            }

            public decimal Dose
            {
                get { return this.dose; }
                set
                {
                    if (decimal.Equals(this.dose, value)) return;
                    this.dose = value;
                    OnPropertyChanged(nameof(Dose));
                }
            }

            public decimal QuantidadeTotal
            {
                get { return this.quantidadeTotal; }
                set
                {
                    // SaldoARetirar is derived from this value, so its change is raised first;
                    // QuantidadeRetirada and QuantidadeDevolvida below do the same.
                    if (decimal.Equals(this.quantidadeTotal, value)) return;
                    this.quantidadeTotal = value;
                    OnPropertyChanged(nameof(SaldoARetirar));
                    OnPropertyChanged(nameof(QuantidadeTotal));
                }
            }

            public decimal DosePorTanque
            {
                get { return this.dosePorTanque; }
                set
                {
                    if (decimal.Equals(this.dosePorTanque, value)) return;
                    this.dosePorTanque = value;
                    OnPropertyChanged(nameof(DosePorTanque));
                }
            }

            public decimal QuantidadeRetirada
            {
                get { return this.quantidadeRetirada; }
                set
                {
                    if (decimal.Equals(this.quantidadeRetirada, value)) return;
                    this.quantidadeRetirada = value;
                    OnPropertyChanged(nameof(SaldoARetirar));
                    OnPropertyChanged(nameof(QuantidadeRetirada));
                }
            }

            public decimal QuantidadeDevolvida
            {
                get { return this.quantidadeDevolvida; }
                set
                {
                    if (decimal.Equals(this.quantidadeDevolvida, value)) return;
                    this.quantidadeDevolvida = value;
                    OnPropertyChanged(nameof(SaldoARetirar));
                    OnPropertyChanged(nameof(QuantidadeDevolvida));
                }
            }

            public decimal ValorRetirado
            {
                get { return this.valorRetirado; }
                set
                {
                    if (decimal.Equals(this.valorRetirado, value)) return;
                    this.valorRetirado = value;
                    OnPropertyChanged(nameof(ValorRetirado));
                }
            }

            public decimal ValorDevolvido
            {
                get { return this.valorDevolvido; }
                set
                {
                    if (decimal.Equals(this.valorDevolvido, value)) return;
                    this.valorDevolvido = value;
                    OnPropertyChanged(nameof(ValorDevolvido));
                }
            }

            public decimal SaldoARetirar
            {
                // Quantity still to withdraw: 100 planned, 30 out and 10 back give 80. It turns
                // negative once net withdrawals pass the plan, which the tolerance in
                // BaixaEstoques allows up to QuantidadeTotal times the percentage.
                get { return QuantidadeTotal - QuantidadeRetirada + QuantidadeDevolvida; }
            }

            public ItemDeEstoqueBO ItemDeEstoque
            {
                // Throws when the item is missing. A repositorio the loaded item already has is
                // kept and only filled when absent, unlike the order's getters, which always
                // overwrite it.
                get
                {
                    if (this.itemDeEstoque != null) return this.itemDeEstoque;
                    this.itemDeEstoque = repositorio.ItensDeEstoque.Consulta(this.IdItemDeEstoque);
                    if (this.itemDeEstoque == null)
                        throw new Exception($"Item de estoque {this.IdItemDeEstoque} não encontrado!");
                    this.itemDeEstoque.Repositorio = this.itemDeEstoque.Repositorio ?? repositorio;
                    return this.itemDeEstoque;
                }
            }
            
            public void OrdemChanged(object sender, PropertyChangedEventArgs e)
            {
                // Same behaviour as LavouraAlvo.OrdemChanged: copies the order's Id or
                // repositorio, and the sender must be an OrdemDeServicoBO.
                switch (e.PropertyName)
                {
                    case nameof(Id):
                        IdOrdemDeServico = (sender as OrdemDeServicoBO).Id;
                        break;
                    case nameof(Repositorio):
                        repositorio = (sender as OrdemDeServicoBO).Repositorio;
                        break;
                }
            }

            public void EntityChanged(object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "Id":
                        Id = (int)sender.GetType().GetProperty("Id").GetValue(sender, null);
                        break;
                    case "TimeStamp":
                        TimeStamp = (byte[])sender.GetType().GetProperty("TimeStamp").GetValue(sender, null);
                        break;
                }
            }
        }

        /// <summary>
        /// Machine line, identified within the order by IdItemDeImobilizado, which Atualiza uses as
        /// its match key.
        /// </summary>
        public class Maquina : BasicBO
        {
            private int idOrdemDeServico;
            private int idItemDeImobilizado;

            public int IdOrdemDeServico
            {
                get { return this.idOrdemDeServico; }
                set
                {
                    if (this.idOrdemDeServico == value) return;
                    this.idOrdemDeServico = value;
                    OnPropertyChanged(nameof(IdOrdemDeServico));
                }
            }
            public int IdItemDeImobilizado
            {
                get { return this.idItemDeImobilizado; }
                set
                {
                    if (this.idItemDeImobilizado == value) return;
                    this.idItemDeImobilizado = value;
                    OnPropertyChanged(nameof(IdItemDeImobilizado));
                }
            }
            
            public void OrdemChanged(object sender, PropertyChangedEventArgs e)
            {
                // Same behaviour as LavouraAlvo.OrdemChanged.
                switch (e.PropertyName)
                {
                    case nameof(Id):
                        IdOrdemDeServico = (sender as OrdemDeServicoBO).Id;
                        break;
                    case nameof(Repositorio):
                        repositorio = (sender as OrdemDeServicoBO).Repositorio;
                        break;
                }
            }

            public void EntityChanged(object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "Id":
                        Id = (int)sender.GetType().GetProperty("Id").GetValue(sender, null);
                        break;
                    case "TimeStamp":
                        TimeStamp = (byte[])sender.GetType().GetProperty("TimeStamp").GetValue(sender, null);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Operator line; IdOperador is Atualiza's match key and CadastroDoOperador loads the
        /// record NomesDosOperadores reads.
        /// </summary>
        public class Operador : BasicBO
        {
            private int idOrdemDeServico;
            private int idOperador;
            private OperadorBO cadastroDoOperador;

            public int IdOrdemDeServico
            {
                get { return this.idOrdemDeServico; }
                set
                {
                    if (this.idOrdemDeServico == value) return;
                    this.idOrdemDeServico = value;
                    OnPropertyChanged(nameof(IdOrdemDeServico));
                }
            }

            public int IdOperador
            {
                get { return this.idOperador; }
                set
                {
                    if (this.idOperador == value) return;
                    this.idOperador = value;
                    this.cadastroDoOperador = null;
                    OnPropertyChanged(nameof(CadastroDoOperador));
                    OnPropertyChanged(nameof(IdOperador));
                }
            }

            public OperadorBO CadastroDoOperador
            {
                // Uses the Repositorio property, not the field, both for the query and for the
                // loaded record; throws when the operator is not found.
                get
                {
                    if (this.cadastroDoOperador != null) return this.cadastroDoOperador;
                        this.cadastroDoOperador = this.Repositorio.Operadores.ConsultaOperador(this.idOperador);
                    if (this.cadastroDoOperador == null)
                        throw new Exception($"OperadorEntity {this.idOperador} não encontrado!");
                    this.cadastroDoOperador.Repositorio = this.Repositorio;
                    return this.cadastroDoOperador;
                }
            }

            public void OrdemChanged(object sender, PropertyChangedEventArgs e)
            {
                // Same behaviour as LavouraAlvo.OrdemChanged.
                switch (e.PropertyName)
                {
                    case nameof(Id):
                        IdOrdemDeServico = (sender as OrdemDeServicoBO).Id;
                        break;
                    case nameof(Repositorio):
                        repositorio = (sender as OrdemDeServicoBO).Repositorio;
                        break;
                }
            }

            public void EntityChanged(object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "Id":
                        Id = (int)sender.GetType().GetProperty("Id").GetValue(sender, null);
                        break;
                    case "TimeStamp":
                        TimeStamp = (byte[])sender.GetType().GetProperty("TimeStamp").GetValue(sender, null);
                        break;
                }
            }
        }

        /// <summary>
        /// Time entry of the order: working period, field, operator, machine and implements,
        /// HorimetroInicial and HorimetroFinal readings, area done and an optional fuel fill-up.
        /// Encerra and ContabilizaServicoDeTerceiro read its finish time and hours; the fuel fields
        /// drive Valida, BaixaEstoqueDeCombustivel and ContabilizaConsumoDeCombustivel.
        /// </summary>
        public class Apontamento : BasicBO
        {
            private int idOrdemDeServico;
            private DateTime? dataEHoraInicio;
            private DateTime? dataEHoraTermino;
            private int? idLavoura;
            private int? idOperador;
            private int? idMaquina;
            private int? idImplemento1;
            private int? idImplemento2;
            private decimal? horimetroInicial;
            private decimal? horimetroFinal;
            private decimal? horasTrabalhadas;
            private decimal? areaRealizada;
            private decimal? percentagemRealizada;
            private int? idCombustivel;
            private int? idLocalDeAbastecimento;
            private decimal? quantidadeDeCombustivel;
            private string observacoes;

            private Domain.Imobilizado.ItemDeImobilizadoBO maquinaDoApontamento;
            private Domain.Estoques.ItemDeEstoqueBO combustivel;

            public int IdOrdemDeServico
            {
                get { return this.idOrdemDeServico; }
                set
                {
                    if (this.idOrdemDeServico == value) return;
                    this.idOrdemDeServico = value;
                    OnPropertyChanged(nameof(IdOrdemDeServico));
                }
            }

            public DateTime? DataEHoraInicio
            {
                get { return this.dataEHoraInicio; }
                set
                {
                    if (Nullable.Equals(this.dataEHoraInicio, value)) return;
                    this.dataEHoraInicio = value;
                    OnPropertyChanged(nameof(DataEHoraInicio));
                }
            }

            public DateTime? DataEHoraTermino
            {
                get { return this.dataEHoraTermino; }
                set
                {
                    if (Nullable.Equals(this.dataEHoraTermino, value)) return;
                    this.dataEHoraTermino = value;
                    OnPropertyChanged(nameof(DataEHoraTermino));
                }
            }

            public int? IdLavoura
            {
                get { return this.idLavoura; }
                set
                {
                    if (Nullable.Equals(this.idLavoura, value)) return;
                    this.idLavoura = value;
                    OnPropertyChanged(nameof(IdLavoura));
                }
            }

            public int? IdOperador
            {
                get { return this.idOperador; }
                set
                {
                    if (Nullable.Equals(this.idOperador, value)) return;
                    this.idOperador = value;
                    OnPropertyChanged(nameof(IdOperador));
                }
            }

            public int? IdMaquina
            {
                get { return this.idMaquina; }
                set
                {
                    // A new machine id drops the cached machine so MaquinaDoApontamento reloads
                    // it.
                    if (Nullable.Equals(this.idMaquina, value)) return;
                    this.idMaquina = value;
                    this.maquinaDoApontamento = null;
                    OnPropertyChanged(nameof(MaquinaDoApontamento));
                    OnPropertyChanged(nameof(IdMaquina));
                }
            }

            public int? IdImplemento1
            {
                get { return this.idImplemento1; }
                set
                {
                    if (Nullable.Equals(this.idImplemento1, value)) return;
                    this.idImplemento1 = value;
                    OnPropertyChanged(nameof(IdImplemento1));
                }
            }

            public int? IdImplemento2
            {
                get { return this.idImplemento2; }
                set
                {
                    if (Nullable.Equals(this.idImplemento2, value)) return;
                    this.idImplemento2 = value;
                    OnPropertyChanged(nameof(IdImplemento2));
                }
            }

            public decimal? HorimetroInicial
            {
                get { return this.horimetroInicial; }
                set
                {
                    if (Nullable.Equals(this.horimetroInicial, value)) return;
                    this.horimetroInicial = value;
                    OnPropertyChanged(nameof(HorimetroInicial));
                }
            }

            public decimal? HorimetroFinal
            {
                get { return this.horimetroFinal; }
                set
                {
                    if (Nullable.Equals(this.horimetroFinal, value)) return;
                    this.horimetroFinal = value;
                    OnPropertyChanged(nameof(HorimetroFinal));
                }
            }

            public decimal? HorasTrabalhadas
            {
                get { return this.horasTrabalhadas; }
                set
                {
                    if (Nullable.Equals(this.horasTrabalhadas, value)) return;
                    this.horasTrabalhadas = value;
                    OnPropertyChanged(nameof(HorasTrabalhadas));
                }
            }

            public decimal? AreaRealizada
            {
                get { return this.areaRealizada; }
                set
                {
                    if (Nullable.Equals(this.areaRealizada, value)) return;
                    this.areaRealizada = value;
                    OnPropertyChanged(nameof(AreaRealizada));
                }
            }

            public decimal? PercentagemRealizada
            {
                get { return this.percentagemRealizada; }
                set
                {
                    if (Nullable.Equals(this.percentagemRealizada, value)) return;
                    this.percentagemRealizada = value;
                    OnPropertyChanged(nameof(PercentagemRealizada));
                }
            }

            public int? IdCombustivel
            {
                get { return this.idCombustivel; }
                set
                {
                    if (Nullable.Equals(this.idCombustivel, value)) return;
                    this.idCombustivel = value;
                    this.combustivel = null;
                    OnPropertyChanged(nameof(Combustivel));
                    OnPropertyChanged(nameof(IdCombustivel));
                }
            }

            public int? IdLocalDeAbastecimento
            {
                get { return this.idLocalDeAbastecimento; }
                set
                {
                    if (Nullable.Equals(this.idLocalDeAbastecimento, value)) return;
                    this.idLocalDeAbastecimento = value;
                    OnPropertyChanged(nameof(IdLocalDeAbastecimento));
                }
            }

            public decimal? QuantidadeDeCombustivel
            {
                get { return this.quantidadeDeCombustivel; }
                set
                {
                    if (Nullable.Equals(this.quantidadeDeCombustivel, value)) return;
                    this.quantidadeDeCombustivel = value;
                    OnPropertyChanged(nameof(QuantidadeDeCombustivel));
                }
            }

            public string Observacoes
            {
                get { return this.observacoes; }
                set
                {
                    if (string.Equals(this.observacoes, value, StringComparison.Ordinal)) return;
                    this.observacoes = value;
                    OnPropertyChanged(nameof(Observacoes));
                }
            }

            public Domain.Imobilizado.ItemDeImobilizadoBO MaquinaDoApontamento
            {
                // Null when no machine id is set; otherwise requires repositorio and throws when
                // the machine is not found. The loaded item keeps its own repositorio if it
                // already has one.
                get
                {
                    if (this.maquinaDoApontamento != null) return this.maquinaDoApontamento;

                    if (this.idMaquina == null) return null;
                    if (this.repositorio == null) throw new Exception("Sem acesso ao repositório!");

                    this.maquinaDoApontamento = this.repositorio.ItensDoImobilizado.Consulta(this.idMaquina.Value);
                    if (this.maquinaDoApontamento == null)
                        throw new Exception($"Máquina {this.idMaquina.Value} não encontrada!");
                    this.maquinaDoApontamento.Repositorio = this.maquinaDoApontamento.Repositorio ?? this.repositorio;
                    return this.maquinaDoApontamento;
                }
            }

            public Domain.Estoques.ItemDeEstoqueBO Combustivel
            {
                // Same pattern as MaquinaDoApontamento, for the fuel stock item: null without
                // IdCombustivel, exception without repositorio or when the item is missing.
                get
                {
                    if (this.combustivel != null) return this.combustivel;

                    if (this.idCombustivel == null) return null;
                    if (this.repositorio == null) throw new Exception("Sem acesso ao repositório!");

                    this.combustivel = this.repositorio.ItensDeEstoque.Consulta(this.idCombustivel.Value);
                    if (this.combustivel == null)
                        throw new Exception($"Combustível {this.idCombustivel.Value} não encontrado!");
                    this.combustivel.Repositorio = this.combustivel.Repositorio ?? this.repositorio;
                    return this.combustivel;
                }
            }

            public void Atualiza(ApontamentoDeOrdemDeServicoDTO apontamentoDTO)
            {
                // Copies every field through the setters, TimeStamp included; a changed IdMaquina
                // or IdCombustivel drops the cached machine or fuel item.
                this.AreaRealizada           = apontamentoDTO.AreaRealizada;
                this.DataEHoraInicio         = apontamentoDTO.DataEHoraInicio;
                this.DataEHoraTermino        = apontamentoDTO.DataEHoraTermino;
                this.HorasTrabalhadas        = apontamentoDTO.HorasTrabalhadas;
                this.HorimetroFinal          = apontamentoDTO.HorimetroFinal;
                this.HorimetroInicial        = apontamentoDTO.HorimetroInicial;
                this.IdCombustivel           = apontamentoDTO.IdCombustivel;
                this.IdImplemento1           = apontamentoDTO.IdImplemento1;
                this.IdImplemento2           = apontamentoDTO.IdImplemento2;
                this.IdLavoura               = apontamentoDTO.IdLavoura;
                this.IdLocalDeAbastecimento  = apontamentoDTO.IdLocalDeAbastecimento;
                this.IdMaquina               = apontamentoDTO.IdMaquina;
                this.IdOperador              = apontamentoDTO.IdOperador;
                this.IdOrdemDeServico        = apontamentoDTO.IdOrdemDeServico;
                this.Observacoes             = apontamentoDTO.Observacoes;
                this.PercentagemRealizada    = apontamentoDTO.PercentagemRealizada;
                this.QuantidadeDeCombustivel = apontamentoDTO.QuantidadeDeCombustivel;
                this.TimeStamp               = apontamentoDTO.TimeStamp;
            }

            public void Atualiza(ApontamentoDeOrdemDeServicoAtualizado apontamentoDTO)
            {
                // Same copy from ApontamentoDeOrdemDeServicoAtualizado, where the order id arrives
                // as IdOrdem; this overload leaves TimeStamp unchanged.
                this.AreaRealizada = apontamentoDTO.AreaRealizada;
                this.DataEHoraInicio = apontamentoDTO.DataEHoraInicio;
                this.DataEHoraTermino = apontamentoDTO.DataEHoraTermino;
                this.HorasTrabalhadas = apontamentoDTO.HorasTrabalhadas;
                this.HorimetroFinal = apontamentoDTO.HorimetroFinal;
                this.HorimetroInicial = apontamentoDTO.HorimetroInicial;
                this.IdCombustivel = apontamentoDTO.IdCombustivel;
                this.IdImplemento1 = apontamentoDTO.IdImplemento1;
                this.IdImplemento2 = apontamentoDTO.IdImplemento2;
                this.IdLavoura = apontamentoDTO.IdLavoura;
                this.IdLocalDeAbastecimento = apontamentoDTO.IdLocalDeAbastecimento;
                this.IdMaquina = apontamentoDTO.IdMaquina;
                this.IdOperador = apontamentoDTO.IdOperador;
                this.IdOrdemDeServico = apontamentoDTO.IdOrdem;
                this.Observacoes = apontamentoDTO.Observacoes;
                this.PercentagemRealizada = apontamentoDTO.PercentagemRealizada;
                this.QuantidadeDeCombustivel = apontamentoDTO.QuantidadeDeCombustivel;
            }

            public void Valida()
            {
                // The reading check applies only to fill-ups: QuantidadeDeCombustivel above zero
                // (null compares as false) and the boolean parameter
                // HORIMETRO_OBRIGATORIO_ABASTECIMENTOS on. Checks stop at the first missing piece:
                // reading, then machine, then the machine's history.
                var erros = new StringBuilder();

                if (this.QuantidadeDeCombustivel > 0 && repositorio.ParametrosDeSistema.ValorDeParametroAsBool("HORIMETRO_OBRIGATORIO_ABASTECIMENTOS"))
                {
                    if (!this.HorimetroFinal.HasValue)
                    {
                        erros.AppendLine("Leitura do horímetro/odômetro não informada!");
                    }
                    else if (!this.IdMaquina.HasValue)
                    {
                        erros.AppendLine("Máquina não informada!");
                    }
                    else
                    {
                        // No history for the machine means no further check. Everything inside the
                        // try, including reading DataEHoraTermino.Value, turns a failure into a
                        // message line, so a missing finish time is reported with the other errors
                        // rather than thrown on its own.
                        var historicoHorimetro = this.repositorio.HistoricosDeHorimetrosOdometros.ConsultaHistorico(this.IdMaquina.Value);
                        if (historicoHorimetro != null)
                        {
                            try
                            {
                                historicoHorimetro.Valida(DataEHoraTermino.Value, HorimetroFinal.Value);
                            }
                            catch (Exception e)
                            {
                                erros.AppendLine(e.Message);
                            }
                        }
                    }
                }

                if (erros.Length > 0)
                    throw new Exception(erros.ToString());
            }

            public List<EventoBO> BaixaEstoqueDeCombustivel(FichaDeEstoqueBO fichaDeEstoque)
            {
                // Writes this entry's fuel use into the given stock card and recalculates it. The
                // card line is found by origin "Apontamento de OS" and this entry's Id, so a
                // second call updates the same line instead of adding one. A new line needs
                // IdCombustivel; every call needs DataEHoraTermino, QuantidadeDeCombustivel and a
                // machine for the Historico.
                var itemDeEstoque = fichaDeEstoque.RecuperaItem("Apontamento de OS", Id);

                if (itemDeEstoque == null)
                {
                    itemDeEstoque = new FichaDeEstoqueBO.Item
                        {
                            IdItemDeEstoque = IdCombustivel.Value,
                            IdOrigem = this.Id,
                            IdUnidadeDeMedida = fichaDeEstoque.ItemDeEstoque.IdUnidade,
                            IdUnidadeDeVolume = fichaDeEstoque.ItemDeEstoque.IdUnidade,
                            Multiplo = 1,
                            Natureza = "SAIDA",
                            NumeroDeVolumes = 1,
                            NumeroDocumento = $"OS {IdOrdemDeServico}",
                            Origem = "Apontamento de OS",
                            Repositorio = repositorio
                    };
                    fichaDeEstoque.Itens.Add(itemDeEstoque);
                }

                // These fields are rewritten on every call, for a new or a found line, so date,
                // quantity, history and user follow the entry's current values.
                itemDeEstoque.DataEHora          = DateTime.Now;
                itemDeEstoque.DataReferencia     = DataEHoraTermino.Value.Date;
                itemDeEstoque.QuantidadeMovimento = QuantidadeDeCombustivel.Value;
                itemDeEstoque.Historico          = string.Format("ABASTECIMENTO DE {0} CFME OS {1}",
                    this.MaquinaDoApontamento.Descricao, this.IdOrdemDeServico);
                itemDeEstoque.IdUsuario          = UsuarioDaSessao.Id;

                var erros = new StringBuilder();
                var eventos = new List<EventoBO>();

                // Events produced by the recalculation are returned to the caller; a failure is
                // rethrown as a plain Exception carrying only the original message.
                try
                {
                    var eventosDoRecalculo = fichaDeEstoque.Recalcula();
                    if (eventosDoRecalculo.Any()) eventos.AddRange(eventosDoRecalculo);
                }
                catch (Exception e)
                {
                    erros.AppendLine(e.Message);
                }
                
                if (erros.Length > 0) throw new Exception(erros.ToString());

                return eventos;
            }

            public LancamentoContabilBO ContabilizaConsumoDeCombustivel(decimal valorDoCombustivel)
            {
                // Reading Combustivel here loads the combustivel field that the error message and
                // the debit lines below use directly, so this check must stay before them.
                if (this.Combustivel.GrupoDeEstoque.IdCustoDespesa == null)
                    throw new Exception("Conta de custos do grupo de estoque " + combustivel.GrupoDeEstoque.Nome + " não parametrizada!");

                // The order is loaded from the repository by IdOrdemDeServico, so the fields,
                // AreaTotal and company used are those of the loaded order; IdEmpresa comes from
                // its first field.
                var os = this.repositorio.OrdensDeServicos.ConsultaOrdem(this.IdOrdemDeServico);
                os.Repositorio = repositorio;

                // If an entry already exists for origin "Apontamento de OS" and this Id, its Id is
                // reused for the new entry; otherwise the Id is 0.
                var lancamentoExistenteCfmeApontamento = repositorio.LancamentosContabeis.Consulta("Apontamento de OS", Id);

                var lancamento = new LancamentoContabilBO
                {
                    DataReferencia  = DataEHoraTermino.Value.Date,
                    Historico       = $"ABASTECIMENTO DE {this.MaquinaDoApontamento.Descricao} CFME OS {this.IdOrdemDeServico}",
                    Id              = lancamentoExistenteCfmeApontamento == null ? 0 : lancamentoExistenteCfmeApontamento.Id,
                    IdAnoAgricola   = os.IdAnoAgricola,
                    IdEmpresa       = os.Lavouras.First().Lavoura.IdEmpresa,
                    IdOrigem        = Id,
                    NumeroDocumento = $"OS {IdOrdemDeServico}",
                    Origem          = "Apontamento de OS",
                    Repositorio     = repositorio,
                    Valor           = valorDoCombustivel
                };

                var partidaDeCredito = new LancamentoContabilBO.Partida
                {
                    IdContaContabil  = Combustivel.GrupoDeEstoque.IdContaContabil,
                    ValorCredito     = valorDoCombustivel
                };
                lancamento.AdicionaPartida(partidaDeCredito);

                foreach (var lavoura in os.Lavouras)
                {
                    // A zero AreaTotal gives every field a share of 1, so each is debited the full
                    // value. Otherwise fields of 30 and 70 out of 100 ha with a value of 500.00
                    // and 200 units of fuel get debits of 150.00 and 350.00 and quantities of 60
                    // and 140.
                    var proporcao = os.AreaTotal == 0 ? 1 : lavoura.Area / os.AreaTotal;

                    var partidaDeDebito = new LancamentoContabilBO.Partida
                    {
                        IdCentroDeCustos    = lavoura.Lavoura.IdCentroDeCusto,
                        IdUnidadeDeNegocios = lavoura.Lavoura.CentroDeCusto.IdUnidade,
                        IdContaContabil     = this.combustivel.GrupoDeEstoque.IdCustoDespesa.Value,
                        Quantidade          = decimal.Round(QuantidadeDeCombustivel.Value * proporcao, 2),
                        ValorDebito         = decimal.Round(valorDoCombustivel * proporcao, 2)
                    };
                    lancamento.AdicionaPartida(partidaDeDebito);
                }
                // Debits are reconciled against the value passed in; unlike the other accounting
                // methods, this one returns without calling Valida.
                lancamento.AjustaDebitos(valorDoCombustivel);

                return lancamento;
            }

            public void OrdemChanged(object sender, PropertyChangedEventArgs e)
            {
                // Same behaviour as LavouraAlvo.OrdemChanged.
                switch (e.PropertyName)
                {
                    case nameof(Id):
                        IdOrdemDeServico = (sender as OrdemDeServicoBO).Id;
                        break;
                    case nameof(Repositorio):
                        repositorio = (sender as OrdemDeServicoBO).Repositorio;
                        break;
                }
            }

            public void EntityChanged(object sender, PropertyChangedEventArgs e)
	        {
		        // Reflection copy of Id and TimeStamp from the sender, as in the other child
		        // lines.
		        switch (e.PropertyName)
		        {
			        case "Id":
				        Id = (int)sender.GetType().GetProperty("Id").GetValue(sender, null);
				        break;
			        case "TimeStamp":
				        TimeStamp = (byte[])sender.GetType().GetProperty("TimeStamp").GetValue(sender, null);
				        break;
		        }
	        }
        }
    }
}
