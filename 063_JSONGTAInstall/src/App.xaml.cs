/*
 * On startup builds one MainWindow and gives it the main program path, the folder and file of the
 * package record, the version log and the installer's own path, all resolved against the
 * installer's base directory, then picks its mode from the command line.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using JSON.GTA.Install.Core;

namespace JSON.GTA.Install
{
    /// <summary>
    /// 安装程序：主程序以 “/waitclose” 启动它时，等主程序退出后安装 Update\Packages.xml 中记录的更新包；
    /// 无参数启动时检查更新并下载更新包。
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var window = new MainWindow
            {
                ExecPath = Path.Combine(folder, "JSON.GTA.View.exe"),
                UpdateFolder = Path.GetDirectoryName(InstallManage.Instance.PackagesFile),
                PackagesFile = InstallManage.Instance.PackagesFile,
                DataLogFile = Path.Combine(folder, "Version.txt"),
                InstallExePath = Path.Combine(folder, "JSON.GTA.Install.exe"),
                IsContinue = e.Args.Any(a => string.Compare(a, "/waitclose", true) == 0)
            };
            // Any argument equal to /waitclose, ignoring case, gives InstallPackage; otherwise,
            // including when there are no arguments at all, the mode is CheckUpdate.
            window.Mode = window.IsContinue ? AppMode.InstallPackage : AppMode.CheckUpdate;
            window.Show();
        }
    }
}
