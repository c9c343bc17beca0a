/*
 * Extends FilterDTO with date bounds, flags and SelectableList choices, and turns them into label
 * and value pairs through the Descriptions override. The date setters raise HasDataInicial and
 * HasDataFinal, so Descriptions lists a date only once it has been assigned. Those flags can also
 * be set directly.
 */
using DataTransfer.DTO;
using Domain.selectable;
using System;
using System.Collections.Generic;

namespace Domain.dto {
    public class FiltroDeContasAPagarPorVencimentoDTO : FilterDTO {
        private DateTime dataInicial;
        private DateTime dataFinal;

        public DateTime DataInicial {
            get => dataInicial;
            // Assigning any value, even default(DateTime), marks the lower bound as given.
            set {
                HasDataInicial = true;
                dataInicial = value;
            }
        }

        public DateTime DataFinal {
            get => dataFinal;
            // Assigning any value, even default(DateTime), marks the upper bound as given.
            set {
                HasDataFinal = true;
                dataFinal = value;
            }
        }

        public bool HasDataInicial { get; set; }

        public bool HasDataFinal { get; set; }

        public bool WithPrevisoes { get; set; }
        public bool AnyUnidadeDeNegocio { get; set; }
        public SelectableList Empresas { get; set; }
        public SelectableList UnidadesDeNegocio { get; set; }

        /// <summary>
        /// Each label is added at most once, so Dictionary.Add never meets a duplicate key here.
        /// </summary>
        public override Dictionary<string, string> Descriptions() {
            var descriptions = new Dictionary<string, string>();

            if (HasDataInicial) {
                descriptions.Add("Data inicial:",
                    DataInicial.ToString("dd/MM/yyyy"));
            }

            if (HasDataFinal) {
                descriptions.Add("Data final:",
                    DataFinal.ToString("dd/MM/yyyy"));
            }

            // This entry is added whatever the other settings are.
            descriptions.Add("Incluir previsões:", WithPrevisoes ? "SIM" : "NÃO");

            // When every item is selected, e.g. 3 of 3, the value is TODAS instead of the captions
            // joined by newlines. A null list adds no entry.
            if (Empresas != null) {
                descriptions.Add("Empresas:",
                    Empresas.SelectedIds().Count == Empresas.Count ?
                        "TODAS" :
                        Empresas.SelectedCaptions("\n"));
            }

            // AnyUnidadeDeNegocio takes precedence: when it is set, the UnidadesDeNegocio
            // selection is not described.
            if (AnyUnidadeDeNegocio) {
                descriptions.Add("Unidades de negócio:", "Qualquer unidade de negócio");
            } else if (UnidadesDeNegocio != null) {
                descriptions.Add("Unidades de negócio:",
                    UnidadesDeNegocio.SelectedIds().Count == UnidadesDeNegocio.Count ?
                        "TODAS" :
                        UnidadesDeNegocio.SelectedCaptions("\n"));
            }

            return descriptions;
        }
    }
}
