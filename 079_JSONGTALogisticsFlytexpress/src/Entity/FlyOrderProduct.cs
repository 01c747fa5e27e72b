/*
 * Holds one declared item of a shipping order as a bindable, self-validating model. The
 * constructor copies fields from a LogisticsProduct2 and flattens its SKU properties. It then
 * fills the currency and battery-type option lists through blocking HTTP calls to
 * Common.ServiceUri. Each setter raises PropertyChanged only when the value differs, so bound
 * views see edits. IDataErrorInfo validation runs through the indexer, which checks one property,
 * and Error, which gathers every failing message. FlyPostType is the name/code pair used for the
 * option lists and for the selected Unit and Battery.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using JSON.GTA.Logistics;

namespace JSON.GTA.Logistics.Flytexpress.Entity
{
    /// <summary>
    /// 飞特订单项
    /// </summary>
    public class FlyOrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// A missing DeclareWeight or DeclareValue becomes 0, so UnitPrice fails validation until
        /// it is edited. Both option lists are downloaded here, blocking the caller, and stay null
        /// if their requests fail.
        /// </summary>
        public FlyOrderProduct(LogisticsProduct2 logisticsProduct)
        {
            ProductID = logisticsProduct.ProductId;
            ProductName = logisticsProduct.Title;
            PkgCnName = logisticsProduct.TradeNameCn;
            PkgEnName = logisticsProduct.TradeNameEn;
            Num = logisticsProduct.Quantity;
            ItemCode = logisticsProduct.SkuCode;
            Weight = logisticsProduct.DeclareWeight.GetValueOrDefault();
            // SkuProperties is read as CRLF-separated name:value lines, and only the value part is
            // kept. For example, "Color:Red\r\nSize:XL" gives "Red,XL". A line such as
            // "Time:10:30" splits into three parts and is dropped, as is a line with no colon.
            var temp = logisticsProduct.SkuProperties.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            var props = new List<string>();
            foreach (var t in temp)
            {
                var tt = t.Split(':');
                if(tt.Length == 2)
                    props.Add(tt[1]);
            }
            Properties = string.Join(",", props);
            if (logisticsProduct.DeclareValue != null) UnitPrice = logisticsProduct.DeclareValue.Value;
            else UnitPrice = 0;
            if (Uints == null)
                GetCurrency();
            if (Batterys == null)
                GetBatteryType();
        }

        string _properties; /// <summary>属性</summary>
        public string Properties { get { return _properties; } set { if (_properties != value) { _properties = value; OnPropertyChanged("Properties"); } } }

        /// <summary>
        /// Retry counter for GetCurrency. It is never reset, so one instance makes at most four
        /// retries in total.
        /// </summary>
        int currency = 0;
        /// <summary>
        /// 获取币种单位
        /// </summary>
        void GetCurrency()
        {
            // Expects a JSON body whose "datas" array holds objects with "code" and "name". Each
            // object becomes a FlyPostType with name as Name and code as Value. Uints is assigned
            // only after the whole array has been read.
            using (WebClient wc = new WebClient())
            {
                try
                {
                    var list = new List<FlyPostType>();
                    wc.Headers[HttpRequestHeader.ContentType] = "text/json; charset=utf-8";
                    wc.Headers["SOAPAction"] = "http://tempuri.org/Upload";
                    var data = wc.DownloadData(new Uri(Common.ServiceUri, "BaseInfo/GetCurrencys"));
                    var json = System.Text.Encoding.UTF8.GetString(data);
                    JObject response = JObject.Parse(json);
                    if (response != null)
                    {
                        var datas = response["datas"].Value<JArray>();
                        foreach (var item in datas)
                        {
                            // This local holds the code string and shadows the retry counter field
                            // of the same name.
                            var currency = item.Value<string>("code");
                            var cnName = item.Value<string>("name");
                            list.Add(new FlyPostType(cnName, currency));
                        }
                        Uints = list;
                    }
                }
                catch (Exception ex)
                {
                    // Only errors whose message mentions 500 or 400 are retried, by a recursive
                    // call with a fresh WebClient. Counter values 0 to 3 allow four retries, so at
                    // most five attempts. Any other failure, including unparsable JSON, is
                    // swallowed and leaves Uints null.
                    if (ex.Message.Contains("500") || ex.Message.Contains("400"))
                    {
                        if (currency < 4)
                        {
                            currency++;
                            GetCurrency();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 海关申报币种
        /// </summary>
        public List<FlyPostType> Uints { get; set; }

        FlyPostType _uint; /// <summary>海关申报币种</summary>
        /// <summary>
        /// FlyPostType does not override equality, so this check compares references. A different
        /// object with the same code still raises the change.
        /// </summary>
        public FlyPostType Unit { get { return _uint; } set { if (_uint != value) { _uint = value; OnPropertyChanged("Unit"); } } }

        /// <summary>
        /// Retry counter for GetBatteryType, with the same limit of four retries per instance.
        /// </summary>
        int batteryType = 0;
        /// <summary>
        /// 获取带电类型
        /// </summary>
        void GetBatteryType()
        {
            // Uses the same request, parsing and retry pattern as GetCurrency, but against
            // BaseInfo/GetBatteryTypes, filling Batterys and counting retries in batteryType.
            using (WebClient wc = new WebClient())
            {
                try
                {
                    var list = new List<FlyPostType>();
                    wc.Headers[HttpRequestHeader.ContentType] = "text/json; charset=utf-8";
                    wc.Headers["SOAPAction"] = "http://tempuri.org/Upload";
                    var data = wc.DownloadData(new Uri(Common.ServiceUri, "BaseInfo/GetBatteryTypes"));
                    var json = System.Text.Encoding.UTF8.GetString(data);
                    JObject response = JObject.Parse(json);
                    if (response != null)
                    {
                        var datas = response["datas"].Value<JArray>();
                        foreach (var item in datas)
                        {
                            var currency = item.Value<string>("code");
                            var cnName = item.Value<string>("name");
                            list.Add(new FlyPostType(cnName, currency));
                        }
                        Batterys = list;
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("500") || ex.Message.Contains("400"))
                    {
                        if (batteryType < 4)
                        {
                            batteryType++;
                            GetBatteryType();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 申报物品带电
        /// </summary>
        public List<FlyPostType> Batterys { get; set; }

        FlyPostType _battery; /// <summary>申报物品带电</summary>
        public FlyPostType Battery { get { return _battery; } set { if (_battery != value) { _battery = value; OnPropertyChanged("Battery"); } } }

        string _pointsID; /// <summary>客户订单中的物品ID</summary>
        public string PointsID { get { return _pointsID; } set { if (_pointsID != value) { _pointsID = value; OnPropertyChanged("PointsID"); } } }

        double _weight; /// <summary>重量（Kg）</summary>
        public double Weight { get { return _weight; } set { if (_weight != value) { _weight = value; OnPropertyChanged("Weight"); } } }

        string _productID; /// <summary>订单物品号</summary>
        public string ProductID { get { return _productID; } set { if (_productID != value) { _productID = value; OnPropertyChanged("ProductID"); } } }

        string _productName; /// <summary>订单物品名</summary>
        public string ProductName { get { return _productName; } set { if (_productName != value) { _productName = value; OnPropertyChanged("ProductName"); } } }

        string _transactionID; /// <summary>订单物品交易号</summary>
        public string TransactionID { get { return _transactionID; } set { if (_transactionID != value) { _transactionID = value; OnPropertyChanged("TransactionID"); } } }

        string _itemID; /// <summary>订单物品ITEM_ID</summary>
        public string ItemID { get { return _itemID; } set { if (_itemID != value) { _itemID = value; OnPropertyChanged("ItemID"); } } }

        string _itemCode; /// <summary>订单物品ITEMCODE</summary>
        public string ItemCode { get { return _itemCode; } set { if (_itemCode != value) { _itemCode = value; OnPropertyChanged("ItemCode"); } } }

        /// <summary>
        /// The event uses explicit accessors over this field so that NonSerialized can be applied
        /// to the delegate, keeping subscribers out of binary serialization.
        /// </summary>
        [NonSerialized()]
        PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        string _pkgEnName; /// <summary>物品英文名称</summary>
        public string PkgEnName { get { return _pkgEnName; } set { if (_pkgEnName != value) { _pkgEnName = value; OnPropertyChanged("PkgEnName"); } } }

        string _pkgCnName; /// <summary>物品中文名称</summary>
        public string PkgCnName { get { return _pkgCnName; } set { if (_pkgCnName != value) { _pkgCnName = value; OnPropertyChanged("PkgCnName"); } } }

        int _num; /// <summary>数量</summary>
        public int Num { get { return _num; } set { if (_num != value) { _num = value; OnPropertyChanged("Num"); } } }

        double unitPrice; /// <summary>金额</summary>
        public double UnitPrice { get { return unitPrice; } set { if (unitPrice != value) { unitPrice = value; OnPropertyChanged("UnitPrice"); } } }

        string _haikwanCode; /// <summary>海关编码</summary>
        public string HaikwanCode { get { return _haikwanCode; } set { if (_haikwanCode != value) { _haikwanCode = value; OnPropertyChanged("HaikwanCode"); } } }
        public string Error
        {
            get
            {
                // Asks the indexer about each of the five validated properties and joins the
                // non-empty messages with newlines. For example, Num 0 and UnitPrice 0 give two
                // lines, and a valid item gives an empty string.
                return String.Join(
                    Environment.NewLine, new[] { this["PkgEnName"], this["PkgCnName"], this["Num"], this["UnitPrice"], this["HaikwanCode"] }.Where(e => !String.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns the error for one property name, or an empty string when the property passes or
        /// is not validated. PointsID, Weight, ItemCode and the Unit and Battery selections are
        /// never checked.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "PkgEnName":
                        if (String.IsNullOrWhiteSpace(this.PkgEnName))
                            return "英文品名不能为空";
                        // Name limits are counted in bytes by CountByteNumber, not in characters.
                        if (Utilities.StringUtility.CountByteNumber(PkgEnName) > 50)
                            return "英文品名不能超过50个字节";
                        break;
                    case "PkgCnName":
                        if (String.IsNullOrWhiteSpace(this.PkgCnName))
                            return "中文品名不能为空";
                        if (Utilities.StringUtility.CountByteNumber(PkgCnName) > 50)
                            return "中文品名不能超过50个字节";
                        break;
                    case "Num":
                        if (this.Num <= 0)
                            return "数量必须大于零";
                        break;
                    case "UnitPrice":
                        if (this.UnitPrice <= 0)
                            return "单价必须大于零";
                        break;
                    // HaikwanCode may be empty; only its byte length, at most 20, is checked.
                    case "HaikwanCode":
                        if (Utilities.StringUtility.CountByteNumber(HaikwanCode) > 20)
                            return "海关编号不能超过20个字节";
                        break;
                }
                return String.Empty;
            }
        }
    }




    /// <summary>
    /// Pairs a display Name with a code Value and an optional Id, for option lists. Instances order
    /// by Value.
    /// </summary>
    public class FlyPostType : IComparable, IComparable<FlyPostType>
    {
        public FlyPostType(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
        public FlyPostType(string name, string value, string id)
        {
            this.Name = name;
            this.Value = value;
            this.Id = id;
        }
        /// <summary>
        /// Id is set only by the three-argument constructor and stays null otherwise.
        /// </summary>
        public string Id { get; private set; }

        public string Name { get; private set; }

        public string Value { get; private set; }

        /// <summary>
        /// An argument that is not a FlyPostType becomes null here and so yields -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo(obj as FlyPostType);
        }

        public int CompareTo(FlyPostType other)
        {
            if (other == null)
                return -1;
            // Ordering is the culture-sensitive string comparison of the Value codes.
            return this.Value.CompareTo(other.Value);
        }
    }
}
