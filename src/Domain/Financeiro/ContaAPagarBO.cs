/*
 * Bill to pay as used by payment authorisation. FormaDeCobranca picks deposit or boleto handling,
 * and the first three characters of CodigoDeBarras are compared with the paying bank's code.
 */
using System;

namespace Domain.Financeiro
{
    public class ContaAPagarBO : BasicBO
    {
        public int IdFornecedor { get; set; }
        public ClienteFornecedorBO Fornecedor { get; set; }
        public DateTime DataVencimento { get; set; }
        public decimal ValorPrincipal { get; set; }
        public decimal ValorDosDescontos { get; set; }
        public decimal ValorDosJurosProvisionados { get; set; }
        public decimal ValorDaMulta { get; set; }
        public string FormaDeCobranca { get; set; }
        public string CodigoDeBarras { get; set; }
    }
}
