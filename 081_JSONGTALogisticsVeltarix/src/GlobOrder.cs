/*
 * Models one order row in the order-creation window. GlobOrder copies receiver, weight and
 * products from a LogisticsOrder2 and takes refund and battery values from the current package
 * settings. It raises PropertyChanged only when a property value actually changes. Channel and
 * Freight are set together through SetChannel, and Message and MessageType through SetMessage.
 * Error gathers the pre-submit checks into one text, and the two byte enums record whether an
 * order was submitted and whether its message reports an exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.Veltarix.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 订单的提交状态
    /// </summary>
    public enum GlobOrderStatus : byte
    {
        Unsubmited,
        Submited,
    }

    /// <summary>
    /// 订单消息的类型
    /// </summary>
    public enum GlobMsgType : byte
    {
        Normal,
        Exception,
    }

    /// <summary>
    /// 创建订单窗口中的一个Veltarix订单
    /// </summary>
    public class GlobOrder : INotifyPropertyChanged
    {
        public GlobOrder(LogisticsOrder2 source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            Source = source;
            var receiver = source.Receiver;
            Number = source.Number;
            ContactName = receiver.Name;
            Street = receiver.Street1;
            Street2 = receiver.Street2;
            City = receiver.City;
            Province = receiver.Province;
            Country = receiver.Country;
            Postcode = receiver.Postcode;
            // Tel is used unless it is null, empty or whitespace, in which case Mobile is taken;
            // e.g. Tel " " with Mobile "123" gives Phone "123".
            Phone = string.IsNullOrWhiteSpace(receiver.Tel) ? receiver.Mobile : receiver.Tel;
            Email = receiver.Email;
            Remark = source.Remark;
            Weight = source.DeclareWeight;
            // Both values are copied once at construction, so later changes to the package
            // settings do not reach orders already built.
            IsSupportRefund = GlobContext.Current.Package.IsSupportRefund;
            BatteryStatus = GlobContext.Current.Package.BatteryStatus;
            // A null Products list gives an empty collection instead of an exception, and Error
            // then reports the order as having no products.
            ContainProduct = new ObservableCollection<ProductInfo>((source.Products ?? Enumerable.Empty<LogisticsProduct2>()).Select(p => new ProductInfo(p)));
        }

        /// <summary>
        /// Assigning the editable properties below does not change Source, so it keeps the order's
        /// values as they were passed in.
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged only when the default equality comparer sees
        /// a difference, so assigning the same value twice notifies once.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _number, _channel, _contactName, _street, _street2, _city, _province, _postcode, _phone, _email, _remark, _message;
        private Country2 _country;
        private double _weight;
        private double? _freight;
        private bool _isSupportRefund;
        private BatteryStatus _batteryStatus;
        private GlobOrderStatus _status;
        private GlobMsgType _messageType;

        public string Number { get { return _number; } set { Set(ref _number, value, "Number"); } }
        /// <summary>
        /// 渠道名称
        /// </summary>
        public string Channel { get { return _channel; } set { Set(ref _channel, value, "Channel"); } }
        /// <summary>
        /// 所选渠道的运费
        /// </summary>
        public double? Freight { get { return _freight; } private set { Set(ref _freight, value, "Freight"); } }
        public string ContactName { get { return _contactName; } set { Set(ref _contactName, value, "ContactName"); } }
        public string Street { get { return _street; } set { Set(ref _street, value, "Street"); } }
        public string Street2 { get { return _street2; } set { Set(ref _street2, value, "Street2"); } }
        public string City { get { return _city; } set { Set(ref _city, value, "City"); } }
        public string Province { get { return _province; } set { Set(ref _province, value, "Province"); } }
        public Country2 Country { get { return _country; } set { Set(ref _country, value, "Country"); } }
        public string Postcode { get { return _postcode; } set { Set(ref _postcode, value, "Postcode"); } }
        public string Phone { get { return _phone; } set { Set(ref _phone, value, "Phone"); } }
        public string Email { get { return _email; } set { Set(ref _email, value, "Email"); } }
        public string Remark { get { return _remark; } set { Set(ref _remark, value, "Remark"); } }
        public double Weight { get { return _weight; } set { Set(ref _weight, value, "Weight"); } }
        public bool IsSupportRefund { get { return _isSupportRefund; } set { Set(ref _isSupportRefund, value, "IsSupportRefund"); } }
        public BatteryStatus BatteryStatus { get { return _batteryStatus; } set { Set(ref _batteryStatus, value, "BatteryStatus"); } }
        public GlobOrderStatus Status { get { return _status; } set { Set(ref _status, value, "Status"); } }
        /// <summary>
        /// MessageType, Message and Freight have private setters, so outside code changes them only
        /// through SetMessage and SetChannel.
        /// </summary>
        public GlobMsgType MessageType { get { return _messageType; } private set { Set(ref _messageType, value, "MessageType"); } }
        public string Message { get { return _message; } private set { Set(ref _message, value, "Message"); } }
        public ObservableCollection<ProductInfo> ContainProduct { get; private set; }

        /// <summary>
        /// 各商品的SKU，以分号分隔
        /// </summary>
        public string SkuCodes
        {
            // Blank SKUs are dropped before joining; e.g. SKUs "A", "" and "B" give "A;B", and an
            // order with no products gives an empty string.
            get { return string.Join(";", ContainProduct.Select(p => p.Sku).Where(s => !string.IsNullOrWhiteSpace(s))); }
        }

        /// <summary>
        /// 设置渠道与运费，null为清除
        /// </summary>
        public void SetChannel(ChannelDetails details)
        {
            // A null details clears both Channel and Freight; otherwise Name and Amt are taken
            // from the same details object.
            Channel = details == null ? null : details.Name;
            Freight = details == null ? (double?)null : details.Amt;
        }

        public void SetMessage(GlobMsgType type, string message)
        {
            // The type is set before the text, so a listener reacting to Message already sees the
            // matching MessageType.
            MessageType = type;
            Message = message;
        }

        /// <summary>
        /// 提交前的检查：空为通过
        /// </summary>
        public string Error
        {
            get
            {
                var errors = new List<string>();
                if (string.IsNullOrWhiteSpace(Channel))
                    errors.Add("请选择渠道");
                if (string.IsNullOrWhiteSpace(ContactName))
                    errors.Add("收件人不能为空");
                if (string.IsNullOrWhiteSpace(Street))
                    errors.Add("地址不能为空");
                if (Country == null)
                    errors.Add("国家不能为空");
                if (Weight <= 0)
                    errors.Add("重量必须大于0");
                if (ContainProduct.Count == 0)
                    errors.Add("订单中没有商品");
                // Every failed check is listed, one per line, not just the first; e.g. no channel
                // and zero weight give two lines, and an order that passes gives an empty string.
                return string.Join(Environment.NewLine, errors);
            }
        }
    }
}
