namespace JSON.GTA.Utilities
{
    /// <summary>
    /// XML数据类型
    /// </summary>
    public enum XmlDataType
    {
        /// <summary>
        /// 广告按钮
        /// </summary>
        ADButton = 0
    }
}
