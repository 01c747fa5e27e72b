using System;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Wish
{
    /// <summary>
    /// The member IShopContrller gained after this controller was written: Wish has no logistics
    /// notices.
    /// </summary>
    public partial class WishShopContrller
    {
        public GtaNotice[] GetLogisticsGetannouncement(OnlineShop currentShop)
        {
            throw new NotSupportedException();
        }
    }
}
