/*
 * Turns a cheque-range DTO into a sequence object holding one cheque marked "Não emitido" for each
 * number from NumeroInicial to NumeroFinal inclusive.
 */
using DataTransfer.DTO;

namespace Domain.Financeiro {
    public class SequenciaDeChequesFactory {
        public SequenciaDeChequesBO CriaSequencia(SequenciaDeChequesDTO sequenciaDTO) {
            var bo = new SequenciaDeChequesBO();
            bo.DataDeRegistro = sequenciaDTO.DataDeRegistro;
            bo.IdContaCorrente = sequenciaDTO.IdContaCorrente;
            bo.NumeroInicial = sequenciaDTO.NumeroInicial;
            bo.NumeroFinal = sequenciaDTO.NumeroFinal;
            // For example, 100 to 102 creates three cheques, and a final number below the initial
            // one creates none.
            for (int numero = bo.NumeroInicial; numero <= bo.NumeroFinal; numero++) {
                var cheque = new ChequeBO();
                bo.AdicionaCheque(cheque);
                cheque.Numero = numero;
                cheque.Situacao = "Não emitido";
            }
            return bo;
        }
    }
}
