/*
 * Looks up two kinds of resources. GetResourceStream asks the WPF application for a resource by
 * URI and hands back its stream, or null when none is located. GetValue<T> reads a named object
 * from the resource set tied to a type. A missing object there becomes a
 * ResourceNotFoundException, whose message is built from lang.ResourceNotFoundMessageFormat, the
 * type's full name and the resource name.
 */
using System;
using System.IO;
using System.Resources;
using System.Windows;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 资源帮助类型
    /// </summary>
    public static class ResourceHelper
    {
        /// <summary>
        /// 获取与指定的 URI 相关的流
        /// </summary>
        /// <param name="uri">一个 Uri，它包含要检索的资源流的 URI</param>
        /// <returns>如果获取成功，返回与指定的 URI 相关的流，否则返回空</returns>
        public static Stream GetResourceStream(Uri uri)
        {
            var info = Application.GetResourceStream(uri);
            // A null info means no resource was located, so the caller gets null instead of a
            // stream.
            if (info != null)
                return info.Stream;
            return null;
        }

        /// <summary>
        /// 获取指定类型的资源值
        /// </summary>
        /// <typeparam name="T">资源的类型</typeparam>
        /// <param name="resourceType">定义资源的类型</param>
        /// <param name="resourceName">资源的名称</param>
        /// <returns>如果获取成功，返回资源的值</returns>
        public static T GetValue<T>(Type resourceType, string resourceName)
        {
            if (resourceType == null)
                throw new ArgumentNullException("resourceType");
            // Empty and whitespace-only names are rejected with the same ArgumentNullException as
            // null.
            if (string.IsNullOrWhiteSpace(resourceName))
                throw new ArgumentNullException("resourceName");

            // A new ResourceManager is built on every call, with no caching; it finds resources by
            // the type's assembly and full name.
            var manager = new ResourceManager(resourceType);
            var value = manager.GetObject(resourceName);
            // A null result from GetObject ends in an exception, never default(T); a stored object
            // of another type fails at the cast.
            if (value != null)
                return (T)value;

            throw new ResourceNotFoundException(resourceType, resourceName);
        }
    }

    /// <summary>
    /// 资源未发现异常类型
    /// </summary>
    public class ResourceNotFoundException : Exception
    {
        /// <summary>
        /// 初始化资源未发现异常类型
        /// </summary>
        /// <param name="resourceType">定义资源的类型</param>
        /// <param name="name">资源的名称</param>
        public ResourceNotFoundException(Type resourceType, string name)
            : base(string.Format(lang.ResourceNotFoundMessageFormat, resourceType.FullName, name))
        {

        }
    }
}
