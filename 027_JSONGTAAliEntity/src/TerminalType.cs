namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// Terminal scope. MOBILE is 0, so an unset value means mobile only.
    /// </summary>
    public enum TerminalType
    {
        /// <summary>
        /// 移动端
        /// </summary>
        MOBILE = 0,

        /// <summary>
        /// 所有
        /// </summary>
        ALL = 1
    }
}
