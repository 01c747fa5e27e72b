/*
 * Carries the options for a high-speed order download: which shops, which order status kind, and
 * the date range kind with optional start and end creation dates. It also holds flags for syncing
 * message counts, logistics, inventory and order remarks. It is marked [Serializable] and is
 * stored as AliShopSetting.DownloadOrderSetting.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 下载时，显示下载设置窗体
    /// </summary>
    [Serializable]
    public class MSHighSpeedDownloadOrderSettingViews
    {
        /// <summary>
        /// 店铺标识
        /// </summary>
        public int[] ShopIds { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public DownloadOrderTypeKind StatusType { get; set; }

        /// <summary>
        /// 下载时长范围
        /// </summary>
        public DownloadDateTimeRangKind DateTimeRangKind { get; set; }

        /// <summary>
        /// 同步短信数量
        /// </summary>
        public bool IsSyncMsgCount { get; set; }

        /// <summary>
        /// 同步物流
        /// </summary>
        public bool IsLogistics { get; set; }

        /// <summary>
        /// 同步库存
        /// </summary>
        public bool IsInventory { get; set; }

        /// <summary>
        /// 同步订单备忘录
        /// </summary>
        public bool IsOrderRemark { get; set; }

        /// <summary>
        /// 订单范围结束时间
        /// </summary>
        public DateTime? EndCreateDate { get; set; }

        /// <summary>
        /// 订单范围开始时间
        /// </summary>
        public DateTime? StartCreateDate { get; set; }

        /// <summary>
        /// Copies each property into a new object. The dates and flags are values, but ShopIds is
        /// the same array instance: changing its elements through one object shows in the other,
        /// while assigning a new array to either does not.
        /// </summary>
        public MSHighSpeedDownloadOrderSettingViews Clone()
        {
            return new MSHighSpeedDownloadOrderSettingViews()
            {
                ShopIds = ShopIds,
                StatusType=StatusType,DateTimeRangKind = DateTimeRangKind, IsSyncMsgCount = IsSyncMsgCount, IsLogistics = IsLogistics, IsInventory = IsInventory, IsOrderRemark = IsOrderRemark, EndCreateDate = EndCreateDate, StartCreateDate = StartCreateDate
            };
        }
    }
}
