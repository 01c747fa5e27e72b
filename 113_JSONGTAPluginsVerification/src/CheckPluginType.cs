namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// 插件检查的方式
    /// </summary>
    public enum CheckPluginType
    {
        /// <summary>
        /// 检查插件是否安装，检查用户是否有权限
        /// </summary>
        InstallAndPermission,
        /// <summary>
        /// 仅仅检查插件是否安装
        /// </summary>
        OnlyInstall,
        /// <summary>
        /// 仅仅检查权限，不检查插件是否安装
        /// </summary>
        OnlyPermission,
        /// <summary>
        /// 不进行任何检查
        /// </summary>
        NoCheck,
    }
}
