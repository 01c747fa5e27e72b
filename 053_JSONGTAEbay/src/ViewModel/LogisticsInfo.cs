/*
 * Holds the logistics entry for one package: the package id, the carrier the buyer chose, scanned
 * tracking numbers and post-account details. Setting PackageId starts a background lookup through
 * ThreadProxy with the order BLL's PackageIdQuery. GetValueCallback then fills Data and moves
 * DataLoadState to Loaded or Error. Scanned codes go through AddTrackingNumber into
 * TrackingNumberCollection, and the first one becomes TrackingNumber when none is set.
 * SaveLogistics validates through the IDataErrorInfo members, asks the user to confirm when the
 * chosen carrier differs from the package's shipping type, then copies the tracking number and
 * carrier into Data and calls UpdatePackage.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ebay.ViewModel
{
    public class LogisticsInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// A null OrderBLL is rejected here because lookups, validation and saving all call it. The
        /// collection must exist before its CollectionChanged handler is attached, and that handler
        /// is what fills TrackingNumber from the first scanned code.
        /// </summary>
        public LogisticsInfo(OrderBLL orderBll, bool isPartVerify = false) {
            if (orderBll == null)
                throw new ArgumentNullException("OrderBLL");
            _orderBLL = orderBll;
            _shippingBLL = ShippingBLL.Instance;
            IsPartVerify = isPartVerify;
            TrackingNumberCollection = new ObservableCollection<string>();
            TrackingNumberCollection.CollectionChanged += TrackingNumberCollection_CollectionChanged;
        }

        /// <summary>
        /// Writes the backing fields directly, so no PackageId lookup starts and the
        /// BuyerSelectLogistics setter never runs. Shipping therefore stays null, and Data is taken
        /// as already loaded.
        /// </summary>
        public LogisticsInfo(OrderBLL orderBll, EbayPackage package) :this(orderBll,false) {
            if (package == null)
                throw new ArgumentNullException("package");
            _packageId = package.PackageId;
            _buyerSelectLogistics = package.ShippingCarrierUsed;
            _trackingNumber = package.TrackingNumber;
            Data = package;
           DataLoadState = LoadState.Loaded;
        }

        private OrderBLL _orderBLL;
        private ShippingBLL _shippingBLL;

        private bool _isPartVerify;

        public bool IsPartVerify {
            get { return _isPartVerify; }
            set {
                if (_isPartVerify != value) {
                    _isPartVerify = value;
                    OnPropertyChanged("IsPartVerify");
                }
            }
        }

        private string _packageId;

        /// <summary>
        /// The id for which the latest lookup was started. GetValueCallback compares it with
        /// PackageId to decide whether a result still applies.
        /// </summary>
        private string _currentPackageId;

        public string PackageId {
            get { return _packageId; }
            set {
                if (_packageId != value) {
                    _packageId = value;
                    OnPackageIdChanged();
                }
            }
        }

        /// <summary>
        /// A lookup starts only when there is no Data or Data belongs to another id, so re-setting
        /// the id of the loaded package costs no query. The PackageId change notification is raised
        /// in every case.
        /// </summary>
        public void OnPackageIdChanged()
        {
            if ( Data == null ||  Data.PackageId != PackageId )
            {
                _currentPackageId = PackageId;
                DataLoadState = LoadState.Loading;
                ThreadProxy.Execute<string, EbayPackage>(_orderBLL.PackageIdQuery, _currentPackageId, GetValueCallback);
            }
            OnPropertyChanged("PackageId");
        }


        private string _buyerSelectLogistics;

        /// <summary>
        /// Runs when the background PackageIdQuery finishes. An error result clears Data and sets
        /// the Error state whatever id is current.
        /// </summary>
        private void GetValueCallback(ThreadProxyCallbackResult result)
        {
            if ( result.HasError )
            {
                Data = null ;
                ErrerMessage = result.Error.Message;
                DataLoadState = LoadState.Error;
                return;
            }

            // A successful result is applied only while PackageId still equals the id recorded at
            // the last lookup. If an older lookup finishes after the id changed again, its package
            // id does not match PackageId, so the Error state is shown until the newer result
            // arrives and sets Loaded. A mismatched package keeps the previous Data; a null
            // package clears it.
            if ( _currentPackageId == PackageId )
            {
                EbayPackage oldPackage = result.Result as EbayPackage;
                if (oldPackage == null || oldPackage.PackageId !=PackageId)
                {
                    if (oldPackage == null)
                    {
                        Data = null;
                    }
                    ErrerMessage = Lang.GetPackageErrorMessage;
                    DataLoadState = LoadState.Error;

                }
                else
                {
                    Data = oldPackage;
                    DataLoadState = LoadState.Loaded;
                }
            }

        }

        public string BuyerSelectLogistics {
            get { return _buyerSelectLogistics; }
            // When the value changes, Shipping is looked up in the shared ShippingBLL list by
            // ShippingServiceName and becomes null if nothing matches. Assigning the same value
            // again clears Shipping. Both notifications are raised on every assignment.
            set {
                if (_buyerSelectLogistics != value) {
                    _buyerSelectLogistics = value;
                    this.Shipping = _shippingBLL.ShippingDatas.FirstOrDefault(item => item.ShippingServiceName == value);
                }
                else
                {
                    this.Shipping = null;
                }
                OnPropertyChanged("BuyerSelectLogistics");
                OnPropertyChanged("Shipping");
            }
        }

        private EbayShippingDetails _shipping;

        public EbayShippingDetails Shipping {
            get { return _shipping; }
            private set
            {
                if ( _shipping != value)
                {
                    _shipping = value;
                    OnPropertyChanged("Shipping");
                }
            }
        }

        private string _memo;

        public string Memo {
            get { return _memo; }
            set {
                if (_memo != value) {
                    _memo = value;
                    OnPropertyChanged("Memo");
                }
            }
        }

        private double? _weight;

        public double? Weight {
            get { return _weight; }
            set {
                if (_weight != value) {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }

        private double? _freight;

        public double? Freight {
            get { return _freight; }
            set {
                if (_freight != value) {
                    _freight = value;
                    OnPropertyChanged("Freight");
                }
            }
        }

        private string _postAccountId;

        public string PostAccountId {
            get { return _postAccountId; }
            set {
                if (_postAccountId != value) {
                    _postAccountId = value;
                    OnPropertyChanged("PostAccountId");
                }
            }
        }

        private string _postAccountName;

        public string PostAccountName {
            get { return _postAccountName; }
            set {
                if (_postAccountName != value) {
                    _postAccountName = value;
                    OnPropertyChanged("PostAccountName");
                }
            }
        }

        private string _postAccountAddress;

        public string PostAccountAddress {
            get { return _postAccountAddress; }
            set {
                if (_postAccountAddress != value) {
                    _postAccountAddress = value;
                    OnPropertyChanged("PostAccountAddress");
                }
            }
        }

        private string _returnPostOffice;

        public string ReturnPostOffice {
            get { return _returnPostOffice; }
            set {
                if (_returnPostOffice != value) {
                    _returnPostOffice = value;
                    OnPropertyChanged("ReturnPostOffice");
                }
            }
        }

        /// <summary>
        /// Codes are normalized before use, so " ab12 " is stored as "AB12". Null or blank input
        /// adds nothing. A code already in the collection after normalization shows a message and
        /// is not added again.
        /// </summary>
        public void AddTrackingNumber(string val)
        {
            val = ProcessCode(val);
            if (val != "")
            {
                if (TrackingNumberCollection.Contains(val))
                {
                    MessageBoxHelper.ShowMessage(Lang.ScannedPackageCodeMessage);
                    return;
                }
                TrackingNumberCollection.Add(val);
            }
        }

        public ObservableCollection<string> TrackingNumberCollection {
            get;
            private set;
        }

        /// <summary>
        /// Null becomes an empty string, so callers can compare against "" without a null check.
        /// </summary>
        public static string ProcessCode(string value)
        {
            if (value != null)
            {
                return value.Trim().ToUpper();
            }
            return "";
        }

        private EbayPackage _data;

        public EbayPackage Data {
            get { return _data; }
            set {
                if (_data != value) {
                    _data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// Fills TrackingNumber from the first collected code only while it is blank, so later
        /// scans never replace a number already chosen. If the collection is empty when this runs,
        /// FirstOrDefault sets it to null.
        /// </summary>
        void TrackingNumberCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("IsMultiTrackingNumber");
            if (string.IsNullOrWhiteSpace(TrackingNumber))
            {
                TrackingNumber = TrackingNumberCollection.FirstOrDefault();
                
            }
        }

        private string _trackingNumber;

        public string TrackingNumber {
            get { return _trackingNumber; }
            set {
                if (_trackingNumber != value) {
                    _trackingNumber = value;
                    OnPropertyChanged("TrackingNumber");
                }
            }
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        private bool _autoClear = true;

        public bool AutoClear {
            get { return _autoClear; }
            set {
                if (_autoClear != value) {
                    _autoClear = value;
                    OnPropertyChanged("AutoClear");
                }
            }

        }


        private string _errerMessage;

        public string ErrerMessage {
            get { return _errerMessage; }
            set {
                if (_errerMessage != value) {
                    _errerMessage = value;
                    OnPropertyChanged("ErrerMessage");
                }
            }
        }

        private LoadState _dataLoadState;

        public LoadState DataLoadState {
            get { return _dataLoadState; }
            set {
                if (_dataLoadState != value) {
                    _dataLoadState = value;
                    OnPropertyChanged("DataLoadState");
                }
            }
        }

        /// <summary>
        /// Returns true only when Data exists, validation passes, and either the carriers agree or
        /// the user confirms. Validation goes through Error, which runs PackageIdQuery
        /// synchronously on the calling thread.
        /// </summary>
        public bool SaveLogistics()
        {
            if (Data != null)
            {
                string result = this.Error;

                if (string.IsNullOrWhiteSpace(result))
                {
                    //如果实际物流与买家选择物流不一致，提示
                    if (BuyerSelectLogistics != Data.ShippingType)
                    {
                        if (MessageBoxHelper.ConfirmYesNo(Lang.LogisticsIsNotConsistentConfirm))
                        {
                            
                            Data.TrackingNumber = TrackingNumber;
                            Data.ShippingCarrierUsed = BuyerSelectLogistics;
                            _orderBLL.UpdatePackage(Data.OwnerInvoice, Data);
                            return true;
                        }
                        else
                        {
                            
                            return false;
                        }
                    }
                    else
                    {
                        Data.TrackingNumber = TrackingNumber;
                        Data.ShippingCarrierUsed = BuyerSelectLogistics;
                        _orderBLL.UpdatePackage(Data.OwnerInvoice, Data);
                        return true;
                    }
                }
                else
                {
                    
                    MessageBoxHelper.ShowMessage(result);
                    return false;
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.PackageEmpty);
                return false;

            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region IDataErrorInfo Members

        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Joins the non-blank messages for PackageId and TrackingNumber with new lines, so an
        /// empty string means both are valid. The "Data" rule is not part of this check.
        /// </summary>
        public string Error {
            get {
                var messages = new System.Collections.Generic.List<string>();
                messages.Add(this["PackageId"]);
                messages.Add(this["TrackingNumber"]);
                return string.Join(Environment.NewLine, messages.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// PackageId must be non-blank and must resolve through PackageIdQuery, which runs a
        /// synchronous query each time this is read. TrackingNumber may be blank; otherwise it must
        /// be ASCII letters and digits only, so "AB123" passes and "AB-123" fails. Any other column
        /// name returns an empty string.
        /// </summary>
        public string this[string columnName] {
            get {
                if (columnName == "PackageId") {
                    if (string.IsNullOrWhiteSpace(PackageId))
                        return Lang.ErrorMessageForPackageCodeEmptyValue;
                    if (_orderBLL.PackageIdQuery(PackageId) == null)
                        return Lang.ErrorMessageForPackageCodeInvalidValue;
                }
                if (columnName == "TrackingNumber") {
                    if (string.IsNullOrWhiteSpace(TrackingNumber))
                        return string.Empty;
                    var isMatch = Regex.IsMatch(TrackingNumber, "^[A-Za-z0-9]+$");
                    if (!isMatch)
                        return Lang.InvalidTrackingNumberMessage;
                }
                if (columnName == "Data") {
                    if (Data == null)
                        return Lang.ErrorMessageForDataEmptyValue;
                }
                return string.Empty;
            }
        }
        #endregion

    }
}
