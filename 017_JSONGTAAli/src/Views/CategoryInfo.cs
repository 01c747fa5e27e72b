/*
 * Holds one category with its ProductSku rows and attribute options, as built by
 * BatchSkuViewModel.InitDatas.
 */
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 风格产品信息
    /// </summary>
    public class CategoryInfo
    {
        public CategoryInfo(AliProductCategory category, ProductSku[] datas, BatchSkuAttributeOption[] attributeOptions)
        {
            this.Category = category;

            this.Datas = datas;

            this.AttributeOptions = attributeOptions;
        }
        /// <summary>
        /// Set by the first SetSkuProperty call and never reset.
        /// </summary>
        bool IsLoadSku= false;

        public BatchSkuAttributeOption[] AttributeOptions
        {
            get;
            set;
        }
        /// <summary>
        /// 获取该分类
        /// </summary>
        public AliProductCategory Category { get; private set; }

        /// <summary>
        /// 获取该分类下的产品
        /// </summary>
        public ProductSku[] Datas { get; private set; }


        /// <summary>
        /// 初始化Sku属性
        /// </summary>
        /// <param name="ids"></param>
        public void SetSkuProperty(long[] ids)
        {
            // Only the first call applies the ids to every row. Later calls do nothing, even if
            // they pass different ids.
            if (!IsLoadSku)
            {
                IsLoadSku = true;
                foreach (var item in this.Datas)
                {
                    item.SetSkuProperty(ids);
                }
            }
        }
    }
}
