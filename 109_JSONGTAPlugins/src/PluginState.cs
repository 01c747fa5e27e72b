/*
 * Lists the plugin package states. The last three names are aliases sharing the values of None,
 * Installed and Failure, so they compare equal to them.
 */
namespace JSON.GTA.Plugins
{
    /// <summary>
    /// 插件安装包的下载、安装状态
    /// </summary>
    public enum PluginState
    {
        None,
        Loaded,
        Failure,
        Downloading,
        Downloaded,
        Installing,
        Installed,
        InstallFail,
        /// <summary>
        /// 插件信息（eBay 产品页）的名字：空闲、已安装、失败
        /// </summary>
        Free = None,
        Success = Installed,
        Fail = Failure,
    }
}
