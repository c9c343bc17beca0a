/*
 * Holds an agricultural service contract with a supplier as a change-notifying business object.
 * Each setter returns early on an equal value; otherwise it stores the value and raises
 * OnPropertyChanged. The supplier is kept both as an id and as a lazily loaded ClienteFornecedorBO
 * fetched through repositorio, and changing the id drops the cached object. Contracted operations
 * are a list of nested OperacaoContratada objects that follow the same pattern.
 */
using Domain.Financeiro;
using Infra;
using System;
using System.Collections.Generic;

namespace Domain.ControleAgricola
{
    public class ContratoDeServicoAgricolaBO : BasicBO
    {
        public int IdEmpresa
        {
            get => idEmpresa;
            set
            {
                if (idEmpresa == value) return;

                idEmpresa = value;
                this.OnPropertyChanged(nameof(IdEmpresa));
            }
        }
        public int IdFornecedor
        {
            get => idFornecedor;
            set
            {
                // Clearing fornecedor keeps Fornecedor in step with the id, so the next read
                // reloads it. Fornecedor is notified before IdFornecedor.
                if (idFornecedor == value) return;

                idFornecedor = value;
                fornecedor = null;
                this.OnPropertyChanged(nameof(Fornecedor));
                this.OnPropertyChanged(nameof(IdFornecedor));
            }
        }
        public string NumeroContrato
        {
            get => numeroContrato;
            set
            {
                // The comparison is ordinal, so a change only in letter case still counts as a
                // change. Assigning null when the field is already null raises nothing.
                if (string.Equals(numeroContrato, value, StringComparison.Ordinal)) return;

                numeroContrato = value;
                this.OnPropertyChanged(nameof(NumeroContrato));
            }
        }
        public DateTime DataInicio
        {
            get => dataInicio;
            set
            {
                // DateTime.Equals compares ticks only, so the same ticks with a different Kind is
                // treated as no change.
                if (DateTime.Equals(dataInicio, value)) return;

                dataInicio = value;
                this.OnPropertyChanged(nameof(DataInicio));
            }
        }
        public DateTime DataTermino
        {
            get => dataTermino;
            set
            {
                if (DateTime.Equals(dataTermino, value)) return;

                dataTermino = value;
                this.OnPropertyChanged(nameof(DataTermino));
            }
        }
        public string Observacao
        {
            get => observacao;
            set
            {
                if (string.Equals(observacao, value, StringComparison.Ordinal)) return;

                observacao = value;
                this.OnPropertyChanged(nameof(Observacao));
            }
        }
        public string Situacao
        {
            get => situacao;
            set
            {
                if (string.Equals(situacao, value, StringComparison.Ordinal)) return;

                situacao = value;
                this.OnPropertyChanged(nameof(Situacao));
            }
        }
        /// <summary>
        /// Read-only and loaded on first access. Setting IdFornecedor is the only way to make it
        /// reload.
        /// </summary>
        public ClienteFornecedorBO Fornecedor
        {
            get
            {
                if (fornecedor != null) return fornecedor;

                // If Consulta returns null, the getter throws instead of returning null. Any read
                // for an id the repository lacks fails, and nothing is cached, so each later read
                // queries again.
                fornecedor = repositorio.ClientesFornecedores.Consulta(idFornecedor);
                if (fornecedor == null) throw new Exception(string.Format("Fornecedor {0} não encontrado!", idFornecedor));

                // The loaded supplier gets this contract's repository only when it has none of its
                // own.
                fornecedor.Repositorio = fornecedor.Repositorio ?? repositorio;
                return fornecedor;
            }
        }
        public List<OperacaoContratada> OperacoesContratadas
        {
            get => operacoesContratadas;
            set
            {
                // List does not override Equals, so this is a reference check. Assigning the same
                // instance is ignored, and adding or removing items in place raises no
                // notification.
                if (Equals(operacoesContratadas, value)) return;

                operacoesContratadas = value;
                this.OnPropertyChanged(nameof(OperacoesContratadas));
            }
        }

        private int idFornecedor;
        private Domain.Financeiro.ClienteFornecedorBO fornecedor;
        private int idEmpresa;
        private string numeroContrato;
        private DateTime dataInicio;
        private DateTime dataTermino;
        private string observacao;
        private string situacao;
        private List<OperacaoContratada> operacoesContratadas;

        /// <summary>
        /// A single contracted line that links a contract, an operation and a crop to a price. The
        /// link is held only through ids, with no loaded objects.
        /// </summary>
        public class OperacaoContratada : BasicBO
        {
            public int IdContrato
            {
                get => idContrato;
                set
                {
                    if (idContrato == value) return;

                    idContrato = value;
                    this.OnPropertyChanged(nameof(IdContrato));
                }
            }

            public int IdOperacao
            {
                get => idOperacao;
                set
                {
                    if (idOperacao == value) return;

                    idOperacao = value;
                    this.OnPropertyChanged(nameof(IdOperacao));
                }
            }

            public int IdCultura
            {
                get => idCultura;
                set
                {
                    if (idCultura == value) return;

                    idCultura = value;
                    this.OnPropertyChanged(nameof(IdCultura));
                }
            }

            public decimal Valor
            {
                get => valor;
                set
                {
                    // decimal.Equals compares numeric value, so changing 1.0m to 1.00m is ignored
                    // even though the scale differs.
                    if (decimal.Equals(valor, value)) return;

                    valor = value;
                    this.OnPropertyChanged(nameof(Valor));
                }
            }

            private int idContrato;
            private int idOperacao;
            private int idCultura;
            private decimal valor;
        }
    }
}
