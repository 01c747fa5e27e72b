/*
 * Copies FromFile onto ToFile, overwriting any existing file, after creating ToFile's folder so a
 * new subfolder does not make the copy fail.
 */
using System.IO;

namespace JSON.GTA.Install.Core
{
    /// <summary>
    /// 把更新目录中的文件复制到程序目录，覆盖已有文件
    /// </summary>
    public class FileCopy : BaseStep
    {
        public FileCopy(string fromFile, string toFile)
        {
            FromFile = fromFile;
            ToFile = toFile;
        }

        public string FromFile { get; private set; }

        public string ToFile { get; private set; }

        protected override bool ExcuteStep()
        {
            // GetFullPath comes first so that a bare name such as a.dll still yields a directory.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ToFile)));
            File.Copy(FromFile, ToFile, true);
            return true;
        }
    }
}
