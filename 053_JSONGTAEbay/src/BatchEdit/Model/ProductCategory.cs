using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量修改产品产品目录字段
    /// </summary>
    internal class ProductCategory : SimpleModelBase<CategoryInfo>
    {
        /// <summary>
        /// 使用当前店铺账户配置初始化 JSON.GTA.Ebay.BatchEdit.Model.ProductCategory 类的新实例.
        /// </summary>
        /// <param name="currentShop">当前店铺账户配置</param>
        public ProductCategory(ONLINE_SHOP currentShop)
            : base()
        {
            // Unlike ProductProperties, this constructor does not check for null. A null shop is
            // passed on to the processor.
            _currentShop = currentShop;
        }

        private readonly ONLINE_SHOP _currentShop;
        /// <summary>
        /// 获取字段标题
        /// </summary>
        public override string Title { get { return lang.ProductCategories; } }

        /// <summary>
        /// 创建处理器
        /// </summary>
        /// <returns>处理器对象</returns>
        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                new AlterProductCategoryProcessor(_currentShop)
            };
        }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected override CategoryInfo GetValue(EbayItemBusinessProduct product)
        {
            // The product is passed along so the processor can see its context. A missing SiteID
            // becomes -1 in CategoryInfo.
            return new CategoryInfo(product.PrimaryCategoryId, product.PrimaryCategoryName, product.SiteID, product);
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected override void SetValue(ref EbayItemBusinessProduct product, CategoryInfo value)
        {
            // Only the id and name are written back. SiteId and Product on the returned info are
            // ignored.
            product.PrimaryCategoryId = value.CategoryId;
            product.PrimaryCategoryName = value.CategoryName;
        }
    }

    /// <summary>
    /// 产品类目信息
    /// </summary>
    internal class CategoryInfo
    {
        /// <summary>
        /// 产品SiteID
        /// </summary>
        public int SiteId { get; private set; }
        /// <summary>
        /// 类目ID
        /// </summary>
        public string CategoryId { get; set; }
        /// <summary>
        /// 类目名称
        /// </summary>
        public string CategoryName { get; set; }
        /// <summary>
        /// 产品
        /// </summary>
        public EbayItemBusinessProduct Product { get; private set; }
        /// <summary>
        /// 产品类目信息
        /// </summary>
        /// <param name="categoryId">类目ID</param>
        /// <param name="categoryName">类目名称</param>
        /// <param name="siteId">SiteID</param>
        public CategoryInfo(string categoryId, string categoryName, int? siteId, EbayItemBusinessProduct product)
        {
            // A null site is stored as -1, so -1 here means "no site".
            SiteId = siteId??-1;
            CategoryId = categoryId;
            CategoryName = categoryName;
            Product = product;
        }
    }
}
