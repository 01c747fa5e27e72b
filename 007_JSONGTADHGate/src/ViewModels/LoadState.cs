namespace JSON.GTA.DHGate.ViewModels
{
    /// <summary>
    /// 加栽数据状态
    /// </summary>
    public enum LoadState
    {
        /// <summary>
        /// 未加载
        /// </summary>
        NoLoad,

        /// <summary>
        /// 加载中
        /// </summary>
        Loading,

        /// <summary>
        /// 加载失败
        /// </summary>
        Error,

        /// <summary>
        /// 已加载
        /// </summary>
        Loaded
    }
}
