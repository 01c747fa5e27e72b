/*
 * Starts FileName directly without the shell. An external step returns success at once. Otherwise
 * it waits, records "file : exit code" in Message, and succeeds only when the exit code is 0.
 */
using System.Diagnostics;

namespace JSON.GTA.Install.Core
{
    /// <summary>
    /// 运行安装包中的程序；IsExternalExecute 为真时只启动，不等待它结束
    /// </summary>
    public class ExeExcute : BaseStep
    {
        public ExeExcute(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }

        protected override bool ExcuteStep()
        {
            using (var process = Process.Start(new ProcessStartInfo(FileName) { UseShellExecute = false }))
            {
                if (IsExternalExecute)
                    return true;
                process.WaitForExit();
                Message = FileName + " : " + process.ExitCode;
                return process.ExitCode == 0;
            }
        }
    }
}
