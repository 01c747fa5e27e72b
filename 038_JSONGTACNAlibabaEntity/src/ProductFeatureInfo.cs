/*
 * A product attribute as a key-value pair, stored in CNAlibabaProduct.ProductFeatureList.
 */
namespace JSON.GTA.CNAlibaba.Entity
{
    public class ProductFeatureInfo
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
