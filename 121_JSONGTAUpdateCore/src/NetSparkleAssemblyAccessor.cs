/*
 * Reads a program file's descriptive fields from its Win32 version resource and its assembly
 * version from the assembly's metadata, all during construction; the properties only return the
 * stored values.
 */
using System.Diagnostics;
using System.Reflection;
using JSON.GTA.Update.Core.Interfaces;

namespace JSON.GTA.Update.Core
{
    /// <summary>
    /// 读取程序文件的版本与说明（不加载程序集）
    /// </summary>
    public class NetSparkleAssemblyAccessor : INetSparkleAssemblyAccessor
    {
        private readonly FileVersionInfo _info;

        /// <param name="assemblyFile">程序文件</param>
        /// <param name="isReflectionOnly">只读取文件信息，不执行其中的代码（总是如此）</param>
        public NetSparkleAssemblyAccessor(string assemblyFile, bool isReflectionOnly)
        {
            // FileVersionInfo throws FileNotFoundException when the file is missing.
            _info = FileVersionInfo.GetVersionInfo(assemblyFile);
            // GetAssemblyName reads the identity without loading the assembly and throws
            // BadImageFormatException for files that are not .NET assemblies; this four-part
            // assembly version can differ from the file version.
            AssemblyVersion = AssemblyName.GetAssemblyName(assemblyFile).Version.ToString();
        }

        public string AssemblyCompany
        {
            get { return _info.CompanyName; }
        }

        public string AssemblyCopyright
        {
            get { return _info.LegalCopyright; }
        }

        public string AssemblyDescription
        {
            get { return _info.Comments; }
        }

        public string AssemblyProduct
        {
            get { return _info.ProductName; }
        }

        public string AssemblyTitle
        {
            get { return _info.FileDescription; }
        }

        /// <summary>
        /// 程序集版本（四段）
        /// </summary>
        public string AssemblyVersion { get; private set; }
    }
}
