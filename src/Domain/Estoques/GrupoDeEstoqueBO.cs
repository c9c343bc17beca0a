/*
 * Holds an inventory group's name, active flag and accounting account ids as a change-notifying
 * business object that can be refreshed from a DTO or from another group. Each setter ignores an
 * equal value and otherwise stores it and calls OnPropertyChanged, so the Atualiza overloads only
 * notify for fields that really differ. The receivable-goods account is loaded lazily through
 * repositorio and cached until its id changes.
 */
using DataTransfer.DTO;
using Domain.ContabilidadeGerencial;

namespace Domain.Estoques
{
    public class GrupoDeEstoqueBO : BasicBO
    {
        private string nome;

        public string Nome
        {
            get { return nome; }
            set
            {
                // Ordinal comparison, so a change only in letter case still counts as a change and
                // notifies.
                if (string.Equals(nome, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                nome = value;
                OnPropertyChanged(nameof(Nome));
            }
        }

        private bool ativo;

        public bool Ativo
        {
            get { return ativo; }
            set
            {
                if (ativo == value)
                {
                    return;
                }

                ativo = value;
                OnPropertyChanged(nameof(Ativo));
            }
        }

        private int? idContaOrcamento;

        public int? IdContaOrcamento
        {
            get { return idContaOrcamento; }
            set
            {
                // Nullable.Equals treats two nulls as equal and null versus a value as different,
                // so clearing an id that is already null raises nothing.
                if (System.Nullable.Equals(idContaOrcamento, value))
                {
                    return;
                }

                idContaOrcamento = value;
                OnPropertyChanged(nameof(IdContaOrcamento));
            }
        }

        private int idContaContabil;

        public int IdContaContabil
        {
            get { return idContaContabil; }
            set
            {
                if (idContaContabil == value)
                {
                    return;
                }

                idContaContabil = value;
                OnPropertyChanged(nameof(IdContaContabil));
            }
        }

        private int? idCustoDespesa;

        public int? IdCustoDespesa
        {
            get { return idCustoDespesa; }
            set
            {
                if (System.Nullable.Equals(idCustoDespesa, value))
                {
                    return;
                }

                idCustoDespesa = value;
                OnPropertyChanged(nameof(IdCustoDespesa));
            }
        }

        private int? idContaMercadoriasAReceber;

        public int? IdContaMercadoriasAReceber
        {
            get { return idContaMercadoriasAReceber; }
            set
            {
                if (System.Nullable.Equals(idContaMercadoriasAReceber, value))
                {
                    return;
                }

                idContaMercadoriasAReceber = value;
                // Drops the cached account so the next read of ContaDeMercadoriasAReceber looks up
                // the new id; both properties are notified because the derived one changed too.
                contaDeMercadoriasAReceber = null;
                OnPropertyChanged(nameof(ContaDeMercadoriasAReceber));
                OnPropertyChanged(nameof(IdContaMercadoriasAReceber));
            }
        }

        private ContaContabilBO contaDeMercadoriasAReceber;

        public ContaContabilBO ContaDeMercadoriasAReceber
        {
            // Returns null without a lookup when no id is set. A null lookup result is not kept,
            // so a later read queries again. The account's own Repositorio is kept when already
            // set and filled from this object's otherwise.
            get
            {
                if (!idContaMercadoriasAReceber.HasValue)
                {
                    return null;
                }

                if (contaDeMercadoriasAReceber != null)
                {
                    return contaDeMercadoriasAReceber;
                }

                contaDeMercadoriasAReceber =
                    repositorio.ContasContabeis.ConsultaConta(idContaMercadoriasAReceber.Value);

                if (contaDeMercadoriasAReceber == null)
                {
                    return null;
                }

                contaDeMercadoriasAReceber.Repositorio =
                    contaDeMercadoriasAReceber.Repositorio ?? repositorio;
                return contaDeMercadoriasAReceber;
            }
        }

        /// <summary>
        /// Copies every field from the DTO through the setters, so unchanged values raise no
        /// notification, and a new IdContaMercadoriasAReceber also discards the cached account.
        /// </summary>
        public void Atualiza(GrupoDeEstoqueDTO grupoDTO)
        {
            Ativo = grupoDTO.Ativo;
            IdContaContabil = grupoDTO.IdContaContabil;
            IdContaOrcamento = grupoDTO.IdContaOrcamento;
            IdCustoDespesa = grupoDTO.IdCustoDespesa;
            IdContaMercadoriasAReceber = grupoDTO.IdContaMercadoriasAReceber;
            Nome = grupoDTO.Nome;
            TimeStamp = grupoDTO.TimeStamp;
        }

        /// <summary>
        /// Same copy as the DTO overload but from another group; only the source's account id is
        /// taken, not its cached account object.
        /// </summary>
        public void Atualiza(GrupoDeEstoqueBO grupo)
        {
            Ativo = grupo.Ativo;
            IdContaContabil = grupo.IdContaContabil;
            IdContaOrcamento = grupo.IdContaOrcamento;
            IdCustoDespesa = grupo.IdCustoDespesa;
            IdContaMercadoriasAReceber = grupo.IdContaMercadoriasAReceber;
            Nome = grupo.Nome;
            TimeStamp = grupo.TimeStamp;
        }
    }
}
