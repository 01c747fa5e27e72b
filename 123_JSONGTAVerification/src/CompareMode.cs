namespace JSON.GTA.Verification
{
    /// <summary>
    /// 比较条件。
    /// </summary>
    public enum CompareMode
    {
        /// <summary>
        /// 相等。
        /// </summary>
        Equal = 0,

        /// <summary>
        /// 大于。
        /// </summary>
        Large = 1,

        /// <summary>
        /// 小于。
        /// </summary>
        Min = 2,

        /// <summary>
        /// 大于等于。
        /// </summary>
        LargeEqual = 3,

        /// <summary>
        /// 小于等于。
        /// </summary>
        MinEqual = 4
    }
}
