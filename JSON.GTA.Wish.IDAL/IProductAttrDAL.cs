/*
 * Declares reading all attribute templates and saving, updating or deleting one; SaveTemplate
 * returns a long.
 */
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.IDAL
{
    /// <summary>
    /// 产品属性模板数据访问（共用的 WishProductAttr 库）
    /// </summary>
    public interface IProductAttrDAL
    {
        WishProAttrTemplate[] GetAllTemplate();
        long SaveTemplate(WishProAttrTemplate template);
        void UpdateTemplate(WishProAttrTemplate template);
        void DeleteTemplate(WishProAttrTemplate template);
    }
}
