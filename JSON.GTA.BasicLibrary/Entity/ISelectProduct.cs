using System;
using JSON.GTA.Utilities;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 选择产品页（IShopContrller.CreateSelectProduct 所建的页）：引用产品、定时水印等窗口从中取所选产品
    /// </summary>
    public interface ISelectProduct
    {
        /// <summary>
        /// 是否选中了产品
        /// </summary>
        bool IsSelected { get; }

        /// <summary>
        /// 所选产品
        /// </summary>
        ICrossPlatform[] GetSelectedItems();

        /// <summary>
        /// 后台读取所选产品的详细信息，结果（ICrossPlatform[]）交给 callback
        /// </summary>
        void AsyncGetSelectedItemsForDatail(bool isLoadProperty, Action<ThreadProxyCallbackResult> callback);
    }
}
