/*
 * Edits the site a product is published on through one processor built from the shop settings.
 * Moving to a different site clears the site-dependent data, namely primary category, item
 * specifics and variations, and first carries the first variation's start price into StartPrice.
 * IsTop and IsUnique both return true for this field.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量编辑站点字段
    /// </summary>
    internal class PublishedSite : SimpleModelBase<int>
    { 
        /// <summary>
        /// 使用当前店铺账户配置初始化 JSON.GTA.Ebay.BatchEdit.Model.PublishedSite 类的新实例.
        /// </summary>
        /// <param name="currentShop">当前店铺账户配置</param>
        public PublishedSite(ONLINE_SHOP currentShop)
            : base()
        {
            _currentShop = currentShop;
        }

        private readonly ONLINE_SHOP _currentShop;
        /// <summary>
        /// 获取字段标题
        /// </summary>
        public override string Title { get { return lang.PublishedSite; } }

        /// <summary>
        /// 创建处理器
        /// </summary>
        /// <returns>处理器对象</returns>
        protected override IProcessor[] GenProcessors()
        {
            // A single processor, so 0 is the only valid selection index.
            return new IProcessor[]
            {
                new AlterPublishedSiteProcessor(_currentShop)
            };
        }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected override int GetValue(EbayItemBusinessProduct product)
        {
            return product.SiteID;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected override void SetValue(ref EbayItemBusinessProduct product, int value)
        {
            // Only a real change of site clears data; applying the product's current site leaves
            // category, specifics and variations intact.
            if (product.SiteID != value)
            {
                product.PrimaryCategoryId = null;
                product.ItemSpecifics = null;
                if (product.Variation != null && product.Variation.Length > 0)
                {
                    // Keeps a price when variations are dropped: variations priced 12.5 and 15
                    // leave StartPrice at 12.5.
                    product.StartPrice = product.Variation[0].StatrPrice;
                    product.Variation = null;
                }
                product.Variation = null;
            } 
            // Assigned after the clearing so the comparison above sees the old site.
            product.SiteID = value;
        }

        /// <summary>
        /// 站点标记
        /// </summary>
        public override bool IsTop { get { return true; } }
        /// <summary>
        /// 唯一标记
        /// </summary>
        public override bool IsUnique { get { return true; } }
    }
}
