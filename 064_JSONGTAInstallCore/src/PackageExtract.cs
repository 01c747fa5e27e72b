/*
 * Extracts every file entry of PackagePath into ExtractDir, or else into AppPath's directory,
 * keeping archive folder paths and overwriting. The package is then deleted unless AutoDelFile is
 * cleared.
 */
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace JSON.GTA.Install.Core
{
    /// <summary>
    /// 解压安装包（zip、7z、rar）到 ExtractDir（默认为主程序目录），覆盖已有文件；AutoDelFile 为真时解压后删除安装包
    /// </summary>
    public class PackageExtract : BaseStep
    {
        public PackageExtract(string packagePath)
        {
            PackagePath = packagePath;
            AutoDelFile = true;
        }

        public string PackagePath { get; private set; }

        public string ExtractDir { get; set; }

        public bool AutoDelFile { get; set; }

        protected override bool ExcuteStep()
        {
            // StepCollection.Add fills AppPath when it is empty, which gives steps added there
            // this fallback directory.
            string dir = ExtractDir ?? Path.GetDirectoryName(Path.GetFullPath(AppPath));
            using (IArchive archive = ArchiveFactory.Open(PackagePath))
            {
                foreach (IArchiveEntry entry in archive.Entries)
                {
                    // Directory entries are skipped; ExtractFullPath recreates their folders from
                    // the file paths.
                    if (!entry.IsDirectory)
                        entry.WriteToDirectory(dir, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
                }
            }
            if (AutoDelFile)
                File.Delete(PackagePath);
            return true;
        }
    }
}
