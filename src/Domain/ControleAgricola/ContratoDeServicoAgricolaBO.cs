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
                this.jr(hz.IdEmpresa);
            }
        }
        public int IdFornecedor
        {
            get => idFornecedor;
            set
            {
                if (idFornecedor == value) return;

                idFornecedor = value;
                this.jr(hz.Fornecedor);
                this.jr(hz.IdFornecedor);

                fornecedor = null;
            }
        }
        public string NumeroContrato
        {
            get => numeroContrato;
            set
            {
                if (string.Equals(numeroContrato, value, StringComparison.Ordinal)) return;

                numeroContrato = value;
                this.jr(hz.NumeroContrato);
            }
        }
        public DateTime DataInicio
        {
            get => dataInicio;
            set
            {
                if (DateTime.Equals(dataInicio, value)) return;

                dataInicio = value;
                this.jr(hz.DataInicio);
            }
        }
        public DateTime DataTermino
        {
            get => dataTermino;
            set
            {
                if (DateTime.Equals(dataTermino, value)) return;

                dataTermino = value;
                this.jr(hz.DataTermino);
            }
        }
        public string Observacao
        {
            get => observacao;
            set
            {
                if (string.Equals(observacao, value, StringComparison.Ordinal)) return;

                observacao = value;
                this.jr(hz.Observacao);
            }
        }
        public string Situacao
        {
            get => situacao;
            set
            {
                if (string.Equals(situacao, value, StringComparison.Ordinal)) return;

                situacao = value;
                this.jr(hz.Situacao);
            }
        }
        public ClienteFornecedorBO Fornecedor
        {
            get
            {
                if (fornecedor != null) return fornecedor;

                fornecedor = repositorio.ClientesFornecedores.Consulta(idFornecedor);
                if (fornecedor == null) throw new Exception(string.Format("Fornecedor {0} não encontrado!", idFornecedor));

                fornecedor.Repositorio = fornecedor.Repositorio ?? repositorio;
                return fornecedor;
            }
        }
        public List<OperacaoContratada> OperacoesContratadas
        {
            get => operacoesContratadas;
            set
            {
                if (Equals(operacoesContratadas, value)) return;

                operacoesContratadas = value;
                this.jr(hz.OperacoesContratadas);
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

        public class OperacaoContratada : BasicBO
        {
            public int IdContrato
            {
                get => idContrato;
                set
                {
                    if (idContrato == value) return;

                    idContrato = value;
                    this.jr(hz.IdContrato);
                }
            }

            public int IdOperacao
            {
                get => idOperacao;
                set
                {
                    if (idOperacao == value) return;

                    idOperacao = value;
                    this.jr(hz.IdOperacao);
                }
            }

            public int IdCultura
            {
                get => idCultura;
                set
                {
                    if (idCultura == value) return;

                    idCultura = value;
                    this.jr(hz.IdCultura);
                }
            }

            public decimal Valor
            {
                get => valor;
                set
                {
                    if (decimal.Equals(valor, value)) return;

                    valor = value;
                    this.jr(hz.Valor);
                }
            }

            private int idContrato;
            private int idOperacao;
            private int idCultura;
            private decimal valor;
        }
    }
}
