using System;

namespace DataTransfer.DTO
{
    // O beneficiamento de uma matéria-prima em outros itens de estoque.
    public class BeneficiamentoDTO
    {
        public int Id { get; set; }
        public DateTime Data { get; set; }
        public ItemDeEstoqueDTO MateriaPrima { get; set; }
        public LocalDeArmazenagemDTO LocalDeArmazenagemDaMateriaPrima { get; set; }
    }
}
