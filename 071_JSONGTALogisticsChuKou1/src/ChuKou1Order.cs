/*
 * Holds an editable, change-notifying copy of a LogisticsOrder2 shaped like the carrier's order
 * request. The constructor copies the product lines, optionally merging duplicates, then Reset
 * fills the address, package and tax fields from Source. ChuKou1Logistics.GetExpressOrder reads
 * these values, and submit writes its outcome back through Source and IsSubmitted. Most setters
 * raise PropertyChanged only when the value actually changes, so bound views refresh without
 * redundant events. IDataErrorInfo validation checks only Contact.
 */
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.ChuKou1
{
    public class ChuKou1Order : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Keeps the subscriber list out of field-based serialization; this is why the event uses
        /// explicit add/remove instead of a field-like event.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        /// <summary>
        /// Does nothing when there are no subscribers; each notification carries the property name
        /// as a literal string, which must match the property exactly for bindings to refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Set once by the constructor; Reset reads its fields, and submit writes NewLogistics and
        /// Message back to it.
        /// </summary>
        public LogisticsOrder2 Source
        {
            get;
            private set;
        }

        /// <summary>
        /// Remains null when the source order has no products; the constructor is the only place
        /// that fills it.
        /// </summary>
        private ObservableCollection<OrderProduct> _containProduct;
        public ObservableCollection<OrderProduct> ContainProduct
        {
            get
            {
                return this._containProduct;
            }
            set
            {
                if (this._containProduct != value)
                {
                    this._containProduct = value;
                    this.OnPropertyChanged("ContainProduct");
                }
            }
        }


        /// <summary>
        /// With opinion true, lines are merged by English name. For example, [X qty 2, X qty 1, Y
        /// qty 1] becomes [X qty 3, Y qty 1]. With false, each source product becomes its own
        /// OrderProduct.
        /// </summary>
        public ChuKou1Order(LogisticsOrder2 order, bool opinion = false)
        {
            if (order == null)
                throw new ArgumentNullException("data");
            this.Source = order;
            if (order.Products != null && order.Products.Count > 0)
            {
                List<OrderProduct> list = new List<OrderProduct>();
                OrderProduct p;
                if (opinion)
                {
                    foreach (var item in order.Products)
                    {
                        // Matches the source item's TradeNameEn against the CustomsTitleEn of
                        // lines already collected.
                        if (TryGetValue(list, item.TradeNameEn, out p))
                        {
                            // Only the quantity is added; every other field of the later duplicate
                            // is dropped in favour of the first line.
                            p.Quantity += item.Quantity;
                        }
                        else
                        {
                            list.Add(new OrderProduct(item));
                        }
                    }
                }
                else
                {
                    foreach (var item in order.Products)
                    {
                        list.Add(new OrderProduct(item));
                    }
                }
                this.ContainProduct = new ObservableCollection<OrderProduct>(list);
            }
            // Runs after the product copy; Reset does not touch ContainProduct, so calling it
            // again later keeps the product lines and any edits to them.
            this.Reset();
        }

        /// <summary>
        /// Linear search returning the first match; a null name matches a line whose CustomsTitleEn
        /// is also null.
        /// </summary>
        private bool TryGetValue(List<OrderProduct> datas, string name, out OrderProduct data)
        {
            foreach (var item in datas)
            {
                if (item.CustomsTitleEn == name)
                {
                    data = item;
                    return true;
                }
            }
            data = null;
            return false;
        }

        /// <summary>
        /// Overwrites almost every field from Source, so calling it discards user edits. TrackCode
        /// and, for an unmatched tax type, VatCode keep their previous values because they are set
        /// only conditionally.
        /// </summary>
        public void Reset()
        {
            this.Submit = true;
            this.PickupType = 0;
            this.RefNo = Source.Number;
            this.ClientPackageId = Source.Number;
            this.IsTracking = true;
            this.Weight = Source.DeclareWeight;
            // The old tracking number is copied only when it is non-blank and contains no CJK
            // ideograph (U+4E00–U+9FA5). For example, "LX123CN" is copied, but a note written in
            // Chinese characters is not.
            if (!string.IsNullOrWhiteSpace(Source.OldLogistics.TrackingNumber) && !new System.Text.RegularExpressions.Regex(@"[\u4e00-\u9fa5]").IsMatch(Source.OldLogistics.TrackingNumber))
            {
                this.TrackCode = Source.OldLogistics.TrackingNumber;
            }
            this.Remark = Source.Remark;
            this.CheckRepeatRefNo = "true";
            // Dimensions default to 1 because the source order carries no package size.
            this.Height = 1;
            this.Length = 1;
            this.Width = 1;
            this.Status = "Initial";
            this.Contact = Source.Receiver.Name;
            this.Street1 = Source.Receiver.Street1;
            this.Street2 = Source.Receiver.Street2;
            this.City = Source.Receiver.City;
            this.Province = Source.Receiver.Province;
            // Country holds the receiver's country code, not a country name.
            this.Country = Source.Receiver.Country.Code;
            this.PostCode = Source.Receiver.Postcode;
            this.TaxId = Source.DutyCpf;
            // The mobile number is preferred; the landline is used only when the mobile is blank.
            if (!string.IsNullOrWhiteSpace(Source.Receiver.Mobile)) { this.Phone = Source.Receiver.Mobile; }
            else { this.Phone = Source.Receiver.Tel; }
            this.Email = Source.Receiver.Email;
            this.SendedStatus = "Initial";
            // Looked up from the current shop's settings on every Reset, even when the tax type
            // does not use it.
            var tax = JSON.GTA.BLL.SettingBLL.CreateInstance().GetTax(Source.CurrentShop.ShopId);
            // UK orders use the source's IOSS number, CN and UpsCN use the shop tax value, THIRD
            // clears the code, and any other type leaves VatCode as it was.
            switch (Source.AlreadyTaxedType)
            {
                case EUOrderType.UK:
                    this.VatCode = Source.IossNum;
                    break;
                case EUOrderType.CN:
                    this.VatCode = tax;
                    break;
                case EUOrderType.UpsCN:
                    this.VatCode = tax;
                    break;
                case EUOrderType.THIRD:
                    this.VatCode = ""; 
                    break;
                default:
                    break;
            }
        }

        MyTypes location;
        /// <summary>
        /// 是	揽件地点。两种类型：揽件位置："SZ", “GDIP”。当前0408只有SZ
        /// </summary>
        public MyTypes Location
        {
            get
            {
                return this.location;
            }
            set
            {
                if (this.location != value)
                {
                    this.location = value;
                    this.OnPropertyChanged("Location");
                }
            }
        }

        MyTypes expressTypeNew;
        /// <summary>
        /// 是	运输方式词条：美国快递:USUS001, 英国专线:UKEPR001,...
        /// </summary>
        public MyTypes ExpressTypeNew
        {
            get
            {
                return this.expressTypeNew;
            }
            set
            {
                if (this.expressTypeNew != value)
                {
                    this.expressTypeNew = value;
                    this.OnPropertyChanged("ExpressTypeNew");
                }
            }
        }

        /// <summary>
        /// 是	true:订单接受服务器验证并提交; false:订单不提交到服务器
        /// </summary>
        public bool Submit { get; set; }

        /// <summary>
        /// 否	0:快递员上门揽件, 1:发件人送到出口易仓库 2:发件人送仓库上门付款 3:主动联系快递员上门揽件<br />
        /// </summary>
        public int PickupType { get; set; }


        private string orderSign;
        /// <summary>
        /// 否	运单号： 出口易系统生成，无需填写
        /// </summary>
        public string OrderSign
        {
            get
            {
                return this.orderSign;
            }
            set
            {
                if (orderSign != value)
                {
                    orderSign = value;
                    this.OnPropertyChanged("OrderSign");
                }
            }
        }

        /// <summary>
        /// 否	true, 否则 false
        /// </summary>
        public bool IsTracking { get; set; }

        private string custom;
        /// <summary>
        /// 报关英文描述 (跟productlist 里面所有的报关描叙一致)
        /// </summary>
        public string Custom
        {
            get
            {
                return this.custom;
            }
            set
            {
                if (this.custom != value)
                {
                    this.custom = value;
                    this.OnPropertyChanged("Custom");
                }
            }
        }

        /// <summary>
        /// Set to 1 by Reset and sent as the package length in the Packing block of the request.
        /// </summary>
        private decimal length;
        /// <summary>
        /// 是	申明长度 (小数点后两位)
        /// </summary>
        public decimal Length
        {
            get
            {
                return this.length;
            }
            set
            {
                if (this.length != value)
                {
                    this.length = value;
                    this.OnPropertyChanged("Length");
                }
            }
        }

        private decimal width;
        /// <summary>
        /// 是	申明宽度 (小数点后两位)
        /// </summary>
        public decimal Width
        {
            get
            {
                return this.width;
            }
            set
            {
                if (this.width != value)
                {
                    this.width = value;
                    this.OnPropertyChanged("Width");
                }
            }
        }

        private decimal height;
        /// <summary>
        /// 是	申明高度 (小数点后两位)
        /// </summary>
        public decimal Height
        {
            get
            {
                return this.height;
            }
            set
            {
                if (this.height != value)
                {
                    this.height = value;
                    this.OnPropertyChanged("Height");
                }
            }
        }

        /// <summary>
        /// Initialised from the source's declared weight; GetExpressOrder casts it to decimal for
        /// the request.
        /// </summary>
        private double weight;
        /// <summary>
        /// 是	小数点后两位(总的重量)
        /// </summary>
        public double Weight
        {
            get
            {
                return this.weight;
            }
            set
            {
                if (this.weight != value)
                {
                    this.weight = value;
                    this.OnPropertyChanged("Weight");
                }
            }
        }

        private string trackCode;
        /// <summary>
        /// 否	跟踪编号(直接将运单号放在此处，当快递不再普通的跟踪系统中可以用到这个字段，否则无需填写)
        /// </summary>
        public string TrackCode
        {
            get
            {
                return this.trackCode;
            }
            set
            {
                if (this.trackCode != value)
                {
                    this.trackCode = value;
                    this.OnPropertyChanged("TrackCode");
                }
            }
        }

        /// <summary>
        /// Copied from the source remark; GetExpressOrder shortens it when it has 250 or more
        /// characters.
        /// </summary>
        private string remark;
        /// <summary>
        /// 是	备注
        /// </summary>
        public string Remark
        {
            get
            {
                return this.remark;
            }
            set
            {
                if (this.remark != value)
                {
                    this.remark = value;
                    this.OnPropertyChanged("Remark");
                }
            }
        }

        private string clientPackageId;
        /// <summary>
        /// 是	包裹编号(用于微软订单查询列表)
        /// </summary>
        public string ClientPackageId
        {
            get
            {
                return this.clientPackageId;
            }
            set
            {
                if (this.clientPackageId != value)
                {
                    this.clientPackageId = value;
                    this.OnPropertyChanged("ClientPackageId");
                }
            }
        }

        private string vatCode;
        /// <summary>
        /// 是	增值税代码：进口商增值税代码(英国)，信息商ABN 编码(澳大利亚). 如为DDP服务，请将客户的税号填写在此处. 若DDU 服务，无需填写
        /// </summary>
        public string VatCode
        {
            get
            {
                return this.vatCode;
            }
            set
            {
                if (this.vatCode != value)
                {
                    this.vatCode = value;
                    this.OnPropertyChanged("VatCode");
                }
            }
        }

        /// <summary>
        /// Initialised from the source order number and sent both as RefNo and as ClientPackageId
        /// in the request.
        /// </summary>
        private string refNo;
        /// <summary>
        /// 是	客户订单编号
        /// </summary>
        public string RefNo
        {
            get
            {
                return this.refNo;
            }
            set
            {
                if (this.refNo != value)
                {
                    this.refNo = value;
                    this.OnPropertyChanged("RefNo");
                }
            }
        }

        /// <summary>
        /// 是	检测客户订单编号是否重复 ：true,false
        /// </summary>
        public string CheckRepeatRefNo { get; set; }

        private string contact;
        /// <summary>
        /// 是	联系人姓名
        /// </summary>
        public string Contact
        {
            get
            {
                return this.contact;
            }
            set
            {
                if (this.contact != value)
                {
                    this.contact = value;
                    this.OnPropertyChanged("Contact");
                }
            }
        }

        private string street1;
        /// <summary>
        /// 是	街道一
        /// </summary>
        public string Street1
        {
            get
            {
                return this.street1;
            }
            set
            {
                if (this.street1 != value)
                {
                    this.street1 = value;
                    this.OnPropertyChanged("Street1");
                }
            }
        }

        private string street2;
        /// <summary>
        /// 否	街道二
        /// </summary>
        public string Street2
        {
            get
            {
                return this.street2;
            }
            set
            {
                if (this.street2 != value)
                {
                    this.street2 = value;
                    this.OnPropertyChanged("Street2");
                }
            }
        }

        private string city;
        /// <summary>
        /// 是	城市
        /// </summary>
        public string City
        {
            get
            {
                return this.city;
            }
            set
            {
                if (this.city != value)
                {
                    this.city = value;
                    this.OnPropertyChanged("City");
                }
            }
        }

        private string province;
        /// <summary>
        /// 否	省份(如果是美国，这里一定要写两位缩写 例如：CA, NY)
        /// </summary>
        public string Province
        {
            get
            {
                return this.province;
            }
            set
            {
                if (this.province != value && this.province != value)
                {
                    this.province = value;
                    this.OnPropertyChanged("Province");
                }
            }
        }

        private string country;
        /// <summary>
        /// 是	国家
        /// </summary>
        public string Country
        {
            get
            {
                return this.country;
            }
            set
            {
                if (this.country != value)
                {
                    this.country = value;
                    this.OnPropertyChanged("Country");
                }
            }
        }

        private string postCode;
        /// <summary>
        /// 是	邮编
        /// </summary>
        public string PostCode
        {
            get
            {
                return this.postCode;
            }
            set
            {
                if (postCode != value)
                {
                    postCode = value;
                    this.OnPropertyChanged("PostCode");
                }
            }
        }

        /// <summary>
        /// Filled by Reset from the source's DutyCpf value.
        /// </summary>
        private string taxId;
        /// <summary>
        /// 否	收件人税号(巴西，俄罗斯必填)
        /// </summary>
        public string TaxId
        {
            get
            {
                return this.taxId;
            }
            set
            {
                if (taxId != value)
                {
                    taxId = value;
                    this.OnPropertyChanged("TaxId");
                }
            }
        }

        private string phone;
        /// <summary>
        /// 否	手机号
        /// </summary>
        public string Phone
        {
            get
            {
                return this.phone;
            }
            set
            {
                if (this.phone != value)
                {
                    this.phone = value;
                    this.OnPropertyChanged("Phone");
                }
            }
        }

        private string email;
        /// <summary>
        /// 否	邮箱
        /// </summary>
        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                if (this.email != value)
                {
                    this.email = value;
                    this.OnPropertyChanged("Email");
                }
            }
        }

        /// <summary>
        /// 是	入仓状态
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 是	发件状态
        /// </summary>
        public string SendedStatus { get; set; }


        /// <summary>
        /// Shared, mutable list of tracking-number choices. The Value strings "0", "1" and "2" are
        /// the ones QueryLogisticsInfo compares against PostAccountId to choose TrackingNumber,
        /// Ck1PackageId or ExtraTrackNumber.
        /// </summary>
        public static List<MyTypes> MyTypes = new List<MyTypes>()
        {
            new MyTypes(){Name="以运单号填充运单号", Value="0"},
            new MyTypes(){Name="以处理号填充运单号", Value="1"},
            new MyTypes(){Name="以副跟踪号填充运单号", Value="2"}
        };

        /// <summary>
        /// The setter also raises a notification for HasErrorMessage, because that property is
        /// derived from this one and has no setter of its own.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// 获取或设置发货单错误提示消息.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return this._errorMessage;
            }
            set
            {
                if (this._errorMessage != value)
                {
                    this._errorMessage = value;
                    this.OnPropertyChanged("ErrorMessage");
                    this.OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        /// <summary>
        /// 是否包含错误信息.
        /// </summary>
        public bool HasErrorMessage
        {
            get
            {
                // Any non-whitespace message counts as an error; empty or whitespace-only text
                // does not.
                return !string.IsNullOrWhiteSpace(this.ErrorMessage);
            }
        }

        /// <summary>
        /// Set to true by submit once the carrier accepts the order; nothing in this class resets
        /// it.
        /// </summary>
        private bool _isSubmitted;

        /// <summary>
        /// 是否已经提交.
        /// </summary>
        public bool IsSubmitted
        {
            get
            {
                return this._isSubmitted;
            }
            set
            {
                if (this._isSubmitted != value)
                {
                    this._isSubmitted = value;
                    this.OnPropertyChanged("IsSubmitted");
                }
            }
        }

        #region IDataErrorInfo

        /// <summary>
        /// Joins the non-blank messages of the checked columns with new lines. Only Contact is
        /// checked, so this is empty whenever a contact name is present.
        /// </summary>
        public string Error
        {
            get
            {
                var errors = new[]
                {
                    this["Contact"]
                };
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns the NotNull resource text for a blank Contact; every other column name returns
        /// an empty string, which binding treats as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Contact":
                        if (string.IsNullOrWhiteSpace(this.Contact))
                        {
                            return ChuKou1.Properties.Resources.NotNull;
                        }
                        break;
                    default:
                        break;
                }
                return string.Empty;
            }
        }

        #endregion

    }

}
