/*
 * The date and reason for cancelling a service order, with its TimeStamp bytes.
 */
using System;

namespace DataTransfer.DTO
{
    public class CancelamentoDeOrdemDeServicoDTO
    {
        public DateTime Data { get; set; }
        public string Motivo { get; set; }
        public byte[] TimeStamp { get; set; }
    }
}
