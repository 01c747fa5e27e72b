/*
 * Keeps the packages waiting to install in an XML file, loaded once when the single InstallManage
 * instance is first requested. InstallPackageCollection writes the whole list back after every
 * insert or removal, so the file mirrors memory. A loading flag stops the adds that rebuild the
 * list from rewriting the file being read. Removing by name and type drops the first match,
 * comparing names without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace JSON.GTA.Install.Core
{
    /// <summary>
    /// 一个待安装的包（已下载的程序更新包、插件包或安装包）
    /// </summary>
    public class InstallPackage
    {
        /// <summary>
        /// 包的文件名（在更新目录中）
        /// </summary>
        public string FileName { get; set; }

        public PackageType PackageType { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// 执行方式（UpdateType 的名称）
        /// </summary>
        public string PackageExcuteMode { get; set; }

        /// <summary>
        /// 安装操作（UpdateOperation 的名称）
        /// </summary>
        public string Operation { get; set; }
    }

    /// <summary>
    /// 待安装的包；增删即存入记录文件
    /// </summary>
    public class InstallPackageCollection : Collection<InstallPackage>
    {
        private readonly string _file;
        private bool _loading;

        internal InstallPackageCollection(string file)
        {
            _file = file;
            if (File.Exists(file))
            {
                _loading = true;
                using (var stream = File.OpenRead(file))
                {
                    // The file holds a serialized List of InstallPackage, the same shape that Save
                    // writes.
                    foreach (var package in (List<InstallPackage>)new XmlSerializer(typeof(List<InstallPackage>)).Deserialize(stream))
                    {
                        Add(package);
                    }
                }
                _loading = false;
            }
        }

        /// <summary>
        /// 去掉该文件名、该类型的包
        /// </summary>
        public bool Remove(string fileName, PackageType packageType)
        {
            // The type must match exactly, while the file name ignores case; if two entries match,
            // only the first is removed.
            var package = this.FirstOrDefault(p => p.PackageType == packageType && string.Compare(p.FileName, fileName, true) == 0);
            // Returns false when nothing matches, so a caller can tell a no-op from a removal.
            return package != null && Remove(package);
        }

        protected override void InsertItem(int index, InstallPackage item)
        {
            base.InsertItem(index, item);
            Save();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            Save();
        }

        private void Save()
        {
            if (_loading)
            {
                return;
            }
            // Creates the Update folder on the first save, since it need not exist before any
            // package is recorded.
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            // File.Create truncates, so each save rewrites the whole list instead of appending.
            using (var stream = File.Create(_file))
            {
                new XmlSerializer(typeof(List<InstallPackage>)).Serialize(stream, this.ToList());
            }
        }
    }

    /// <summary>
    /// 待安装的包的记录（程序目录下 Update\Packages.xml），程序下载、安装程序执行
    /// </summary>
    public class InstallManage
    {
        private static InstallManage _instance;
        private static readonly object Locker = new object();

        private InstallManage(string packagesFile)
        {
            PackagesFile = packagesFile;
            Packages = new InstallPackageCollection(packagesFile);
        }

        public static InstallManage Instance
        {
            get
            {
                // The lock ensures concurrent first accesses build one instance and read the file
                // only once.
                lock (Locker)
                {
                    if (_instance == null)
                    {
                        // The path is fixed under the base directory: a BaseDirectory of D:\Tool\
                        // gives D:\Tool\Update\Packages.xml.
                        _instance = new InstallManage(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update", "Packages.xml"));
                    }
                    return _instance;
                }
            }
        }

        public string PackagesFile { get; private set; }

        public InstallPackageCollection Packages { get; private set; }
    }
}
