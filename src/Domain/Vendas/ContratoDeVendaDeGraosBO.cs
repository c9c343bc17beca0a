/*
 * Business object with no members except two empty nested classes, CargaExpedida and
 * CargaConfirmada.
 */
namespace Domain.Vendas
{
    public class ContratoDeVendaDeGraosBO : BasicBO
    {
        public class CargaExpedida
        {
        }

        public class CargaConfirmada
        {
        }
    }
}
