/*
 * Core of the per-platform controller contract: adding and authorizing shops, logging in again,
 * shop settings and the Setting command, and selecting or converting products across platforms.
 * OnlineShop.Setting calls CreateDefaultShopSetting and then passes the shop's SettingString to
 * DeSerialization on the returned object.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 一个平台的店铺控制器：添加与授权店铺、店铺设置、平台页面与跨平台商品。
    /// 每个平台模块提供一个（XxxShopContrller.Current）。
    /// </summary>
    public partial interface IShopContrller
    {
        string GetTitle(OnlineShop shop);

        /// <summary>
        /// 添加店铺窗口中的数据模板
        /// </summary>
        object CreateAddShopDataTemplate();

        /// <summary>
        /// 重新登录窗口中的数据模板
        /// </summary>
        object CreateLoginDataTemplate(RequireLoginEventArgs requireLoginEventArgs);

        /// <summary>
        /// 打开平台的授权页面
        /// </summary>
        void Authorize();

        /// <summary>
        /// 授权所得的店铺标识
        /// </summary>
        string AuthorizeIdentity { get; }

        bool Login(RequireLoginEventArgs loginEventArgs);

        bool Login(OnlineShop shop);

        OnlineShop Add();

        List<OnlineShop> AddV2();

        /// <summary>
        /// Returning null leaves OnlineShop.Setting null, and the shop tries again on its next
        /// read.
        /// </summary>
        IShopSetting CreateDefaultShopSetting();

        /// <summary>
        /// 打开店铺设置
        /// </summary>
        ICommand Setting { get; }

        bool CanSelectProduct { get; }

        Page CreateSelectProduct(OnlineShop currentShop, int[] productIds, bool IsSingle = false);

        ICrossPlatform GetProductInfoBy(string productId, OnlineShop currentShop);
    }
}
