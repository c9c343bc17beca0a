using System;
using System.ComponentModel;

namespace Constants.Enumeration
{
    public static class DescriptionEnum
    {
        // A descrição ([Description]) do valor do enum, ou o seu nome quando não tem descrição.
        public static string GetDescription(Enum valor)
        {
            var campo = valor.GetType().GetField(valor.ToString());
            var atributo = campo == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(campo, typeof(DescriptionAttribute));
            return atributo?.Description ?? valor.ToString();
        }
    }
}
