/*
 * Models a stock transfer of one item, with an optional lot, between two storage locations and
 * turns it into an outgoing entry at the origin and an incoming entry at the destination. Id
 * setters skip equal values and clear the matching cached related object, whose getter reloads it
 * lazily through repositorio and throws when it is not found. Valida rejects zero ids, equal
 * locations, a missing lot, an unset date and nonpositive quantities. CriaMovimentos prices both
 * entries from the origin balance, while TransfereEstoque appends items to stock cards,
 * recalculates them and returns the resulting events.
 */
using DataTransfer.DTO;
using Domain.Administracao;
using Domain.Evento;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Domain.Estoques
{
    public class TransferenciaDeEstoqueBO : BasicBO
    {
        private DateTime dataReferencia;

        public DateTime DataReferencia
        {
            get { return dataReferencia; }
            set
            {
                // DateTime.Equals compares ticks only, so a value that differs only in Kind counts
                // as unchanged.
                if (DateTime.Equals(dataReferencia, value))
                {
                    return;
                }

                dataReferencia = value;
                OnPropertyChanged(nameof(DataReferencia));
            }
        }

        private int idLocalDeOrigem;

        public int IdLocalDeOrigem
        {
            get
            {
                return idLocalDeOrigem;
            }
            set
            {
                if (idLocalDeOrigem == value)
                {
                    return;
                }

                idLocalDeOrigem = value;
                // Clears the cached location so LocalDeOrigem reloads for the new id; both names
                // are notified because the derived property changed too.
                localDeOrigem = null;
                OnPropertyChanged(nameof(LocalDeOrigem));
                OnPropertyChanged(nameof(IdLocalDeOrigem));
            }
        }

        private int idLocalDeDestino;

        public int IdLocalDeDestino
        {
            get
            {
                return idLocalDeDestino;
            }
            set
            {
                if (idLocalDeDestino == value)
                {
                    return;
                }

                idLocalDeDestino = value;
                localDeDestino = null;
                OnPropertyChanged(nameof(LocalDeDestino));
                OnPropertyChanged(nameof(IdLocalDeDestino));
            }
        }

        private int idItemDeEstoque;

        public int IdItemDeEstoque
        {
            get
            {
                return idItemDeEstoque;
            }
            set
            {
                if (idItemDeEstoque == value)
                {
                    return;
                }

                idItemDeEstoque = value;
                // The cached item is discarded so ItemDeEstoque refetches for the new id.
                itemDeEstoque = null;
                OnPropertyChanged(nameof(ItemDeEstoque));
                OnPropertyChanged(nameof(IdItemDeEstoque));
            }
        }

        private string numeroDoLote;

        public string NumeroDoLote
        {
            get
            {
                return numeroDoLote;
            }
            set
            {
                if (string.Equals(numeroDoLote, value, StringComparison.Ordinal))
                {
                    return;
                }

                // An empty lot number is stored as null, so lot-less transfers carry null into the
                // balance lookup and the new entries. The equality check runs on the raw value, so
                // assigning an empty string over null still stores null and notifies.
                numeroDoLote = value == string.Empty ? null : value;
                OnPropertyChanged(nameof(NumeroDoLote));
            }
        }

        private decimal quantidade;

        public decimal Quantidade
        {
            get { return quantidade; }
            set
            {
                if (decimal.Equals(quantidade, value))
                {
                    return;
                }

                quantidade = value;
                OnPropertyChanged(nameof(Quantidade));
            }
        }

        private string numeroDocumento;

        public string NumeroDocumento
        {
            get { return numeroDocumento; }
            set
            {
                if (string.Equals(numeroDocumento, value, StringComparison.Ordinal))
                {
                    return;
                }

                numeroDocumento = value;
                OnPropertyChanged(nameof(NumeroDocumento));
            }
        }

        private LocalDeArmazenagemBO localDeOrigem;

        public LocalDeArmazenagemBO LocalDeOrigem
        {
            get
            {
                // A location that is not found throws here rather than returning null, and the
                // loaded location's Repositorio is overwritten with this object's.
                if (localDeOrigem != null)
                {
                    return localDeOrigem;
                }

                localDeOrigem = repositorio.LocaisDeArmazenagem.ConsultaLocal(idLocalDeOrigem);

                if (localDeOrigem == null)
                {
                    throw new Exception("Local de origem não encontrado!");
                }

                localDeOrigem.Repositorio = repositorio;
                return localDeOrigem;
            }
        }

        private LocalDeArmazenagemBO localDeDestino;

        public LocalDeArmazenagemBO LocalDeDestino
        {
            get
            {
                if (localDeDestino != null)
                {
                    return localDeDestino;
                }

                localDeDestino = repositorio.LocaisDeArmazenagem.ConsultaLocal(idLocalDeDestino);

                if (localDeDestino == null)
                {
                    throw new Exception("Local de destino não encontrado!");
                }

                localDeDestino.Repositorio = repositorio;
                return localDeDestino;
            }
        }

        private ItemDeEstoqueBO itemDeEstoque;

        public ItemDeEstoqueBO ItemDeEstoque
        {
            get
            {
                if (itemDeEstoque != null)
                {
                    return itemDeEstoque;
                }

                itemDeEstoque = repositorio.ItensDeEstoque.Consulta(idItemDeEstoque);

                // A missing item throws here, so the lot check in Valida surfaces this exception
                // instead of adding a collected message.
                if (itemDeEstoque == null)
                {
                    throw new Exception("Item de estoque não encontrado!");
                }

                itemDeEstoque.Repositorio = repositorio;
                return itemDeEstoque;
            }
        }

        public bool IsPermiteTransferenciasEntreEmpresas
        {
            get
            {
                // Read from the system parameters on every access, not cached, so a changed
                // parameter affects the next validation.
                return repositorio.ParametrosDeSistema.ValorDeParametroAsBool("PERMITE_TRANSFERENCIAS_ENTRE_EMPRESAS");
            }
        }

        /// <summary>
        /// Copies the DTO through the setters, so changed ids drop their cached related objects and
        /// an empty lot becomes null.
        /// </summary>
        public void Atualiza(TransferenciaDeEstoqueDTO dto)
        {
            DataReferencia = dto.DataReferencia;
            IdItemDeEstoque = dto.IdItemDeEstoque;
            IdLocalDeDestino = dto.IdLocalDeDestino;
            IdLocalDeOrigem = dto.IdLocalDeOrigem;
            NumeroDocumento = dto.NumeroDocumento;
            NumeroDoLote = dto.NumeroDoLote;
            Quantidade = dto.Quantidade;
            TimeStamp = dto.TimeStamp;
        }

        public void Valida()
        {
            // Collects every failed rule and throws one exception listing them one per line; with
            // both locations at 0 it reports three lines: origin missing, destination missing and
            // equal locations.
            var mensagem = new StringBuilder();

            if (IdLocalDeOrigem == 0)
            {
                mensagem.AppendLine("Local de origem não informado!");
            }

            if (IdLocalDeDestino == 0)
            {
                mensagem.AppendLine("Local de destino não informado!");
            }

            if (IdLocalDeDestino == IdLocalDeOrigem)
            {
                mensagem.AppendLine("Local de destino igual ao de origem!");
            }

            // Both ids must be nonzero before LocalDeDestino and LocalDeOrigem are read, since
            // those getters query the repository and throw when nothing is found; with the
            // parameter on, the locations are not loaded here at all.
            if (!IsPermiteTransferenciasEntreEmpresas
                && IdLocalDeOrigem != 0 && IdLocalDeDestino != 0
                && LocalDeDestino.IdEmpresa != LocalDeOrigem.IdEmpresa)
            {
                mensagem.AppendLine("Transferência entre empresas não permitida!");
            }

            if (IdItemDeEstoque == 0)
            {
                mensagem.AppendLine("Item de estoque não informado!");
            }

            // The lot is only required when the item controls stock by lot; the zero-id guard
            // keeps the getter from looking up item 0.
            if (IdItemDeEstoque != 0
                && ItemDeEstoque != null
                && ItemDeEstoque.ControlarEstoquePorLote
                && string.IsNullOrEmpty(NumeroDoLote))
            {
                mensagem.AppendLine("Número do lote não informado!");
            }

            // An unset DateTime equals MinValue, so a missing date fails here.
            if (DataReferencia <= DateTime.MinValue)
            {
                mensagem.AppendLine("Data de referência não informada!");
            }

            // Zero and negative quantities are both rejected.
            if (Quantidade <= 0)
            {
                mensagem.AppendLine("Quantidade inválida!");
            }

            if (mensagem.Length > 0)
            {
                throw new Exception(mensagem.ToString());
            }
        }

        public List<MovimentoDeEstoqueBO> CriaMovimentos()
        {
            // Looks up the origin balance for the item, lot and reference date; when none exists
            // the average cost is taken as 0.
            var saldo = repositorio.SaldosDeEstoque
                .ConsultaSaldo(IdLocalDeOrigem, IdItemDeEstoque, NumeroDoLote, DataReferencia);

            var custoMedio = saldo == null ? 0 : saldo.CustoMedio;
            var usuario = repositorio.Usuarios.ConsultaUsuarioDaSessao();

            // Outgoing entry at the origin. Its value is the balance's exact total when the whole
            // balance quantity is moved, so the origin reaches zero with no rounding residue;
            // otherwise it is quantity times average cost rounded to 2 places, e.g. 2 units at
            // 3.3333 give 6.67, while moving all 3 units of a balance worth 10.00 gives 10.00.
            var movimentoOrigem = new MovimentoDeEstoqueBO
            {
                CustoMedio = custoMedio,
                DataEHora = DateTime.Now,
                DataReferencia = DataReferencia,
                Historico = "TRANSFERÊNCIA PARA " + LocalDeDestino.Nome,
                IdItem = IdItemDeEstoque,
                IdLocal = IdLocalDeOrigem,
                IdOrigem = Id,
                IdUnidadeDeMedida = ItemDeEstoque.IdUnidade,
                IdUnidadeDeVolume = ItemDeEstoque.IdUnidade,
                IdUsuario = usuario.Id,
                Multiplo = 1,
                Natureza = "SAIDA",
                NumeroDeVolumes = Quantidade,
                NumeroDocumento = NumeroDocumento,
                NumeroDoLote = NumeroDoLote,
                Origem = "Transferência",
                Quantidade = Quantidade,
                Valor = saldo != null && Quantidade == saldo.Quantidade ? saldo.Valor : decimal.Round(Quantidade * custoMedio, 2),
            };

            // The incoming entry copies the origin's cost, timestamp and value, so the amount
            // leaving one location equals the amount entering the other.
            var movimentoDestino = new MovimentoDeEstoqueBO
            {
                CustoMedio = movimentoOrigem.CustoMedio,
                DataEHora = movimentoOrigem.DataEHora,
                DataReferencia = DataReferencia,
                Historico = "TRANSFERÊNCIA DE " + LocalDeOrigem.Nome,
                IdItem = IdItemDeEstoque,
                IdLocal = IdLocalDeDestino,
                IdOrigem = Id,
                IdUnidadeDeMedida = ItemDeEstoque.IdUnidade,
                IdUnidadeDeVolume = ItemDeEstoque.IdUnidade,
                IdUsuario = usuario.Id,
                Multiplo = 1,
                Natureza = "ENTRADA",
                NumeroDeVolumes = Quantidade,
                NumeroDocumento = NumeroDocumento,
                NumeroDoLote = NumeroDoLote,
                Origem = "Transferência",
                Quantidade = Quantidade,
                Valor = movimentoOrigem.Valor
            };

            // The outgoing entry comes first and the incoming entry second.
            return new List<MovimentoDeEstoqueBO> { movimentoOrigem, movimentoDestino };
        }

        /// <summary>
        /// Mutates the given list: adds an outgoing item to the origin card and an incoming item to
        /// the destination card, creating and appending that card when absent, then recalculates
        /// both cards and returns their events.
        /// </summary>
        public List<EventoBO> TransfereEstoque(List<FichaDeEstoqueBO> fichasDeEstoque)
        {
            var usuario = repositorio.Usuarios.ConsultaUsuarioDaSessao();

            // Only the first card for the origin location is used; without one the method throws
            // before anything is added.
            var fichaDeOrigem = fichasDeEstoque.FirstOrDefault(f => f.IdLocalDeArmazenagem == IdLocalDeOrigem);

            if (fichaDeOrigem == null)
            {
                throw new Exception("Ficha de estoque do local de origem não encontrada!");
            }

            decimal valorOrigem = 0;

            // A card with zero initial value moves 0; moving exactly the initial quantity moves
            // the full initial value; otherwise quantity times initial average cost, unrounded.
            // For example, moving 4 of 10 units with average cost 5 gives 20.
            if (fichaDeOrigem.ValorInicial == 0)
            {
                valorOrigem = 0;
            }
            else if(fichaDeOrigem.QuantidadeInicial == Quantidade)
            {
                valorOrigem = fichaDeOrigem.ValorInicial;
            }
            else
            {
                valorOrigem = Quantidade * fichaDeOrigem.CustoMedioInicial;
            }

            var itemDeOrigem = new FichaDeEstoqueBO.Item
            {
                DataEHora = DateTime.Now,
                DataReferencia = DataReferencia,
                Historico = "TRANSFERÊNCIA PARA " + LocalDeDestino.Nome,
                IdItemDeEstoque = IdItemDeEstoque,
                IdOrigem = Id,
                IdUnidadeDeMedida = ItemDeEstoque.IdUnidade,
                IdUnidadeDeVolume = ItemDeEstoque.IdUnidade,
                IdUsuario = usuario.Id,
                Multiplo = 1,
                Natureza = "SAIDA",
                NumeroDeVolumes = 1,
                NumeroDocumento = NumeroDocumento,
                Origem = "Transferência",
                QuantidadeMovimento = Quantidade,
                Repositorio = repositorio,
                ValorMovimento = valorOrigem
            };

            fichaDeOrigem.Itens.Add(itemDeOrigem);

            // Uses the backing field, which holds the same value as IdLocalDeDestino.
            var fichaDeDestino = fichasDeEstoque.FirstOrDefault(f => f.IdLocalDeArmazenagem == idLocalDeDestino);

            if (fichaDeDestino == null)
            {
                // A new destination card starts at the transfer date with an empty item list and
                // is appended to the caller's list.
                fichaDeDestino = new FichaDeEstoqueBO
                {
                    DataInicial = DataReferencia,
                    IdItemDeEstoque = IdItemDeEstoque,
                    IdLocalDeArmazenagem = IdLocalDeDestino,
                    Itens = new List<FichaDeEstoqueBO.Item>(),
                    Repositorio = repositorio
                };

                fichasDeEstoque.Add(fichaDeDestino);
            }

            var itemDeDestino = new FichaDeEstoqueBO.Item
            {
                DataEHora = DateTime.Now,
                DataReferencia = DataReferencia,
                Historico = "TRANSFERÊNCIA DE " + LocalDeOrigem.Nome,
                IdItemDeEstoque = IdItemDeEstoque,
                IdOrigem = Id,
                IdUnidadeDeMedida = ItemDeEstoque.IdUnidade,
                IdUnidadeDeVolume = ItemDeEstoque.IdUnidade,
                IdUsuario = usuario.Id,
                Multiplo = 1,
                Natureza = "ENTRADA",
                NumeroDeVolumes = 1,
                NumeroDocumento = NumeroDocumento,
                Origem = "Transferência",
                QuantidadeMovimento = Quantidade,
                Repositorio = repositorio,
                ValorMovimento = valorOrigem
            };

            fichaDeDestino.Itens.Add(itemDeDestino);

            var mensagem = new StringBuilder();
            var eventos = new List<EventoBO>();

            try
            {
                // The origin card is recalculated first and its item's value is then copied to the
                // destination item, so the incoming value is whatever the outgoing item holds
                // after recalculation rather than the preliminary valorOrigem.
                var eventosDoRecalculo = fichaDeOrigem.Recalcula();
                if (eventosDoRecalculo.Any())
                {
                    eventos.AddRange(eventosDoRecalculo);
                }

                itemDeDestino.ValorMovimento = itemDeOrigem.ValorMovimento;
                eventosDoRecalculo = fichaDeDestino.Recalcula();
                if (eventosDoRecalculo.Any())
                {
                    eventos.AddRange(eventosDoRecalculo);
                }
            }
            catch (Exception e)
            {
                // A failure in either recalculation is rethrown as a plain Exception carrying only
                // the message; the events already gathered are discarded, and the items added
                // above stay in the cards.
                mensagem.AppendLine(e.Message);
            }

            if (mensagem.Length > 0)
            {
                throw new Exception(mensagem.ToString());
            }

            return eventos;
        }
    }
}
