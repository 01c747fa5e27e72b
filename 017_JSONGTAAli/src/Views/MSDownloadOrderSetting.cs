/*
 * Holds the download-order options as one lazily created static instance. Current loads it from
 * the JSON settings file named by Key on first access. If loading fails or yields null, it falls
 * back to defaults. Save writes the instance back to the same file.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using System;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 下载订单设置
    /// </summary>
    [Serializable]
    public class MSDownloadOrderSetting
    {
        /// <summary>
        /// 设置实例KEY
        /// </summary>
        public const string Key = "Ali.SelectShopDownloadOrderSetting";

        /// <summary>
        /// 当前的下载订单设置实例
        /// </summary>
        static MSDownloadOrderSetting _current;

        /// <summary>
        /// 获取当前的下载订单设置实例
        /// </summary>
        public static MSDownloadOrderSetting Current
        {
            get
            {
                #region Code

                if (_current == null)
                {
                    try
                    {
                        // Any exception is swallowed, so a missing or unreadable file leads to a
                        // fresh default instance.
                        _current = SerializeHelper.Deserialize<MSDownloadOrderSetting>(AppUtility.GetSettingFileName(Key), SerializeType.Json);
                    }
                    catch { }

                    // Reached only on the first read; afterwards the cached instance is returned.
                    if (_current == null)
                        _current = new MSDownloadOrderSetting();
                }

                return _current;

                #endregion
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private MSDownloadOrderSetting()
        {
            // Defaults are Assign with only WAIT_SELLER_SEND_GOODS, a one-day range, remarks on,
            // and the current shop only. AppContext.CurrentShop must already be set when defaults
            // are created.
            StatusKind = MSDownloadOrderStatusKind.Assign;
            DateTimeRangKind = DownloadDateTimeRangKind.ADays;
            IsSyncMsgCount = true;
            IsLogistics = false;
            StatusList = new AliOrderState[] { AliOrderState.WAIT_SELLER_SEND_GOODS };
            IsOrderRemark = true;
            ShopIds = new int[] { AppContext.CurrentShop.ShopId };
        }

        /// <summary>
        /// 保存下载订单设置
        /// </summary>
        public void Save()
        {
            // Overwrites the settings file with every property of this instance.
            SerializeHelper.Serialize(this, AppUtility.GetSettingFileName(Key), SerializeType.Json);
        }

        /// <summary>
        /// 订单状态选项
        /// </summary>
        public MSDownloadOrderStatusKind StatusKind { get; set; }
        /// <summary>
        /// 下载的店铺
        /// </summary>
        public int[] ShopIds { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public AliOrderState[] StatusList { get; set; }

        /// <summary>
        /// 日期类型
        /// </summary>
        public DownloadDateTimeRangKind DateTimeRangKind { get; set; }

        /// <summary>
        /// 同步消息数量
        /// </summary>
        public bool IsSyncMsgCount { get; set; }

        /// <summary>
        /// 下载物流
        /// </summary>
        public bool IsLogistics { get; set; }

        /// <summary>
        /// 下载库存
        /// </summary>
        public bool IsInventory { get; set; }

        /// <summary>
        /// 下载订单备注
        /// </summary>
        public bool IsOrderRemark { get; set; }
    }
}
