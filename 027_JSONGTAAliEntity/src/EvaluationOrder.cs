/*
 * Holds the evaluation details of one order and raises PropertyChanged for the fields a view binds
 * to. IssueStatus, OrderMsgCount, MsgCenterCount, BuyerLoginId, OrderAmout and ExpiredDate notify
 * only when the value changes. BuyerName, OrderPayTime, ProductIds and SellerLoginId are plain
 * auto-properties and notify nothing. OrderId can only be set through the constructor.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 评价单信息
    /// </summary>
    public class EvaluationOrder : INotifyPropertyChanged
    {
        /// <summary>
        /// 评价单信息
        /// </summary>
        /// <param name="orderID">订单id</param>
        public EvaluationOrder(Int64 orderID)
        {
            // The only place OrderId is set, since its setter is private.
            OrderId = orderID;
        }

        /// <summary>
        /// Leaves OrderId at 0; EvaluationItem creates its starting EvaluationOrder this way.
        /// </summary>
        public EvaluationOrder()
        {

        }
      
        /// <summary>
        /// The attribute goes on the event's backing delegate field, keeping subscribers out of
        /// binary serialization.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 订单编号
        /// </summary>
        public Int64 OrderId { get; private set; }

        private string _issueStatus;
        /// <summary>
        /// 评价单状态
        /// </summary>
        public string IssueStatus
        {
            get
            {
                return _issueStatus;
            }
            set
            {
                // Comparison is ordinal string equality, so assigning an equal string raises
                // nothing.
                if (_issueStatus != value)
                {
                    _issueStatus = value;
                    OnPropertyChanged("IssueStatus");
                }
            }
        }

        private int _orderMsgCount;
        /// <summary>
        /// 订单留言数
        /// </summary>
        public int OrderMsgCount
        {
            get
            {
                return _orderMsgCount;
            }
            set
            {
                if (_orderMsgCount != value)
                {
                    _orderMsgCount = value;
                    OnPropertyChanged("OrderMsgCount");
                }
            }
        }

        private int _msgCenterCount;
        /// <summary>
        /// 留言中心数
        /// </summary>
        public int MsgCenterCount
        {
            get
            {
                return _msgCenterCount;
            }
            set
            {
                if (_msgCenterCount != value)
                {
                    _msgCenterCount = value;
                    OnPropertyChanged("MsgCenterCount");
                }
            }
        }

        private string _buyerLoginId;
        /// <summary>
        /// 买家会员名
        /// </summary>
        public string BuyerLoginId
        {
            get
            {
                return _buyerLoginId;
            }
            set
            {
                if (_buyerLoginId != value)
                {
                    _buyerLoginId = value;
                    OnPropertyChanged("BuyerLoginId");
                }
            }
        }

        /// <summary>
        /// 买家姓名
        /// </summary>
        public string BuyerName { get; set; }

        /// <summary>
        /// 订单支付时间
        /// </summary>
        public DateTime? OrderPayTime { get; set; }

        /// <summary>
        /// 订单中的商品的ID数组
        /// </summary>
        public Int64[] ProductIds { get; set; }

        /// <summary>
        /// The spelling OrderAmout is also the name sent in PropertyChanged, so bindings must use
        /// it as it stands.
        /// </summary>
        private double _orderAmout;

        /// <summary>
        /// 交易金额
        /// </summary>
        public double OrderAmout
        {
            get
            {
                return _orderAmout;
            }
            set
            {
                // Exact double comparison: any difference in the stored bits counts as a change.
                if (_orderAmout != value)
                {
                    _orderAmout = value;
                    OnPropertyChanged("OrderAmout");
                }
            }
        }

        /// <summary>
        /// Stored as a plain DateTime, where the default value stands for no date.
        /// </summary>
        private DateTime _expiredDate;
        /// <summary>
        /// 到期时间
        /// </summary>
        public DateTime? ExpiredDate
        {
            get
            {
                // A stored DateTime.MinValue reads back as null, so assigning that value is the
                // same as assigning null.
                if (_expiredDate == default(DateTime))
                {
                    return default(DateTime?);
                }
                return _expiredDate;
            }
            set
            {
                // The lifted comparison treats null as different from every stored DateTime.
                // Assigning null while already empty therefore still raises ExpiredDate.
                if (_expiredDate != value)
                {
                    if (value == null)
                    {
                        // Null is kept as default(DateTime), matching the getter's test.
                        _expiredDate = default(DateTime);
                    }
                    else
                    {
                        _expiredDate = value.Value;
                    }
                    OnPropertyChanged("ExpiredDate");
                }
            }
        }

        /// <summary>
        /// 卖家会员名
        /// </summary>
        public string SellerLoginId { get; set; }

    }
}
