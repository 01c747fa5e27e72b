namespace GTA.Collect.Model.Enum
{
    /// <summary>
    /// 商品进入采集箱的方式
    /// </summary>
    public enum ImportType
    {
        /// <summary>
        /// 采集
        /// </summary>
        Catch,
        /// <summary>
        /// 从其他平台导入
        /// </summary>
        Import,
        /// <summary>
        /// 从采集箱列表导入
        /// </summary>
        Csv,
    }
}
