/*
 * Turns a lambda such as () => Name into the string "Name", so callers can name a property without
 * a string literal.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Teldato.Common.Core.MVVM
{
    public static class PropertySupport
    {
        /// <summary>
        /// The name of the property that the expression reads, e.g. "Name" for () => Name.
        /// </summary>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }
            // Only a direct member access passes, and only if that member is a property; a field
            // or a method call throws ArgumentException.
            var memberExpression = propertyExpression.Body as MemberExpression;
            var property = memberExpression == null ? null : memberExpression.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException("The expression does not access a property.", "propertyExpression");
            }
            return property.Name;
        }
    }
}
