/*
 * Gives the shop's own categories through CategoryStore, using ProductConnectionString and
 * Db.ProductScript. They have the same two-table layout and the same replace-all save as platform
 * categories, but there is no static cache to load or clear.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.DAL
{
    public partial interface IProductDAL
    {
        /// <summary>
        /// 店铺自己的类目（店铺商品库）的个数
        /// </summary>
        int GetCategoryCount();

        /// <summary>
        /// 以这棵类目树换掉店铺的全部类目
        /// </summary>
        void SaveCategoryList(AliProductCategory[] categoryList);

        /// <summary>
        /// 店铺的全部类目（平铺，按上级、次序）
        /// </summary>
        List<AliProductCategory> GetCategoryList(LanguageSwitcher languageSwitcher);
    }

    /// <summary>
    /// 店铺类目：店铺商品库的 ALI_PRODUCT_CATEGORY / ALI_PRODUCT_CATEGORY_LEVEL（同平台类目的两表）
    /// </summary>
    internal partial class ProductDAL
    {
        public int GetCategoryCount()
        {
            return CategoryStore.GetCategoryCount(CurrentShop.ProductConnectionString, Db.ProductScript);
        }

        public void SaveCategoryList(AliProductCategory[] categoryList)
        {
            CategoryStore.SaveCategoryList(CurrentShop.ProductConnectionString, Db.ProductScript, categoryList);
        }

        /// <summary>
        /// The language switcher is ignored, and the list is flat with no ChildCategories.
        /// </summary>
        public List<AliProductCategory> GetCategoryList(LanguageSwitcher languageSwitcher)
        {
            return CategoryStore.GetCategoryList(CurrentShop.ProductConnectionString, Db.ProductScript);
        }
    }
}
