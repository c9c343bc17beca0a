using Infra;
using System;
namespace Domain.ControleAgricola
{
    public class OperacaoAgricolaBO : BasicBO
    {
        public string Nome
        {
            get => nome;
            set
            {
                if (string.Equals(nome, value, StringComparison.Ordinal)) return;

                nome = value;
                this.jr(hz.Nome);
            }
        }
        public int? IdContaContabil
        {
            get => idContaContabil;
            set
            {
                if (Nullable.Equals(idContaContabil, value)) return;

                idContaContabil = value;
                this.jr(hz.IdContaContabil);
            }
        }
        public int IdUnidadeDeMedida
        {
            get => idUnidadeDeMedida;
            set
            {
                if (idUnidadeDeMedida == value) return;

                idUnidadeDeMedida = value;
                this.jr(hz.IdUnidadeDeMedida);
            }
        }
        public bool Ativa
        {
            get => ativa;
            set
            {
                if (ativa == value) return;

                ativa = value;
                this.jr(hz.Ativa);
            }
        }

        private string nome;
        private int? idContaContabil;
        private int idUnidadeDeMedida;
        private bool ativa;
    }
}
