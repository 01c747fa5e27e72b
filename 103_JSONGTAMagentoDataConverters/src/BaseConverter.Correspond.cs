/*
 * Completes the correspondence step for Magento by passing data straight through. Both methods
 * return the same array they were given, so currentShop and onlyProperty have no effect and
 * nothing is saved.
 */
namespace JSON.GTA.Magento.DataConverters
{
    using Entity = JSON.GTA.Entity;

    public abstract partial class BaseConverter
    {
        /// <summary>
        /// Magento 的分类在商品管理中选择（SelectProductCategroy），转换后没有类目或属性要匹配：原样返回
        /// </summary>
        protected Entity.ICrossPlatform[] InnerCorrespond(Entity.ICrossPlatform[] datas, Entity.ONLINE_SHOP currentShop, bool onlyProperty)
        {
            return datas;
        }

        /// <summary>
        /// 没有匹配结果要保存：与 InnerCorrespond 相同
        /// </summary>
        protected Entity.ICrossPlatform[] InnerCorrespondAndSave(Entity.ICrossPlatform[] datas, Entity.ONLINE_SHOP currentShop, bool onlyProperty)
        {
            return InnerCorrespond(datas, currentShop, onlyProperty);
        }
    }
}
