/*
 * Backs a scan-and-submit form for one package's logistics data. The user enters a package id or a
 * tracking number. That value is looked up through OrderBLL, and the WishInvoice found is copied
 * field by field into bindable properties that raise PropertyChanged. The PackageId and
 * TrackingNumber setters fetch the invoice, and the private Invoice setter fills or clears the
 * other fields, so these three setters call into one another. LogisticsEditorSettings, read from a
 * JSON settings file, picks the scan mode and the default logistics service. IDataErrorInfo
 * validation feeds SaveSingle, which copies the tracking number back and reports whether the
 * invoice is ready.
 */
using Newtonsoft.Json;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.Entity;
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Wish.BLL;
using System.Drawing.Printing;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// 添加物流
    /// </summary>
    public class ScanningSubmit : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 订单逻辑类
        /// </summary>
        private readonly OrderBLL _orderBLL;
        /// <summary>
        /// 打印单据
        /// </summary>
        private static PrintDocument fPrintDocument = new PrintDocument();

        /// <summary>
        /// 文件路径
        /// </summary>
        public readonly string filePath = AppUtility.GetSettingFileName("Wish.LogisticsSetting");

        #region Initializes
        /// <summary>
        /// Leaves Setting unassigned, so a caller using this constructor must set Setting before
        /// TrackingNumber is assigned or an invoice is loaded, because both setters read it.
        /// </summary>
        public ScanningSubmit(bool isParyVerify = false)
        {
            _orderBLL = OrderBLL.CreateInstance(AppContext.CurrentShop);
            IsPartVerify = isParyVerify;
        }



        public ScanningSubmit(WishInvoice invoice, bool isPartVerify = false)
        {
            _orderBLL = OrderBLL.CreateInstance(AppContext.CurrentShop);

            //获取记录的状态
            try
            {
                // Settings must be loaded before Invoice is assigned below, since the Invoice
                // setter reads Setting.IsEnableDefaultLogistics and the TrackingNumber setter
                // reads Setting.ScanningOrderType.
                Setting = SerializeHelper.Deserialize<LogisticsEditorSettings>(filePath, SerializeType.Json);
            }
            catch (Exception)
            {
                // Any failure while reading or parsing the file, such as a missing file, falls
                // back to default settings whose printer is the system default printer.
                Setting = new LogisticsEditorSettings { PrinterName = fPrintDocument.PrinterSettings.PrinterName };
            }

            if (invoice != null)
            {
                // Writing the backing field instead of PackageId skips the lookup in the PackageId
                // setter; when the Invoice setter then assigns PackageId the same value, that
                // setter sees no change and does nothing.
                _packageId = invoice.PackageID;
                Invoice = invoice;
                this.DataLoadState = LoadState.Loaded;
            }
            else
            {
                // Without an invoice the form stays in Loading until a PackageId or TrackingNumber
                // lookup succeeds or fails.
                this.DataLoadState = LoadState.Loading;
            }
        }
        #endregion

        #region Binding Properties

        /// <summary>
        /// 通知事件
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Handlers are kept in the explicit backing field so that OnPropertyChanged can invoke
        /// them directly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Raises PropertyChanged for one property name and does nothing when no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IsPartVerify 部分验证

        private bool _isPartVerify;
        /// <summary>
        /// 获取或设置部分验证
        /// </summary>
        public bool IsPartVerify
        {
            get { return _isPartVerify; }
            set
            {
                if (_isPartVerify != value)
                {
                    _isPartVerify = value;
                    OnPropertyChanged("IsPartVerify");
                }
            }
        }
        #endregion

        #region 状态
        private LoadState _dataLoadState;
        /// <summary>
        /// 加载状态
        /// </summary>
        public LoadState DataLoadState
        {
            get { return _dataLoadState; }
            set
            {
                if (_dataLoadState != value)
                {
                    _dataLoadState = value;
                    OnPropertyChanged("DataLoadState");
                }
            }
        }
        #endregion

        #region 错误信息
        private string _errorMessage;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                // Unlike the other setters, this one raises PropertyChanged even when the same
                // text is set again, so a repeated lookup failure still notifies the view.
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }
        #endregion

        #region PackageId 发货包裹

        /// <summary>
        /// 获取或设置包裹Id
        /// </summary>
        private string _packageId;

        public string PackageId
        {
            get { return _packageId; }
            set
            {
                // A leading W is stripped before the comparison, so scanning "W123" stores "123";
                // only an uppercase W at position 0 is removed.
                if (value != null && value.IndexOf("W") == 0)
                {
                    value = value.Substring(1);
                }
                if (_packageId != value)
                {
                    _packageId = value;
                    OnPropertyChanged("PackageId");
                    if (_packageId != null)
                    {
                        // Each change to a non-null id runs a new lookup by package id; the
                        // Invoice setter then reassigns PackageId from the result, which is
                        // normally the same value and so ends the recursion.
                        Invoice = _orderBLL.GetOneWishInvoice(_packageId);

                        // When the lookup returns null after an earlier invoice was loaded, the
                        // Invoice setter clears every copied field, including the id just entered,
                        // before the error state is set.
                        if (Invoice == null)
                        {
                            ErrorMessage = lang.GetPackageErrorMessage;
                            this.DataLoadState = LoadState.Error;
                        }
                        else
                        {
                            this.DataLoadState = LoadState.Loaded;
                        }
                    }
                    else
                    {
                        // Clearing the id also clears the invoice and, through the Invoice setter,
                        // every field filled from it.
                        Invoice = null;
                    }
                }
            }
        }
        #endregion

        #region ShippingType 物流方式
        private string _trackingNumber;
        /// <summary>
        /// 物流单号
        /// </summary>
        public string TrackingNumber
        {
            get { return _trackingNumber; }
            set
            {
                if (_trackingNumber != value)
                {
                    // The comparison above uses the untrimmed value, so setting " AB1 " while
                    // "AB1" is stored still passes it, stores "AB1" again and raises the event.
                    _trackingNumber = value == null ? null : value.Trim();
                    OnPropertyChanged("TrackingNumber");
                    // A lookup by tracking number runs when the number is non-blank and the scan
                    // mode is not ManuallyEnter, or when the scan mode is not packAndWeigth and no
                    // package id is set; the second case can run with a blank number.
                    if ((!string.IsNullOrWhiteSpace(_trackingNumber) && Setting.ScanningOrderType != ScanningOrder.ManuallyEnter) || (Setting.ScanningOrderType != ScanningOrder.packAndWeigth && string.IsNullOrWhiteSpace(PackageId)))
                    {
                        // Looks up only when no invoice is loaded; while the Invoice setter copies
                        // TrackingNumber, _invoice is already assigned, so no second lookup
                        // happens.
                        if (Invoice == null)
                        {
                            Invoice = _orderBLL.GetOneWishInvoiceByTracking(_trackingNumber);
                            if (Invoice == null)
                            {
                                ErrorMessage = lang.GetPackageErrorMessage;
                                this.DataLoadState = LoadState.Error;
                            }
                            else
                            {
                                this.DataLoadState = LoadState.Loaded;
                            }
                        }
                    }
                }
            }
        }

        private string _shippingType;

        public string ShippingType
        {
            get { return _shippingType; }
            set
            {
                if (_shippingType != value)
                {
                    _shippingType = value;
                    OnPropertyChanged("ShippingType");
                }
            }
        }
        #endregion

        #region ShippingRemark 物流备注

        private string _shippingRemark;
        /// <summary>
        /// 物流备注
        /// </summary>
        public string ShippingRemark
        {
            get { return _shippingRemark; }
            set
            {
                if (_shippingRemark != value)
                {
                    _shippingRemark = value;
                    OnPropertyChanged("ShippingRemark");
                }
            }
        }


        #endregion

        #region Weight 毛重

        /// <summary>
        /// 获取或设置毛重
        /// </summary>
        private double? _grossWeight;

        public double? GrossWeight
        {
            get { return _grossWeight; }
            set
            {
                if (_grossWeight != value)
                {
                    _grossWeight = value;
                    OnPropertyChanged("GrossWeight");
                }
            }
        }
        #endregion

        private double? _freight;
        /// <summary>
        /// 运费
        /// </summary>
        public double? Freight
        {
            get { return _freight; }
            set
            {
                if (_freight != value)
                {
                    _freight = value;
                    OnPropertyChanged("Freight");
                }
            }
        }

        #region LocalRemark 备注

        private string _localRemark;
        /// <summary>
        /// 本地备注
        /// </summary>
        public string LocalRemark
        {
            get { return _localRemark; }
            set
            {
                if (_localRemark != value)
                {
                    _localRemark = value;
                    OnPropertyChanged("LocalRemark");
                }
            }
        }
        /// <summary>
        /// 设置本地备注
        /// </summary>
        /// <param name="localRemark"></param>
        /// <param name="isCoverLocalRemark"></param>
        public void SetLocalRemark(string localRemark, bool isCoverLocalRemark)
        {
            // When the flag is false, the current remark is kept and the argument is ignored.
            if (isCoverLocalRemark)
            {
                LocalRemark = localRemark;
            }
        }
        #endregion

        #region Shipping 运费
        private double _shipping;
        /// <summary>
        /// 运费
        /// </summary>
        public double Shipping
        {
            get { return _shipping; }
            set
            {
                if (_shipping != value)
                {
                    _shipping = value;
                    OnPropertyChanged("Shipping");
                }
            }
        }
        #endregion

        private WishInvoice _invoice;
        /// <summary>
        /// 包裹对象
        /// </summary>
        public WishInvoice Invoice
        {
            get { return _invoice; }
            private set
            {
                // Assigning the same invoice again is a no-op, so values the user has edited are
                // not overwritten.
                if (_invoice != value)
                {
                    // The backing field is set before the cascade below so that the nested
                    // PackageId and TrackingNumber setters see a loaded invoice and skip their own
                    // lookups.
                    _invoice = value;
                    if (_invoice != null)
                    {
                        PackageId = Invoice.PackageID;
                        TrackingNumber = Invoice.TrackingNumber;
                        // With IsEnableDefaultLogistics set, the configured LogisticsService takes
                        // the place of the invoice's own provider.
                        if (Setting.IsEnableDefaultLogistics)
                        {
                            ShippingType = Setting.LogisticsService;
                        }
                        else
                        {
                            ShippingType = Invoice.ShippingProvider;
                        }
                        ShippingRemark = Invoice.ShipNote;
                        GrossWeight = Invoice.Weight;
                        LocalRemark = Invoice.LocalRemark;
                        PostAccountId = Invoice.PostAccountId;
                        PostAccountName = Invoice.PostAccountName;
                        PostAccountAddress = Invoice.PostAccountAddress;
                        ReturnPostOffice = Invoice.ReturnPostOffice;
                        // A missing shipping amount becomes 0.
                        Shipping = Invoice.Shipping.HasValue ? Invoice.Shipping.Value : default(double);
                    }
                    else
                    {
                        // Clears the copied fields; Shipping and Freight are not reset here and
                        // keep their last values.
                        PackageId = null;
                        TrackingNumber = null;
                        ShippingType = null;
                        ShippingRemark = null;
                        GrossWeight = null;
                        LocalRemark = null;
                        PostAccountId = null;
                        PostAccountName = null;
                        PostAccountAddress = null;
                        ReturnPostOffice = null;
                    }
                    // Raised last, after all dependent properties have been updated.
                    OnPropertyChanged("Invoice");
                }
            }
        }

        /// <summary>
        /// 设置
        /// </summary>
        public LogisticsEditorSettings Setting { get; set; }


        /// <summary>
        /// 等待
        /// </summary>
        private bool _isWaiting;

        /// <summary>
        /// 等待
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        /// <summary>
        /// 等待信息
        /// </summary>
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// 发货单号
        /// </summary>
        private string _postAccountId;

        /// <summary>
        /// 发货单号
        /// </summary>
        public string PostAccountId
        {
            get { return _postAccountId; }
            set
            {
                if (_postAccountId != value)
                {
                    _postAccountId = value;
                    OnPropertyChanged("PostAccountId");
                }
            }
        }

        /// <summary>
        /// 发货人名
        /// </summary>
        private string _postAccountName;

        /// <summary>
        /// 发货人名
        /// </summary>
        public string PostAccountName
        {
            get { return _postAccountName; }
            set
            {
                if (_postAccountName != value)
                {
                    _postAccountName = value;
                    OnPropertyChanged("PostAccountName");
                }
            }
        }

        /// <summary>
        /// 发货地址
        /// </summary>
        private string _postAccountAddress;

        /// <summary>
        /// 发货地址
        /// </summary>
        public string PostAccountAddress
        {
            get { return _postAccountAddress; }
            set
            {
                if (_postAccountAddress != value)
                {
                    _postAccountAddress = value;
                    OnPropertyChanged("PostAccountAddress");
                }
            }
        }

        /// <summary>
        /// 退件邮局
        /// </summary>
        private string _returnPostOffice;

        /// <summary>
        /// 退件邮局
        /// </summary>
        public string ReturnPostOffice
        {
            get { return _returnPostOffice; }
            set
            {
                if (_returnPostOffice != value)
                {
                    _returnPostOffice = value;
                    OnPropertyChanged("ReturnPostOffice");
                }
            }
        }

        #region 验证

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Error
        {
            get
            {
                // Runs the indexer for the three validated properties only; no other property is
                // checked here.
                string[] validationProperties =
                {
                    this["PackageId"],
                    this["TrackingNumber"],
                    this["Invoice"]
                };
                // Non-blank messages are joined with newlines; an empty result means everything
                // passed, which SaveSingle relies on.
                return String.Join(Environment.NewLine, validationProperties.Where(s => !String.IsNullOrWhiteSpace(s)));
            }
        }

        /// <summary>
        /// 索引器（属性验证）
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {

                switch (columnName)
                {
                    case "PackageId":
                        // A blank package id is accepted when a tracking number is present, so
                        // either key is enough.
                        if (string.IsNullOrWhiteSpace(PackageId))
                        {
                            if (string.IsNullOrWhiteSpace(TrackingNumber))
                            {
                                return lang.PleaseInputPackageID;
                            }
                        }
                        else if (!OrderBLL.VerifyForPackageCode(PackageId))
                        {
                            // A non-blank id must also pass OrderBLL.VerifyForPackageCode.
                            return lang.InputPackageIDError;
                        }
                        break;
                    case "TrackingNumber":
                        if (string.IsNullOrWhiteSpace(TrackingNumber) && string.IsNullOrWhiteSpace(PackageId))
                        {
                            return "请输入物流号!";
                        }
                        break;
                    case "Invoice":
                        // This check keeps SaveSingle from reaching Invoice while it is null.
                        if (Invoice == null)
                        {
                            return lang.ErrorMessageForDataEmptyValue;
                        }
                        break;
                }
                // Passing properties and unknown column names return an empty string, which
                // IDataErrorInfo treats as no error.
                return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// 保存录入结果
        /// </summary>
        /// <returns></returns>
        public bool SaveSingle()
        {
            // Reading Error runs every validation; an empty result also guarantees that Invoice is
            // non-null below.
            var message = Error;

            if (string.IsNullOrWhiteSpace(message))
            {
                // The edited tracking number is written into the invoice object before the state
                // check, even when the method then returns false.
                Invoice.TrackingNumber = this.TrackingNumber;

                // Ready when logistics are complete (All) or partly entered (PartInput) with a
                // non-blank ShippingProvider on the invoice itself, not the ShippingType property;
                // any other state shows a prompt and returns false.
                if (Invoice.LogisticsState == LogisticsState.All ||
                    (Invoice.LogisticsState == LogisticsState.PartInput && !string.IsNullOrWhiteSpace(Invoice.ShippingProvider)))
                {
                    return true;
                }
                MessageBoxHelper.ShowMessage("请填写物流信息");
                return false;
            }
            MessageBoxHelper.ShowMessage(message);
            return false;

        }
    }
}
