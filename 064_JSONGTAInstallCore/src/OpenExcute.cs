/*
 * Opens FileName through the shell so its associated program handles it, and reports success as
 * soon as it is launched, without waiting.
 */
using System.Diagnostics;

namespace JSON.GTA.Install.Core
{
    /// <summary>
    /// 用系统关联的程序打开安装包中的文件
    /// </summary>
    public class OpenExcute : BaseStep
    {
        public OpenExcute(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }

        protected override bool ExcuteStep()
        {
            Process.Start(new ProcessStartInfo(FileName) { UseShellExecute = true });
            return true;
        }
    }
}
