using System;

namespace Domain.Frota
{
    // Uma manutenção agendada por uma regra de manutenção, com o que se registrou ao realizá-la.
    public class ManutencaoAgendadaBO : BasicBO
    {
        /// <summary>
        /// A null value means that reading was not recorded for this maintenance.
        /// </summary>
        public string TipoDeCiclo { get; set; }
        public DateTime? DataRealizada { get; set; }
        public int? HorimetroRealizado { get; set; }
        public int? KmRealizado { get; set; }
    }
}
