using System.Collections.Generic;

namespace DataTransfer.DTO
{
    public abstract class FilterDTO
    {
        // As descrições do filtro, legenda e valor, para o cabeçalho dos relatórios.
        public abstract Dictionary<string, string> Descriptions();
    }
}
