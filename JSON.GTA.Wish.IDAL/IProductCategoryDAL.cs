/*
 * Declares category lookups by one id or by many ids, a bool existence check, a full listing and a
 * batch save.
 */
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.IDAL
{
    /// <summary>
    /// 产品类目（店铺产品库的 ProductCategorys 表）
    /// </summary>
    public interface IProductCategoryDAL
    {
        ProductCategory GetCategroyPaths(long categoryId);
        bool CheckIsExistCagetory();
        ProductCategory[] SelectProductCategoryName(long[] categoryIds);
        void SaveProductCategory(ProductCategory[] categories);
        ProductCategory[] SelectProductCategory();
    }
}
