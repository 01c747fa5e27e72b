/*
 * Entry point: the STA main thread passes the command-line arguments to the single-instance
 * manager.
 */
using System;

namespace JSON.GTA.View
{
    /// <summary>
    /// 程序入口：单实例管理器创建并运行 App
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            new SingleInstanceManager().Run(args);
        }
    }
}
