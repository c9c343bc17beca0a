/*
 * A material return against a requisition on a date, with the returned items as movements.
 */
using System;
using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public class DevolucaoDeMaterialDTO
    {
        public int IdRequisicaoDeMaterial { get; set; }
        public DateTime Data { get; set; }
        public List<MovimentoDeMaterialDTO> Movimentos { get; set; }
    }
}
