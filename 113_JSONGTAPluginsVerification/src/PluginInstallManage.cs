/*
 * Keeps the installed-plugin record in Plugins.xml under the directory passed to Init. Init builds
 * the single instance on its first call; later calls return it and ignore their path. Code that
 * reads Instance directly needs Init to have run first. The constructor loads the file when it
 * exists, and Save writes InstallPlugins back to the same file.
 */
using JSON.GTA.Utilities;
using System.IO;

namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// 插件安装管理
    /// </summary>
    public class PluginInstallManage
    {
        public static PluginInstallManage Instance;
        public static PluginInstallManage Init(string execPath)
        {
            if (Instance == null)
                Instance = new PluginInstallManage(execPath);

            return Instance;
        }

        readonly string execPath;

        public string recordFileName
        {
            get
            {
                return Path.Combine(execPath, "Plugins.xml");
            }
        }

        private PluginInstallManage(string execPath)
        {
            this.execPath = execPath;
            if (File.Exists(recordFileName))
            {
                InstallPlugins = GenericSerializer.Deserialize<PluginInfoCollection>(File.ReadAllText(recordFileName));
            }
            // Covers both a missing file and a null result from deserialization, so InstallPlugins
            // starts as an empty collection.
            if (InstallPlugins == null)
            {
                InstallPlugins = new PluginInfoCollection();
            }
        }

        public void Save()
        {
            GenericSerializer.SaveAs<PluginInfoCollection>(InstallPlugins, recordFileName);
        }

        /// <summary>
        /// 插件安装信息
        /// </summary>
        public PluginInfoCollection InstallPlugins { get; set; }
    }
}
