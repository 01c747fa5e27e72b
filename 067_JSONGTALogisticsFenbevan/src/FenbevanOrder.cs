/*
 * Editable copy of one source order for the create-order window. Reset fills the fields from
 * Source, sets item type, language and pay way to fixed defaults and clears the tracking number.
 * Both the constructor and the window's reset buttons call it. Every property setter goes through
 * Set, which raises PropertyChanged only on a real change. IDataErrorInfo lets bound controls show
 * required-field errors, and Error joins them for the whole order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.Fenbevan
{
    /// <summary>
    /// 创建订单窗口中可编辑的一个订单(扭门系统的 PreInputSet 记录)，Reset 从原订单重新读取
    /// </summary>
    public class FenbevanOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 物品类型(nItemType)：Name 为发送的值
        /// </summary>
        public static readonly List<MyType> ItemTypes = new List<MyType> { new MyType("0", "文件"), new MyType("1", "包裹"), new MyType("2", "防水袋") };

        /// <summary>
        /// 打印报关语言(nLanguage)
        /// </summary>
        public static readonly List<MyType> NLanguages = new List<MyType> { new MyType("0", "中国大陆"), new MyType("1", "华语"), new MyType("2", "其它地域") };

        /// <summary>
        /// 付款方式(nPayWay)
        /// </summary>
        public static readonly List<MyType> NPayWays = new List<MyType> { new MyType("0", "月结"), new MyType("1", "现付"), new MyType("2", "到付") };

        public FenbevanOrder(LogisticsOrder2 order)
        {
            // A null order is rejected here. Reset also reads Source.Receiver directly, so that
            // must not be null either.
            if (order == null)
            {
                throw new ArgumentNullException("order");
            }
            Source = order;
            Reset();
        }

        public void Reset()
        {
            // The defaults are index 1 of ItemTypes and index 0 of NLanguages and NPayWays. Reset
            // does not touch EMSKIND, IsSubmitted or ErrorMessage, so a chosen express kind
            // survives it.
            ItemType = ItemTypes[1];
            NLanguage = NLanguages[0];
            NpayWay = NPayWays[0];
            TrackingNumber = null;
            Receiver = Source.Receiver.Name;
            Street1 = Source.Receiver.Street1;
            Street2 = Source.Receiver.Street2;
            RCity = Source.Receiver.City;
            RProvince = Source.Receiver.Province;
            RPostCode = Source.Receiver.Postcode;
            RPhone = Source.Receiver.Tel;
            RSMS = Source.Receiver.Mobile;
            REmail = Source.Receiver.Email;
            // The country is matched by Code against Country2Collection.Current. No receiver
            // country, or no match, leaves Rcountry null, and the validator reports that.
            Rcountry = Source.Receiver.Country == null ? null : Country2Collection.Current.FirstOrDefault(c => c.Code == Source.Receiver.Country.Code);
            // A null product list gives an empty collection. Each reset builds a new collection,
            // discarding edits made to the products.
            ContainProducts = new ObservableCollection<OrderProduct>((Source.Products ?? Enumerable.Empty<LogisticsProduct2>()).Select(p => new OrderProduct(p)));
        }

        public LogisticsOrder2 Source { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Uses EqualityComparer&lt;T&gt;.Default, so strings compare by value. Setting Receiver to
        /// the same text raises nothing.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }

        private ObservableCollection<OrderProduct> _containProducts;
        public ObservableCollection<OrderProduct> ContainProducts { get { return _containProducts; } set { Set(ref _containProducts, value, "ContainProducts"); } }

        private string _emsKind;
        /// <summary>
        /// 快递类别(渠道)
        /// </summary>
        public string EMSKIND { get { return _emsKind; } set { Set(ref _emsKind, value, "EMSKIND"); } }

        private MyType _itemType;
        public MyType ItemType { get { return _itemType; } set { Set(ref _itemType, value, "ItemType"); } }

        private MyType _nLanguage;
        public MyType NLanguage { get { return _nLanguage; } set { Set(ref _nLanguage, value, "NLanguage"); } }

        private MyType _npayWay;
        public MyType NpayWay { get { return _npayWay; } set { Set(ref _npayWay, value, "NpayWay"); } }

        private string _trackingNumber;
        /// <summary>
        /// 自填的运单号，空时向物流公司获取
        /// </summary>
        public string TrackingNumber { get { return _trackingNumber; } set { Set(ref _trackingNumber, value, "TrackingNumber"); } }

        private Country2 _rcountry;
        public Country2 Rcountry { get { return _rcountry; } set { Set(ref _rcountry, value, "Rcountry"); } }

        private string _receiver;
        public string Receiver { get { return _receiver; } set { Set(ref _receiver, value, "Receiver"); } }

        private string _street1;
        public string Street1 { get { return _street1; } set { Set(ref _street1, value, "Street1"); } }

        private string _street2;
        public string Street2 { get { return _street2; } set { Set(ref _street2, value, "Street2"); } }

        private string _rCity;
        public string RCity { get { return _rCity; } set { Set(ref _rCity, value, "RCity"); } }

        private string _rProvince;
        public string RProvince { get { return _rProvince; } set { Set(ref _rProvince, value, "RProvince"); } }

        private string _rPostCode;
        public string RPostCode { get { return _rPostCode; } set { Set(ref _rPostCode, value, "RPostCode"); } }

        private string _rPhone;
        public string RPhone { get { return _rPhone; } set { Set(ref _rPhone, value, "RPhone"); } }

        private string _rSMS;
        public string RSMS { get { return _rSMS; } set { Set(ref _rSMS, value, "RSMS"); } }

        private string _rEmail;
        public string REmail { get { return _rEmail; } set { Set(ref _rEmail, value, "REmail"); } }

        private bool _isSubmitted;
        public bool IsSubmitted { get { return _isSubmitted; } set { Set(ref _isSubmitted, value, "IsSubmitted"); } }

        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                Set(ref _errorMessage, value, "ErrorMessage");
                // HasErrorMessage is derived, so its change is announced here by hand. It is
                // raised on every set, even when ErrorMessage did not change.
                OnPropertyChanged("HasErrorMessage");
            }
        }

        public bool HasErrorMessage
        {
            get { return !string.IsNullOrWhiteSpace(ErrorMessage); }
        }

        /// <summary>
        /// Null means valid. Only four column names are checked, and any other name counts as
        /// valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "EMSKIND":
                        return string.IsNullOrWhiteSpace(EMSKIND) ? Properties.Resources.NotNull : null;
                    case "Rcountry":
                        return Rcountry == null ? Properties.Resources.NotNull : null;
                    case "Receiver":
                        return string.IsNullOrWhiteSpace(Receiver) ? Properties.Resources.NotNull : null;
                    case "Street1":
                        // Reported as empty only when both street lines are blank, so an address
                        // in Street2 alone passes.
                        return string.IsNullOrWhiteSpace(Street1) && string.IsNullOrWhiteSpace(Street2) ? Properties.Resources.NotNull : null;
                }
                return null;
            }
        }

        public string Error
        {
            get
            {
                // Checks the same four columns in a fixed order and joins their messages with
                // newlines. Gives an empty string when all of them pass.
                return string.Join(Environment.NewLine, new[] { "EMSKIND", "Rcountry", "Receiver", "Street1" }.Select(n => this[n]).Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
    }
}
