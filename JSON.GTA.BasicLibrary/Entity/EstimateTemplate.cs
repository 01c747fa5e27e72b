/*
 * Holds one named price-estimate template whose Content is kept as serialized text.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 售价估算模板；Content 为序列化的模板内容。
    /// </summary>
    public class EstimateTemplate
    {
        public int SeqId { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }
    }
}
