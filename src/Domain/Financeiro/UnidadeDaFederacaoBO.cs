/*
 * Stores Sigla and Nome as change-notifying properties: each setter updates its field and calls
 * OnPropertyChanged with its own property name, skipping both when the new value equals the stored
 * one.
 */
using System;

namespace Domain.Financeiro
{
    public class UnidadeDaFederacaoBO : BasicBO
    {
        private String _Sigla;
        public String Sigla
        {
            get { return _Sigla; }
            set
            {
                // The comparison is ordinal, and null over null counts as equal, so no
                // notification fires.
                if (string.Equals(_Sigla, value)) return;
                _Sigla = value;
                OnPropertyChanged(nameof(Sigla));
            }
        }
        private String _Nome;
        public String Nome
        {
            get { return _Nome; }
            set
            {
                if (string.Equals(_Nome, value)) return;
                _Nome = value;
                OnPropertyChanged(nameof(Nome));
            }
        }
    }
}
