/*
 * Represents an agricultural year: its start and end years, display label and active flag, plus a
 * one-year date window derived from them. Each property setter raises a change notification only
 * when the new value differs. Atualiza copies a DTO and derives the date window from a month read
 * from system parameters, while AlteraMesInicial recomputes that window for a month the caller
 * supplies. Valida checks the years against the configured year format.
 * CriaLancamentoDeEncerramento builds a closing journal entry that reverses each movement and
 * offsets the totals against a parametrized profit account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataTransfer.DTO;
using DataTransfer;

namespace Domain.ContabilidadeGerencial
{
    public class AnoAgricolaBO : BasicBO
    {
        int mAnoInicial;
        public int AnoInicial
        {
            get
            {
                return this.mAnoInicial;
            }
            set
            {
                // The inequality check means that assigning the same value, as Atualiza does on
                // every call, fires no event.
                if (this.mAnoInicial != value)
                {
                    this.mAnoInicial = value;
                    OnPropertyChanged(nameof(AnoInicial));
                }
            }
        }

        int mAnoFinal;
        public int AnoFinal
        {
            get
            {
                return this.mAnoFinal;
            }
            set
            {
                if (this.mAnoFinal != value)
                {
                    this.mAnoFinal = value;
                    OnPropertyChanged(nameof(AnoFinal));
                }
            }
        }

        bool mAtivo;
        public bool Ativo
        {
            get
            {
                return this.mAtivo;
            }
            set
            {
                if (this.mAtivo != value)
                {
                    this.mAtivo = value;
                    OnPropertyChanged(nameof(Ativo));
                }

            }
        }
        string mAnoFormatado;
        public string AnoFormatado
        {
            get
            {
                return this.mAnoFormatado;
            }
            set
            {
                if (this.mAnoFormatado != value)
                {
                    this.mAnoFormatado = value;
                    OnPropertyChanged(nameof(AnoFormatado));
                }
            }
        }

        DateTime mDataInicial;
        public DateTime DataInicial
        {
            get
            {
                return this.mDataInicial;
            }
            set
            {
                if (this.mDataInicial != value)
                {
                    this.mDataInicial = value;
                    OnPropertyChanged(nameof(DataInicial));
                }
            }
        }

        DateTime mDataFinal;
        public DateTime DataFinal
        {
            get
            {
                return this.mDataFinal;
            }
            set
            {
                if (this.mDataFinal != value)
                {
                    this.mDataFinal = value;
                    OnPropertyChanged(nameof(DataFinal));
                }
            }
        }
        /// <summary>
        /// This is read from system parameters on every access and not cached. A value outside 1 to
        /// 12 makes the DateTime constructor in Atualiza throw ArgumentOutOfRangeException.
        /// </summary>
        int MesInicial
        {
            get
            {
                return repositorio.ParametrosDeSistema.ValorDeParametroAsInt("MES_INICIAL_DO_ANO_AGRICOLA");
            }
        }
        public void Atualiza(AnoAgricolaDTO anoAgricolaDTO)
        {

            this.AnoInicial = anoAgricolaDTO.AnoInicial;
            this.AnoFinal = anoAgricolaDTO.AnoFinal;
            this.AnoFormatado = anoAgricolaDTO.AnoFormatado;
            this.Ativo = anoAgricolaDTO.Ativo;

            this.TimeStamp = anoAgricolaDTO.TimeStamp;

            // Dates are derived only for years above 1900. Otherwise DataInicial and DataFinal
            // keep their previous values, which is DateTime.MinValue on a new object.
            if (this.AnoInicial > 1900)
            {
                this.DataInicial = new DateTime(this.AnoInicial, this.MesInicial, 1);
                // The window runs for one year minus a day. For example, AnoInicial 2020 with
                // month 7 gives 1 July 2020 to 30 June 2021.
                this.DataFinal = this.DataInicial.AddYears(1).AddDays(-1);
            }

        }

        public void AlteraMesInicial(int mesInicial)
        {
            // The month is checked here, before DateTime can throw. It is not stored, so a later
            // Atualiza call goes back to the parameter month.
            if (mesInicial < 1 || mesInicial > 12)
                throw new System.Exception("Mês incorreto!");
            if (this.AnoInicial > 1900)
            {
                this.DataInicial = new DateTime(this.AnoInicial, mesInicial, 1);
                this.DataFinal = this.DataInicial.AddYears(1).AddDays(-1);
            }
        }

        public void Valida()
        {
            StringBuilder sb = new StringBuilder();

            // The final-year checks below run only when this parameter equals "aaaa/aaaa". For any
            // other format, AnoFinal is not checked.
            string formato = repositorio.ParametrosDeSistema.ValorDeParametro("FORMATO_ANO");

            // A zero year triggers both this message and the four-digit message, because 0 is
            // below 1000.
            if (AnoInicial == 0)
            {
                sb.AppendLine("Ano não informado!");
            }
            if (this.AnoInicial < 1000 || this.AnoInicial > 9999)
            {
                sb.AppendLine("O ano deve possuir 4 dígitos!");
            }
            if (formato == "aaaa/aaaa")
            {
                if (this.AnoFinal == 0)
                {
                    sb.AppendLine("Ano final não informado!");
                }
            }
            if (formato == "aaaa/aaaa")
            {
                if (this.AnoFinal < 1000 || this.AnoFinal > 9999)
                {
                    sb.AppendLine("O ano final deve possuir 4 dígitos!");
                }
            }

            // Every failed check adds one line, and all the lines are thrown together in a single
            // exception.
            if (sb.Length > 0)
            {
                throw new System.Exception(sb.ToString());
            }
        }


        public LancamentoContabilDTO CriaLancamentoDeEncerramento(int idEmpresa, List<MovimentoContabilDTO> movimentos)
        {
            // If the profit account cannot be resolved, the method throws before it computes any
            // totals.
            ContaContabilBO contaDeLucros = repositorio.ContasContabeis.ConsultaContaParametrizada("CONTA_CONTABIL_LUCROS");

            if (contaDeLucros == null)
            {
                throw new Exception("Conta de lucros e prejuízos não definida!");
            }

            contaDeLucros.Repositorio = repositorio;

            decimal debitos = movimentos.Sum(m => m.ValorDebito);
            decimal creditos = movimentos.Sum(m => m.ValorCredito);

            // Valor adds both totals. For example, debits of 300 and credits of 500 give 800. The
            // entry is dated DataFinal, so the date window should already have been derived.
            LancamentoContabilDTO lancamento = new LancamentoContabilDTO
            {
                DataReferencia = this.DataFinal,
                Historico = "ENCERRAMENTO DO EXERCÍCIO " + AnoFormatado,
                IdAnoAgricola = this.Id,
                IdEmpresa = idEmpresa,
                IdOrigem = idEmpresa,
                Origem = "EncerramentoDeExercicio",
                IsTransferenciaDeSaldo = true,
                Valor = debitos + creditos
            };

            foreach (MovimentoContabilDTO movimento in movimentos)
            {
                // Each movement is mirrored on its own account: its credit becomes a debit and its
                // debit becomes a credit, which zeroes the account's balance. A movement with both
                // sides yields two partidas, and a movement with zero amounts yields none.
                if (movimento.ValorCredito != 0)
                {
                    LancamentoContabilDTO.Partida partida = new LancamentoContabilDTO.Partida
                    {
                        IdContaContabil = movimento.IdConta,
                        CodigoReduzidoDaContaContabil = movimento.CodigoReduzidoDaConta,
                        NomeDaContaContabil = string.Format("{0} - {1}", movimento.CodigoReduzidoDaConta, movimento.NomeDaConta),
                        ValorDebito = movimento.ValorCredito
                    };
                    lancamento.Partidas.Add(partida);
                }
                if (movimento.ValorDebito != 0)
                {
                    LancamentoContabilDTO.Partida partida = new LancamentoContabilDTO.Partida
                    {
                        IdContaContabil = movimento.IdConta,
                        CodigoReduzidoDaContaContabil = movimento.CodigoReduzidoDaConta,
                        NomeDaContaContabil = string.Format("{0} - {1}", movimento.CodigoReduzidoDaConta, movimento.NomeDaConta),
                        ValorCredito = movimento.ValorDebito
                    };
                    lancamento.Partidas.Add(partida);
                }
            }

            // The profit account takes the opposite side of the reversals. With debits of 300 and
            // credits of 500, the reversals give 500 debit and 300 credit. The profit account adds
            // 300 debit and 500 credit, so each side totals 800 and the profit account nets a 200
            // credit.
            if (debitos != 0)
            {
                LancamentoContabilDTO.Partida partida = new LancamentoContabilDTO.Partida
                {
                    IdContaContabil = contaDeLucros.Id,
                    CodigoReduzidoDaContaContabil = contaDeLucros.CodigoReduzido,
                    NomeDaContaContabil = string.Format("{0} - {1}", contaDeLucros.CodigoReduzido, contaDeLucros.Nome),
                    ValorDebito = debitos
                };
                lancamento.Partidas.Add(partida);
            }

            if (creditos != 0)
            {
                LancamentoContabilDTO.Partida partida = new LancamentoContabilDTO.Partida
                {
                    IdContaContabil = contaDeLucros.Id,
                    CodigoReduzidoDaContaContabil = contaDeLucros.CodigoReduzido,
                    NomeDaContaContabil = string.Format("{0} - {1}", contaDeLucros.CodigoReduzido, contaDeLucros.Nome),
                    ValorCredito = creditos
                };
                lancamento.Partidas.Add(partida);
            }

            // An empty movement list returns an entry with no partidas and a Valor of 0.
            return lancamento;
        }
    }
}
