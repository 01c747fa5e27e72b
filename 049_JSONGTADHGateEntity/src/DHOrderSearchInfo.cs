/*
 * Holds the criteria for an order search as a bindable object. The criteria are an order-id list
 * kept both as text and as parsed numbers, a keyword, a status and an optional time range. The
 * constructor runs Reset, which is also the way to clear all criteria, so OrderIds starts as an
 * empty array rather than null. MergeOrderInfo is a separate plain data holder with no change
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// 订单查询信息
    /// </summary>
    public class DHOrderSearchInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DHOrderSearchInfo()
        {
            // Runs before any handler can subscribe, so its property changes reach no listener.
            Reset();
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Assigning the text runs its parser, which sets the id array to empty. Both dates
            // become null, meaning no time bound.
            this.OrderIdsStr = string.Empty;
            this.Keyword = string.Empty;
            this.Status = DHOrderSearchStatus.All;
            this.BeginTime = null;
            this.EndTime = null;
        }

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性更改事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 激活属性更改事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _keyword;
        /// <summary>
        /// 关键字
        /// </summary>
        public string Keyword
        {
            get
            {
                return _keyword;
            }
            set
            {
                if (_keyword != value)
                {
                    _keyword = value;
                    OnPropertyChanged("Keyword");
                    // HasKeyword is set after the Keyword notification has fired, so handlers of
                    // that event still read the old HasKeyword. HasKeyword raises no notification
                    // of its own.
                    this.HasKeyword = !string.IsNullOrWhiteSpace(value);
                }
            }
        }

        /// <summary>
        /// 是否包含关键字（只读）
        /// </summary>
        public bool HasKeyword { get; private set; }

        private long[] _orderIds;
        /// <summary>
        /// 订单Id组
        /// </summary>
        public string OrderIdsStr
        {
            get
            {
                // The text form is rebuilt from the parsed ids, so reading it back gives the
                // normalized list; for example, "12, 0, 34" reads back as "12,34".
                return string.Join(",", OrderIds);
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    _orderIds = new long[0];
                else
                {
                    var idList = new List<long>();
                    // Any non-digit character separates ids. Empty pieces, zero and numbers too
                    // large for a long are skipped, and duplicates are kept in order. A minus sign
                    // also acts as a separator, so "-5" yields 5.
                    foreach (var tn in System.Text.RegularExpressions.Regex.Split(value, "[^0-9]"))
                    {
                        long id;
                        if (!string.IsNullOrEmpty(tn) && System.Int64.TryParse(tn, out id) && id > 0)
                            idList.Add(id);
                    }
                    _orderIds = idList.ToArray();
                }
                // Raised on every assignment, even when nothing changed. No notification is raised
                // for OrderIds.
                OnPropertyChanged("OrderIdsStr");
            }
        }

        /// <summary>
        /// 订单Id组（只读）
        /// </summary>
        public long[] OrderIds
        {
            get
            {
                return _orderIds;
            }
            private set
            {
                _orderIds = value;
            }
        }

        private DHOrderSearchStatus _status;
        /// <summary>
        /// 订单状态
        /// </summary>
        public DHOrderSearchStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// 可选择的订单状态
        /// </summary>
        public static readonly DHOrderSearchStatus[] SearchStatusList = Enum.GetValues(typeof(DHOrderSearchStatus)).Cast<DHOrderSearchStatus>().ToArray();

        private DateTime? _beginTime;
        /// <summary>
        /// 查询时间段开始时间
        /// </summary>
        public DateTime? BeginTime
        {
            get
            {
                return _beginTime;
            }
            set
            {
                // Changing between null and a date, in either direction, counts as a change and
                // raises the event.
                if (_beginTime != value)
                {
                    _beginTime = value;
                    OnPropertyChanged("BeginTime");
                }
            }
        }

        private DateTime? _endTime;
        /// <summary>
        /// 查询时间段结束时间
        /// </summary>
        public DateTime? EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    OnPropertyChanged("EndTime");
                }
            }
        }
    }

    /// <summary>
    /// 订单合并信息
    /// </summary>
    public class MergeOrderInfo
    {
        /// <summary>
        /// 合并后的订单号
        /// </summary>
        public long OrderId { get; set; }

        /// <summary>
        /// 一达通状态
        /// </summary>
        public string DpcStatus { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime? UpdateTime { get; set; }
    }
}
