/*
 * Describes licensed feature modules and navigation rights. Modules lists the features, and
 * ModuleLicense pairs one of them with a ModuleLicenseResult and a remaining count. GetModuleId
 * turns a module number into the Guid form used on the purchase page. ModulePackage groups
 * quantity and price choices, PaymentMethod names payment channels, and NavigationMenus is a
 * 64-bit flag set in which each menu owns one bit, so a member's rights combine and test with
 * bitwise operators.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 需要授权（购买或试用）才能使用的功能模块
    /// </summary>
    public enum Modules
    {
        /// <summary>
        /// Each number also feeds ModuleLicense.GetModuleId, so renumbering a member changes its
        /// Guid.
        /// </summary>
        [Display(Name = "基础功能")]
        Base = 0,
        [Display(Name = "基础服务")]
        BasicService = 1,
        [Display(Name = "速卖通订单")]
        AliOrder = 2,
        [Display(Name = "打印")]
        Print = 3,
        [Display(Name = "站内信")]
        Message = 4,
        [Display(Name = "客户管理")]
        Customer = 5,
        [Display(Name = "一键评价")]
        AkeyEvaluation = 6,
        [Display(Name = "快速上架")]
        QuickOnlineSubmit = 7,
        [Display(Name = "批量导入导出产品")]
        BulkImportExportProducts = 8,
        [Display(Name = "贝塞尔产品")]
        BezierProduct = 9,
        [Display(Name = "产品")]
        Product = 10,
        [Display(Name = "导出产品")]
        ExportProduct = 11,
        [Display(Name = "eBay打印")]
        EbayPrint = 12,
        [Display(Name = "敦煌网")]
        DHgate = 13,
        [Display(Name = "Wish")]
        Wish = 14,
        [Display(Name = "Wish导出")]
        WishExport = 15,
        [Display(Name = "新增Wish店铺")]
        NewWishShop = 16,
        [Display(Name = "Wish草稿箱")]
        Drafts = 17,
        [Display(Name = "Wish SPOC")]
        Spoc = 18,
        [Display(Name = "店铺设置")]
        ShopSettings = 19,
        /// <summary>
        /// From here on members carry no Display attribute, so any display-name lookup has to fall
        /// back to the identifier itself.
        /// </summary>
        产品采集 = 20,
        告警_导出报表 = 21,
        商品管理 = 22,
        我的产品 = 23,
        预计价格_预算物流费用 = 24,
    }

    public enum ModuleLicenseResult
    {
        /// <summary>
        /// 没有购买
        /// </summary>
        NotExist = 0,
        /// <summary>
        /// 已购买，LicenseValue 为剩余天数
        /// </summary>
        Exist = 1,
        /// <summary>
        /// 试用中，LicenseValue 为剩余天数
        /// </summary>
        Trial = 2,
        /// <summary>
        /// 按次试用，LicenseValue 为剩余次数
        /// </summary>
        Limited = 3,
        /// <summary>
        /// 试用已结束
        /// </summary>
        TrialOver = 4,
    }

    /// <summary>
    /// 模块的授权状态
    /// </summary>
    public class ModuleLicense
    {
        public Modules Module { get; set; }

        public ModuleLicenseResult LicenseResult { get; set; }

        /// <summary>
        /// 剩余天数或次数
        /// </summary>
        public int LicenseValue { get; set; }

        /// <summary>
        /// 模块在购买页上的编号
        /// </summary>
        public static Guid GetModuleId(Modules module)
        {
            // Puts the module number in the Guid's first 32-bit field and zeros everywhere else.
            // Example: Modules.Print (3) gives 00000003-0000-0000-0000-000000000000.
            return new Guid((int)module, 0, 0, new byte[8]);
        }
    }

    /// <summary>
    /// 可购买的模块
    /// </summary>
    public class ModuleInfo
    {
        public ModuleInfo()
        { }

        /// <summary>
        /// Sets every property at once; the parameterless constructor leaves the strings null and
        /// Price at zero.
        /// </summary>
        public ModuleInfo(Guid id, string title, decimal price, string icon, string url, string description)
        {
            Id = id;
            Title = title;
            Price = price;
            Icon = icon;
            Url = url;
            Description = description;
        }

        public Guid Id { get; set; }

        public string Title { get; set; }

        public decimal Price { get; set; }

        public string Icon { get; set; }

        public string Url { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// 模块的套餐
    /// </summary>
    public class ModulePackage
    {
        public int Id { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// 可选的购买数量及价格
        /// </summary>
        public List<ModulePackageItem> Items { get; set; }
    }

    public class ModulePackageItem
    {
        public int Quantity { get; set; }

        public decimal Price { get; set; }
    }

    public enum PaymentMethod
    {
        /// <summary>
        /// Starts at 1, so a default PaymentMethod value of 0 names no channel.
        /// </summary>
        [Display(Name = "支付宝")]
        Alipay = 1,
        [Display(Name = "微信")]
        WeChat = 2,
    }

    /// <summary>
    /// 导航菜单（会员权限按位组合）
    /// </summary>
    [Flags]
    public enum NavigationMenus : long
    {
        /// <summary>
        /// None is zero, so a member with no rights tests false for every menu under HasFlag or a
        /// bitwise AND.
        /// </summary>
        None = 0,
        [Display(Name = "首页")]
        Start = 1,
        [Display(Name = "订单管理")]
        OrderManage = 1 << 1,
        [Display(Name = "刊登管理")]
        ListingManage = 1 << 2,
        [Display(Name = "查询管理")]
        QueryManage = 1 << 3,
        [Display(Name = "我的账户")]
        MyAccount = 1 << 4,
        [Display(Name = "库存管理")]
        InventoryManage = 1 << 5,
        [Display(Name = "数据分析")]
        DataAnalysis = 1 << 6,
        [Display(Name = "效率提升")]
        EfficiencyBoost = 1 << 7,
        [Display(Name = "广告")]
        Advertisement = 1 << 8,
        [Display(Name = "大卖帮")]
        BigMoneyToHelp = 1 << 9,
        [Display(Name = "实时监控")]
        RealtimeMonitor = 1 << 10,
        [Display(Name = "管理")]
        ManageName = 1 << 11,
        [Display(Name = "产品管理")]
        ProductsManage = 1 << 12,
        [Display(Name = "订单检测")]
        OrderTesting = 1 << 13,
        [Display(Name = "速卖通监控")]
        AliMonitor = 1 << 14,
        [Display(Name = "速卖通监控2")]
        AliMonitor2 = 1 << 15,
        /// <summary>
        /// Members from here through WishFinance have no Display attribute, but each still takes
        /// its own bit.
        /// </summary>
        账户统计功能 = 1 << 16,
        订单批量打印 = 1 << 17,
        智能沟通 = 1 << 18,
        商品批量铺货 = 1 << 19,
        批量上下架 = 1 << 20,
        批量修改价格 = 1 << 21,
        图片编辑器 = 1 << 22,
        批量修改标记 = 1 << 23,
        商品搬家 = 1 << 24,
        批量修改分类 = 1 << 25,
        ICrossProduct = 1 << 26,
        WishProductManage = 1 << 27,
        WishOrderManage = 1 << 28,
        WishFinance = 1 << 29,
        // the AliExpress shop's pages (017 AliShopContrller)
        [Display(Name = "物流管理")]
        Logistics = 1L << 30,
        /// <summary>
        /// Shifts here use 1L because an int 1 &lt;&lt; 31 is negative and, once widened to long,
        /// would set every upper bit. This display name, like 订单管理 below, repeats one already used
        /// on an earlier bit, so display names do not map back to a single member.
        /// </summary>
        [Display(Name = "产品管理")]
        MonitorManage = 1L << 31,
        [Display(Name = "订单管理")]
        MsOrderManage = 1L << 32,
        [Display(Name = "采购管理")]
        PurchaseManage = 1L << 33,
        [Display(Name = "营销活动")]
        MarketingManage = 1L << 34,
        [Display(Name = "纠纷管理")]
        IssueManage = 1L << 35,
        [Display(Name = "交易管理")]
        TradeManage = 1L << 36,
        [Display(Name = "图片银行")]
        ImageManage = 1L << 37,
        /// <summary>
        /// Alias for Start that shares the same bit, so converting that value to a string may yield
        /// either name.
        /// </summary>
        FirstPage = Start,
        /// <summary>
        /// ~None sets all 64 bits, including ones no member defines, so All passes any HasFlag
        /// test, and clearing one named bit from it still leaves unnamed bits set.
        /// </summary>
        All = ~None,
    }
}
