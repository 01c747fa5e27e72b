using JSON.GTA.Entity;
namespace JSON.GTA.Ali.API
{
    public partial interface IProductAPI { }
    public partial interface ILogisticsApi { }
    public partial interface IImageAPI { }
    public partial interface IMessage2Api { }
    public partial interface IProductCategory2API { }
    public partial interface IFreightTemplateAPI { }
    public partial interface IPromiseTemplateAPI { }
    public partial interface IProductDetailModule { }
    public partial interface ICaiNiaoHandoverOrderApi { }
    public partial interface IProductTrafficApi { }
    public partial class ProductQmApi : IProductAPI { public static IProductAPI EnsureInstance(OnlineShop shop) { return null; } }
    public partial class LogisticsQmApi : ILogisticsApi { public static ILogisticsApi Current { get { return null; } } }
    public partial class ImageQmAPI : IImageAPI { public static IImageAPI Current(OnlineShop shop) { return null; } }
    public partial class MessageQmApi : IMessage2Api { public static IMessage2Api Current { get { return null; } } }
    public partial class ProductCategoryQmApi : IProductCategory2API { public static IProductCategory2API CreaceInstance(OnlineShop shop) { return null; } }
    public partial class FreightTemplateQmApi : IFreightTemplateAPI { public static IFreightTemplateAPI Current(OnlineShop shop) { return null; } }
    public partial class PromiseTemplateQmApi : IPromiseTemplateAPI { public static IPromiseTemplateAPI Current(OnlineShop shop) { return null; } }
    public partial class ProductDetailModuleQmApi : IProductDetailModule { public static IProductDetailModule Current(OnlineShop shop) { return null; } }
    public partial class CaiNiaoHandoverOrderApi : ICaiNiaoHandoverOrderApi { public static ICaiNiaoHandoverOrderApi EnsureInstance(OnlineShop shop) { return null; } }
    public partial class ProductTrafficApi : IProductTrafficApi { public static IProductTrafficApi EnsureInstance(OnlineShop shop) { return null; } }
    public partial class OrderRemarkApi { public static OrderRemarkApi Current { get { return null; } } }
    public partial class TradeAPI { public TradeAPI(OnlineShop shop) { } }
    public partial class AnalyzeDataAPI { public AnalyzeDataAPI(OnlineShop shop) { } }
    public partial class CommonAPI { public CommonAPI(OnlineShop shop) { } }
    public static partial class SdkAliLogin { }
}
