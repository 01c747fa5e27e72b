/*
 * Describes a single order reminder: its type, total amount, logistics details and the orders it
 * covers. Count is derived from ContainOrderIds, and IsHighlight marks the abnormal and
 * one-day-wait types. OrderInfoCopy is a flat record of basic order fields.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 提醒信息模型
    /// </summary>
    [Serializable]
    public class OrderRemindItem
    {
        public double _totalPrice;
        /// <summary>
        /// Leaves every member at its default, so Count is 0 until ContainOrderIds is set.
        /// </summary>
        public OrderRemindItem()
        { }

        /// <summary>
        /// 提醒信息的类型
        /// </summary>
        public OrderRemindType Type
        {
            get;
            set;
        }

        /// <summary>
        /// 提醒信息的总额
        /// </summary>
        public double TotalPrice
        {
            get { return _totalPrice; }

            set
            {
                if (_totalPrice != value)
                {
                    _totalPrice = value;
                }
            }
        }

        /// <summary>
        /// 配货物流方式
        /// </summary>
        public string LogisticsService { get; set; }

        /// <summary>
        /// 物流编号
        /// </summary>
        public string LogisticsTrackNumber
        {
            get;
            set;
        }

        /// <summary>
        /// 提醒信息所包含的订单信息集合
        /// </summary>
        public OnlineLogisticsInfo[] ContainOrderIds
        {
            get;
            set;
        }

        /// <summary>
        /// 提醒信息所包含的订单信息集合
        /// </summary>
        public OrderInfoCopy[] OrderInfoCopy
        {
            get;
            set;
        }

        /// <summary>
        /// 提醒消息所关联的订单集合
        /// </summary>
        public AliOrder[] Orders
        {
            get;
            set;
        }

        /// <summary>
        /// 提醒信息所包含的订单的总数.
        /// </summary>
        public int Count
        {
            get
            {
                // A null order list counts as zero.
                if (this.ContainOrderIds == null)
                {
                    return 0;
                }
                return this.ContainOrderIds.Length;
            }
            // Assignments are accepted but ignored, since the value always comes from
            // ContainOrderIds.
            set { }
        }

        /// <summary>
        /// 提醒信息是否需要高亮
        /// </summary>
        public bool IsHighlight
        {
            get
            {
                // Only WaitSendForOneDays and Abnormal are highlighted.
                return Type == OrderRemindType.WaitSendForOneDays || Type == OrderRemindType.Abnormal;
            }
        }

        /// <summary>
        ///  构造函数
        /// </summary>
        public OrderRemindItem(OrderRemindType type, double totalPrice, OnlineLogisticsInfo[] containOrderIds, AliOrder[] aliOrders)
        {
            // The logistics fields and OrderInfoCopy are not set here and stay null.
            Type = type;
            TotalPrice = totalPrice;
            ContainOrderIds = containOrderIds;
            Orders = aliOrders;
        }
    }

    /// <summary>
    /// Plain data holder with no logic; each property is set independently.
    /// </summary>
    public class OrderInfoCopy
    {
        #region 基本订单信息
        /// <summary>
        /// 店铺Id
        /// </summary>
        public int ShopId { get; set; }

        /// <summary>
        ///  店铺类型
        /// </summary>
        public JSON.GTA.API.Contract.ShopType ShopType { get; set; }
        /// <summary>
        /// 账号
        /// </summary>
        public string ShopIdentity { get; set; }

        /// <summary>
        /// 买家会员名
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public long OrderID { get; set; }

        /// <summary>
        /// 该订单是否和其他订单合并
        /// </summary>
        public bool MergeFlag { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public AliOrderState OrderState { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime? ExpiredDate { get; set; }

        /// <summary>
        /// 买家姓名
        /// </summary>
        public string ContactName { get; set; }

        #endregion
    }
}
