/*
 * Reads every approved product detail module of a shop by walking the gateway's pages of 50, with
 * one cached instance per shop id handed out by Current. Gateway failures surface as
 * AliApiException carrying the api name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 速卖通产品详情模块接口
    /// </summary>
    public interface IProductDetailModule
    {
        /// <summary>
        /// 店铺已审核通过的全部详情模块
        /// </summary>
        IList<ProductDetailModuleInfo> GetAll();
    }

    public class ProductDetailModuleQmApi : QmApiBase, IProductDetailModule
    {
        private const int PageSize = 50;

        private static readonly Dictionary<long, ProductDetailModuleQmApi> _instances = new Dictionary<long, ProductDetailModuleQmApi>();

        private readonly OnlineShop _shop;

        private ProductDetailModuleQmApi(OnlineShop shop)
        {
            _shop = shop;
        }

        public static IProductDetailModule Current(OnlineShop shop)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            lock (_instances)
            {
                ProductDetailModuleQmApi instance;
                // A different OnlineShop object for the same ShopId replaces the cached instance;
                // the lock keeps concurrent callers from racing on the dictionary.
                if (!_instances.TryGetValue(shop.ShopId, out instance) || instance._shop != shop)
                    _instances[shop.ShopId] = instance = new ProductDetailModuleQmApi(shop);
                return instance;
            }
        }

        public IList<ProductDetailModuleInfo> GetAll()
        {
            const string apiName = "api.findAeProductDetailModuleListByQurey";
            var modules = new List<ProductDetailModuleInfo>();
            for (int page = 1; ; page++)
            {
                JObject json;
                try
                {
                    json = Call(_shop, apiName, Params("moduleStatus", "approved", "pageIndex", page, "pageSize", PageSize));
                }
                catch (ApiException ex)
                {
                    // Only the exception's message is carried over, with an empty second argument;
                    // the ApiException itself is not attached.
                    throw new AliApiException(apiName, string.Empty, ex.Message);
                }
                var items = Items(json, "aeopDetailModuleList").ToList();
                // Missing dates become DateTime.MinValue through default(DateTime), since the
                // entity fields are not nullable.
                modules.AddRange(items.Select(m => new ProductDetailModuleInfo
                {
                    Id = Long(m, "id"),
                    Name = Str(m, "name"),
                    Type = Enum(m, "type", ModuleType.Custom),
                    Status = Enum(m, "status", DetailModuleState.approved),
                    ModuleContents = Str(m, "moduleContents"),
                    DisplayContent = Str(m, "displayContent"),
                    ModifiedDate = Time(m, "gmtModified") ?? default(DateTime),
                    CreatedDate = Time(m, "gmtCreate") ?? default(DateTime),
                }));
                // Stops on a short page or once the count reaches totalItem. With totalItem 120
                // the pages give 50, 50 and 20, and the short third page ends it. With totalItem
                // 100 the second page reaches 100, so no empty third page is requested.
                if (items.Count < PageSize || modules.Count >= Int(json, "totalItem"))
                    return modules;
            }
        }
    }
}
