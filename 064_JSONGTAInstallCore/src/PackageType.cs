/*
 * Enumerates the kinds of package the installer handles.
 */
namespace JSON.GTA.Install.Core
{
    public enum PackageType
    {
        Programe,
        Plugin,
        /// <summary>
        /// 服务器推送的更新包（文件必须已下载）
        /// </summary>
        ServerUpdatePackage,
        /// <summary>
        /// 安装包（文件不在时跳过）
        /// </summary>
        InstallPackage,
        /// <summary>
        /// Alias with the same underlying value as Programe, so the two names compare equal.
        /// </summary>
        Program = Programe
    }
}
