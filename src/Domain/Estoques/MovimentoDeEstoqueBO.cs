/*
 * Stock movement whose item and storage location are looked up through the repository on first
 * read and then cached in private fields. Reading either property with no repository set fails.
 * After the first successful read, changing IdItem or IdLocal does not refresh the cached object.
 * OrigemChanged keeps IdOrigem in step with the Id of the record that produced the movement.
 */
using System;
using System.ComponentModel;

namespace Domain.Estoques
{
    public class MovimentoDeEstoqueBO : BasicBO
    {
        /// <summary>
        /// Null means the value is not loaded yet; the getters below fill these fields.
        /// </summary>
        private ItemDeEstoqueBO itemDeEstoque;
        private LocalDeArmazenagemBO localDeArmazenagem;

        public int IdItem { get; set; }
        public int IdLocal { get; set; }
        public string NumeroDoLote { get; set; }
        public int IdUsuario { get; set; }
        public string Origem { get; set; }
        public int IdOrigem { get; set; }
        public DateTime DataReferencia { get; set; }
        public DateTime DataEHora { get; set; }
        public string Natureza { get; set; }
        public string Historico { get; set; }
        public string NumeroDocumento { get; set; }
        public int IdUnidadeDeMedida { get; set; }
        public decimal Multiplo { get; set; }
        public decimal NumeroDeVolumes { get; set; }
        public int IdUnidadeDeVolume { get; set; }
        public int? IdPesagem { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Valor { get; set; }
        public decimal CustoMedio { get; set; }

        public ItemDeEstoqueBO ItemDeEstoque
        {
            get
            {
                if (itemDeEstoque != null) return itemDeEstoque;
                itemDeEstoque = repositorio.ItensDeEstoque.Consulta(IdItem);
                // A missing item throws rather than returning null, so callers always receive an
                // object.
                if (itemDeEstoque == null) throw new Exception($"Item de estoque {IdItem} não encontrado!");
                // The loaded item gets this movement's repository only if it has none, so it can
                // make its own lookups.
                itemDeEstoque.Repositorio = itemDeEstoque.Repositorio ?? repositorio;
                return itemDeEstoque;
            }
        }

        public LocalDeArmazenagemBO LocalDeArmazenagem
        {
            get
            {
                if (localDeArmazenagem != null) return localDeArmazenagem;
                localDeArmazenagem = repositorio.LocaisDeArmazenagem.ConsultaLocal(IdLocal);
                if (localDeArmazenagem == null) throw new Exception($"Local de armazenagem {IdLocal} não encontrado!");
                localDeArmazenagem.Repositorio = localDeArmazenagem.Repositorio ?? repositorio;
                return localDeArmazenagem;
            }
        }

        // Acompanha o Id do registro que originou o movimento.
        public void OrigemChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Id)) IdOrigem = ((BasicBO)sender).Id;
        }
    }
}
