/*
 * Declares the Aliexpress API interfaces used elsewhere in the program. Every one except IShop and
 * ICountryAPI extends IBaseAliAPI, so an implementation is told which shop to act on through
 * CurrentShop. IShop adds only IShopAuth, and ICountryAPI has no shop.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.IAli
{
    /// <summary>
    /// 速卖通接口对象的公共部分：所操作的店铺
    /// </summary>
    public interface IBaseAliAPI
    {
        ONLINE_SHOP CurrentShop { get; set; }
    }

    /// <summary>
    /// 店铺登录（经 IShopAuth 调用）
    /// </summary>
    public interface IShop : IShopAuth
    {
    }

    public interface IProductGroup : IBaseAliAPI
    {
    }

    public interface IProductCategoryAPI : IBaseAliAPI
    {
    }

    public interface IUnit : IBaseAliAPI
    {
    }

    public interface IImageBankAPI : IBaseAliAPI
    {
    }

    public interface IFreightTemplateAPI : IBaseAliAPI
    {
    }

    public interface ICountryAPI
    {
    }

    public interface IProductAPI : IBaseAliAPI
    {
    }

    public interface IOrderAPI : IBaseAliAPI
    {
    }

    public interface IProductDetailModuleAPI : IBaseAliAPI
    {
    }

    public interface ILogistics : IBaseAliAPI
    {
    }

    public interface IPromiseTemplateAPI : IBaseAliAPI
    {
    }
}
