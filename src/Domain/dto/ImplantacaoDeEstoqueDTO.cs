/*
 * Implements IMovimentoDeEstoque for a stock entry whose Quantidade, Valor and CustoMedio setters
 * keep Valor tied to Quantidade times CustoMedio. Setting Quantidade or CustoMedio recomputes
 * Valor rounded to 2 places. Setting Valor recomputes CustoMedio rounded to 4 places. The order of
 * assignments therefore decides which value survives.
 */
using Domain.interfaces;
using System;

namespace Domain.dto {
    public class ImplantacaoDeEstoqueDTO : IMovimentoDeEstoque
    {
        decimal quantidade;
        decimal valor;
        decimal custoMedio;

        public int IdItem { get; set; }
        public string NomeDoItem { get; set; }
        public string Unidade { get; set; }
        public int IdLocal { get; set; }
        public int Idusuario { get; set; }
        public string NomeDoLocal { get; set; }
        DateTime dataReferencia;
        public DateTime DataReferencia
        {
            get { return dataReferencia; }
            set
            {
                // SpecifyKind relabels the Kind as Utc without converting the clock time.
                dataReferencia = DateTime.SpecifyKind(value, DateTimeKind.Utc);
            }
        }

        public DateTime DataEHora { get; set; }

        public string Natureza { get; set; }

        public string Historico { get; set; }
        public string NumeroDoDocumento { get; set; }

        /// <summary>
        /// Para alterar quantidade atualiza o valor. Valor = CustoMedio * Quantidade.
        /// </summary>
        public decimal Quantidade
        {
            get => quantidade;
            set
            {
                quantidade = value;
                // For example, quantidade 3 with custoMedio 1.3333 gives 3.9999, which rounds to a
                // valor of 4.00.
                valor = Math.Round(quantidade * custoMedio, 2);
            }
        }

        /// <summary>
        /// Para alterar valor atualiza o custo médio. CustoMedio = Valor / quantidade.
        /// </summary>
        public decimal Valor
        {
            get => valor; set
            {
                valor = value;
                // A zero or negative quantidade sets custoMedio to 0 instead of dividing. For
                // example, valor 10 over quantidade 3 gives 3.3333.
                custoMedio = quantidade > 0 ? Math.Round(valor / quantidade, 4) : 0;
            }
        }

        /// <summary>
        /// Para alterar o custo médio atualiza o Valor. Valor = CustoMedio * Quantidade.
        /// </summary>
        public decimal CustoMedio
        {
            get => custoMedio; set
            {
                custoMedio = value;
                valor = Math.Round(quantidade * custoMedio, 2);
            }
        }
        public int IdMovimento { get; set; }
    }
}
