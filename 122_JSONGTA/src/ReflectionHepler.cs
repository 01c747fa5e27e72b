/*
 * Fetches an attribute from a named public property, treating a null type or a missing property as
 * a missing attribute.
 */
using System;
using System.Reflection;

namespace JSON.GTA
{
    public static class ReflectionHepler
    {
        /// <summary>
        /// 取类型的属性上的特性；没有该属性或特性时返回 false
        /// </summary>
        public static Boolean TryGetCustomAttribute<T>(Type type, String propertyName, out T attribute) where T : Attribute
        {
            PropertyInfo property = type == null ? null : type.GetProperty(propertyName);
            // Passing true also searches base-class declarations of the property.
            attribute = property == null ? null : property.GetCustomAttribute<T>(true);
            return attribute != null;
        }
    }
}
