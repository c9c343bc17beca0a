/*
 * Declares storage for AbastecimentoDeCombustivelBO: look up or delete by int id, and save by
 * passing the whole object.
 */
using Domain.Frota;

namespace Domain.interfaces
{
    public interface IAbastecimentoDeCombustivelRepository
    {
        AbastecimentoDeCombustivelBO ConsultaAbastecimento(int idAbastecimento);

        void SalvaAbastecimento(Domain.Frota.AbastecimentoDeCombustivelBO abastecimento);

        void ExcluiAbastecimento(int idAbastecimento);
    }
}
