/*
 * One selectable Fooing logistics product: the name shown and matched, plus its value.
 */
namespace JSON.GTA.Logistics.Fooing
{
    /// <summary>
    /// 福英的物流产品（渠道）：名称与代码
    /// </summary>
    public class MyTypes
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
