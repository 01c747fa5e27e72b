using System.Reflection;

namespace JSON.GTA.Controls
{
    public static class ReflectionExt
    {
        /// <summary>
        /// Reads a property path such as "Address.Country" from the item. A null item, a blank
        /// path, a null on the way or a missing property gives null.
        /// </summary>
        public static object GetValue(this object item, string path)
        {
            if (item == null || string.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            object value = item;
            foreach (var name in path.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                var property = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (property == null)
                {
                    return null;
                }
                value = property.GetValue(value, null);
            }
            return value;
        }
    }
}
