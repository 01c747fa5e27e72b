namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SKU 属性的一个值
    /// </summary>
    public class DisplaySkuModelValue
    {
        /// <summary>
        /// 值的名称（生成 SKU 编码时代替 [属性] 的文字）
        /// </summary>
        public string Name { get; set; }
    }
}
