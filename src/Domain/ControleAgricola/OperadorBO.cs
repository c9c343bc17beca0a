/*
 * Keeps an operator's name, farm and employee links and active flag, raising the inherited
 * OnPropertyChanged only on real changes. Atualiza copies an OperadorDTO through these same
 * setters, so a refresh notifies just for the fields whose values differ.
 */
using DataTransfer.DTO;
using Infra;
using System;
namespace Domain.ControleAgricola
{
    public class OperadorBO : BasicBO
    {
        public string Nome
        {
            get => nome;
            set
            {
                if (string.Equals(nome, value, StringComparison.Ordinal)) return;

                nome = value;
                this.OnPropertyChanged(nameof(Nome));
            }
        }
        public int? IdFazenda
        {
            get => idFazenda;
            set
            {
                if (Nullable.Equals(idFazenda, value)) return;

                idFazenda = value;
                this.OnPropertyChanged(nameof(IdFazenda));
            }
        }
        public int? IdFuncionario
        {
            get => idFuncionario;
            set
            {
                if (Nullable.Equals(idFuncionario, value)) return;

                idFuncionario = value;
                this.OnPropertyChanged(nameof(IdFuncionario));
            }
        }
        public bool IsAtivo
        {
            get => isAtivo;
            set
            {
                if (isAtivo == value) return;

                isAtivo = value;
                this.OnPropertyChanged(nameof(IsAtivo));
            }
        }
        /// <summary>
        /// The DTO must not be null, since the first read would throw. Because each assignment goes
        /// through a setter, notifications fire in this order and only for fields that actually
        /// changed.
        /// </summary>
        public void Atualiza(OperadorDTO operadorDTO)
        {
            IsAtivo = operadorDTO.IsAtivo;
            IdFazenda = operadorDTO.IdFazenda;
            IdFuncionario = operadorDTO.IdFuncionario;
            Nome = operadorDTO.Nome;
            // TimeStamp is inherited and is assigned directly from the DTO after the other fields.
            TimeStamp = operadorDTO.TimeStamp;
        }

        private string nome;
        private int? idFazenda;
        private int? idFuncionario;
        private bool isAtivo;
    }
}
