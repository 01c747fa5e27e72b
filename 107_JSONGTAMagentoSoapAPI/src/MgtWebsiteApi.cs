/*
 * Fetches every store view of CurrentShop and groups them by website_id into MgtWebsite objects,
 * each holding its stores. A null reply counts as no stores, so the result is an empty array.
 * Groups keep the order in which each website_id first appears.
 */
using System;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Security.AutoLogin;

namespace JSON.GTA.Magento.SoapAPI
{
    /// <summary>
    /// 站点：店铺的商店视图按 website_id 分组
    /// </summary>
    [Authorize]
    public class MgtWebsiteApi : ContextBoundObject, IMgtWebsiteApi
    {
        public ONLINE_SHOP CurrentShop { get; set; }

        [AutoLogin("CurrentShop")]
        public MgtWebsite[] GetList()
        {
            var stores = MgtSoapCall.Call(CurrentShop, (client, session) => client.storeList(session)) ?? new IAPI.MagentoService.storeEntity[0];
            return stores.GroupBy(tmp => tmp.website_id).Select(g => new MgtWebsite
            {
                WebsiteId = g.Key,
                Stores = g.Select(tmp => new MgtStore { StoreId = tmp.store_id, Code = tmp.code, GroupId = tmp.group_id, Name = tmp.name, SortOrder = tmp.sort_order, IsActive = tmp.is_active == 1 }).ToArray(),
            }).ToArray();
        }
    }
}
