/*
 * Bindable model for changing the shipment of one order package. Shop, order, package and old
 * tracking data are plain properties, while the new logistics choices raise PropertyChanged.
 * Setters cascade: choosing NewLogisticsWay copies its website and carrier. Setting a
 * NewTrackingNumber that matches an entry in NewTrackingInfos copies that entry's service name,
 * website and carrier. TrackingReuse drives validation: the indexer reports an error on
 * NewTrackingNumber while it is true. TrackingInfo is the plain record those lookups search.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Linq;


namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 物流发货（Logistics distribution）
    /// </summary>
   public class AliOrderShipments:System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
   {
       /// <summary>
       /// 在线店铺（Online shop）
       /// </summary>
       public OnlineShop OnlineShop { get; set; }
       /// <summary>
       /// 订单（Order）
       /// </summary>
       public AliOrder Order { get; set; }
       /// <summary>
       /// 订单ID(Order ID)
       /// </summary>
       public long OrderId { get; set; }
       /// <summary>
       /// 包裹ID(Package ID)
       /// </summary>
       public long PackageId { get; set; }
       /// <summary>
       /// 旧运单号(Old tracking number)
       /// </summary>
       public string OldTrackingNumber { get; set; }

       /// <summary>
       /// 旧物流方式（old logistic service）
       /// </summary>
       public MemberAliLogisticsWay OldLogisticsService { get; set; }
       /// <summary>
       /// 描述信息（Description）
       /// </summary>
       public string Description { get; set; }

       /// <summary>
       /// 物流网址（Logistic website）
       /// </summary>
       public string TrackingWebSite
       {
           get { return _trackingWebSite; }
           set
           {
               if (_trackingWebSite != value)
               {
                   _trackingWebSite = value;
                   OnPropertyChanged("TrackingWebSite");
               }
           }
       }
       /// <summary>
       /// 货代公司（Freight forwarder）
       /// </summary>
       public string ActualCarrierCode
       {
           get { return _actualCarrierCode; }
           set
           {
               if (_actualCarrierCode != value)
               {
                   _actualCarrierCode = value;
                   OnPropertyChanged("ActualCarrierCode");
               }
           }
       }

       /// <summary>
       /// 新物流方式（New logistics way）
       /// </summary>
       public MemberAliLogisticsWay NewLogisticsWay
       {
           get { return _newLogisticsWay; }
           set
           {
               // Reference comparison. The new way is dereferenced right after the event, so a
               // null value fails inside this setter.
               if (this._newLogisticsWay != value)
               {
                   _newLogisticsWay = value;
                   OnPropertyChanged("NewLogisticsWay");
                   // Overwrites whatever an earlier tracking number lookup copied; of these two
                   // setters, the one that ran last decides the website and carrier.
                   this.TrackingWebSite = this.NewLogisticsWay.TrackingWebSite;
                   this.ActualCarrierCode = this.NewLogisticsWay.LogisticsCarrier;
               }
           }
       }
       /// <summary>
       /// 新运单集合(New tracking collection)
       /// </summary>
       public ObservableCollection<TrackingInfo> NewTrackingInfos
       {
           get { return _newTrackingInfos; }
           set
           {
               if (this._newTrackingInfos != value)
               {
                   _newTrackingInfos = value;
                   OnPropertyChanged("NewTrackingInfos");
               }
           }
       }

       /// <summary>
       /// 新运单号(New tracking number)
       /// </summary>
       public string NewTrackingNumber
       {
           get { return _newTrackingNumber; }
           set
           {
               if (_newTrackingNumber != value)
               {
                   _newTrackingNumber = value;
                   OnPropertyChanged("NewTrackingNumber");

                   // Every new number clears the reuse flag first. If the flag was set, clearing
                   // it raises TrackingReuse and NewTrackingNumber again, so the validation error
                   // goes away.
                   this.TrackingReuse = false;

                   if (value != null)
                   {
                       // NewTrackingInfos must be assigned before a non-null number arrives,
                       // because FirstOrDefault throws on a null source. Matching uses exact
                       // string equality; with no match, the earlier service name, website and
                       // carrier stay as they were.
                       TrackingInfo trackingInfo = this.NewTrackingInfos.FirstOrDefault(s => s.TrackingNumber == this.NewTrackingNumber);
                       if (trackingInfo != null)
                       {
                           // The carrier comes from LogisticsService.LogisticsCarrier, not from
                           // TrackingInfo.ActualCarrier. A missing LogisticsService sets both the
                           // service name and the carrier to null.
                           this.NewLogisticsService = trackingInfo?.LogisticsService?.ServiceName;
                           this.TrackingWebSite = trackingInfo.TrackingWebSite;
                           this.ActualCarrierCode = trackingInfo?.LogisticsService?.LogisticsCarrier;
                       }
                   }
               }
           }
       }
       /// <summary>
       /// 新物流方式(New logistics service)
       /// </summary>
       public string NewLogisticsService
       {
           get { return _newLogisticsService; }
           set
           {
               if (_newLogisticsService != value)
               {
                   _newLogisticsService = value;
                   OnPropertyChanged("NewLogisticsService");
               }
           }
       }




       /// <summary>
       ///记录物理分配给的哪些商品
       /// </summary>
       public AliOrderProduct[] ChildIds { get; set; }


       /// <summary>
       /// 发货状态（Status）
       /// </summary>
       public WarehouseSubmitStatus Status
       {
           get { return _status; }
           set
           {
               if (_status != value)
               {
                   _status = value;
                   OnPropertyChanged("Status");
               }
           }
       }
       /// <summary>
       /// 描述（Message）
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
               }
           }
       }
       /// <summary>
       /// 是否允许后台操作（Whether to permit background operation）
       /// </summary>
       public bool IsBackground
       {
           get { return _isBackground; }
           set
           {
               if (_isBackground != value)
               {
                   _isBackground = value;
                   OnPropertyChanged("IsBackground");
               }
           }
       }
       /// <summary>
       /// 运单可重用(The waybill can be reused)
       /// </summary>
       public bool TrackingReuse
       {
           get { return _trackingReuse; }
           set
           {
               if (_trackingReuse != value)
               {
                   _trackingReuse = value;
                   OnPropertyChanged("TrackingReuse");
                   // Also announces NewTrackingNumber so bound views re-read the indexer and show
                   // or clear the reuse error for that field.
                   OnPropertyChanged("NewTrackingNumber");

               }
           }
       }

       #region INotifyPropertyChanged Members
       /// <summary>
       /// Keeping subscribers in a NonSerialized field behind explicit event accessors keeps
       /// handlers out of the serialized state.
       /// </summary>
       [NonSerialized]
       private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

       public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
       {
           add { _propertyChanged += value; }
           remove { _propertyChanged -= value; }
       }
       /// <summary>
       /// notify that property has changed.
       /// </summary>
       protected virtual void OnPropertyChanged(string propertyName)
       {
           if (_propertyChanged != null)
               _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
       }
       #endregion
       #region 字段
       private string _trackingWebSite;
       private string _actualCarrierCode;
       private MemberAliLogisticsWay _newLogisticsWay;
       private ObservableCollection<TrackingInfo> _newTrackingInfos;
       private string _newTrackingNumber;
       private string _newLogisticsService;
       private WarehouseSubmitStatus _status;
       private string _message;
       private bool _isBackground;
       private bool _trackingReuse;
       #endregion


       #region IDataErrorInfo Members
       /// <summary>
       /// 错误信息（Error）
       /// </summary>
       public string Error
       {
          
           get
           {

               // The error summary is computed by ErrorDataInfoExt.GetError from this instance
               // rather than listed here.
               return ErrorDataInfoExt.GetError(this);
           }
       }

       /// <summary>
       /// Validation depends only on TrackingReuse: NewTrackingNumber fails while that flag is
       /// true, and every other column, or a false flag, yields string.Empty.
       /// </summary>
       public string this[string columnName]
       {
           get
           {
               // dynamic validation

               if (columnName == "NewTrackingNumber" && this.TrackingReuse)
               {
                   return "当前运单号重复使用，请重新选择一个单号！";
               }


               return string.Empty;
           }
       }
       #endregion
   }
   /// <summary>
   /// 运单信息(Tracking Information)
   /// </summary>
   public class TrackingInfo
   {
       /// <summary>
       /// 新运单号(New tracking number)
       /// </summary>
       public string TrackingNumber { get; set; }
       /// <summary>
       /// 新物流方式(New logistics service)
       /// </summary>
       public MemberAliLogisticsWay LogisticsService { get; set; }
       /// <summary>
       /// 子ID(Child ID)
       /// </summary>
       public AliOrderProduct[] ChildIds { get; set; }
       /// <summary>
       /// 查询网址(Query web site)
       /// </summary>
       public string TrackingWebSite { get; set; }
       /// <summary>
       /// 描述(Description)
       /// </summary>
       public string Description { get; set; }
       /// <summary>
       /// 实际货代（Actual Freight forwarder）
       /// </summary>
       public string ActualCarrier { get; set; }

   }
}
