/*
 * Defines two bindable entities for the logistics client: a pickup order (Lading) and a product
 * line (ProductInfo). Both raise PropertyChanged from their setters only when the new value
 * differs, so bound controls refresh without redundant events. Both implement IDataErrorInfo so
 * bound controls can ask for per-column messages. Lading checks its contact fields and submits
 * itself through VeltarixBLL along with the current user from GlobContext, setting IsWaiting and
 * WaitMessage around the call. ProductInfo is filled from a LogisticsProduct2 record and reports
 * no validation errors for any column. Id on Lading is a plain auto-property with no notification
 * and no validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 提货单
    /// </summary>
    public class Lading : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The handler field is excluded from serialization, so the subscribers are not written out
        /// when an instance is serialized.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Explicit add and remove accessors route subscriptions into the private field above,
        /// which OnPropertyChanged reads.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            var handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 编号
        /// </summary>
        public string Id { get; set; }
        private string name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Every notifying setter in this file follows this shape: it assigns and notifies
                // only on a real change. Assigning the same string twice raises one event, not
                // two.
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        private string tel;
        /// <summary>
        /// 电话
        /// </summary>
        public string Tel
        {
            get
            {
                return tel;
            }
            set
            {
                if (tel != value)
                {
                    tel = value;
                    OnPropertyChanged("Tel");
                }
            }
        }

        /// <summary>
        /// Defaults to the local date and time when the object is constructed, not when it is
        /// submitted.
        /// </summary>
        private DateTime _pickUpDate = DateTime.Now;
        /// <summary>
        /// 上门取货日期
        /// </summary>
        public DateTime PickUpDate
        {
            get
            {
                return this._pickUpDate;
            }
            set
            {
                if (this._pickUpDate != value)
                {
                    this._pickUpDate = value;
                    this.OnPropertyChanged("PickUpDate");
                }
            }
        }

        private string _addr;
        /// <summary>
        /// 街道
        /// </summary>
        public string Addr
        {
            get
            {
                return _addr;
            }
            set
            {
                if (this._addr != value)
                {
                    this._addr = value;
                    this.OnPropertyChanged("Addr");
                }
            }
        }



        private string remark;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get
            {
                return remark;
            }
            set
            {
                if (remark != value)
                {
                    remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }
        public string Error
        {
            get
            {
                // Runs the indexer over the five validated names, drops the blank results and
                // joins the rest with newlines. For example, an empty Name and a Tel of "  " give
                // the contact-required and phone-required messages on two lines. A fully filled
                // form returns an empty string.
                IEnumerable<string> errors = new string[] { this["Name"], this["Remark"], this["Addr"], this["Tel"], this["PickUpDate"] };
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
        public string this[string columnName]
        {
            get
            {
                // Returns a required-field message when the named string property is null, empty
                // or whitespace, and an empty string otherwise.
                switch (columnName)
                {
                    case "Addr":
                        return string.IsNullOrWhiteSpace(this.Addr) ? "地址不能为空" : string.Empty;
                    case "Tel":
                        return string.IsNullOrWhiteSpace(this.Tel) ? "电话不能为空" : string.Empty;
                    case "Name":
                        return string.IsNullOrWhiteSpace(this.Name) ? "联系人不能为空" : string.Empty;
                    case "Remark":
                        return string.IsNullOrWhiteSpace(this.Remark) ? "备注不能为空" : string.Empty;
                    case "PickUpDate":
                        // PickUpDate has no rule: the break falls through to the shared empty
                        // return. Any name not listed, including Id, ends there too.
                        break;
                }
                return string.Empty;
            }
        }
        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                    // A change to the waiting state also raises a notification for IsEnabled, so
                    // anything bound to that name re-reads it whenever IsWaiting flips.
                    OnPropertyChanged("IsEnabled");
                }
            }
        }
        private string _waitMessage;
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
        /// 提交提货单
        /// </summary>
        internal void SubmitLading()
        {
            // The waiting flag and message are set before the service call so bindings see the
            // busy state. The finally block clears them in reverse order whether AddDeliveryNotice
            // returns or throws, and an exception still propagates to the caller.
            IsWaiting = true;
            WaitMessage = "正在提交提货单…";

            try
            {
                // The call runs synchronously on the calling thread and passes this instance as
                // the order data, together with the user from GlobContext.Current.
                var bll = new VeltarixBLL();
                //提交提货单
                bll.AddDeliveryNotice(GlobContext.Current.User, this);
            }
            finally
            {
                WaitMessage = string.Empty;
                IsWaiting = false;
            }
        }
    }
    /// <summary>
    /// 商品信息
    /// </summary>
    public class ProductInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Copies a LogisticsProduct2 record field by field. The setters run, but no handler can be
        /// subscribed yet during construction, so no events reach anyone.
        /// </summary>
        public ProductInfo(LogisticsProduct2 data)
        {
            CnName = data.TradeNameCn;
            EnName = data.TradeNameEn;
            Count = data.Quantity;
            Weigth = data.DeclareWeight;
            // A missing declared value becomes 0, while the weight keeps its nullable type, so an
            // absent weight stays null rather than 0.
            DelcareValue = data.DeclareValue.HasValue ? data.DeclareValue.Value : 0;
            Sku = data.SkuCode;
            Title = data.Title;
            ImagUrl = data.ImageUri;
            SkuProperties = data.SkuProperties;
            Remark = data.Remark;
            ProductId = data.ProductId;
            OrderId = data.OrderId;
            // Title feeds both Title and Subject, so the two start equal and change independently
            // afterwards.
            Subject = data.Title;//商品品名
            Price = data.UnitPrice;
        }
        /// <summary>
        /// Sku商品ID
        /// </summary>
        public string ProductId { get; set; }
        /// <summary>
        /// 单品订单ID
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 商品品名
        /// </summary>
        public string Subject { get; set; }
        private double price;
        /// <summary>
        /// 商品销售价格
        /// </summary>
        public double Price
        {
            get { return price; }
            set
            {
                if (price != value)
                {
                    price = value;
                    OnPropertyChanged("Price");
                }
            }
        }
        private string remark;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return remark; }
            set
            {
                if (remark != value)
                {
                    remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }
        private string skuProperties;
        /// <summary>
        /// Sku属性
        /// </summary>
        public string SkuProperties
        {
            get { return skuProperties; }
            set
            {
                if (skuProperties != value)
                {
                    skuProperties = value;
                    OnPropertyChanged("SkuProperties");
                }
            }
        }

        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _enName;
        /// <summary>
        /// 英文名称
        /// </summary>
        public string EnName
        {
            get
            {
                return this._enName;
            }
            set
            {
                if (this._enName != value)
                {
                    this._enName = value;
                    this.OnPropertyChanged("EnName");
                }
            }
        }


        private string _cnName;
        /// <summary>
        /// 中文名称
        /// </summary>
        public string CnName
        {
            get
            {
                return this._cnName;
            }
            set
            {
                if (this._cnName != value)
                {
                    this._cnName = value;
                    this.OnPropertyChanged("CnName");
                }
            }
        }


        private int _count;
        /// <summary>
        /// 数量
        /// </summary>
        public int Count
        {
            get
            {
                return this._count;
            }
            set
            {
                if (this._count != value)
                {
                    this._count = value;
                    this.OnPropertyChanged("Count");
                }
            }
        }


        /// <summary>
        /// The constructor does not fill Unit, Origin, Description or TaxationID, so they start
        /// null until assigned.
        /// </summary>
        private string _unit;
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit
        {
            get
            {
                return this._unit;
            }
            set
            {
                if (this._unit != value)
                {
                    this._unit = value;
                    this.OnPropertyChanged("Unit");
                }
            }
        }


        private double? _weigth;
        /// <summary>
        /// 重量
        /// </summary>
        public double? Weigth
        {
            get
            {
                return this._weigth;
            }
            set
            {
                // The lifted != treats two nulls as equal, so assigning null over null raises
                // nothing, while null to 0 does notify.
                if (this._weigth != value)
                {
                    this._weigth = value;
                    this.OnPropertyChanged("Weigth");
                }
            }
        }


        private double _delcareValue;
        /// <summary>
        /// 申报价值
        /// </summary>
        public double DelcareValue
        {
            get
            {
                return this._delcareValue;
            }
            set
            {
                if (this._delcareValue != value)
                {
                    this._delcareValue = value;
                    this.OnPropertyChanged("DelcareValue");
                }
            }
        }


        private string _origin;
        /// <summary>
        /// 原产地
        /// </summary>
        public string Origin
        {
            get
            {
                return this._origin;
            }
            set
            {
                if (this._origin != value)
                {
                    this._origin = value;
                    this.OnPropertyChanged("Origin");
                }
            }
        }


        private string _description;
        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                if (this._description != value)
                {
                    this._description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        private string _taxationID;
        /// <summary>
        /// 海关编码
        /// </summary>
        public string TaxationID
        {
            get
            {
                return this._taxationID;
            }
            set
            {
                if (this._taxationID != value)
                {
                    this._taxationID = value;
                    this.OnPropertyChanged("TaxationID");
                }
            }
        }

        private string _sku;
        /// <summary>
        /// Sku编码
        /// </summary>
        public string Sku
        {
            get
            {
                return this._sku;
            }
            set
            {
                if (this._sku != value)
                {
                    this._sku = value;
                    this.OnPropertyChanged("Sku");
                }
            }
        }

        private string _title;
        /// <summary>
        /// 销售描述
        /// </summary>
        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                if (this._title != value)
                {
                    this._title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        private string _imagUrl;
        /// <summary>
        /// 商品图片
        /// </summary>
        public string ImagUrl
        {
            get
            {
                return this._imagUrl;
            }
            set
            {
                if (this._imagUrl != value)
                {
                    this._imagUrl = value;
                    this.OnPropertyChanged("ImagUrl");
                }
            }
        }

        public string Error
        {
            get
            {
                // The source list is empty, so Error always returns an empty string.
                IEnumerable<string> errors = new List<string>() { }
                    .Where(e => !string.IsNullOrWhiteSpace(e));

                return string.Join(Environment.NewLine, errors);
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Every column name, known or not, reports no error.
                return string.Empty;
            }
        }
    }
}
