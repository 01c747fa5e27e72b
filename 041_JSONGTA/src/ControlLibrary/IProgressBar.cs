namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 进度条
    /// </summary>
    public interface IProgressBar
    {
        /// <summary>
        /// 设置进度条是否显示
        /// </summary>
        void SetIsShowProgressBar(bool isShow);

        /// <summary>
        /// 设置进度条消息
        /// </summary>
        void SetProgressMessage(string message);
    }
}
