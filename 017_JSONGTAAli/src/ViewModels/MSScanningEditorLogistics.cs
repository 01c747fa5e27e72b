/*
 * Backs a package-scanning form where a package code or tracking number is entered, the matching
 * order packet is loaded, and shipping details are edited and saved through MSOrderBLL. Setting
 * PackageCode queues a lookup on one shared background thread; GetValueCallback checks that the
 * reply still matches the current code and passes it to GetProductData, which fills only the
 * fields still empty. The Logistics and LogisticsID setters keep each other in step and rewrite
 * Memo with the chosen service's remark. The IDataErrorInfo indexer checks each field, and
 * SaveSingle saves only when every check passes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using System.Text.RegularExpressions;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.Drawing.Printing;
using INotifyPropertyChanged = System.ComponentModel.INotifyPropertyChanged;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;
using IDataErrorInfo = System.ComponentModel.IDataErrorInfo;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;
using LogisticsCarrierModel = JSON.GTA.Entity.AliWarehouse.LogisticsCarrierModel;

namespace JSON.GTA.Ali.ViewModels {
  /// <summary>
  /// Raises PropertyChanged for nearly every setter so a bound view stays current; several setters
  /// raise extra names because other values depend on them.
  /// </summary>
  public class MSScanningEditorLogistics : INotifyPropertyChanged, IDataErrorInfo {
    private MSOrderBLL _msOrderBLL;
    private LogisticsBLL _logisticsBLL;
    public LogisticsEditorSettings Setting { get; set; }
    /// <summary>
    /// Path of the XML file that the constructor reads editor settings from.
    /// </summary>
    public readonly string filePath = AppUtility.GetSettingFileName("Ali.LogisticsSetting");
    public ReportTemplatesBLL reportTemplatesBLL;
    /// <summary>
    /// Shared by all instances; read only to get the default printer name when the settings file
    /// cannot be loaded.
    /// </summary>
    private static PrintDocument fPrintDocument = new PrintDocument();

    public MSScanningEditorLogistics() {
    }

    /// <summary>
    /// Sets up services, the tracking-number list and the carrier list, then loads saved settings.
    /// Any failure to deserialize, including a missing file, falls back to new settings that hold
    /// only the default printer name.
    /// </summary>
    public MSScanningEditorLogistics(MSOrderBLL _msOrderBLL, bool isPartVerify = false) {
      if (_msOrderBLL == null)
        throw new ArgumentNullException("MSOrderBLL");
      this.HasLocalRemark = false;
      this._msOrderBLL = _msOrderBLL;
      this._logisticsBLL = LogisticsBLL.EnsureInstance();
      this.IsPartVerify = isPartVerify;
      this.TrackingNumberCollection = new ObservableCollection<string>();
      // Subscribed before any number is added, so the first added number can fill an empty
      // TrackingNumber.
      this.TrackingNumberCollection.CollectionChanged += TrackingNumberCollection_CollectionChanged;
      this.LogisticsCarriers = _logisticsBLL.GetLogisticsCarriers();
      try {
        this.Setting = SerializeHelper.Deserialize<LogisticsEditorSettings>(filePath, SerializeType.XML);
      } catch (Exception) {
        this.Setting = new LogisticsEditorSettings() {
          PrinterName = fPrintDocument.PrinterSettings.PrinterName
        };
      }
    }

    /// <summary>
    /// Builds an editor that already holds a packet, so no background lookup is needed and the
    /// state ends as Loaded.
    /// </summary>
    public MSScanningEditorLogistics(OrderPacketInfo packetInfo, MSOrderBLL msOrderBLL, bool isPartVerify = false)
        : this(msOrderBLL, isPartVerify) {
      if (packetInfo == null)
        throw new ArgumentNullException("packetInfo");
      // Assigned to the field rather than PackageCode, so OnPackageCodeChanged does not run and no
      // fetch is queued.
      this._packageCode = packetInfo.PackageCode;
      this.Data = packetInfo;
      this.BuyerLogistics = this.GetBuyerLogistics(this.Data);
      this.TrackingNumber = this.Data.TrackingNumber;
      this.Weight = this.Data.Weight;
      this.Freight = this.Data.Freight;

      this.PostAccountId = this.Data.PostAccountId;
      this.PostAccountName = this.Data.PostAccountName;
      this.PostAccountAddress = this.Data.PostAccountAddress;
      this.ReturnPostOffice = this.Data.ReturnPostOffice;

      // Chooses the logistics service in order: the packet's own SeqId, then its ServiceName plus
      // DisplayName, then ServiceName alone; then the buyer's first distinct service by the same
      // two matches; otherwise the default service.
      if (this.Data.Logistics != null) {
        if (this.Data.Logistics.SeqId > 0) {
          this.LogisticsID = this.Data.Logistics.SeqId;
        } else {
          this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((tmp) => {
            return tmp.ServiceName == this.Data.Logistics.ServiceName && tmp.DisplayName == this.Data.Logistics.DisplayName;
          });
        }
        // Also runs after a SeqId lookup that found nothing, so a stale SeqId still gets a match
        // by service name.
        if (this.Logistics == null) {
          this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((tmp) => {
            return tmp.ServiceName == this.Data.Logistics.ServiceName;
          });
        }
      } else if (this.BuyerLogistics != null && this.BuyerLogistics.Length != 0) {
        this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((tmp) => {
          return tmp.ServiceName == this.BuyerLogistics[0].ServiceName && tmp.DisplayName == this.BuyerLogistics[0].DisplayName;
        });
        if (this.Logistics == null) {
          this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((tmp) => {
            return tmp.ServiceName == this.BuyerLogistics[0].ServiceName;
          });
        }
      } else {
        this.Logistics = this._logisticsBLL.DefaultLogisitics;
      }
      this.Memo = this.Data.Memo;
      this.TrackingWebsite = this.Data.TrackingWebsite;
      this.LogisticsCarrier = this.Data.LogisticsCarrier;

      this.DataLoadState = LoadState.Loaded;
      this.ActualCarrier = this.Data.ActualCarrier;
    }

    /// <summary>
    /// Added numbers can make the list differ from TrackingNumber, so IsMultiTrackingNumber is
    /// raised again. A blank TrackingNumber takes the first number in the list.
    /// </summary>
    private void TrackingNumberCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
      this.OnPropertyChanged("IsMultiTrackingNumber");
      if (string.IsNullOrWhiteSpace(this.TrackingNumber)) {
        this.TrackingNumber = this.TrackingNumberCollection.First();
      }
    }

    /// <summary>
    /// Normalizes the scan first, so " ab1 " and "AB1" count as the same number. Blank input is
    /// ignored, and a duplicate shows a message instead of being added.
    /// </summary>
    public void AddTrackingNumber(string val) {
      val = MSScanningEditorLogistics.ProcessCode(val);
      if (val != "") {
        if (this.TrackingNumberCollection.Contains(val)) {
          MessageBoxHelper.ShowMessage(Lang.ScannedPackageCodeMessage);
          return;
        }
        this.TrackingNumberCollection.Add(val);
      }
    }

    private bool _isWaiting;
    public bool IsWaiting {
      get { return this._isWaiting; }
      set {
        if (this._isWaiting != value) {
          this._isWaiting = value;
          this.OnPropertyChanged("IsWaiting");
        }
      }
    }

    private string _waitMessage;
    public string WaitMessage {
      get { return this._waitMessage; }
      set {
        if (this._waitMessage != value) {
          this._waitMessage = value;
          this.OnPropertyChanged("WaitMessage");
        }
      }
    }

    private bool _isPartVerify;
    public bool IsPartVerify {
      get { return this._isPartVerify; }
      set {
        if (this._isPartVerify != value) {
          this._isPartVerify = value;
          this.OnPropertyChanged("IsPartVerify");
        }
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName) {
      if (this.PropertyChanged != null)
        this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Builds a new array from the LogisticsBLL singleton on every read, so it reflects the current
    /// list each time it is bound.
    /// </summary>
    public MemberAliLogisticsWay[] AliLogisticsWays {
      get {
        return JSON.GTA.Ali.BLL.LogisticsBLL.EnsureInstance().Logisticses.ToArray();
      }
    }

    private string _packageCode;
    private const string PackageCodeName = "PackageCode";
    /// <summary>
    /// Stores the trimmed, upper-cased value. The comparison uses the raw value, so a differently
    /// cased entry of the same code still reruns OnPackageCodeChanged.
    /// </summary>
    public string PackageCode {
      get { return this._packageCode; }
      set {
        if (this._packageCode != value) {
          this._packageCode = MSScanningEditorLogistics.ProcessCode(value);
          this.OnPackageCodeChanged();
        }
      }
    }

    /// <summary>
    /// In tracking-only mode no lookup is made and only the change is raised. Otherwise a code that
    /// passes VerifyForPackageCode and is not already loaded is recorded as the pending code and
    /// queued; a code that fails clears Data and sets the Error state.
    /// </summary>
    private void OnPackageCodeChanged() {
      if (!this.IsOnlyTracking) {
        if (MSOrderBLL.VerifyForPackageCode(this.PackageCode)) {
          if ((this.Data == null || this.Data.PackageCode != this.PackageCode)) {
            this._currentPackageCode = this.PackageCode;
            this.DataLoadState = LoadState.Loading;
            MSScanningEditorLogistics.AddTask(this._msOrderBLL, this._currentPackageCode, this.GetValueCallback);
          }
        } else {
          this.Data = null;
          this.ErrorMessage = Lang.GetPackageErrorMessage;
          this.DataLoadState = LoadState.Error;
        }
      }
      this.OnPropertyChanged(PackageCodeName);
    }

    private string _currentPackageCode;
    /// <summary>
    /// Runs on the background worker thread. A reply is used only if PackageCode has not changed
    /// since the request; a reply for an older code is dropped without any change of state.
    /// </summary>
    private void GetValueCallback(ThreadProxyCallbackResult result) {
      if (result.HasError) {
        this.ErrorMessage = result.Error.Message;
        this.DataLoadState = LoadState.Error;
        return;
      }
      if (this._currentPackageCode == this.PackageCode) {
        OrderPacketInfo packet = result.Result as OrderPacketInfo;
        if (packet != null) {
          var parkageCode = "";
          // Accepts a packet whose code equals the scanned code without its last three characters.
          // For example, a scan "ABC123XYZ" (9 characters) becomes "ABC123" and matches a packet
          // coded "ABC123". Scans of three characters or fewer are never cut.
          if (packet.PackageCode.Length < this.PackageCode.Length && this.PackageCode.Length > 3) {
            parkageCode = this.PackageCode.Substring(0, this.PackageCode.Length - 3);
          }
          if (packet.PackageCode == this.PackageCode || packet.PackageCode == parkageCode) {
            this.GetProductData(packet);
            return;
          }
        }
        this.ErrorMessage = Lang.GetPackageErrorMessage;
        this.DataLoadState = LoadState.Error;
      }
    }

    /// <summary>
    /// Merges a packet loaded by package code without overwriting user input: tracking number,
    /// weight and freight are filled only when empty. The logistics service is chosen only if none
    /// is selected. The post-account fields are always taken from the packet.
    /// </summary>
    public void GetProductData(OrderPacketInfo data) {
      this.Data = data;
      this.BuyerLogistics = this.GetBuyerLogistics(this.Data);
      if (string.IsNullOrWhiteSpace(this.TrackingNumber)) { this.TrackingNumber = this.Data.TrackingNumber; }
      if (!this.Weight.HasValue) {
        this.Weight = this.Data.Weight;
      }
      if (!this.Freight.HasValue) {
        this.Freight = this.Data.Freight;
      }
      if (this.Logistics == null) {
        if (this.Data.Logistics != null) {
          if (this.Data.Logistics.SeqId > 0) {
            this.LogisticsID = this.Data.Logistics.SeqId;
          } else {
            this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((tmp) => {
              return tmp.ServiceName == this.Data.Logistics.ServiceName && tmp.DisplayName == data.Logistics.DisplayName;
            });
          }
          if (this.Logistics == null) {
            this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((tmp) => {
              return tmp.ServiceName == this.Data.Logistics.ServiceName;
            });
          }
          // Only a non-blank packet memo replaces the memo that the Logistics setter has just
          // built.
          if (!string.IsNullOrWhiteSpace(this.Data.Memo))
            this.Memo = this.Data.Memo;
        } else if (this.BuyerLogistics != null && this.BuyerLogistics.Length != 0) {
          this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((tmp) => {
            return tmp.ServiceName == this.BuyerLogistics[0].ServiceName && tmp.DisplayName == this.BuyerLogistics[0].DisplayName;
          });
          if (this.Logistics == null) {
            this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((tmp) => {
              return tmp.ServiceName == this.BuyerLogistics[0].ServiceName;
            });
          }
        } else {
          this.Logistics = this._logisticsBLL.DefaultLogisitics;
        }
        if (string.IsNullOrWhiteSpace(this.TrackingWebsite)) {
          this.TrackingWebsite = this.Data.TrackingWebsite;
        }
        if (string.IsNullOrWhiteSpace(this.LogisticsCarrier)) {
          this.LogisticsCarrier = this.Data.LogisticsCarrier;
        }
      }
      // Fills Memo from the packet when nothing else has set it. This runs whether or not a
      // service was chosen above.
      if (string.IsNullOrWhiteSpace(this.Memo)) {
        this.Memo = this.Data.Memo;
      }

      this.PostAccountId = this.Data.PostAccountId;
      this.PostAccountName = this.Data.PostAccountName;
      this.PostAccountAddress = this.Data.PostAccountAddress;
      this.ReturnPostOffice = this.Data.ReturnPostOffice;

      this.DataLoadState = LoadState.Loaded;
    }

    /// <summary>
    /// Merges a packet found by tracking number. Unlike GetProductData, it always chooses the
    /// logistics service again and always takes freight and memo from the packet, while weight is
    /// still filled only when empty.
    /// </summary>
    public void GetProductDataByTracking(OrderPacketInfo data) {
      this.Data = data;
      this.BuyerLogistics = this.GetBuyerLogistics(this.Data);
      // Data is assigned first, so when data.PackageCode is already trimmed and upper-case,
      // OnPackageCodeChanged finds it loaded and queues no new fetch.
      if (this.PackageCode != data.PackageCode) { this.PackageCode = data.PackageCode; }
      if (!this.Weight.HasValue) {
        this.Weight = this.Data.Weight;
      }
      this.Freight = this.Data.Freight;
      if (this.Data.Logistics != null) {
        if (this.Data.Logistics.SeqId > 0) {
          this.LogisticsID = this.Data.Logistics.SeqId;
        } else {
          this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((tmp) => {
            return tmp.ServiceName == this.Data.Logistics.ServiceName && tmp.DisplayName == this.Data.Logistics.DisplayName;
          });
        }
        if (this.Logistics == null) {
          this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((tmp) => {
            return tmp.ServiceName == this.Data.Logistics.ServiceName;
          });
        }
        if (!string.IsNullOrWhiteSpace(this.Data.Memo))
          this.Memo = this.Data.Memo;
      } else if (this.BuyerLogistics != null && this.BuyerLogistics.Length != 0) {
        this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((tmp) => {
          return tmp.ServiceName == this.BuyerLogistics[0].ServiceName && tmp.DisplayName == this.BuyerLogistics[0].DisplayName;
        });
        if (this.Logistics == null) {
          this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((tmp) => {
            return tmp.ServiceName == this.BuyerLogistics[0].ServiceName;
          });
        }
      } else {
        this.Logistics = this._logisticsBLL.DefaultLogisitics;
      }
      if (string.IsNullOrWhiteSpace(this.TrackingWebsite)) {
        this.TrackingWebsite = this.Data.TrackingWebsite;
      }
      if (string.IsNullOrWhiteSpace(this.LogisticsCarrier)) {
        this.LogisticsCarrier = this.Data.LogisticsCarrier;
      }
      // Runs after service selection, so the packet memo replaces any memo built from the service
      // remark.
      this.Memo = this.Data.Memo;

      this.PostAccountId = this.Data.PostAccountId;
      this.PostAccountName = this.Data.PostAccountName;
      this.PostAccountAddress = this.Data.PostAccountAddress;
      this.ReturnPostOffice = this.Data.ReturnPostOffice;

      this.DataLoadState = LoadState.Loaded;
    }

    private string _errorMessage;
    /// <summary>
    /// Raises the change even when the text is unchanged, so the same error shown twice still
    /// reaches the view.
    /// </summary>
    public string ErrorMessage {
      get { return this._errorMessage; }
      set {
        this._errorMessage = value;
        this.OnPropertyChanged("ErrorMessage");
      }
    }

    public List<LogisticsCarrierModel> LogisticsCarriers { get; private set; }

    private LoadState _dataLoadState;
    public LoadState DataLoadState {
      get { return this._dataLoadState; }
      set {
        if (this._dataLoadState != value) {
          this._dataLoadState = value;
          this.OnPropertyChanged("DataLoadState");
        }
      }
    }

    private string _trackingNumber;
    private const string TrackingNumberName = "TrackingNumber";
    /// <summary>
    /// Stores the normalized value and raises IsMultiTrackingNumber, which depends on it. In
    /// tracking-only mode each non-blank entry raises InputTrackingNumber so a listener can look
    /// the packet up.
    /// </summary>
    public string TrackingNumber {
      get { return this._trackingNumber; }
      set {
        if (this._trackingNumber != value) {
          this._trackingNumber = MSScanningEditorLogistics.ProcessCode(value);
          this.OnPropertyChanged(TrackingNumberName);
          this.OnPropertyChanged("IsMultiTrackingNumber");

          if (this.IsOnlyTracking && !string.IsNullOrWhiteSpace(value)) {
            this.OnTrackingNumberChanged(null);
          }
        }
      }
    }

    protected virtual void OnTrackingNumberChanged(EventArgs e) {
      if (this.InputTrackingNumber != null) {
        this.InputTrackingNumber(this, e);
      }
    }

    public event EventHandler InputTrackingNumber;

    /// <summary>
    /// Searches packets waiting to ship in the PackDelivery state by the current tracking number.
    /// An empty result is turned into an exception carrying NotFoundPackage. The Loading state set
    /// here is not changed back by this method.
    /// </summary>
    public OrderPacketInfo[] LoadData() {
      try {
        this.DataLoadState = LoadState.Loading;
        OrderPacketInfo[] packetInfos;
        _msOrderBLL.TryFindWaitSendPackets(this._trackingNumber, AliOrderLocalState.PackDelivery, out packetInfos);
        if (packetInfos.Length == 0)
          throw new Exception(Lang.NotFoundPackage);
        return packetInfos;
      } catch (Exception ex) {
        throw ex;
      }
    }

    /// <summary>
    /// Normalizes a scanned code: null becomes "", and other values are trimmed and upper-cased, so
    /// " ab12 " becomes "AB12".
    /// </summary>
    public static string ProcessCode(string value) {
      return value == null ? "" : value.Trim().ToUpper();
    }

    public ObservableCollection<string> TrackingNumberCollection { get; private set; }
    /// <summary>
    /// True when the list holds two or more numbers, or holds one number that differs from
    /// TrackingNumber; a single entry equal to TrackingNumber is not counted as multiple.
    /// </summary>
    public bool IsMultiTrackingNumber { get { return this.TrackingNumberCollection.Count > 1 || (this.TrackingNumberCollection.Count == 1 && this.TrackingNumberCollection[0] != this.TrackingNumber); } }

    #region 物流备注
    public bool HasLocalRemark { get; private set; }
    private string _localRemark;
    private bool _isCoverLocalRemark;
    /// <summary>
    /// Records a remark to apply at save time and marks HasLocalRemark; the flag is never set back
    /// to false here.
    /// </summary>
    public void SetLocalRemark(string localRemark, bool isCoverLocalRemark) {
      this.HasLocalRemark = true;
      this._localRemark = localRemark;
      this._isCoverLocalRemark = isCoverLocalRemark;
    }

    /// <summary>
    /// With a loaded ShipOrder, the stored remark either replaces the order's LocalRemark or is
    /// appended to it: "A" plus "B" without replacement gives "AB". Without a ShipOrder only the
    /// stored remark is returned.
    /// </summary>
    public string GetLocalRemark() {
      if (this.Data != null && this.Data.ShipOrder != null) {
        return this._isCoverLocalRemark ? this._localRemark : (this.Data.ShipOrder.LocalRemark + this._localRemark);
      }
      return this._localRemark;
    }

    private bool _isOnlyTracking;
    public bool IsOnlyTracking {
      get { return this._isOnlyTracking; }
      set {
        if (this._isOnlyTracking != value) {
          this._isOnlyTracking = value;
          this.OnPropertyChanged("IsOnlyTracking");
        }
      }
    }

    private string _trackingWebsite;
    public string TrackingWebsite {
      get { return this._trackingWebsite; }
      set {
        if (this._trackingWebsite != value) {
          this._trackingWebsite = value;
          OnPropertyChanged("TrackingWebsite");
        }
      }
    }

    private string _logisticsCarrier;
    public string LogisticsCarrier {
      get { return this._logisticsCarrier; }
      set {
        if (this._logisticsCarrier != value) {
          this._logisticsCarrier = value;
          OnPropertyChanged("LogisticsCarrier");
        }
      }
    }

    private int _logisticsID;
    private const string LogisticsIDName = "LogisticsID";
    /// <summary>
    /// Setting a positive id looks up the matching service unless it is already selected; zero or a
    /// negative id clears the selection. TrackingNumber is raised as well because its validation
    /// depends on the selected service.
    /// </summary>
    public int LogisticsID {
      get { return this._logisticsID; }
      set {
        this._logisticsID = value;
        if (value > 0) {
          if (this.Logistics == null || this.Logistics.SeqId != value) {
            this.Logistics = this._logisticsBLL.AllLogisticses.FirstOrDefault((item) => {
              return item.SeqId == value;
            });
          }
        } else {
          this.Logistics = null;
        }
        this.OnPropertyChanged(LogisticsIDName);
        this.OnPropertyChanged(TrackingNumberName);
      }
    }

    private MemberAliLogisticsWay _logistics;
    /// <summary>
    /// Kept in step with LogisticsID; each setter assigns the other, and the inequality checks end
    /// the exchange. Memo is rebuilt around the service remark, and services whose ServiceName
    /// starts with "other" (ignoring case) are treated differently.
    /// </summary>
    public MemberAliLogisticsWay Logistics {
      get { return this._logistics; }
      private set {
        if (this._logistics != value) {
          if (value != null) {
            if (this.LogisticsID != value.SeqId) {
              this.LogisticsID = value.SeqId;
            }
          } else if (this.LogisticsID != 0) {
            this.LogisticsID = 0;
          }
          var memo = "";
          // If the old service is not an "other" service and Memo still equals its remark, that
          // remark is dropped. For example, Memo "R1" under old remark "R1" becomes "R2" when a
          // service with remark "R2" is chosen; Memo "R1 note" would become "R2R1 note".
          if (this._logistics != null && this._logistics.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) != 0 && this.Memo == this._logistics.Remark) {
            memo = "";
          } else {
            memo = this.Memo;
          }
          if (value != null && value.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) != 0) {
            memo = value.Remark + memo;
          }
          this._logistics = value;
          this.Memo = memo;
          // An "other" service carries its own tracking site and carrier, which are copied only
          // when the site is set.
          if (value != null && value.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) == 0 && !string.IsNullOrEmpty(value.TrackingWebSite)) {
            this.TrackingWebsite = value.TrackingWebSite;
            this.LogisticsCarrier = value.LogisticsCarrier;
          }
          this.OnPropertyChanged("Logistics");
          // Raised even when the site was not changed, so its validation runs again against the
          // new service.
          this.OnPropertyChanged("TrackingWebsite");
        }
      }
    }

    private string _memo;
    public string Memo {
      get { return this._memo; }
      set {
        if (this._memo != value) {
          this._memo = value;
          this.OnPropertyChanged("Memo");
        }
      }
    }

    private double? _weight;
    public double? Weight {
      get { return this._weight; }
      set {
        if (this._weight != value) {
          this._weight = value;
          this.OnPropertyChanged("Weight");
        }
      }
    }

    private double? _freight;
    public double? Freight {
      get { return this._freight; }
      set {
        if (this._freight != value) {
          this._freight = value;
          this.OnPropertyChanged("Freight");
        }
      }
    }

    private string _postAccountId;
    public string PostAccountId {
      get {
        return this._postAccountId;
      }
      set {
        if (this._postAccountId != value) {
          this._postAccountId = value;
          this.OnPropertyChanged("PostAccountId");
        }
      }
    }

    private string _postAccountName;
    public string PostAccountName {
      get {
        return this._postAccountName;
      }
      set {
        if (this._postAccountName != value) {
          this._postAccountName = value;
          this.OnPropertyChanged("PostAccountName");
        }
      }
    }

    private string _postAccountAddress;
    public string PostAccountAddress {
      get {
        return this._postAccountAddress;
      }
      set {
        if (this._postAccountAddress != value) {
          this._postAccountAddress = value;
          this.OnPropertyChanged("PostAccountAddress");
        }
      }
    }

    private string _returnPostOffice;
    public string ReturnPostOffice {
      get {
        return this._returnPostOffice;
      }
      set {
        if (this._returnPostOffice != value) {
          this._returnPostOffice = value;
          this.OnPropertyChanged("ReturnPostOffice");
        }
      }
    }

    private OrderPacketInfo _data;
    private const string DataName = "Data";
    public OrderPacketInfo Data {
      get { return this._data; }
      private set {
        if (this._data != value) {
          this._data = value;
          this.OnPropertyChanged("Data");
        }
      }
    }

    private MemberAliLogisticsWay[] _buyerLogistics;
    public MemberAliLogisticsWay[] BuyerLogistics {
      get { return this._buyerLogistics; }
      private set {
        if (this._buyerLogistics != value) {
          this._buyerLogistics = value;
          this.OnPropertyChanged("BuyerLogistics");
          this.OnPropertyChanged("HasMultipleLogistics");
        }
      }
    }

    /// <summary>
    /// Collects the services named on the packet's products, keeping the first entry for each
    /// ServiceName, in product order. Returns null when there is no packet or product list, and an
    /// empty array when no product has a service.
    /// </summary>
    private MemberAliLogisticsWay[] GetBuyerLogistics(OrderPacketInfo packetInfo) {
      if (packetInfo != null && packetInfo.PacketOrderProductList != null) {
        var list = new List<MemberAliLogisticsWay>();
        foreach (var item in packetInfo.PacketOrderProductList) {
          if (item.Product != null && item.Product.Logistics != null && !list.Contains(tmp => tmp.ServiceName == item.Product.Logistics.ServiceName)) {
            list.Add(item.Product.Logistics);
          }
        }
        return list.ToArray();
      }
      return null;
    }

    private string _actualCarrier;
    public string ActualCarrier {
      get { return this._actualCarrier; }
      set {
        if (this._actualCarrier != value) {
          this._actualCarrier = value;
          this.OnPropertyChanged("ActualCarrier");
        }
      }
    }
    #endregion

    /// <summary>
    /// Gathers the messages from six indexer checks and joins the non-blank ones with newlines; an
    /// empty result means the form is valid.
    /// </summary>
    public string Error {
      get {
        var errorList = new List<string>();
        errorList.Add(this[PackageCodeName]);
        errorList.Add(this[TrackingNumberName]);
        errorList.Add(this[LogisticsIDName]);
        errorList.Add(this[DataName]);
        errorList.Add(this["TrackingWebsite"]);
        errorList.Add(this["Memo"]);
        return string.Join(Environment.NewLine, errorList.Where(item => !string.IsNullOrWhiteSpace(item)));
      }
    }

    /// <summary>
    /// An empty tracking number passes; otherwise it must be valid for the selected service, and is
    /// not checked while no service is selected.
    /// </summary>
    public string this[string columnName] {
      get {
        if (columnName == TrackingNumberName) {
          if (string.IsNullOrWhiteSpace(this.TrackingNumber)) {
            return string.Empty;
          } else if (this.Logistics != null && !OrderPacketInfo.VerifyTrackingNumber(this.Logistics, this.TrackingNumber)) {
            return Lang.InvalidTrackingNumberMessage;
          }
        } else if (columnName == PackageCodeName) {
          if (string.IsNullOrWhiteSpace(this.PackageCode)) {
            return Lang.ErrorMessageForPackageCodeEmptyValue;
          } else if (!MSOrderBLL.VerifyForPackageCode(this.PackageCode) && (this.Data == null || this.Data.ShipOrder?.CurrentShop?.ShopId != 0)) {
            return Lang.ErrorMessageForPackageCodeInvalidValue;
          }
        } else if (columnName == LogisticsIDName) {
          if (this.Logistics == null) {
            return Lang.ErrorMessageForShippingWayEmptyValue;
          }
        } else if (columnName == DataName) {
          if (this.Data == null) {
            return Lang.ErrorMessageForDataEmptyValue;
          }
        } else if (columnName == "TrackingWebsite") {
          // Only services whose ServiceName starts with "other" need a tracking site; it must be
          // non-blank and contain an http, https or ftp address.
          if (this.Logistics != null && this.Logistics.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) == 0) {
            if (string.IsNullOrWhiteSpace(this.TrackingWebsite))
              return "追踪网址不能为空，请输入！";
            if (!Regex.IsMatch(this.TrackingWebsite, @"(http|ftp|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?"))
              return Lang.ErrorUriMessage;
          }
        }
        return string.Empty;
      }
    }

    /// <summary>
    /// Validates first, and any error is shown and the method returns false. Passing validation
    /// guarantees Data and Logistics are set. The save then goes ahead without a prompt when the
    /// products name no service or exactly one with the same ServiceName; otherwise the user must
    /// confirm. Returns the result of UpdatePackageInfo, with the currency fixed as "CNY".
    /// </summary>
    public bool SaveSingle() {
      var error = this.Error;
      if (string.IsNullOrWhiteSpace(error)) {
        if ((BuyerLogistics == null || BuyerLogistics.Length == 0) || (BuyerLogistics.Length == 1 && BuyerLogistics[0].ServiceName == this.Logistics.ServiceName) || MessageBoxHelper.ConfirmYesNo(Lang.LogisticsIsNotConsistentConfirm, null)) {
          if (this._msOrderBLL.UpdatePackageInfo(this.Data, this.TrackingNumber, this.Data.ThirdpartyLogistics, this.Logistics, this.Memo, this.TrackingWebsite, this.Weight, this.Freight, this.Data.DeclareValue, this.PostAccountId, this.PostAccountName, this.PostAccountAddress, ReturnPostOffice, LogisticsCarrier, ActualCarrier, "CNY")) {
            return true;
          } else {
            return false;
          }
        } else {
          return false;
        }
      } else {
        MessageBoxHelper.ShowMessage(error);
        return false;
      }
    }

    /// <summary>
    /// Queues a lookup while holding the event as a lock; the finally block releases it even if
    /// Enqueue throws, so the worker is never left blocked.
    /// </summary>
    private static void AddTask(MSOrderBLL msOrderBLL, string packageCode, Action<ThreadProxyCallbackResult> callbackMethod) {
      _loadDataAutoResetEvent.WaitOne();
      try {
        _taskList.Enqueue(new TaskItem(msOrderBLL, packageCode, callbackMethod));
      } finally {
        _loadDataAutoResetEvent.Set();
      }
    }

    /// <summary>
    /// Takes the oldest queued task under the same lock, or returns false with a null item when the
    /// queue is empty.
    /// </summary>
    private static bool TryGetTask(out TaskItem item) {
      _loadDataAutoResetEvent.WaitOne();
      try {
        if (_taskList.Count > 0) {
          item = _taskList.Dequeue();
          return true;
        }
        item = null;
        return false;
      } finally {
        _loadDataAutoResetEvent.Set();
      }
    }

    #region 异步加载数据
    /// <summary>
    /// Starts signaled and resets itself after each WaitOne, so exactly one caller holds the queue
    /// at a time until Set; this makes it work as a lock across the UI and worker threads.
    /// </summary>
    private static AutoResetEvent _loadDataAutoResetEvent = new AutoResetEvent(true);
    private static readonly Queue<TaskItem> _taskList = new Queue<TaskItem>();

    /// <summary>
    /// Starts one background worker for all instances when the type is first used; being a
    /// background thread, it does not keep the process alive.
    /// </summary>
    static MSScanningEditorLogistics() {
      var thread = new Thread(FindPackage);
      thread.IsBackground = true;
      thread.Start();
    }

    /// <summary>
    /// Runs queued lookups one at a time in order, sleeping 300 ms when the queue is empty.
    /// Callbacks therefore run on this thread, and a slow lookup delays every later one.
    /// </summary>
    private static void FindPackage(object obj) {
      while (true) {
        TaskItem task;
        if (TryGetTask(out task)) {
          task.Execute();
        } else {
          Thread.Sleep(300);
        }
      }
    }

    /// <summary>
    /// Holds one lookup request: the service to query, the package code, and the callback that
    /// receives the outcome.
    /// </summary>
    private class TaskItem {
      private readonly MSOrderBLL _msOrderBLL;
      private readonly string _packageCode;
      private readonly Action<ThreadProxyCallbackResult> _callbackMethod;

      public TaskItem(MSOrderBLL msOrderBLL, string packageCode, Action<ThreadProxyCallbackResult> callbackMethod) {
        this._msOrderBLL = msOrderBLL;
        this._packageCode = packageCode;
        this._callbackMethod = callbackMethod;
      }

      /// <summary>
      /// Passes either the fetched packet or the thrown exception to the callback, so a failed
      /// lookup never ends the worker loop by itself.
      /// </summary>
      public void Execute() {
        try {
          this._callbackMethod(new ThreadProxyCallbackResult(null, (object)this._msOrderBLL.GetPacketInfoByCode(this._packageCode)));
        } catch (Exception ex) {
          this._callbackMethod(new ThreadProxyCallbackResult(null, ex));
        }
      }
    }
    #endregion
  }
}
