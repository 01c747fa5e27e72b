/*
 * Tracks one item in a delivery run, created either from an order with its package or from a
 * scanned barcode alone. Its status properties for stock removal, delivery, message sending and
 * the progress message raise PropertyChanged only on a real change, so a bound list can show each
 * step. Message is also written onto the package's ErrorMessage whenever a package is present,
 * keeping the package in step with the text shown here.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 发货数据模型类
    /// </summary>
    public class SellerDeliveryModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 初始化速卖通销售发货始模型
        /// </summary>
        /// <param name="order">订单实体</param>
        /// <param name="orderPacket">速卖通包裹实体</param>
        public SellerDeliveryModel(AliOrder order, OrderPacketInfo orderPacket)
        {
            // With this constructor ScanningNumber stays null; the barcode constructor leaves
            // ShipOrder and OrderPacket null, and their private setters mean they are set only
            // here.
            ShipOrder = order;
            OrderPacket = orderPacket;
        }

        /// <summary>
        /// 初始化发货数据模型类
        /// </summary>
        /// <param name="scanningNumber">扫描条码</param>
        public SellerDeliveryModel(string scanningNumber)
        {
            // Goes through the setter, so OnPropertyChanged runs, but no handler can be attached
            // yet during construction, so no event reaches anyone.
            ScanningNumber = scanningNumber;
        }

        /// <summary>
        /// NonSerialized keeps subscribers out of binary serialization; after deserialization the
        /// field is null and listeners must subscribe again.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        private string _scanningNumber;
        /// <summary>
        /// 扫描条码
        /// </summary>
        public string ScanningNumber
        {
            get { return _scanningNumber; }
            set
            {
                // String != compares text, so assigning equal text raises no event.
                if (_scanningNumber != value)
                {
                    _scanningNumber = value;
                    OnPropertyChanged("ScanningNumber");
                }
            }
        }
        /// <summary>
        /// 速卖通销售单
        /// </summary>
        public AliOrder ShipOrder { get; private set; }
        /// <summary>
        /// 速卖通包裹实体
        /// </summary>
        public OrderPacketInfo OrderPacket { get; private set; }

        private string _message;
        /// <summary>
        /// 执行过程的消息
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                    // Null for objects built from a scanned barcode, so then the message lives
                    // only here; the copy runs only on a change, so setting the same text twice
                    // writes ErrorMessage once.
                    if (OrderPacket != null)
                        OrderPacket.ErrorMessage = value;
                }
            }
        }

        /// <summary>
        /// Starts at the zero value of OutInventoryStatus; assigning that same value first raises
        /// no event.
        /// </summary>
        private OutInventoryStatus _outInventoryResult;
        /// <summary>
        /// 出库状态
        /// </summary>
        public OutInventoryStatus OutInventoryResult
        {
            get { return _outInventoryResult; }
            set
            {
                if (_outInventoryResult != value)
                {
                    _outInventoryResult = value;
                    OnPropertyChanged("OutInventoryResult");
                }
            }
        }

        /// <summary>
        /// Same rule as OutInventoryResult: starts at the zero value of DelivertyStatus and raises
        /// only on change.
        /// </summary>
        private DelivertyStatus _deliveryResult;

        /// <summary>
        ///发货
        /// </summary>
        public DelivertyStatus DeliveryResult
        {
            get { return _deliveryResult; }
            set
            {
                if (_deliveryResult != value)
                {
                    _deliveryResult = value;
                    OnPropertyChanged("DeliveryResult");
                }
            }
        }

        /// <summary>
        /// Starts at the zero value of SendMessageStatus and raises SendMessageResult only on
        /// change.
        /// </summary>
        private SendMessageStatus _sendMessageResult;

        /// <summary>
        /// 发消息状态
        /// </summary>
        public SendMessageStatus SendMessageResult
        {
            get { return _sendMessageResult; }
            set
            {
                if (_sendMessageResult != value)
                {
                    _sendMessageResult = value;
                    OnPropertyChanged("SendMessageResult");
                }
            }
        }

        /// <summary>
        /// 发货方式
        /// </summary>
        public SendType SendType { get; set; }
    }
}
