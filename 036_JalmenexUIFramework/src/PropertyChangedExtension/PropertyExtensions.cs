using System;
using System.Linq.Expressions;

namespace Jalmenex.UI.Framework.PropertyChangedExtension
{
    public static class PropertyExtensions
    {
        /// <summary>
        /// Name of the property in <c>() =&gt; Property</c>.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
