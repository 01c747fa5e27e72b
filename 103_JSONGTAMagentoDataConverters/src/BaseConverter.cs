/*
 * Abstract base for converters that turn a product from one shop type into another. Subclasses
 * supply ConvertFrom and the FromShopType/ToShopType pair. Correspond and CorrespondAndSave
 * forward their arguments unchanged to the inner methods.
 */
using JSON.GTA.Plugins;
using JSON.GTA.Plugins.CrossPlatform;

namespace JSON.GTA.Magento.DataConverters
{
    using Entity = JSON.GTA.Entity;

    /// <summary>
    /// 数据转换器基类
    /// </summary>
    public abstract partial class BaseConverter : IProductConverter, IDataCorrespond
    {
        /// <summary>
        /// 转换下一个店铺的产品数据
        /// </summary>
        /// <param name="sourceProduct"></param>
        /// <returns></returns>
        public abstract Entity.ICrossPlatform ConvertFrom(Entity.ICrossPlatform sourceProduct);

        /// <summary>
        /// 转出的店铺类型
        /// </summary>
        public abstract int FromShopType { get; }

        /// <summary>
        /// 转入的店铺类型
        /// </summary>
        public abstract int ToShopType { get; }

        /// <summary>
        /// Returns InnerCorrespond's result for the data and shop.
        /// </summary>
        public Entity.ICrossPlatform[] Correspond(Entity.ICrossPlatform[] datas, Entity.ONLINE_SHOP currentShop, bool onlyProperty)
        {
            return InnerCorrespond(datas, currentShop, onlyProperty);
        }

        /// <summary>
        /// Same forwarding, to InnerCorrespondAndSave.
        /// </summary>
        public Entity.ICrossPlatform[] CorrespondAndSave(Entity.ICrossPlatform[] datas, Entity.ONLINE_SHOP currentShop, bool onlyProperty)
        {
            return InnerCorrespondAndSave(datas, currentShop, onlyProperty);
        }
    }
}
