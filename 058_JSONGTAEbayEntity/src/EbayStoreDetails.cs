/*
 * Holds a seller's eBay store and its custom category tree, which is nested through ChildCategory.
 */
namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 卖家的 eBay 店铺（GetStore）
    /// </summary>
    public class EbayStoreDetails
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string URL { get; set; }

        /// <summary>
        /// 店铺的自定义类目
        /// </summary>
        public CustomCategory[] CustomCategorys { get; set; }
    }

    /// <summary>
    /// 店铺的自定义类目
    /// </summary>
    public class CustomCategory
    {
        public long CategoryID { get; set; }

        public string CategoryName { get; set; }

        public int CategoryOrder { get; set; }

        /// <summary>
        /// 上级类目（顶级类目为 0）
        /// </summary>
        public long ParentCategory { get; set; }

        /// <summary>
        /// Children are nested here while ParentCategory points up by ID, e.g. a child of category
        /// 12 has ParentCategory 12.
        /// </summary>
        public CustomCategory[] ChildCategory { get; set; }

        /// <summary>
        /// Lists show CategoryName; CategoryID is not shown.
        /// </summary>
        public override string ToString()
        {
            return CategoryName;
        }
    }
}
