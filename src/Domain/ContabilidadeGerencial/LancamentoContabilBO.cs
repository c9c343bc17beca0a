/*
 * Models an accounting entry: a header plus debit and credit lines that must balance. Atualiza
 * replaces the header and lines from a DTO, passing each line through AdicionaPartida to stamp
 * this entry's Id and repository. AjustaDebitos and AjustaCreditos push rounding residue into the
 * last line of a side, ConsolidaPartidas merges duplicate lines, and Valida rejects empty,
 * accountless or unbalanced entries. Once subscribed to a source record's PropertyChanged,
 * OrigemChanged keeps IdOrigem equal to that record's Id.
 */
using DataTransfer.DTO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Domain.ContabilidadeGerencial
{
    // Um lançamento contábil: partidas de débito e crédito que se equilibram.
    public class LancamentoContabilBO : BasicBO
    {
        /// <summary>
        /// A line's side depends on whether ValorDebito has a value, and ConsolidaPartidas treats
        /// every other line as a credit.
        /// </summary>
        public class Partida : BasicBO
        {
            public int IdLancamento { get; set; }
            public int IdContaContabil { get; set; }
            public int? IdCentroDeCustos { get; set; }
            public int? IdUnidadeDeNegocios { get; set; }
            public int? IdClienteFornecedor { get; set; }
            public int? IdVinculo { get; set; }
            public string TipoDeVinculo { get; set; }
            public string Historico { get; set; }
            public bool IsPrevisao { get; set; }
            public decimal? Quantidade { get; set; }
            public decimal? ValorDebito { get; set; }
            public decimal? ValorCredito { get; set; }
        }

        public int IdEmpresa { get; set; }
        public int IdAnoAgricola { get; set; }
        public DateTime? DataReferencia { get; set; }
        public string Historico { get; set; }
        public string NumeroDocumento { get; set; }
        public string Origem { get; set; }
        public int IdOrigem { get; set; }
        public bool IsTransferenciaDeSaldo { get; set; }
        public decimal? Valor { get; set; }
        public List<Partida> Partidas { get; } = new List<Partida>();

        // Toma os valores e as partidas do lançamento do DTO (um modelo, por exemplo).
        public void Atualiza(LancamentoContabilDTO lancamentoDTO)
        {
            DataReferencia = lancamentoDTO.DataReferencia;
            Historico = lancamentoDTO.Historico;
            IdAnoAgricola = lancamentoDTO.IdAnoAgricola;
            IdEmpresa = lancamentoDTO.IdEmpresa;
            IdOrigem = lancamentoDTO.IdOrigem;
            IsTransferenciaDeSaldo = lancamentoDTO.IsTransferenciaDeSaldo;
            NumeroDocumento = lancamentoDTO.NumeroDocumento;
            Origem = lancamentoDTO.Origem;
            TimeStamp = lancamentoDTO.TimeStamp;
            Valor = lancamentoDTO.Valor;

            // Clearing first makes repeated calls replace the lines instead of appending to them.
            Partidas.Clear();
            foreach (var partida in lancamentoDTO.Partidas)
            {
                // Only account, cost centre, business unit, participant, quantity and amounts are
                // copied; Historico, IdVinculo, TipoDeVinculo and IsPrevisao keep their defaults.
                AdicionaPartida(new Partida
                {
                    IdCentroDeCustos = partida.IdCentroDeCustos,
                    IdClienteFornecedor = partida.IdClienteFornecedor,
                    IdContaContabil = partida.IdContaContabil,
                    IdUnidadeDeNegocios = partida.IdUnidadeDeNegocios,
                    Quantidade = partida.Quantidade,
                    ValorCredito = partida.ValorCredito,
                    ValorDebito = partida.ValorDebito
                });
            }
        }

        public void AdicionaPartida(Partida partida)
        {
            // The Id is copied once, so lines already added keep the old value if the entry gets
            // an Id later.
            partida.IdLancamento = Id;
            partida.Repositorio = repositorio;
            Partidas.Add(partida);
        }

        // Põe na última partida de débito a diferença entre o valor e a soma dos débitos (os arredondamentos).
        public void AjustaDebitos(decimal valor)
        {
            AjustaDebitos(Partidas, valor);
        }

        /// <summary>
        /// Takes any list, so a subset of the lines can be adjusted on its own.
        /// </summary>
        public void AjustaDebitos(List<Partida> partidas, decimal valor)
        {
            var debitos = partidas.Where(p => p.ValorDebito.HasValue).ToList();
            // Lines with a null debit are ignored, and with no debit lines nothing changes.
            // Example: valor 100 with debits 33.33, 33.33 and 33.33 gives a sum of 99.99, so the
            // last debit becomes 33.34.
            if (debitos.Any()) debitos.Last().ValorDebito += valor - debitos.Sum(p => p.ValorDebito.Value);
        }

        // Põe na última partida de crédito a diferença entre o valor e a soma dos créditos.
        public void AjustaCreditos(decimal valor)
        {
            AjustaCreditos(Partidas, valor);
        }

        public void AjustaCreditos(List<Partida> partidas, decimal valor)
        {
            var creditos = partidas.Where(p => p.ValorCredito.HasValue).ToList();
            // Same rule for credits: with valor 100 and credits 50.01 and 50.00, the last credit
            // becomes 49.99.
            if (creditos.Any()) creditos.Last().ValorCredito += valor - creditos.Sum(p => p.ValorCredito.Value);
        }

        // Junta numa só as partidas de mesma conta, centro de custos, unidade, participante e natureza.
        public void ConsolidaPartidas()
        {
            // Lines are grouped by account, cost centre, unit, participant and side, so debits of
            // 10 and 15 on one key become a single debit of 25, while a debit and a credit on that
            // key stay apart. Groups keep the order of their first appearance, which decides the
            // last line the Ajusta methods touch. Null quantities are skipped, so an all-null
            // group gets 0. Historico and the link fields are dropped.
            var consolidadas = Partidas
                .GroupBy(p => new { p.IdContaContabil, p.IdCentroDeCustos, p.IdUnidadeDeNegocios, p.IdClienteFornecedor, IsDebito = p.ValorDebito.HasValue })
                .Select(g => new Partida
                {
                    IdLancamento = Id,
                    IdContaContabil = g.Key.IdContaContabil,
                    IdCentroDeCustos = g.Key.IdCentroDeCustos,
                    IdUnidadeDeNegocios = g.Key.IdUnidadeDeNegocios,
                    IdClienteFornecedor = g.Key.IdClienteFornecedor,
                    Quantidade = g.Sum(p => p.Quantidade),
                    ValorDebito = g.Key.IsDebito ? g.Sum(p => p.ValorDebito) : null,
                    ValorCredito = g.Key.IsDebito ? null : g.Sum(p => p.ValorCredito),
                    Repositorio = repositorio
                })
                .ToList();
            Partidas.Clear();
            Partidas.AddRange(consolidadas);
        }

        public void Valida()
        {
            if (!Partidas.Any())
                throw new Exception("Lançamento sem partidas!");

            if (Partidas.Any(p => p.IdContaContabil == 0))
                throw new Exception("Partida sem conta contábil!");

            var debitos = Partidas.Sum(p => p.ValorDebito ?? 0);
            var creditos = Partidas.Sum(p => p.ValorCredito ?? 0);
            // The sums are compared exactly, so even a 0.01 residue throws.
            if (debitos != creditos)
                throw new Exception($"Lançamento desbalanceado! Débitos: {debitos:#,##0.00}; créditos: {creditos:#,##0.00}.");
        }

        // Acompanha o Id do registro que originou o lançamento.
        public void OrigemChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Id)) IdOrigem = ((BasicBO)sender).Id;
        }
    }
}
