/*
 * Holds one payment or refund transaction tied to an order: the payee, the external transaction
 * ID, status and time, the reference and refund type codes, and the fee and payment amounts. The
 * constructor fixes the owning order through a private setter. Every other property can be set
 * freely and raises PropertyChanged only when its value actually changes.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 订单的支付交易详情
    /// </summary>
    public class EbayPayPalTransactionDetails : INotifyPropertyChanged
    {
        #region 字段
        /// <summary>
        /// Set once by the constructor; the private setter means no code outside this class can
        /// repoint it.
        /// </summary>
        private EbayOrder _ownerOrder;
        private TransactionReferenceCode _transactionReferenceCodeType;
        private string _payee;
        private RefundSourceTypeCode _refundType;
        private string _externalTransactionID;
        private EbayPaymentTransactionStatusCodeType _externalTransactionStatus;
        private DateTime? _externalTransactionTime;
        private double _feeOrCreditAmount;
        private double _paymentOrRefundAmount;
        #endregion

        #region 属性通知

        /// <summary>
        /// NonSerialized on the handler field keeps subscribers out of formatters that honour the
        /// attribute.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性修改通知事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 通知属性修改
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // A null delegate means nobody is listening, and no event is raised.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region 属性

        /// <summary>
        /// 订单实体
        /// </summary>
        public EbayOrder OwnerOrder
        {
            get { return _ownerOrder; }
            private set
            {
                // Reference comparison on the order. The constructor is the only caller, so this
                // runs once while the field is still null, and a null order argument leaves it
                // null without raising anything.
                if (_ownerOrder != value)
                {
                    _ownerOrder = value;
                    OnPropertyChanged("OwnerOrder");
                }
            }
        }


        /// <summary>
        /// 这是一个指示参考类型的列表，它用于区分两种退回的类型
        /// </summary>
        public TransactionReferenceCode TransactionReferenceCodeType
        {
            get { return _transactionReferenceCodeType; }
            set
            {
                // Enum code properties compare by underlying value, so reassigning the same member
                // is silent.
                if (_transactionReferenceCodeType != value)
                {
                    _transactionReferenceCodeType = value;
                    OnPropertyChanged("TransactionReferenceCodeType");
                }
            }
        }

        /// <summary>
        /// 接收支付的账号
        /// </summary>
        public string Payee
        {
            get { return _payee; }
            set
            {
                // Strings compare by value, so an equal payee from another source raises nothing.
                if (_payee != value)
                {
                    _payee = value;
                    OnPropertyChanged("Payee");
                }
            }
        }


        /// <summary>
        /// 退款类型
        /// </summary>
        public RefundSourceTypeCode RefundType
        {
            get { return _refundType; }
            set
            {
                if (_refundType != value)
                {
                    _refundType = value;
                    OnPropertyChanged("RefundType");
                }
            }
        }

        /// <summary>
        /// 支付交易的ID
        /// </summary>
        public string ExternalTransactionID
        {
            get { return _externalTransactionID; }
            set
            {
                if (_externalTransactionID != value)
                {
                    _externalTransactionID = value;
                    OnPropertyChanged("ExternalTransactionID");
                }
            }
        }


        /// <summary>
        /// 申请退回状态
        /// </summary>
        public EbayPaymentTransactionStatusCodeType ExternalTransactionStatus
        {
            get { return _externalTransactionStatus; }
            set
            {
                if (_externalTransactionStatus != value)
                {
                    _externalTransactionStatus = value;
                    OnPropertyChanged("ExternalTransactionStatus");
                }
            }
        }


        /// <summary>
        /// 交易支付的时间
        /// </summary>
        public DateTime? ExternalTransactionTime
        {
            get { return _externalTransactionTime; }
            set
            {
                // Lifted comparison on DateTime?: null to null is equal and raises nothing, while
                // null to a time raises the event.
                if (_externalTransactionTime != value)
                {
                    _externalTransactionTime = value;
                    OnPropertyChanged("ExternalTransactionTime");
                }
            }
        }


        /// <summary>
        /// 饭回费用或者credit现金金额 
        /// </summary>
        public double FeeOrCreditAmount
        {
            get { return _feeOrCreditAmount; }
            set
            {
                // Amounts use exact double comparison, so any bit-level difference counts as a
                // change. A stored NaN compares unequal to itself and raises the event again on
                // every assignment of NaN.
                if (_feeOrCreditAmount != value)
                {
                    _feeOrCreditAmount = value;
                    OnPropertyChanged("FeeOrCreditAmount");
                }
            }
        }


        /// <summary>
        /// 退回的金额
        /// </summary>
        public double PaymentOrRefundAmount
        {
            get { return _paymentOrRefundAmount; }
            set
            {
                if (_paymentOrRefundAmount != value)
                {
                    _paymentOrRefundAmount = value;
                    OnPropertyChanged("PaymentOrRefundAmount");
                }
            }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="order"></param>
        public EbayPayPalTransactionDetails(EbayOrder order)
        {
            // No event reaches outside listeners here, because none can subscribe before the
            // constructor returns. The order is not checked, so null is accepted.
            OwnerOrder = order;
        }
    }
}
