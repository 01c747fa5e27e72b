// Stand-ins (see PlatformNotInBuildController): the controllers 124's MainWindowViewModel names for
// the platforms whose modules are not in the first commit.
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Platforms;

namespace JSON.GTA.Shopee
{
    /// <summary>
    /// Each controller below exposes one shared instance through Current and inherits all of its
    /// behaviour from PlatformNotInBuildController.
    /// </summary>
    public class ShopeeShopContrller : PlatformNotInBuildController
    {
        /// <summary>
        /// Current is typed as the interface, so callers must cast it to ShopeeShopContrller to
        /// reach SelectStoreType.
        /// </summary>
        public static readonly IShopContrller Current = new ShopeeShopContrller();

        /// <summary>添加店铺窗口选的店铺类型（跨境、本土……）</summary>
        public StoreType SelectStoreType { get; set; }
    }
}

namespace JSON.GTA.Shopyy
{
    public class ShopyyShopContrller : PlatformNotInBuildController
    {
        public static readonly IShopContrller Current = new ShopyyShopContrller();
    }
}

namespace JSON.GTA.Shopify
{
    public class ShopifyShopContrller : PlatformNotInBuildController
    {
        public static readonly IShopContrller Current = new ShopifyShopContrller();
    }
}

namespace JSON.GTA.Jumia
{
    public class JumiaShopContrller : PlatformNotInBuildController
    {
        public static readonly IShopContrller Current = new JumiaShopContrller();
    }
}

namespace JSON.GTA.Lazada
{
    public class LazadaShopContrller : PlatformNotInBuildController
    {
        /// <summary>
        /// ShopTypes is reachable only after casting Current to LazadaShopContrller. Its private
        /// setter means only this class can assign it, and with no assignment it reads null.
        /// </summary>
        public static readonly IShopContrller Current = new LazadaShopContrller();

        /// <summary>授权得到的店铺类型（替身未授权：为空）</summary>
        public StoreType[] ShopTypes { get; private set; }
    }
}

namespace JSON.GTA.Arise
{
    public class AriseShopContrller : PlatformNotInBuildController
    {
        public static readonly IShopContrller Current = new AriseShopContrller();
    }
}

namespace JSON.GTA.Choice
{
    public class ChoiceShopContrller : PlatformNotInBuildController
    {
        public static readonly IShopContrller Current = new ChoiceShopContrller();
    }
}

namespace JSON.GTA.TikTok
{
    public class TikTokShopContrller : PlatformNotInBuildController
    {
        public static readonly IShopContrller Current = new TikTokShopContrller();
    }
}
