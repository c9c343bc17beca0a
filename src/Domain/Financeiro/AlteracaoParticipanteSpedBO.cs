using System;

namespace Domain.Financeiro
{
    // A alteração de um campo do cadastro do participante (registro 0175 do SPED).
    public class AlteracaoParticipanteSpedBO : BasicBO
    {
        public int IdClienteFornecedor { get; set; }

        public DateTime DataAlteracao { get; set; }

        public string NumeroDoCampo { get; set; }

        public string ConteudoAnterior { get; set; }
    }
}
