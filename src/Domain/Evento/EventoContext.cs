using System.Collections.Concurrent;

namespace Domain.Evento {
    public class EventoContext
    {
        // Essa classe contém o estado de uma instância (sessão) do algoritmo que processa eventos para produzir
        // alertas.

        public EventoContext(string databaseName) {
            DatabaseName = databaseName;
        }

        // O nome do database da instância.
        public string DatabaseName { get; }

        // Se uma thread está processando eventos de uma instância.
        public bool IsProcessando { get; set; }

        // Os eventos que estão na fila para serem processados.
        public ConcurrentQueue<EventoBO> FilaDeEventos { get; } = new ConcurrentQueue<EventoBO>();
    }
}
