using System;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 表示发送状态
    /// </summary>
    public enum SendStatus
    {
        /// <summary>
        /// 等待发送
        /// </summary>
        Wait = 0,
        /// <summary>
        /// 正在发送
        /// </summary>
        Sending = 1,
        /// <summary>
        /// 发送完成
        /// </summary>
        Complete = 2,
        /// <summary>
        /// 发送异常
        /// </summary>
        Error = 3,
        /// <summary>
        /// 已暂停（可继续发送；程序重启时读回的未完成任务也是此状态）
        /// </summary>
        Pause = 4,
    }


}

// The one ShopType, MarkType and MarkItemType of the program: the newer callers and the API
// contract name them in JSON.GTA.API.Contract, and OnlineShop and Mark (JSON.GTA.Entity) need
// them too, so they stand here, in the lowest of those assemblies.
namespace JSON.GTA.API.Contract
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Backed by byte, so a stored value must stay within 0 to 255.
    /// </summary>
    public enum MarkType : byte
    {
        /// <summary>
        /// 订单
        /// </summary>
        Order = 1,
        /// <summary>
        /// 未设置
        /// </summary>
        None = 0,
        /// <summary>
        /// 订单普通标记
        /// </summary>
        Normal = 2,
        /// <summary>
        /// 订单异常标记
        /// </summary>
        Exception = 3,
        /// <summary>
        /// 产品标记
        /// </summary>
        ProductMark = 4,
        /// <summary>
        /// 系统标记
        /// </summary>
        System = 5,
        /// <summary>
        /// IOSS 标记（不可手动选择）
        /// </summary>
        IOSS = 6,
        /// <summary>
        /// 订单普通标记（订单页的名字）
        /// </summary>
        OrderNormal = Normal,
        /// <summary>
        /// 订单异常标记（订单页的名字）
        /// </summary>
        OrderException = Exception,
        /// <summary>
        /// 排序标记（不用于订单）
        /// </summary>
        Sort = 7,
        /// <summary>
        /// 品牌标记（不用于订单）
        /// </summary>
        Brand = 8,
        /// <summary>
        /// 地址标记（126 SelectMarks：只在列出全部时列出）
        /// </summary>
        Address = 9,
        /// <summary>
        /// 其它（126 SelectMarks：不列出）
        /// </summary>
        Other = 10,
        /// <summary>
        /// 客户（CRM）标记（017 SelectMarks：不列出）
        /// </summary>
        Crm = 11,
        /// <summary>
        /// 提醒标记（017 SelectMarks：只在列出全部时列出）
        /// </summary>
        Remind = 12,
    }

    /// <summary>
    /// Values start at 1, so a default of 0 matches no member and can mark an unset item type.
    /// </summary>
    public enum MarkItemType : byte
    {
        /// <summary>
        /// 数值
        /// </summary>
        Value = 1,
        /// <summary>
        /// 标记
        /// </summary>
        Mark = 2,
        /// <summary>
        /// 取消
        /// </summary>
        Cancel = 3,
        /// <summary>
        /// 编辑
        /// </summary>
        Edit = 4,
        /// <summary>
        /// 清除所有标记
        /// </summary>
        CancelAll = 5,
        /// <summary>
        /// 自定义标记（订单页的名字，打开编辑）
        /// </summary>
        Customisation = Edit,
        /// <summary>
        /// 打开标记管理（126 OrderManage 的标记菜单项）
        /// </summary>
        Sort = 6,
        /// <summary>
        /// 打开标记管理（126 TrackLogistics 的名字，同编辑）
        /// </summary>
        ClearMark = Edit

    }

    /// <summary>
    /// 店铺类型
    /// </summary>
    public enum ShopType : byte
    {
        /// <summary>
        /// 未选择
        /// </summary>
        None = 0,
        /// <summary>
        /// 速卖通
        /// </summary>
        [Display(Name = "速卖通")]
        Ali = 1,
        /// <summary>
        /// eBay
        /// </summary>
        [Display(Name = "eBay")]
        Ebay = 2,

        /// <summary>
        /// 淘宝
        /// </summary>
        [Display(Name = "淘宝")]
        TaoBao = 3,

        /// <summary>
        /// 敦煌网
        /// </summary>
        [Display(Name = "敦煌网")]
        DhGate = 4,

        /// <summary>
        /// 阿里巴巴中国站
        /// </summary>
        [Display(Name = "阿里巴巴中国站")]
        CNAlibaba = 5,

        /// <summary>
        /// Magento
        /// </summary>
        [Display(Name = "Magento")]
        Magento = 6,


        /// <summary>
        /// Wish
        /// </summary>
        [Display(Name = "Wish")]
        Wish =7,

        [Display(Name = "Shopee")]
        Shopee = 8,
        [Display(Name = "Shopify")]
        Shopify = 9,
        [Display(Name = "Lazada")]
        Lazada = 10,
        [Display(Name = "Jumia")]
        Jumia = 11,
        [Display(Name = "Arise")]
        Arise = 12,
        [Display(Name = "Choice")]
        Choice = 13,
        [Display(Name = "TikTok")]
        TikTok = 14,
        [Display(Name = "Shopyy")]
        Shopyy = 15,
        [Display(Name = "Temu")]
        Temu = 16,
        [Display(Name = "亚马逊")]
        Amazon = 17,
        [Display(Name = "阿里国际站")]
        AliInternational = 18,
        [Display(Name = "HaiRen")]
        HaiRen = 19,
        [Display(Name = "LubanEbay")]
        LubanEbay = 20,
        [Display(Name = "PersonalShopify")]
        PersonalShopify = 21,
        [Display(Name = "DgateShop")]
        DgateShop = 22,
        [Display(Name = "AliExpressHosting")]
        AliExpressHosting = 23,
        GTA = 24,
        Paipai = 25,
        Jindong = 26,
        Dangdang = 27,
        CNXP = 28,
        AmazonIndia = 29,
        AmazonSingapore = 30,
        AmazonCN = 31,
        AmazonCA = 32,
        [Display(Name = "微店")]
        MicroStore = 33,
        [Display(Name = "Oberlo")]
        OberloXX = 34,
        [Display(Name = "Bigcartel")]
        BigcartXX = 35,
        [Display(Name = "拼多多")]
        Pinduoduo = 36,
        [Display(Name = "跨境ERP")]
        CrossBorderErp = 37,
        [Display(Name = "分销ERP")]
        DistributionErp = 38,
        [Display(Name = "美客多")]
        MercadoLibre = 39,
        [Display(Name = "婴贝Wish")]
        YingbeiWish = 40,
        /// <summary>
        /// 商品导入的来源平台（PMS 商品的 ImportSoure）
        /// </summary>
        ZhenDao = 41,
        /// <summary>
        /// 商品导入的来源平台（PMS 商品的 ImportSoure）
        /// </summary>
        Gome = 42,
        /// <summary>
        /// 详描模板里翻译图片时的平台（041 DetailTemplateDefultTextImage）
        /// </summary>
        XY = 43,
    }
}

namespace JSON.GTA.Entity
{

    /// <summary>
    /// 覆盖操作
    /// </summary>
    public enum OverrideOperation
    {
        /// <summary>
        /// 有则覆盖
        /// </summary>
        Override = 0,
        /// <summary>
        /// 有则跳过
        /// </summary>
        Skip = 1,
    }


    /// <summary>
    /// Members take implicit values from 0, so inserting one in the middle changes the numbers of
    /// those after it.
    /// </summary>
    public enum SelectImageType
    {
        Local,
        Online,
        OnlineBank,
        OnlineBankNoPoroductImage,
        /// <summary>
        /// 商品自己的图片
        /// </summary>
        Product,
        /// <summary>
        /// 全球图片银行
        /// </summary>
        WordBankProductImage,
        ExternalUrl = Online,
        ExternalBankUrl = OnlineBank,
        /// <summary>
        /// 浏览图片银行（ImageManage.NewSelectOnlineImages）
        /// </summary>
        BrowserImage = OnlineBank,
        /// <summary>
        /// 产品编辑的营销图：在线图片（Product.6）
        /// </summary>
        Aliimages = Online,
        /// <summary>
        /// 产品编辑的营销图：店铺图片银行（ImageManage.NewSelectOnlineImages）
        /// </summary>
        ManageUrl = OnlineBank,
        /// <summary>
        /// 网络图片链接（126 Wish 产品编辑）
        /// </summary>
        Network = Online,
        /// <summary>
        /// 采集到的商品自己的图片（017 MatchingProduct）
        /// </summary>
        Capture = Product,
        /// <summary>
        /// 店铺的图片银行（017 MatchingProduct 添加主图）
        /// </summary>
        ImageBank = OnlineBank,
        /// <summary>
        /// 类目资质的图片、SDS 资质文件：从店铺的图片银行选（017 ProductCertification；产品编辑的资质同样从图片银行选）
        /// </summary>
        图片银行 = OnlineBank,
        SDS资质文件 = OnlineBank,
        /// <summary>
        /// 网络图片 / 图片银行（017 MsgDetailView 发留言的图片）
        /// </summary>
        Url = Online,
        ImageManage = OnlineBank,
        /// <summary>
        /// 网络图片（017 SendMessage2）
        /// </summary>
        WebSite = Online
    }


    /// <summary>
    /// Implicit values start at 0, so a default-initialised field means CPAMUnfill.
    /// </summary>
    public enum LogisticsNumberFillType
    {
        [Display(Name = "仅填写选择未填写中邮小包的订单")]
        CPAMUnfill,
        [Display(Name = "填写所有选择未填写的订单")]
        Unfill,
        [Display(Name = "重新填写所有选中的中邮订单")]
        CPAMAll, // 中邮,重新填写
        [Display(Name = "重新填写所有选中的订单")]
        All,
    }

    public enum LogisticsTrackingStatus
    {
        [Display(Name = "运输中")]
        Transport,
        [Display(Name = "已到达")]
        Delivery
    }

    /// <summary>
    /// Each member is a distinct bit, so values can be combined with | and tested with HasFlag. A
    /// new state needs the next power of two (256) and must also be added to All.
    /// </summary>
    [Flags]
    public enum LogisticsQueryStatus
    {
        [Display(Name = "没有查到")]
        NotQuery=1,
        [Display(Name = "运输途中")]
        Transit=2,
        [Display(Name = "到达待取")]
        ArrivalWaiting=4,
        [Display(Name = "已签收")]
        Delivered=8,

        [Display(Name = "等待查询")]
        WaitQuery=16,
        [Display(Name = "查询中")]
        Querying=32,
        [Display(Name = "查询出错")]
        Error = 64,
        [Display(Name = "可能异常")]
        Returned=128,


        [Display(Name = "全部")]
        All = NotQuery | Transit | ArrivalWaiting | Delivered |WaitQuery | Querying | Error|Returned
    }
}
