using DataTransfer.DTO;

namespace Domain.Financeiro
{
    // O valor de um documento (uma ordem de compra, por exemplo) na moeda estrangeira em que foi feito.
    public class DocumentoEmMoedaEstrangeiraBO : BasicBO
    {
        public int IdMoeda { get; set; }
        public decimal Cotacao { get; set; }
        public decimal Valor { get; set; }

        public void Atualiza(DocumentoEmMoedaEstrangeiraDTO documentoDTO)
        {
            IdMoeda = documentoDTO.IdMoeda;
            Cotacao = documentoDTO.Cotacao;
            Valor = documentoDTO.Valor;
        }
    }
}
