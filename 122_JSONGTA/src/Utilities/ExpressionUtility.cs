/*
 * Reads the member name out of a lambda such as t => t.Price.
 */
using System;
using System.Linq.Expressions;

namespace JSON.GTA.Utilities
{
    public static class ExpressionUtility
    {
        /// <summary>
        /// 表达式所取的属性名（t => t.Name 为 "Name"）
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T, object>> expression)
        {
            Expression body = expression.Body;
            // A value-type property is boxed to object, which wraps the member access in a Convert
            // node that is unwrapped here; any other body shape fails the cast.
            if (body is UnaryExpression)
                body = ((UnaryExpression)body).Operand;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
