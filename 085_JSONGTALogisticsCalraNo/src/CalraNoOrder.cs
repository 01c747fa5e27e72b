/*
 * View models for submitting orders to CalraNo. CalraNoOrder copies receiver, reference, remark
 * and IOSS data from a LogisticsOrder2 in reset and wraps each source product in an OrderProduct.
 * Each product's own validation feeds into the order's Error. Both classes raise PropertyChanged
 * only when a value actually changes, so bound windows can edit them in place. Both report
 * per-property messages through IDataErrorInfo, where an empty string means valid. Types pairs an
 * id with a display name for the fixed order type and order state choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.CalraNo
{
    /// <summary>
    /// 代码与名称(仓库、订单类型、订单状态)
    /// </summary>
    public class Types
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 提交到CalraNo的订单(窗口中逐单编辑；提交时写成 key:value; 的订单串)
    /// </summary>
    public class CalraNoOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 订单类型(Style)
        /// </summary>
        public static readonly List<Types> OrderTypes = new List<Types>
        {
            new Types { Id = "1", Name = "包裹" },
            new Types { Id = "2", Name = "文件" },
        };

        /// <summary>
        /// 订单状态(OrderStatus)：草稿或直接确认
        /// </summary>
        public static readonly List<Types> OrderStates = new List<Types>
        {
            new Types { Id = "1", Name = "草稿" },
            new Types { Id = "2", Name = "确认" },
        };

        private Country _country;
        private TransWay _channelInfoID;
        private Types _orderType, _orderState;
        private string _consigneeName, _state, _city, _address1, _address2, _orderRefNo, _zipcode, _contact, _remark, _trackingNo, _iOSS, _errorMessage;
        private bool _isSubmitted;
        private ObservableCollection<OrderProduct> _containProduct;

        public CalraNoOrder(LogisticsOrder2 source)
        {
            if (source == null) throw new ArgumentNullException("source");
            Source = source;
            // reset must run after Source is assigned, because it reads everything from it.
            reset();
        }

        public void reset()
        {
            var receiver = Source.Receiver;
            ConsigneeName = receiver.Name;
            State = receiver.Province;
            City = receiver.City;
            Address1 = receiver.Street;
            Address2 = receiver.Street2;
            Zipcode = receiver.Postcode;
            // Mobile is used when it is present. A blank mobile falls back to Tel, which may also
            // be blank.
            Contact = string.IsNullOrWhiteSpace(receiver.Mobile) ? receiver.Tel : receiver.Mobile;
            OrderRefNo = Source.Number;
            Remark = Source.Remark;
            IOSS = Source.IossNum;
            // Cleared on every reset, which drops any tracking number from an earlier submission.
            TrackingNo = string.Empty;
            // The ?? operator keeps a type or state the user already picked when reset is called
            // again. Only a new order, where the value is null, gets the first entry: parcel for
            // the type and draft for the state.
            OrderType = OrderType ?? OrderTypes[0];
            OrderState = OrderState ?? OrderStates[0];
            // Each reset builds a new collection, which discards product edits and raises a
            // ContainProduct change. Source.Products must not be null, or Select throws.
            ContainProduct = new ObservableCollection<OrderProduct>(Source.Products.Select(p => new OrderProduct(p)));
            // Cleared so that a reloaded order shows no stale submission error.
            ErrorMessage = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public LogisticsOrder2 Source { get; private set; }
        public Country Country { get { return _country; } set { Set(ref _country, value, "Country"); } }
        public TransWay ChannelInfoID { get { return _channelInfoID; } set { Set(ref _channelInfoID, value, "ChannelInfoID"); } }
        public Types OrderType { get { return _orderType; } set { Set(ref _orderType, value, "OrderType"); } }
        public Types OrderState { get { return _orderState; } set { Set(ref _orderState, value, "OrderState"); } }
        public string ConsigneeName { get { return _consigneeName; } set { Set(ref _consigneeName, value, "ConsigneeName"); } }
        public string State { get { return _state; } set { Set(ref _state, value, "State"); } }
        public string City { get { return _city; } set { Set(ref _city, value, "City"); } }
        public string Address1 { get { return _address1; } set { Set(ref _address1, value, "Address1"); } }
        public string Address2 { get { return _address2; } set { Set(ref _address2, value, "Address2"); } }
        public string OrderRefNo { get { return _orderRefNo; } set { Set(ref _orderRefNo, value, "OrderRefNo"); } }
        public string Zipcode { get { return _zipcode; } set { Set(ref _zipcode, value, "Zipcode"); } }
        public string Contact { get { return _contact; } set { Set(ref _contact, value, "Contact"); } }
        public string Remark { get { return _remark; } set { Set(ref _remark, value, "Remark"); } }
        public string TrackingNo { get { return _trackingNo; } set { Set(ref _trackingNo, value, "TrackingNo"); } }
        public string IOSS { get { return _iOSS; } set { Set(ref _iOSS, value, "IOSS"); } }
        public ObservableCollection<OrderProduct> ContainProduct { get { return _containProduct; } set { Set(ref _containProduct, value, "ContainProduct"); } }
        public bool IsSubmitted { get { return _isSubmitted; } set { Set(ref _isSubmitted, value, "IsSubmitted"); } }
        public string ErrorMessage { get { return _errorMessage; } set { Set(ref _errorMessage, value, "ErrorMessage"); } }

        /// <summary>
        /// 收件人、国家、运输方式、订单类型与状态必填，申报物品各项合格
        /// </summary>
        public string Error
        {
            get
            {
                // Order-level checks come first, then each product's Error, all in one
                // newline-joined string. reset does not set Country or ChannelInfoID, so a new
                // order reports both until they are chosen. ContainProduct is read without a null
                // check, and reset always assigns it.
                var errors = new[] { "ConsigneeName", "Address1", "Country", "ChannelInfoID", "OrderType", "OrderState" }.Select(c => this[c])
                    .Concat(ContainProduct.Select(p => p.Error));
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    // A valid property returns an empty string, not null. Unlisted names such as
                    // Zipcode, Contact or IOSS are never flagged.
                    case "ConsigneeName": if (string.IsNullOrWhiteSpace(ConsigneeName)) return "收件人不能为空"; break;
                    case "Address1": if (string.IsNullOrWhiteSpace(Address1)) return "地址不能为空"; break;
                    case "Country": if (Country == null) return "国家不能为空"; break;
                    case "ChannelInfoID": if (ChannelInfoID == null) return "运输方式不能为空"; break;
                    case "OrderType": if (OrderType == null) return "订单类型不能为空"; break;
                    case "OrderState": if (OrderState == null) return "订单状态不能为空"; break;
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// 订单的一项申报物品
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _name, _cnName, _skuCode, _sourceArea;
        private int _count;
        private double _weight, _amount;

        /// <summary>
        /// A missing declared weight or value becomes 0. So an undeclared value fails the Amount
        /// check, while a zero weight is accepted. SourceArea always starts as CN and can be edited
        /// afterwards.
        /// </summary>
        public OrderProduct(LogisticsProduct2 product)
        {
            Name = product.TradeNameEn;
            CnName = product.TradeNameCn;
            SkuCode = product.SkuCode;
            Count = product.Quantity;
            Weight = product.DeclareWeight ?? 0;
            Amount = product.DeclareValue ?? 0;
            SourceArea = "CN";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Name { get { return _name; } set { Set(ref _name, value, "Name"); } }
        public string CnName { get { return _cnName; } set { Set(ref _cnName, value, "CnName"); } }
        public string SkuCode { get { return _skuCode; } set { Set(ref _skuCode, value, "SkuCode"); } }
        public int Count { get { return _count; } set { Set(ref _count, value, "Count"); } }
        public double Weight { get { return _weight; } set { Set(ref _weight, value, "Weight"); } }
        public double Amount { get { return _amount; } set { Set(ref _amount, value, "Amount"); } }
        /// <summary>
        /// 原产地
        /// </summary>
        public string SourceArea { get { return _sourceArea; } set { Set(ref _sourceArea, value, "SourceArea"); } }

        public string Error
        {
            // Only Name and Amount are checked. Their non-empty messages are joined with new
            // lines.
            get { return string.Join(Environment.NewLine, new[] { this["Name"], this["Amount"] }.Where(e => !string.IsNullOrWhiteSpace(e))); }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Name": if (string.IsNullOrWhiteSpace(Name)) return "英文品名不能为空"; break;
                    // Must be strictly positive: 0.5 passes, while 0 and any negative value fail.
                    case "Amount": if (Amount <= 0) return "申报价值必须大于0"; break;
                }
                return string.Empty;
            }
        }
    }
}
