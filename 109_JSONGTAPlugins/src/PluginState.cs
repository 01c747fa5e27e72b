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
    }
}
