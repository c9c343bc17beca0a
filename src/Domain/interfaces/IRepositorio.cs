using System.Collections.Generic;

namespace Domain.interfaces
{
    // O repositório do banco de dados, implementado pela camada de dados do programa e entregue aos BOs.
    public interface IRepositorio
    {
        // O nome do banco de dados da instância.
        string DatabaseName { get; }

        IAnoAgricolaRepository AnosAgricolas { get; }

        IAtivacaoDeCustosRepository AtivacoesDeCustos { get; }

        IBancoRepository Bancos { get; }

        IClienteFornecedorRepository ClientesFornecedores { get; }

        IContaContabilRepository ContasContabeis { get; }

        IContaDeEmailRepository ContasDeEmail { get; }

        IContratoDeServicoAgricolaRepository ContratosDeServicosAgricolas { get; }

        ICulturaRepository Culturas { get; }

        IDocumentoEmMoedaEstrangeiraRepository DocumentosEmMoedaEstrangeira { get; }

        IEmpenhoRepository Empenhos { get; }

        IEmpresaRepository Empresas { get; }

        IGranjaRepository Granjas { get; }

        IHistoricoDeHorimetroOdometroRepository HistoricosDeHorimetrosOdometros { get; }

        IItemDeEstoqueRepository ItensDeEstoque { get; }

        IItemDoImobilizadoRepository ItensDoImobilizado { get; }

        ILancamentoContabilRepository LancamentosContabeis { get; }

        ILavouraRepository Lavouras { get; }

        ILocalDeArmazenagemRepository LocaisDeArmazenagem { get; }

        IModeloDeEmailRepository ModelosDeEmails { get; }

        IMovimentoDeEstoqueRepository MovimentosDeEstoque { get; }

        IMunicipioRepository Municipios { get; }

        IOperacaoAgricolaRepository OperacoesAgricolas { get; }

        IOperadorRepository Operadores { get; }

        IOrdemDeServicoRepository OrdensDeServicos { get; }

        IParametroDeSistemaRepository ParametrosDeSistema { get; }

        IPermissaoPorFuncionalidadeRepository PermissoesPorFuncionalidade { get; }

        IRequisicaoDeCompraRepository RequisicoesDeCompras { get; }


        ISaldoDeEstoqueRepository SaldosDeEstoque { get; }

        ITransacaoRealizadaRepository TransacoesRealizadas { get; }

        IUnidadeDeMedidaRepository UnidadesDeMedida { get; }

        IUnidadeDeNegocioRepository UnidadesDeNegocio { get; }

        IUsuarioRepository Usuarios { get; }

        // Associa o repositório aos BOs e a todos os seus descendentes.
        void Associa(IEnumerable<BasicBO> bos);

        // Grava no banco de dados o que se salvou no repositório.
        void SubmitChanges();
    }
}
