/*
 * Captures what is installed now, based on the reference program file: names and version come
 * through NetSparkleAssemblyAccessor, and the data version comes from a log file beside that
 * program. Sparkle builds a fresh instance for each check.
 */
using System;
using System.IO;

namespace JSON.GTA.Update.Core
{
    /// <summary>
    /// 已安装程序的版本信息：InstalledVersion 为程序集版本（第四段为修订号），
    /// Data 为已安装的数据版本（“版本|编号”，安装程序装好数据包后写入 DataLogFile）
    /// </summary>
    public class NetSparkleConfiguration
    {
        /// <summary>
        /// 数据版本记录文件名（在程序目录中）
        /// </summary>
        public const string DataLogFileName = "UpdateData.log";

        public NetSparkleConfiguration(string referenceAssembly)
        {
            var accessor = new NetSparkleAssemblyAccessor(referenceAssembly, true);
            ApplicationName = accessor.AssemblyProduct;
            ApplicationTitle = accessor.AssemblyTitle;
            InstalledVersion = accessor.AssemblyVersion;
            if (new Version(InstalledVersion).Revision > 0)
                Revision = InstalledVersion;
            // The log lives in the reference file's directory, found from its full path, so a
            // relative file name is first resolved against the current directory.
            DataLogFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(referenceAssembly)), DataLogFileName);
            // Without the log, Data stays null; its text is trimmed of surrounding whitespace and
            // newlines.
            if (File.Exists(DataLogFile))
                Data = File.ReadAllText(DataLogFile).Trim();
        }

        public string ApplicationName { get; private set; }

        public string ApplicationTitle { get; private set; }

        public string InstalledVersion { get; private set; }

        /// <summary>
        /// 已安装的修订版（没有修订时为空）
        /// </summary>
        public string Revision { get; set; }

        /// <summary>
        /// 已安装的数据版本
        /// </summary>
        public string Data { get; set; }

        public string DataLogFile { get; private set; }
    }
}
