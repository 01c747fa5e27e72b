/*
 * A name and value pair. GetExpressTypes fills it from each service's Name and Code.
 */
namespace JSON.GTA.Logistics.ChuKou1
{
    /// <summary>
    /// 名称与值
    /// </summary>
    public class MyTypes
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
