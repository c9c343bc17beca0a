using Domain.entity;
using DataTransfer.DTO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Domain.dto {
    public class FiltroDoDemonstrativoDeCustosDeProducaoDTO
    {
        public int IdItemDeEstoque { get; set; }
        public string Ordem { get; set; }
        public int IdMoeda { get; set; }
        public bool IsIncluirContasSemMovimentacao { get; set; }

        // Os ids dos centros de custos que foram selecionados pelo usuário.
        public List<int> IdsCentrosDeCustosSelecionados { get; set; }

        // Os produtos do estoque que foram carregados para o demonstrativo.
        [IgnoreDataMember]
        public List<ItemDeEstoqueDTO> ItensDeEstoque { get; set; }

        // As ordens disponíveis para se imprimir os itens de cada conta de centro de custos.
        [IgnoreDataMember]
        public string[] Ordens { get; set; }

        // Os centros de custos que foram selecionados pelo usuário.
        [IgnoreDataMember]
        public List<CentroDeCusto> CentrosDeCustos { get; set; }


        // Copia um registro no outro.
        public static void Copia(FiltroDoDemonstrativoDeCustosDeProducaoDTO origem, FiltroDoDemonstrativoDeCustosDeProducaoDTO destino) {
            destino.IdMoeda = origem.IdMoeda;
            destino.IdItemDeEstoque = origem.IdItemDeEstoque;
            destino.IsIncluirContasSemMovimentacao = origem.IsIncluirContasSemMovimentacao;
            destino.IdsCentrosDeCustosSelecionados = origem.IdsCentrosDeCustosSelecionados.ToList();
            destino.ItensDeEstoque = origem.ItensDeEstoque;
            destino.Ordem = origem.Ordem;
            destino.Ordens = origem.Ordens;
            destino.CentrosDeCustos = origem.CentrosDeCustos;
        }

        // Cria um novo registro que é cópia do atual registro.
        public FiltroDoDemonstrativoDeCustosDeProducaoDTO Clona() {
            var novoFiltro = new FiltroDoDemonstrativoDeCustosDeProducaoDTO();
            Copia(this, novoFiltro);
            return novoFiltro;
        }
    }
}
