/*
 * Reads a property name from a lambda.
 */
using System;
using System.Linq.Expressions;

namespace Domain
{
    public static class HelperBO
    {
        // O nome da propriedade da expressão () => Propriedade.
        public static string GetPropertyName<T>(Expression<Func<T>> propriedade)
        {
            // When T is object, a value-type property arrives wrapped in a Convert node, so the
            // operand is unwrapped first; any body that is not a member access throws
            // InvalidCastException.
            var corpo = propriedade.Body is UnaryExpression conversao ? conversao.Operand : propriedade.Body;
            return ((MemberExpression)corpo).Member.Name;
        }
    }
}
