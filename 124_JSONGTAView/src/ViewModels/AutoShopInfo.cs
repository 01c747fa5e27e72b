/*
 * Pairs an OnlineShop, set only through the constructor, with a freely settable integer Index.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.View.ViewModels
{
    public class AutoShopInfo
    {
        public AutoShopInfo(OnlineShop shop)
        {
            this.OnlineShop = shop;
        }

        public OnlineShop OnlineShop { get; private set; }

        public int Index { get; set; }
    }

}
