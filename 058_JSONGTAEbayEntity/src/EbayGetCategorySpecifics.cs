namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 分类的特殊属性（GetCategorySpecifics 的结果）：每个分类一组推荐的属性名与属性值。
    /// CategoryBLL 以 XML 保存在本地。
    /// </summary>
    public class EbayGetCategorySpecifics
    {
        public EbayRecommendationsType[] Recommendations { get; set; }
    }
}
