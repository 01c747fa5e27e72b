/*
 * Batch-edit step that moves an item to a new eBay category chosen in a ProductCategoryArgument.
 * For items whose site matches the chosen site, Process writes the new category id and name. It
 * then reloads category specifics data through CategoryBLL for that category and site. Finally it
 * marks item specifics that the new category does not recommend as custom.
 */
using JSON.GTA.Ebay.BLL;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Plugins.BatchEdit.Model;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.Entity;
using System.Linq;
using JSON.GTA;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    /// <summary>
    /// 修改类目信息
    /// </summary>
    internal class AlterProductCategoryProcessor : ProcessorBase<CategoryInfo, ProductCategoryArgument>
    {
        public AlterProductCategoryProcessor(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
        }

        /// <summary>
        /// Static, so it is shared across all instances; it holds the CategoryBLL obtained by the
        /// most recent Process call.
        /// </summary>
        private static CategoryBLL _categoryBLL;

        #region Overrides of ProcessorBase<CategoryInfo,ProductCategoryArgument>
        public ONLINE_SHOP CurrentShop { get; private set; }

        public override string Title
        {
            get { return lang.AlterProductCategoryProcessor; }
        }

        public override string DataTemplateKey
        {
            get { return "AlterProductCategoryProcessor"; }
        }

        protected override ProductCategoryArgument GetArgumentDefault()
        {
            return new ProductCategoryArgument(CurrentShop);
        }

        protected override string VerifyArgument(ProductCategoryArgument argument)
        {
            return base.VerifyArgument(argument);
        }

        protected override CategoryInfo Process(CategoryInfo value, ProductCategoryArgument argument)
        {
            if (argument != null)
            {
                // Items on another site are returned unchanged, as is every item when no site has
                // been selected.
                if (value.SiteId == argument.SelectedSiteId && argument.SelectedSiteId != null)
                {
                    value.CategoryId = argument.SelectEbayCategory.CategoryID;
                    value.CategoryName = argument.SelectEbayCategory.CategoryName;
                    _categoryBLL = CategoryBLL.EnsureInstances(AppContext.CurrentShop);
                    // Refreshing before the loop makes SpecificsData describe the new category, so
                    // the name check below tests against that category's recommendations.
                    _categoryBLL.RefreshData(value.CategoryId, value.SiteId, false);

                    //不在新类目推荐属性中的属性标记为自定义属性
                    foreach (var item in value.Product.ItemSpecifics)
                    {
                        if (!_categoryBLL.SpecificsData.Recommendations[0].NameRecommendation.Contains(
                                i => i.Name == item.Name))
                        {
                            // Only sets the flag. Specifics that are found among the
                            // recommendations keep whatever flag they already had.
                            item.IsCustom = true;
                        }
                    }
                }
            }
            return value;
        }

        #endregion
    }
}
