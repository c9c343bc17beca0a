using System.Collections.Generic;

namespace Domain.interfaces
{
    // O repositório do banco de dados, implementado pela camada de dados do programa e entregue aos BOs.
    public interface IRepositorio
    {
        IBancoRepository Bancos { get; }

        IClienteFornecedorRepository ClientesFornecedores { get; }

        IContaContabilRepository ContasContabeis { get; }

        IGranjaRepository Granjas { get; }

        IItemDeEstoqueRepository ItensDeEstoque { get; }

        ILocalDeArmazenagemRepository LocaisDeArmazenagem { get; }

        IMunicipioRepository Municipios { get; }

        IParametroDeSistemaRepository ParametrosDeSistema { get; }

        ISaldoDeEstoqueRepository SaldosDeEstoque { get; }

        IUnidadeDeNegocioRepository UnidadesDeNegocio { get; }

        IUsuarioRepository Usuarios { get; }

        // Associa o repositório aos BOs e a todos os seus descendentes.
        void Associa(IEnumerable<BasicBO> bos);
    }
}
