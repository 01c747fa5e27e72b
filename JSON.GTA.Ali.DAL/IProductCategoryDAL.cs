using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 平台发布类目（公共库 AliCommon.db 的 ALI_PRODUCT_CATEGORY / ALI_PRODUCT_CATEGORY_LEVEL）的存取
    /// </summary>
    public interface IProductCategoryDAL
    {
        OnlineShop CurrentShop { get; }

        /// <summary>
        /// 这些编号中的末级类目（找不到的略过）
        /// </summary>
        List<AliProductCategory> GetLeafCategoryListByIds(params long[] categoryIds);

        /// <summary>
        /// 全部类目（平铺，按上级、次序）
        /// </summary>
        List<AliProductCategory> GetCategoryList();

        List<AliProductCategory> GetCategoryList(LanguageSwitcher languageSwitcher);

        /// <summary>
        /// 全部类目，进程内缓存一份（保存类目后重读）
        /// </summary>
        List<AliProductCategory> GetCategoryCacheList();

        int GetCategoryCount();

        /// <summary>
        /// 以这棵类目树换掉全部类目
        /// </summary>
        void SaveCategoryList(AliProductCategory[] categoryList);

        /// <summary>
        /// 类目及其上级：返回最上级类目，ChildCategories 逐级向下直到所求的类目；找不到时为 null
        /// </summary>
        AliProductCategory GetCategroyPaths(long categoryId);

        /// <summary>
        /// 类目所在的一级类目的编号（找不到时为类目自己）
        /// </summary>
        long GetInitialCategoryID(long categoryId);

        /// <summary>
        /// 类目带车型库（其特性中 car_cascade 为真）
        /// </summary>
        bool IsCarCascade(long categoryId);
    }
}
