/*
 * Holds one product's business figures (refunds, exposures, visits, orders, payments, cart
 * additions, favorites and several seven-day counts) as properties that notify listeners when they
 * change. Apart from the two identifier auto-properties, which raise nothing, each property keeps
 * its value in a private field. Its setter stores a new value and calls OnPropertyChanged only
 * when that value differs from the stored one. OnPropertyChanged passes the property name to the
 * handlers held in a private delegate field, which the PropertyChanged event's add and remove
 * accessors maintain. Each setter writes its field before notifying, so handlers that read the
 * property back see the new value.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 1688会员业绩数据
    /// </summary>
   public class ProductBusinessInfo:INotifyPropertyChanged 
    {
        /// <summary>
        /// 本地数据库自增ID
        /// </summary>
        public int PorudctLocalID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public long ProductId { get; set; }

        #region 退款金额
        /// <summary>
        /// Like every backing field here, this starts at its type's default of 0.0 (or 0 for the
        /// int fields), so assigning zero to a fresh instance raises no event.
        /// </summary>
        private double _refundAmt;

        public double RefundAmt
        {
            get { return _refundAmt; }
            set
            {
                // The double comparison is exact: a stored 0.3 against an assigned 0.1 + 0.2
                // (0.30000000000000004) counts as a change and raises. NaN never equals itself, so
                // assigning NaN while NaN is already stored raises again every time.
                if (_refundAmt != value)
                {
                    // The field is written before the notification, so if a handler throws, the
                    // exception leaves the setter but the new value stays stored.
                    _refundAmt = value;
                    // The string must match the property's name exactly, because listeners match
                    // notifications by name; renaming the property without changing this literal
                    // leaves them waiting for a name that is never sent.
                    OnPropertyChanged("RefundAmt");
                }
            }
        }
        #endregion

        #region 曝光数
        private int _expCnt;

        public int ExpCnt
        {
            get { return _expCnt; }
            set
            {
                // Worked case: with ExpCnt at 5, assigning 5 does nothing, while assigning 6
                // stores 6 and raises exactly one event named "ExpCnt".
                if (_expCnt != value)
                {
                    _expCnt = value;
                    OnPropertyChanged("ExpCnt");
                }
            }
        }
        #endregion

        #region 7天曝光数
        /// <summary>
        /// The seven-day figures are independent fields; nothing in this class derives them from
        /// ExpCnt, TotalPv and the others or keeps the two in step, so each must be assigned on its
        /// own.
        /// </summary>
        private int _expCntSeven;

        public int ExpCntSeven
        {
            get { return _expCntSeven; }
            set
            {
                if (_expCntSeven != value)
                {
                    _expCntSeven = value;
                    OnPropertyChanged("ExpCntSeven");
                }
            }
        }
        #endregion

        #region 访问量
        private int _totalPv;

        public int TotalPv
        {
            get { return _totalPv; }
            set
            {
                if (_totalPv != value)
                {
                    _totalPv = value;
                    OnPropertyChanged("TotalPv");
                }
            }
        }
        #endregion

        #region 7天访问量
        private int _totalPvSeven;

        public int TotalPvSeven
        {
            get { return _totalPvSeven; }
            set
            {
                if (_totalPvSeven != value)
                {
                    _totalPvSeven = value;
                    OnPropertyChanged("TotalPvSeven");
                }
            }
        }
        #endregion

        #region 搜索点击率
        /// <summary>
        /// A rate is stored exactly as supplied; the setter does no scaling or range check, so a
        /// percentage such as 12.5 and a fraction such as 0.125 are both accepted as given.
        /// </summary>
        private double _srhClickRate;

        public double SrhClickRate
        {
            get { return _srhClickRate; }
            set
            {
                if (_srhClickRate != value)
                {
                    _srhClickRate = value;
                    OnPropertyChanged("SrhClickRate");
                }
            }
        }
        #endregion

        #region cookie数
        private int _cookieCnt;

        public int CookieCnt
        {
            get { return _cookieCnt; }
            set
            {
                if (_cookieCnt != value)
                {
                    _cookieCnt = value;
                    OnPropertyChanged("CookieCnt");
                }
            }
        }
        #endregion

        #region 同行老客cookie数
        private int _storeOldCookieCnt;

        public int StoreOldCookieCnt
        {
            get { return _storeOldCookieCnt; }
            set
            {
                if (_storeOldCookieCnt != value)
                {
                    _storeOldCookieCnt = value;
                    OnPropertyChanged("StoreOldCookieCnt");
                }
            }
        }
        #endregion

        #region 平均停留时长
        /// <summary>
        /// No unit is fixed in this class; the setter stores whatever number the caller supplies.
        /// </summary>
        private double _avgStayTime;

        public double AvgStayTime
        {
            get { return _avgStayTime; }
            set
            {
                if (_avgStayTime != value)
                {
                    _avgStayTime = value;
                    OnPropertyChanged("AvgStayTime");
                }
            }
        }
        #endregion

        #region 创建订单笔数
        /// <summary>
        /// Order and buyer counts are plain ints with no lower bound enforced, so a negative value
        /// is stored and announced like any other change.
        /// </summary>
        private int _orderCnt;

        public int OrderCnt
        {
            get { return _orderCnt; }
            set
            {
                if (_orderCnt != value)
                {
                    _orderCnt = value;
                    OnPropertyChanged("OrderCnt");
                }
            }
        }
        #endregion

        #region 7天订单笔数
        private int _orderCntSeven;

        public int OrderCntSeven
        {
            get { return _orderCntSeven; }
            set
            {
                if (_orderCntSeven != value)
                {
                    _orderCntSeven = value;
                    OnPropertyChanged("OrderCntSeven");
                }
            }
        }
        #endregion

        #region 创建订单人数
        private int _orderByrCnt;

        public int OrderByrCnt
        {
            get { return _orderByrCnt; }
            set
            {
                if (_orderByrCnt != value)
                {
                    _orderByrCnt = value;
                    OnPropertyChanged("OrderByrCnt");
                }
            }
        }
        #endregion

        #region 访问-创建成交转化率
        /// <summary>
        /// This conversion rate is not computed from OrderByrCnt or TotalPv here; changing those
        /// counts leaves it untouched until it is assigned directly.
        /// </summary>
        private double _vstCrtByrRate;

        public double VstCrtByrRate
        {
            get { return _vstCrtByrRate; }
            set
            {
                if (_vstCrtByrRate != value)
                {
                    _vstCrtByrRate = value;
                    OnPropertyChanged("VstCrtByrRate");
                }
            }
        }
        #endregion

        #region 成交金额
        /// <summary>
        /// Money amounts are held as double, so the exact comparison in the setter applies and tiny
        /// rounding differences still count as changes.
        /// </summary>
        private double _payAmt;

        public double PayAmt
        {
            get { return _payAmt; }
            set
            {
                if (_payAmt != value)
                {
                    _payAmt = value;
                    OnPropertyChanged("PayAmt");
                }
            }
        }
        #endregion

        #region 同行老客创建订单人数
        private int _storeOldBuyerCrtCnt;

        public int StoreOldBuyerCrtCnt
        {
            get { return _storeOldBuyerCrtCnt; }
            set
            {
                if (_storeOldBuyerCrtCnt != value)
                {
                    _storeOldBuyerCrtCnt = value;
                    OnPropertyChanged("StoreOldBuyerCrtCnt");
                }
            }
        }
        #endregion

        #region 同行老客浏览数
        /// <summary>
        /// This field and _storeOldBuyerCnt below share the same region label but are separate
        /// values with separate notification names; setting one never changes or announces the
        /// other.
        /// </summary>
        private int _storeOldOrderBuyerCnt;

        public int StoreOldOrderBuyerCnt
        {
            get { return _storeOldOrderBuyerCnt; }
            set
            {
                if (_storeOldOrderBuyerCnt != value)
                {
                    _storeOldOrderBuyerCnt = value;
                    OnPropertyChanged("StoreOldOrderBuyerCnt");
                }
            }
        }
        #endregion

        #region 同行老客访问-创建转化率
        private double _oldVstCrtByrRate;

        public double OldVstCrtByrRate
        {
            get { return _oldVstCrtByrRate; }
            set
            {
                if (_oldVstCrtByrRate != value)
                {
                    _oldVstCrtByrRate = value;
                    OnPropertyChanged("OldVstCrtByrRate");
                }
            }
        }
        #endregion

        #region 同行老客成交金额
        private double _storeOldBuyerPayamt;

        public double StoreOldBuyerPayamt
        {
            get { return _storeOldBuyerPayamt; }
            set
            {
                if (_storeOldBuyerPayamt != value)
                {
                    _storeOldBuyerPayamt = value;
                    OnPropertyChanged("StoreOldBuyerPayamt");
                }
            }
        }
        #endregion

        #region 成交订单笔数
        private int _payOrderCnt;

        public int PayOrderCnt
        {
            get { return _payOrderCnt; }
            set
            {
                if (_payOrderCnt != value)
                {
                    _payOrderCnt = value;
                    OnPropertyChanged("PayOrderCnt");
                }
            }
        }
        #endregion

        #region 成交人数
        private int _payByrCnt;

        public int PayByrCnt
        {
            get { return _payByrCnt; }
            set
            {
                if (_payByrCnt != value)
                {
                    _payByrCnt = value;
                    OnPropertyChanged("PayByrCnt");
                }
            }
        }
        #endregion

        #region 同行老客成交数
        private int _storeOldBuyerPayCnt;

        public int StoreOldBuyerPayCnt
        {
            get { return _storeOldBuyerPayCnt; }
            set
            {
                if (_storeOldBuyerPayCnt != value)
                {
                    _storeOldBuyerPayCnt = value;
                    OnPropertyChanged("StoreOldBuyerPayCnt");
                }
            }
        }
        #endregion

        #region 同行老客浏览数
        /// <summary>
        /// Independent of StoreOldOrderBuyerCnt above; listeners bound to one name are not told
        /// about changes to the other.
        /// </summary>
        private int _storeOldBuyerCnt;

        public int StoreOldBuyerCnt
        {
            get { return _storeOldBuyerCnt; }
            set
            {
                if (_storeOldBuyerCnt != value)
                {
                    _storeOldBuyerCnt = value;
                    OnPropertyChanged("StoreOldBuyerCnt");
                }
            }
        }
        #endregion

        #region 风险订单金额
        private double _riskAmt;

        public double RiskAmt
        {
            get { return _riskAmt; }
            set
            {
                if (_riskAmt != value)
                {
                    _riskAmt = value;
                    OnPropertyChanged("RiskAmt");
                }
            }
        }
        #endregion

        #region 添加购物车次数
        private int _clickGwcCnt;

        public int ClickGwcCnt
        {
            get { return _clickGwcCnt; }
            set
            {
                if (_clickGwcCnt != value)
                {
                    _clickGwcCnt = value;
                    OnPropertyChanged("ClickGwcCnt");
                }
            }
        }
        #endregion

        #region 添加购物车人数
        private int _clickGwcByrCnt;

        public int ClickGwcByrCnt
        {
            get { return _clickGwcByrCnt; }
            set
            {
                if (_clickGwcByrCnt != value)
                {
                    _clickGwcByrCnt = value;
                    OnPropertyChanged("ClickGwcByrCnt");
                }
            }
        }
        #endregion

        #region 7天添加购物车人数
        /// <summary>
        /// The seven-day cart-buyer count, like the other seven-day fields, is set separately from
        /// ClickGwcByrCnt and not checked against it.
        /// </summary>
        private int _clickGwcByrCntSeven;

        public int ClickGwcByrCntSeven
        {
            get { return _clickGwcByrCntSeven; }
            set
            {
                if (_clickGwcByrCntSeven != value)
                {
                    _clickGwcByrCntSeven = value;
                    OnPropertyChanged("ClickGwcByrCntSeven");
                }
            }
        }
        #endregion

        #region 收藏次数
        private int _clickScjCnt;

        public int ClickScjCnt
        {
            get { return _clickScjCnt; }
            set
            {
                if (_clickScjCnt != value)
                {
                    _clickScjCnt = value;
                    OnPropertyChanged("ClickScjCnt");
                }
            }
        }
        #endregion

        #region 收藏人数
        private int _clickScjByrCnt;

        public int ClickScjByrCnt
        {
            get { return _clickScjByrCnt; }
            set
            {
                if (_clickScjByrCnt != value)
                {
                    _clickScjByrCnt = value;
                    OnPropertyChanged("ClickScjByrCnt");
                }
            }
        }
        #endregion

        #region 7天收藏人数
        private int _clickScjByrCntSeven;

        public int ClickScjByrCntSeven
        {
            get { return _clickScjByrCntSeven; }
            set
            {
                if (_clickScjByrCntSeven != value)
                {
                    _clickScjByrCntSeven = value;
                    OnPropertyChanged("ClickScjByrCntSeven");
                }
            }
        }
        #endregion
        /// <summary>
        /// Marks the handler field so that a serializer which honors NonSerializedAttribute skips
        /// it, leaving subscribers out of the serialized data.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Explicit accessors route subscriptions into _propertyChanged, the field that
        /// OnPropertyChanged invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Delegate combination appends the handler; subscribing the same handler twice means
            // it runs twice for each change.
            add { _propertyChanged += value; }
            // Delegate removal takes out the last matching occurrence; removing a handler that was
            // never added leaves the list unchanged, and removing the only one sets the field back
            // to null.
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Every setter funnels through this one method, so a subclass can override it to observe
        /// or extend all notifications at once.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the field is null, and the check avoids a NullReferenceException
            // on changes made before anyone subscribes.
            if (_propertyChanged != null)
            {
                // Handlers run synchronously on the calling thread, in the order they subscribed.
                // Each receives this instance as sender and the property name in the event
                // arguments.
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
