namespace JSON.GTA.Verification
{
    /// <summary>
    /// 实体比较方式
    /// </summary>
    public enum CompareMode
    {
        /// <summary>
        /// 等于
        /// </summary>
        Equal,
        /// <summary>
        /// 大于
        /// </summary>
        Large,
        /// <summary>
        /// 小于
        /// </summary>
        Min,
        /// <summary>
        /// 大于和等于
        /// </summary>
        LargeEqual,
        /// <summary>
        /// 小于和等于
        /// </summary>
        MinEqual
    }
}
