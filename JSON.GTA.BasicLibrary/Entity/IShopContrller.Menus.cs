/*
 * Part of the per-platform controller contract that covers navigation menus, the page each menu
 * opens, logistics notices, and a shop's products, categories and category attributes. Every
 * member except the menu list takes the shop it acts on.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;

namespace JSON.GTA.Entity
{
    public partial interface IShopContrller
    {
        /// <summary>
        /// 平台提供的菜单
        /// </summary>
        NavigationMenus[] NavigationMenus { get; }

        /// <summary>
        /// 打开菜单对应的页面；没有页面的菜单返回 null
        /// </summary>
        Page CreateNewPage(OnlineShop currentShop, NavigationMenus navigationMenu);

        /// <summary>
        /// 平台的物流公告
        /// </summary>
        GtaNotice[] GetLogisticsGetannouncement(OnlineShop currentShop);

        IPlatformProduct[] GetProducts(OnlineShop shop);

        List<CategoryMapClass> GetCategory(OnlineShop shop);

        List<Attributes> GetAttributes(string categoryId, OnlineShop shop);
    }
}
