/*
 * Static paths shared across the installer; each stays null until some code assigns it.
 */
namespace JSON.GTA.Install
{
    /// <summary>
    /// 安装程序的公共路径：主程序文件、主程序目录和更新包所在目录
    /// </summary>
    public static class UpdateHandler
    {
        public static string UpdateFolder { get; set; }

        public static string ExecPath { get; set; }

        public static string ExecFolder { get; set; }
    }
}
