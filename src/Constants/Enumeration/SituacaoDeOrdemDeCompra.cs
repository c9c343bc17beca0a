/*
 * Purchase order states; DescriptionEnum.GetDescription returns each one's display label.
 */
using System.ComponentModel;

namespace Constants.Enumeration
{
    public enum SituacaoDeOrdemDeCompra
    {
        [Description("Aguardando aprovação")]
        AguardandoAprovacao = 1,

        [Description("Aprovada")]
        Aprovada = 2,

        [Description("Cancelada")]
        Cancelada = 3
    }
}
