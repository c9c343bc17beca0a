using Constants.VO;
using System.Linq;

namespace Constants
{
    public static class Constants
    {
        public static class Bancos
        {
            public static readonly BancoVO BancoDoBrasil = new BancoVO("001", "Banco do Brasil", 30, 31);
            public static readonly BancoVO Bradesco = new BancoVO("237", "Bradesco", 89, 45);
            public static readonly BancoVO Itau = new BancoVO("341", "Itaú", 80, 30);

            // O banco do código, ou null quando não há suporte a arquivos de pagamentos para ele.
            public static BancoVO Banco(string codigo)
            {
                return new[] { BancoDoBrasil, Bradesco, Itau }.FirstOrDefault(b => b.Codigo == codigo);
            }
        }
    }
}
