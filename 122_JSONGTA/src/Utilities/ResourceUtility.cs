using System.Windows;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 资源实体工具
    /// </summary>
    public static class ResourceUtility
    {
        /// <summary>
        /// 从应用程序查找资源
        /// </summary>
        /// <typeparam name="T">资源类型</typeparam>
        /// <param name="resourceKey">对象的 Key</param>
        /// <returns>The resource found or null</returns>
        public static T FindResource<T>(string resourceKey)
        {
            var value = Application.Current.TryFindResource(resourceKey);
            if (value is T)
                return (T)value;
            return default(T);
        }

        /// <summary>
        /// 查找资源
        /// </summary>
        /// <typeparam name="T">资源类型</typeparam>
        /// <param name="dictionary">暴露依赖属性并支持数据绑定的 ResourceDictionary</param>
        /// <param name="resourceKey">对象的 Key</param>
        /// <returns>The resource found or null</returns>
        public static T FindResource<T>(this ResourceDictionary dictionary, string resourceKey)
        {
            try
            {
                var value = dictionary[resourceKey];
                if (value is T)
                    return (T)value;
            }
            catch
            {
            }

            return default(T);
        }
    }
}
