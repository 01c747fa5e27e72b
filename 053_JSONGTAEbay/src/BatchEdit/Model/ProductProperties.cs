/*
 * Edits a product's item specifics through a single processor built from the shop settings.
 * GetValue wraps the attributes in a PropertiesInfo that also carries the product, its primary
 * category id and its site, the processor returns a PropertiesInfo, and SetValue copies its
 * collection back into the product as an array. The constructor rejects a null shop, which is
 * handed to the processor only when Processors is first read.
 */
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量编辑产品属性字段
    /// </summary>
    internal class ProductProperties : SimpleModelBase<PropertiesInfo>
    {
        /// <summary>
        /// 使用当前店铺账户配置初始化 JSON.GTA.Ebay.BatchEdit.Model.ProductProperties 类的新实例.
        /// </summary>
        /// <param name="currentShop">当前店铺账户配置</param>
        public ProductProperties(ONLINE_SHOP currentShop)
            : base()
        {
            // Fails at construction, before the shop is stored for the lazily built processor.
            if (currentShop == null)
                throw new System.ArgumentNullException("currentShop");
            _currentShop = currentShop;
        }

        private readonly ONLINE_SHOP _currentShop;
        /// <summary>
        /// 获取字段标题
        /// </summary>
        public override string Title { get { return lang.ProductProperties; } }

        /// <summary>
        /// 创建处理器
        /// </summary>
        /// <returns>处理器对象</returns>
        protected override IProcessor[] GenProcessors()
        {
            // There is only one processor, so 0 is the only valid selection index.
            return new IProcessor[]
            {
                new AlterProductPropertiesProcessor(_currentShop)
            };
        }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected override PropertiesInfo GetValue(EbayItemBusinessProduct product)
        {
            // A null ItemSpecifics is presented below as an empty collection, so the processor
            // always gets a non-null list.
            if (product.ItemSpecifics != null)
            {
                // ReadOnlyCollection wraps the product's array without copying it, so the
                // processor cannot add or remove items through it; category id and site id travel
                // alongside in the same object.
                return new PropertiesInfo(new ReadOnlyCollection<EbayItemAttr>(product.ItemSpecifics), product, product.PrimaryCategoryId, product.SiteID);
            }
            return new PropertiesInfo(new ReadOnlyCollection<EbayItemAttr>(new EbayItemAttr[0]),product, product.PrimaryCategoryId, product.SiteID);
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected override void SetValue(ref EbayItemBusinessProduct product, PropertiesInfo value)
        {
            // ToArray builds a new array from whatever collection the processor left; an empty
            // collection gives an empty array, not null.
            product.ItemSpecifics = value.ProductProperties.ToArray();
        }
    }

    /// <summary>
    /// 产品属性信息
    /// </summary>
    internal class PropertiesInfo
    {
        /// <summary>
        /// 产品SiteID
        /// </summary>
        public int? SiteID { get; private set; }
        /// <summary>
        /// 类目ID
        /// </summary>
        public string CategoryId { get; private set; }
        /// <summary>
        /// 产品
        /// </summary>
        public EbayItemBusinessProduct Product { get; private set; }
        /// <summary>
        /// 产品属性
        /// </summary>
        public ReadOnlyCollection<EbayItemAttr> ProductProperties { get; set; }
        /// <summary>
        /// 产品属性信息
        /// </summary>
        /// <param name="productProperties">产品属性</param>
        /// <param name="categoryId">类目ID</param>
        /// <param name="siteId">SiteID</param>
        public PropertiesInfo(ReadOnlyCollection<EbayItemAttr> productProperties, EbayItemBusinessProduct product, string categoryId, int siteId)
        {
            // Only ProductProperties has a public setter, so a processor can swap in a new
            // attribute list while the product, category and site stay as read.
            CategoryId = categoryId;
            SiteID = siteId;
            Product = product;
            this.ProductProperties = productProperties;
        }
    }
}
