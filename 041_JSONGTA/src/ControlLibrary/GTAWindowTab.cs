/*
 * Tabs and windows of the GTA window; values are implicit, counting up from SystemKey = 0 in
 * declaration order, so inserting a member shifts every later value.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// GTA窗口上面的 标签列表
    /// </summary>
    public enum GTAWindowTab
    {
        [Display(Name = "系统快捷键")]
        SystemKey,
        [Display(Name = "产品")]
        Product,
        [Display(Name = "订单")]
        Order,
        /// <summary>
        /// MsOrder and the members from DHOrder onward have no Display name, except
        /// wl_CustomerOrders at the end.
        /// </summary>
        MsOrder,
        [Display(Name = "库存")]
        Inventory,
        [Display(Name = "消息中心")]
        Message,
        [Display(Name = "纠纷")]
        Dispute,
        [Display(Name = "买家")]
        Buyers,
        [Display(Name = "交易")]
        Transaction,
        [Display(Name = "图片")]
        Picture,

        DHOrder,
        WishProduct,
        WishOrder,
        EbayProduct,
        EbayOrder,
        OnlineSubmit,
        /// <summary>
        /// None sits mid-list, so it is not the zero value; default(GTAWindowTab) is SystemKey.
        /// </summary>
        None,
        Marketing,
        JumiaProduct,
        LazadaProduct,
        ShopeeProduct,
        ShopIfyProduct,
        ShopyyProduct,
        AriseProduct,
        AliChoiceProduct,
        ChoiceOrder,
        TikTokProduct,
        /// <summary>
        /// The main window's menus (MainWindowViewModel.SelectedNavigationMenu).
        /// </summary>
        ListingWindow,
        MyOrderListWindow,
        OrderManageWindow,
        InventoryManageWindow,
        DataAnalysisWindow,
        EfficiencyBoostWindow,
        QueryWindow,
        AdvertisementWindow,
        MyAssetsWindow,
        [Display(Name = "Wish订单")]
        wl_CustomerOrders

    }
}
