/*
 * Declares ClienteFornecedorBO storage: list all, by ids, by CPF string, or the clientes or
 * fornecedores that have a CNPJ. One record can be looked up by id or CNPJ, saves take one or
 * many, and deletion takes one id or many.
 */
using Domain.Financeiro;
using System.Collections.Generic;

namespace Domain.interfaces
{
    public interface IClienteFornecedorRepository
    {
        List<ClienteFornecedorBO> ListaClientesFornecedores();

        List<ClienteFornecedorBO> ListaClientesFornecedores(IEnumerable<int> ids);

        /// <summary>
        /// Returns a List rather than one object, so a CPF lookup can yield more than one record.
        /// </summary>
        List<ClienteFornecedorBO> ListaClientesFornecedoresPeloCpf(string cpf);

        List<ClienteFornecedorBO> ListaClientesComCnpj();

        List<ClienteFornecedorBO> ListaFornecedoresComCnpj();

        ClienteFornecedorBO Consulta(int id);

        ClienteFornecedorBO ConsultaPeloCnpj(string cnpj);

        void Salva(ClienteFornecedorBO clifor);

        void Salva(IEnumerable<ClienteFornecedorBO> clifors);

        void ExcluiClienteFornecedor(int id);

        void Exclui(IEnumerable<int> idsClientesFornecedores);
    }
}
