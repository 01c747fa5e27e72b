namespace JSON.GTA.Ali.Entity.Filter
{
    /// <summary>
    /// 筛选条件子项
    /// </summary>
    public class OrderFilterItem
    {
        /// <summary>
        /// 筛选字段枚举
        /// </summary>
        public FilterFieldEnum FilterField { get; set; }
        /// <summary>
        /// json值
        /// </summary>
        public string FilterJson { get; set; }
    }
}
