namespace JSON.GTA.Install
{
    /// <summary>
    /// 安装程序界面的文字（RSInstall.resx）
    /// </summary>
    internal class RSInstall
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Install.RSInstall", typeof(RSInstall).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ExitButton { get { return ResourceManager.GetString("ExitButton", Culture); } }

        internal static string Update { get { return ResourceManager.GetString("Update", Culture); } }

        internal static string ResumeDownload { get { return ResourceManager.GetString("ResumeDownload", Culture); } }

        internal static string BeginInstallPackages { get { return ResourceManager.GetString("BeginInstallPackages", Culture); } }

        internal static string ValidateUpdateFileFaile { get { return ResourceManager.GetString("ValidateUpdateFileFaile", Culture); } }

        internal static string HasUpdate { get { return ResourceManager.GetString("HasUpdate", Culture); } }

        internal static string ValidateUpdateFile { get { return ResourceManager.GetString("ValidateUpdateFile", Culture); } }

        internal static string ValidateUpdateFileTrue { get { return ResourceManager.GetString("ValidateUpdateFileTrue", Culture); } }

        internal static string PackageAnylize { get { return ResourceManager.GetString("PackageAnylize", Culture); } }

        internal static string AnylizeFile { get { return ResourceManager.GetString("AnylizeFile", Culture); } }

        internal static string AnylizeFileFinish { get { return ResourceManager.GetString("AnylizeFileFinish", Culture); } }

        internal static string Fail { get { return ResourceManager.GetString("Fail", Culture); } }

        internal static string Success { get { return ResourceManager.GetString("Success", Culture); } }

        internal static string FinishPackages { get { return ResourceManager.GetString("FinishPackages", Culture); } }

        internal static string DownloadedAndRestartInstall { get { return ResourceManager.GetString("DownloadedAndRestartInstall", Culture); } }

        internal static string BackgroundRuning { get { return ResourceManager.GetString("BackgroundRuning", Culture); } }

        internal static string CheckUpdateWindowTitle { get { return ResourceManager.GetString("CheckUpdateWindowTitle", Culture); } }

        internal static string NoUpdateWindowTitle { get { return ResourceManager.GetString("NoUpdateWindowTitle", Culture); } }

        internal static string InstallPackageWindowTitle { get { return ResourceManager.GetString("InstallPackageWindowTitle", Culture); } }

        internal static string DownloadPackageWindowTitle { get { return ResourceManager.GetString("DownloadPackageWindowTitle", Culture); } }
    }
}
