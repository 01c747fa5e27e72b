/*
 * Wraps one LogisticsOrder2 as an editable, bindable carrier order. The constructor stores the
 * source order, and Reset copies its number, receiver fields, old tracking number and products
 * into properties. Reset also picks the default package style and battery flag from the shared
 * static option arrays. Each setter raises PropertyChanged only when the stored value actually
 * changes. IDataErrorInfo validation checks just the consignee name and the country code, and
 * Error joins whichever of those fail. MyTypes is the name/value pair used for channels and for
 * both option lists.
 */
namespace JSON.GTA.Logistics.EVLENOR
{
    using JSON.GTA.Entity;
    using JSON.GTA.Logistics.EVLENOR.Service;
    using JSON.GTA.Logistics.EVLENOR.Properties;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// The view model creates one instance per source order, then assigns Contryid and
    /// Base_channelInfoID itself, because Reset does not fill them.
    /// </summary>
    public class EVLENOROrder : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="order"></param>
        public EVLENOROrder(LogisticsOrder2 order)
        {
            // A null order is rejected here; otherwise Reset would fail while dereferencing
            // Source.
            if (order == null)
                throw new ArgumentNullException("data");
            Source = order;
            Reset();
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Receiver and OldLogistics must be non-null or Reset throws. Contryid,
            // Base_channelInfoID and CompanyName are not touched here, so a later Reset keeps
            // their current values.
            CsRefNo = Source.Number;
            ConsigneeName = Source.Receiver.Name;
            Address1 = Source.Receiver.Street1;
            Address2 = Source.Receiver.Street2;
            State = Source.Receiver.Province;
            City = Source.Receiver.City;
            ZipCode = Source.Receiver.Postcode;
            ConsigneeEmail = Source.Receiver.Email;
            Contact1 = Source.Receiver.Mobile;
            Contact2 = Source.Receiver.Tel;
            // Takes the instance from PackageStyles itself rather than a new object, so a bound
            // list built from the same array holds this exact entry.
            PackageStyle = PackageStyles.FirstOrDefault(s => s.Value == "1");
            BatteryFlag = BatteryFlags.FirstOrDefault(s => s.Value == "0");
            // The previous carrier's tracking number is carried over and is sent again as
            // TrackingNo on submit.
            TrackingNo = Source.OldLogistics.TrackingNumber;
            // When Source.Products is null or empty, ContainProduct keeps its current value, which
            // on the first load is null.
            if (Source.Products != null && Source.Products.Count() > 0)
                ContainProduct = new ObservableCollection<OrderProduct>(Source.Products.Select(p => new OrderProduct(p)).ToArray());
        }

        /// <summary>
        /// The attribute is applied to the delegate field, which is why the event uses explicit
        /// add/remove accessors instead of a field-like event.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Nothing is raised when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        ObservableCollection<OrderProduct> _containProduct;
        public ObservableCollection<OrderProduct> ContainProduct
        {
            get { return _containProduct; }
            set
            {
                // This is a reference comparison, so assigning the same collection instance again
                // raises no notification.
                if (_containProduct != value)
                {
                    _containProduct = value;
                    OnPropertyChanged("ContainProduct");
                }
            }
        }

        /// <summary>
        /// 原始订单
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }

        /// <summary>
        /// The chosen carrier channel. Its Value is sent as the channel ID on submit, and its Name
        /// is stored in the resulting LogisticsResult2.
        /// </summary>
        MyTypes base_channelInfoID;
        /// <summary>
        /// 物流渠道
        /// </summary>
        public MyTypes Base_channelInfoID
        {
            get { return base_channelInfoID; }
            set
            {
                // MyTypes does not override equality, so this compares references.
                if (base_channelInfoID != value)
                {
                    base_channelInfoID = value;
                    OnPropertyChanged("Base_channelInfoID");
                }
            }
        }

        /// <summary>
        /// Starts as Source.Number and is sent to the service as CsRefNo.
        /// </summary>
        string csRefNo;
        /// <summary>
        /// 运单号
        /// </summary>
        public string CsRefNo
        {
            get { return csRefNo; }
            set
            {
                if (csRefNo != value)
                {
                    csRefNo = value;
                    OnPropertyChanged("CsRefNo");
                }
            }
        }

        string consigneeName;

        public string ConsigneeName
        {
            get { return consigneeName; }
            set
            {
                if (consigneeName != value)
                {
                    consigneeName = value;
                    OnPropertyChanged("ConsigneeName");
                }
            }
        }

        /// <summary>
        /// The destination country. A Country whose Code is blank counts as unmatched, and its Code
        /// is sent as CountryID.
        /// </summary>
        Country contryid;
        /// <summary>
        /// 目的国家
        /// </summary>
        public Country Contryid
        {
            get { return contryid; }
            set
            {
                if (contryid != value)
                {
                    contryid = value;
                    OnPropertyChanged("Contryid");
                }
            }
        }

        string address1;
        /// <summary>
        /// 收件人地址第一行
        /// </summary>
        public string Address1
        {
            get { return address1; }
            set
            {
                if (address1 != value)
                {
                    address1 = value;
                    OnPropertyChanged("Address1");
                }
            }
        }

        string address2;
        /// <summary>
        /// 收件人地址第二行
        /// </summary>
        public string Address2
        {
            get { return address2; }
            set
            {
                if (address2 != value)
                {
                    address2 = value;
                    OnPropertyChanged("Address2");
                }
            }
        }

        string state;

        public string State
        {
            get { return state; }
            set
            {
                if (state != value)
                {
                    state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        string city;

        public string City
        {
            get { return city; }
            set
            {
                if (city != value)
                {
                    city = value;
                    OnPropertyChanged("City");
                }
            }
        }

        string zipCode;

        public string ZipCode
        {
            get { return zipCode; }
            set
            {
                if (zipCode != value)
                {
                    zipCode = value;
                    OnPropertyChanged("ZipCode");
                }
            }
        }

        string consigneeEmail;
        /// <summary>
        /// 收件人电子邮箱
        /// </summary>
        public string ConsigneeEmail
        {
            get { return consigneeEmail; }
            set
            {
                if (consigneeEmail != value)
                {
                    consigneeEmail = value;
                    OnPropertyChanged("ConsigneeEmail");
                }
            }
        }

        /// <summary>
        /// Filled from the receiver's mobile number. It is joined with Contact2 by "/" into one
        /// contact field on submit.
        /// </summary>
        string contact1;

        public string Contact1
        {
            get { return contact1; }
            set
            {
                if (contact1 != value)
                {
                    contact1 = value;
                    OnPropertyChanged("Contact1");
                }
            }
        }

        /// <summary>
        /// Filled from the receiver's telephone number.
        /// </summary>
        string contact2;

        public string Contact2
        {
            get { return contact2; }
            set
            {
                if (contact2 != value)
                {
                    contact2 = value;
                    OnPropertyChanged("Contact2");
                }
            }
        }

        /// <summary>
        /// Reset never sets this, so it stays null unless it is edited.
        /// </summary>
        string companyName;

        public string CompanyName
        {
            get { return companyName; }
            set
            {
                if (companyName != value)
                {
                    companyName = value;
                    OnPropertyChanged("CompanyName");
                }
            }
        }

        MyTypes packageStyle;
        /// <summary>
        /// 包裹类型
        /// </summary>
        public MyTypes PackageStyle
        {
            get { return packageStyle; }
            set
            {
                if (packageStyle != value)
                {
                    packageStyle = value;
                    OnPropertyChanged("PackageStyle");
                }
            }
        }

        MyTypes batteryFlag;
        /// <summary>
        /// 是否含锂电池
        /// </summary>
        public MyTypes BatteryFlag
        {
            get { return batteryFlag; }
            set
            {
                if (batteryFlag != value)
                {
                    batteryFlag = value;
                    OnPropertyChanged("BatteryFlag");
                }
            }
        }

        string trackingNo;
        /// <summary>
        /// 跟踪码
        /// </summary>
        public string TrackingNo
        {
            get { return trackingNo; }
            set
            {
                if (trackingNo != value)
                {
                    trackingNo = value;
                    OnPropertyChanged("TrackingNo");
                }
            }
        }

        /// <summary>
        /// Once this is true, the view model's submit returns true for this order without calling
        /// the service again.
        /// </summary>
        bool _isSubmitted;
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
        /// Set by the view model when submission fails or the service reports FAIL.
        /// </summary>
        string _errorMessage;
        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                    // HasErrorMessage is computed from ErrorMessage, so it needs its own
                    // notification whenever ErrorMessage changes.
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        /// <summary>
        /// Whitespace-only messages count as no error.
        /// </summary>
        public bool HasErrorMessage
        {
            get { return !String.IsNullOrWhiteSpace(ErrorMessage); }
        }

        /// <summary>
        /// 有错误，可以将错误消息返回
        /// </summary>
        public string Error
        {
            get
            {
                // Runs both column checks through the indexer. An empty result means the order
                // passes validation. For example, a blank name and a blank country code give two
                // NotNull messages, one per line.
                string[] errors = { this["ConsigneeName"], this["Contryid"] };
                return String.Join(Environment.NewLine, errors.Where(e => !String.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// 对象列错误查询
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                // Only these two columns are validated; every other column name returns an empty
                // string.
                switch (columnName)
                {
                    case "ConsigneeName":
                        if (String.IsNullOrWhiteSpace(this.ConsigneeName))
                            return Resources.NotNull;
                        break;
                    case "Contryid":
                        // A placeholder country built without a Code fails here until it is
                        // matched to a real country.
                        if (String.IsNullOrWhiteSpace(this.Contryid.Code))
                            return Resources.NotNull;
                        break;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// 包裹类型
        /// </summary>
        public readonly static MyTypes[] PackageStyles = new MyTypes[] {
            new MyTypes(){ Name="包裹", Value="1"},
            new MyTypes(){ Name="文件", Value="2"}
        };
        /// <summary>
        /// 是否含锂电池
        /// </summary>
        public readonly static MyTypes[] BatteryFlags = new MyTypes[] {
            new MyTypes(){ Name="否", Value="0"},
            new MyTypes(){ Name="是", Value="1"}
        };
    }

    /// <summary>
    /// Holds a display Name and the Value that is sent to the service.
    /// </summary>
    public class MyTypes
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
