/*
 * Partial of OnlineShop that adds the store classification and the links between parent and child
 * shops.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Enum;

namespace JSON.GTA.Entity
{
    public partial class OnlineShop
    {
        /// <summary>
        /// 店铺类型（主店、子店、跨境店……）
        /// </summary>
        public StoreType StoreType { get; set; }

        public ShopSite ShopSite { get; set; }

        /// <summary>
        /// 店铺的来源（购买、试用……）
        /// </summary>
        public ShopSource ShopSource { get; set; }

        /// <summary>
        /// 以本店为父店的关联店铺
        /// </summary>
        public List<OnlineShop> ChildShops
        {
            // Rebuilt from AppContext.AssociatedShops on every read, excluding this shop, so
            // changes to the returned list do not alter the associations. For example, shop 5 gets
            // every associated shop whose ParentShopId is 5.
            get { return AppContext.AssociatedShops.Where(s => s.ParentShopId == this.ShopId && s != this).ToList(); }
        }

        /// <summary>
        /// 授权时平台给出的子店标识
        /// </summary>
        public List<string> ChildShopIdentitys { get; set; }
    }
}
