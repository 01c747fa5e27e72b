namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 消息种类
    /// </summary>
    public enum MessageKind
    {
        /// <summary>
        /// Severity of a message shown to the user.
        /// </summary>
        Info,   //信息
        Error,  //错误
        Warning, //警告
        Success, //成功
    }
}
