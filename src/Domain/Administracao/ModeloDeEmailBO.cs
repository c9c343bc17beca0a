using System;

namespace Domain.Administracao
{
    // O modelo de um e-mail que o sistema envia, com a conta que o envia.
    public class ModeloDeEmailBO : BasicBO
    {
        private ContaDeEmailBO conta;

        public int IdConta { get; set; }
        public string Assunto { get; set; }
        public string Texto { get; set; }

        public ContaDeEmailBO Conta
        {
            get
            {
                if (conta != null) return conta;
                conta = repositorio.ContasDeEmail.ConsultaConta(IdConta);
                if (conta == null) throw new Exception("Conta de e-mail não encontrada!");
                return conta;
            }
        }
    }
}
