/*
 * Loads a type from an assembly file and creates an instance, opens an embedded resource stream,
 * and finds the folder an assembly was loaded from.
 */
using System;
using System.IO;
using System.Reflection;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 程序集操作：按文件加载类型并创建实例、读取嵌入的资源文件
    /// </summary>
    public static class AssemblyUtility
    {
        /// <summary>
        /// 从程序集文件 assemblyFile 中创建类型 typeName 的实例，args 为构造函数的参数
        /// </summary>
        public static T CreateInstance<T>(string assemblyFile, string typeName, params object[] args)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyFile);
            // The true flag makes a missing type throw instead of returning null; Activator then
            // picks the constructor that matches args.
            Type type = assembly.GetType(typeName, true);
            return (T)Activator.CreateInstance(type, args);
        }

        /// <summary>
        /// 读取程序集中名为 resourceName 的嵌入资源；没有时返回 null
        /// </summary>
        public static Stream GetFileFromAssembly(Assembly assembly, string resourceName)
        {
            return assembly.GetManifestResourceStream(resourceName);
        }

        /// <summary>
        /// 程序集文件所在的目录
        /// </summary>
        public static string GetAssemblyDirectory(Assembly assembly)
        {
            // CodeBase is a file URI, so Uri.LocalPath turns it into an ordinary path before the
            // directory is taken.
            return Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath);
        }
    }
}
