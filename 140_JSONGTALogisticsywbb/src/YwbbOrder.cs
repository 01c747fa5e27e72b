/*
 * Wraps one LogisticsOrder2 as an editable, bindable order. The constructor copies receiver
 * details and products from Source through reset, and each property setter raises PropertyChanged
 * only when the value changes, so bound views refresh on edits. Validation goes through
 * IDataErrorInfo: the indexer checks one field at a time and Error joins the messages of all
 * checked fields. reset does not touch Channelid, Reccorp, IsSubmitted or ErrorMessage.
 */
using JSON.GTA.Entity.Orders;
using JSON.GTA.Logistics.ywbb.Properties;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.ywbb
{
    public class YwbbOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// A null order throws before anything is set; isMerge is stored before reset runs because
        /// reset reads it.
        /// </summary>
        public YwbbOrder(LogisticsOrder2 order, bool isMerge)
        {
            if (order == null) throw new ArgumentNullException("data");
            Source = order;
            _isMerge = isMerge;
            reset();
        }

        /// <summary>
        /// Read only by reset; when true, products sharing a name become a single line.
        /// </summary>
        private readonly bool _isMerge;  // 是否合并英文品名相同的产品

        /// <summary>
        /// Overwrites every copied field with the source value, so edits made to those fields are
        /// lost. Source.Receiver and Source.Receiver.Country are read without a null check, so both
        /// are expected to be set.
        /// </summary>
        public void reset()
        {
            Refernumb = Source.Number;
            ReName = Source.Receiver.Name;
            // The tracking number from OldLogistics becomes the starting Billid.
            Billid = Source.OldLogistics.TrackingNumber;
            // Falls back to the mobile number when Tel is null, empty or whitespace; RecMobile
            // also gets the mobile, so both can hold the same number.
            if (string.IsNullOrWhiteSpace(Source.Receiver.Tel))
                Rectel = Source.Receiver.Mobile;
            else
                Rectel = Source.Receiver.Tel;
            RecEmail = Source.Receiver.Email;
            RecPost = Source.Receiver.Postcode;
            RecMobile = Source.Receiver.Mobile;
            Recaddr = Source.Receiver.Street;
            Recaddr1 = Source.Receiver.Street1;
            Recaddr2 = Source.Receiver.Street2;
            ReProvince = Source.Receiver.Province;
            ReCity = Source.Receiver.City;

            // Matches on country code; with no match Country becomes null and the Country rule
            // reports NotNull.
            Country = Country2Collection.Current.FirstOrDefault(p => p.Code == Source.Receiver.Country.Code);
            // Without products ContainProduct keeps its current value, which is null right after
            // construction.
            if (Source.Products != null && Source.Products.Count() > 0)
            {
                var products = Source.Products.Select(p => new OrderProduct(p)).ToArray();
                if (_isMerge)
                {
                    // 英文品名相同的产品合并为一条：件数相加，配货信息相连
                    products = products.GroupBy(p => p.Name).Select(g =>
                    {
                        var first = g.First();
                        first.Count = g.Sum(p => p.Count);
                        first.Remark = string.Join(";", g.Select(p => p.Remark));
                        return first;
                    }).ToArray();
                }
                // A new collection instance always differs from the old one, so this assignment
                // always raises PropertyChanged.
                ContainProduct = new ObservableCollection<OrderProduct>(products);
            }

        }
        #region PropertyChanged

        /// <summary>
        /// The handlers live in this field so that NonSerialized can keep them out of
        /// serialization; the custom add and remove accessors work directly on it.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers nothing is raised.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region properties

        private LogisticsOrder2 _source;
        public LogisticsOrder2 Source
        {
            // Set only by the constructor.
            get => _source; private set => _source = value;
        }

        private ObservableCollection<OrderProduct> _containProduct;
        public ObservableCollection<OrderProduct> ContainProduct
        {
            get { return _containProduct; }
            set
            {
                // Compares by reference, so replacing the collection notifies but adding items to
                // it does not; item changes are announced by the ObservableCollection itself.
                if (_containProduct != value)
                {
                    _containProduct = value;
                    OnPropertyChanged("ContainProduct");
                }
            }
        }

        private string _billid;
        /// <summary>
        /// 物流单号
        /// </summary>
        public string Billid
        {
            get { return _billid; }
            set
            {
                // As with the other setters, assigning the current value again raises nothing.
                if (_billid != value)
                {
                    _billid = value;
                    OnPropertyChanged("Billid");
                }
            }
        }

        private string _refernumb;
        /// <summary>
        /// 参考号
        /// </summary>
        public string Refernumb
        {
            get { return _refernumb; }
            set
            {
                if (_refernumb != value)
                {
                    _refernumb = value;
                    OnPropertyChanged("Refernumb");
                }
            }
        }

        /// <summary>
        /// Not filled by reset; the Channelid rule below requires it to be non-null.
        /// </summary>
        private Channels _channelid;
        /// <summary>
        /// 转运渠道
        /// </summary>
        public Channels Channelid
        {
            get { return _channelid; }
            set
            {
                if (_channelid != value)
                {
                    _channelid = value;
                    OnPropertyChanged("Channelid");
                }
            }
        }

        private string _reName;
        /// <summary>
        /// 收件人
        /// </summary>
        public string ReName
        {
            get { return _reName; }
            set
            {
                if (_reName != value)
                {
                    _reName = value;
                    OnPropertyChanged("ReName");
                }
            }
        }

        private string _recaddr;
        /// <summary>
        /// 地址
        /// </summary>
        public string Recaddr
        {
            get { return _recaddr; }
            set
            {
                if (_recaddr != value)
                {
                    _recaddr = value;
                    OnPropertyChanged("Recaddr");
                }
            }
        }

        private string _rectel;
        /// <summary>
        /// 联系电话
        /// </summary>
        public string Rectel
        {
            get { return _rectel; }
            set
            {
                if (_rectel != value)
                {
                    _rectel = value;
                    OnPropertyChanged("Rectel");
                }
            }
        }

        /// <summary>
        /// Not filled by reset and not checked by any validation rule.
        /// </summary>
        private string _reccorp;
        /// <summary>
        /// 公司
        /// </summary>
        public string Reccorp
        {
            get { return _reccorp; }
            set
            {
                if (_reccorp != value)
                {
                    _reccorp = value;
                    OnPropertyChanged("Reccorp");
                }
            }
        }

        private string _reProvince;
        /// <summary>
        /// 州
        /// </summary>
        public string ReProvince
        {
            get { return _reProvince; }
            set
            {
                if (_reProvince != value)
                {
                    _reProvince = value;
                    OnPropertyChanged("ReProvince");
                }
            }
        }

        private string _reCity;
        /// <summary>
        /// 城市
        /// </summary>
        public string ReCity
        {
            get { return _reCity; }
            set
            {
                if (_reCity != value)
                {
                    _reCity = value;
                    OnPropertyChanged("ReCity");
                }
            }
        }

        private string _recPost;
        /// <summary>
        /// 邮编
        /// </summary>
        public string RecPost
        {
            get { return _recPost; }
            set
            {
                if (_recPost != value)
                {
                    _recPost = value;
                    OnPropertyChanged("RecPost");
                }
            }
        }

        private string _recEmail;
        /// <summary>
        /// 邮箱
        /// </summary>
        public string RecEmail
        {
            get { return _recEmail; }
            set
            {
                if (_recEmail != value)
                {
                    _recEmail = value;
                    OnPropertyChanged("RecEmail");
                }
            }
        }

        private string _recMobile, _recaddr1, _recaddr2;
        /// <summary>
        /// 收件人手机
        /// </summary>
        public string RecMobile
        {
            get { return _recMobile; }
            set { if (_recMobile != value) { _recMobile = value; OnPropertyChanged("RecMobile"); } }
        }

        /// <summary>
        /// 收件人地址1
        /// </summary>
        public string Recaddr1
        {
            get { return _recaddr1; }
            set { if (_recaddr1 != value) { _recaddr1 = value; OnPropertyChanged("Recaddr1"); } }
        }

        /// <summary>
        /// 收件人地址2
        /// </summary>
        public string Recaddr2
        {
            get { return _recaddr2; }
            set { if (_recaddr2 != value) { _recaddr2 = value; OnPropertyChanged("Recaddr2"); } }
        }

        private Country2 _country;
        public Country2 Country
        {
            get { return _country; }
            set
            {
                if (_country != value)
                {
                    _country = value;
                    OnPropertyChanged("Country");
                }
            }
        }

        private bool _isSubmitted;
        /// <summary>
        /// 是否在线提交
        /// </summary>
        public bool IsSubmitted
        {
            get { return _isSubmitted; }
            set
            {
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    OnPropertyChanged("IsSubmitted");
                }
            }
        }

        /// <summary>
        /// Also announces HasErrorMessage, because that property is computed from this one and
        /// raises nothing of its own.
        /// </summary>
        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        /// <summary>
        /// 是否有Error
        /// </summary>
        public bool HasErrorMessage { get { return !string.IsNullOrWhiteSpace(ErrorMessage); } }

        /// <summary>
        /// Returns the message of the first failing rule for the named column, or an empty string
        /// when the column passes or has no rule.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ReName":
                        if (string.IsNullOrWhiteSpace(ReName)) return Resources.NotNull;
                        // Names longer than 60 characters fail; exactly 60 passes.
                        if (ReName.Length > 60) return Resources.ContactLength;
                        break;
                    case "Country":
                        if (Country == null) return Resources.NotNull;
                        break;
                    case "Channelid":
                        if (Channelid == null) return Resources.NotNull;
                        break;
                    case "Refernumb":
                        // Only null fails; an empty reference number passes.
                        if (Refernumb == null) return Resources.NotNull;
                        break;
                    case "Recaddr":
                        if (string.IsNullOrWhiteSpace(Recaddr)) return Resources.NotNull;
                        // Up to 499 characters pass and 500 fail; Recaddr1 and Recaddr2 have no
                        // rule.
                        if (Recaddr.Length > 499) return Resources.RecipientAddressBeyond;

                        break;
                    default:
                        break;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Runs five column checks and joins the non-blank messages with new lines: a blank ReName
        /// and a missing Country give two lines, both with the NotNull text, and all passing gives
        /// an empty string.
        /// </summary>
        public string Error
        {
            get
            {
                string[] messages = new string[]{
                this["ReName"],
                this["Country"],
                this["Channelid"],
                this["Refernumb"],
                this["Recaddr"]
            };
                return string.Join(Environment.NewLine, messages.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
#endregion
    }
}
