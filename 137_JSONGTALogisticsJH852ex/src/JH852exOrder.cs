/*
 * Holds one carrier order as an editable, bindable copy of a LogisticsOrder2. The constructor
 * stores the source and calls Reset, which copies the shop number, remark, declared weight,
 * receiver fields and products from it. Calling Reset again later discards edits to exactly those
 * fields. Every property setter raises PropertyChanged only when the value actually changes, so
 * bound controls and the window's bulk edits see each change. Validation through IDataErrorInfo
 * checks only the receiver name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Logistics.JH852ex.Properties;

namespace JSON.GTA.Logistics.JH852ex
{
    /// <summary>
    /// JH852EX物流商的订单类型
    /// </summary>
    public class JH852exOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 构造JH852EX物流单的数据类型
        /// </summary>
        /// <param name="order">需要构造数据的物流单</param>
        public JH852exOrder(LogisticsOrder2 order)
        {
            // A null order is rejected up front, because Reset dereferences Source and its
            // Receiver immediately.
            if (order == null)
            {
                throw new ArgumentNullException("data");
            }

            //基本数据
            this.Source = order;
            //初始化界面显示信息
            this.Reset();//执行重置，以初始化显示数据
        }

        /// <summary>
        /// 包含的产品
        /// </summary>
        public ObservableCollection<OrderProduct> ContainProducts
        {
            get { return _containProducts; }
            // The setter compares references. Assigning a new collection always notifies, while
            // additions or removals inside the existing collection rely on ObservableCollection's
            // own events.
            set
            {
                if (_containProducts != value)
                {
                    _containProducts = value;
                    OnPropertyChanged("ContainProducts");
                }
            }
        }

        /// <summary>
        /// 订单原始数据
        /// </summary>
        public LogisticsOrder2 Source { get; set; }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Copies values from Source in place. Only the fields assigned here are reset:
            // TransType, AddServices, Package_dimension and the Package_content_* values keep
            // whatever they hold. Receiver and its Country are dereferenced without checks, so a
            // null receiver or country throws.
            this.ShopNumber = this.Source.Number;
            this.Remarks = this.Source.Remark;
            this.Package_weight = this.Source.DeclareWeight;

            this.To_name = this.Source.Receiver.Name;
            this.To_phone = this.Source.Receiver.Mobile;
            this.To_tel = this.Source.Receiver.Tel;
            this.To_countrycode = this.Source.Receiver.Country.Code;
            this.To_address = this.Source.Receiver.Street;
            this.To_city = this.Source.Receiver.City;
            this.To_postcode = this.Source.Receiver.Postcode;
            this.To_province = this.Source.Receiver.Province;

            // The product list is rebuilt only when the source has products; with none, the
            // previous list stays, and that list is null right after construction. Rebuilding
            // creates fresh OrderProduct objects, so per-product edits are lost, and bound lists
            // refresh through the ContainProducts notification.
            if (this.Source.Products != null && this.Source.Products.Count > 0)
            {
                this.ContainProducts = new ObservableCollection<OrderProduct>(
                    (from P in this.Source.Products select new OrderProduct(P)).ToArray());
            }
        }

        #region 界面显示信息



        /// <summary>
        /// 客户订单号
        /// </summary>
        public string ShopNumber
        {
            get { return shopNumber; }
            set
            {
                // Strings compare by value, so assigning an equal string raises no notification.
                if (shopNumber != value)
                {
                    shopNumber = value;
                    OnPropertyChanged("ShopNumber");
                }
            }
        }

        /// <summary>
        /// 运输方式
        /// </summary>
        public MyTypes TransType
        {
            get { return transType; }
            set
            {
                // Not touched by Reset, so a chosen transport type survives a reset.
                if (transType != value)
                {
                    transType = value;
                    OnPropertyChanged("TransType");
                }
            }
        }

        /// <summary>
        /// 增值服务
        /// </summary>
        public string AddServices
        {
            get { return addServices; }
            set
            {
                // Not filled from Source; it stays null until something assigns it.
                if (addServices != value)
                {
                    addServices = value;
                    OnPropertyChanged("AddServices");
                }
            }
        }

        /// <summary>
        /// 客户备注
        /// </summary>
        public string Remarks
        {
            get { return remarks; }
            set
            {
                // Filled from Source.Remark on each Reset.
                if (remarks != value)
                {
                    remarks = value;
                    OnPropertyChanged("Remarks");
                }
            }
        }

        /// <summary>
        /// 包裹重量g
        /// </summary>
        public double Package_weight
        {
            get { return package_weight; }
            set
            {
                // Compared exactly as doubles: a bulk-edit result equal to the current weight
                // raises no notification. Reset fills it from Source.DeclareWeight.
                if (package_weight != value)
                {
                    package_weight = value;
                    OnPropertyChanged("Package_weight");
                }
            }
        }

        /// <summary>
        /// 包裹体积m³
        /// </summary>
        public double Package_dimension
        {
            get { return package_dimension; }
            set
            {
                // Not assigned by Reset or anywhere else in this class, so it stays 0 unless set
                // from outside.
                if (package_dimension != value)
                {
                    package_dimension = value;
                    OnPropertyChanged("Package_dimension");
                }
            }
        }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string Package_content_name
        {
            get { return package_content_name; }
            set
            {
                // Like the other Package_content_* values, this is not set by Reset and starts as
                // null.
                if (package_content_name != value)
                {
                    package_content_name = value;
                    OnPropertyChanged("Package_content_name");
                }
            }
        }

        /// <summary>
        /// 单位：件PCS,套/打/枚/双/付/平方米/米/盒/块/板/卷/副/只/批/支/片/种/本/辆/台/节/把/介/升
        /// </summary>
        public string Package_content_unit
        {
            get { return package_content_unit; }
            set
            {
                if (package_content_unit != value)
                {
                    package_content_unit = value;
                    OnPropertyChanged("Package_content_unit");
                }
            }
        }

        /// <summary>
        /// 数量
        /// </summary>
        public int Package_content_count
        {
            get { return package_content_count; }
            set
            {
                // Integer count that starts at 0; Reset does not assign it.
                if (package_content_count != value)
                {
                    package_content_count = value;
                    OnPropertyChanged("Package_content_count");
                }
            }
        }

        /// <summary>
        /// 单价
        /// </summary>
        public string Package_content_cost
        {
            get { return package_content_cost; }
            set
            {
                if (package_content_cost != value)
                {
                    package_content_cost = value;
                    OnPropertyChanged("Package_content_cost");
                }
            }
        }

        /// <summary>
        /// 币种
        /// </summary>
        public string Package_content_currencyType
        {
            get { return package_content_currencyType; }
            set
            {
                // Starts as null; unlike OrderProduct's Currentcy, there is no USD default here.
                if (package_content_currencyType != value)
                {
                    package_content_currencyType = value;
                    OnPropertyChanged("Package_content_currencyType");
                }
            }
        }

        /// <summary>
        /// 商品英文名
        /// </summary>
        public string Package_content_goodsName
        {
            get { return package_content_goodsName; }
            set
            {
                if (package_content_goodsName != value)
                {
                    package_content_goodsName = value;
                    OnPropertyChanged("Package_content_goodsName");
                }
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Package_content_remarks
        {
            get { return package_content_remarks; }
            set
            {
                if (package_content_remarks != value)
                {
                    package_content_remarks = value;
                    OnPropertyChanged("Package_content_remarks");
                }
            }
        }



        //==========================收件人信息/=======================\\
        /// <summary>
        /// 收件人姓名
        /// </summary>
        public string To_name
        {
            get { return to_name; }
            set
            {
                // Filled from Receiver.Name on Reset. This is the only field checked by
                // validation, so a blank value makes Error non-empty.
                if (to_name != value)
                {
                    to_name = value;
                    OnPropertyChanged("To_name");
                }
            }
        }

        /// <summary>
        /// 座机
        /// </summary>
        public string To_tel
        {
            get { return to_tel; }
            set
            {
                // Filled from Receiver.Tel, the landline, while To_phone comes from
                // Receiver.Mobile.
                if (to_tel != value)
                {
                    to_tel = value;
                    OnPropertyChanged("To_tel");
                }
            }
        }

        /// <summary>
        /// 国家二字码
        /// </summary>
        public string To_countrycode
        {
            get { return to_countrycode; }
            set
            {
                // Filled from Receiver.Country.Code on Reset.
                if (to_countrycode != value)
                {
                    to_countrycode = value;
                    OnPropertyChanged("To_countrycode");
                }
            }
        }

        /// <summary>
        /// 省
        /// </summary>
        public string To_province
        {
            get { return to_province; }
            set
            {
                if (to_province != value)
                {
                    to_province = value;
                    OnPropertyChanged("To_province");
                }
            }
        }

        /// <summary>
        /// 手机
        /// </summary>
        public string To_phone
        {
            get { return to_phone; }
            set
            {
                // Filled from Receiver.Mobile on Reset.
                if (to_phone != value)
                {
                    to_phone = value;
                    OnPropertyChanged("To_phone");
                }
            }
        }

        /// <summary>
        /// 城市
        /// </summary>
        public string To_city
        {
            get { return to_city; }
            set
            {
                if (to_city != value)
                {
                    to_city = value;
                    OnPropertyChanged("To_city");
                }
            }
        }

        /// <summary>
        /// 详细地址
        /// </summary>
        public string To_address
        {
            get { return to_address; }
            set
            {
                // Filled from Receiver.Street on Reset.
                if (to_address != value)
                {
                    to_address = value;
                    OnPropertyChanged("To_address");
                }
            }
        }

        /// <summary>
        /// 邮编
        /// </summary>
        public string To_postcode
        {
            get { return to_postcode; }
            set
            {
                // Filled from Receiver.Postcode on Reset.
                if (to_postcode != value)
                {
                    to_postcode = value;
                    OnPropertyChanged("To_postcode");
                }
            }
        }

        //==========================/收件人信息=======================\\

        /// <summary>
        /// 运单是否已经提交
        /// </summary>
        public bool IsSubmitted
        {
            get { return _isSubmitted; }
            set
            {
                // The order window removes orders with this flag after a successful submission;
                // nothing in this class sets it.
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    OnPropertyChanged("IsSubmitted");
                }
            }
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    // HasErrorMessage is computed from ErrorMessage, so its change is raised here
                    // too; without it, bindings to HasErrorMessage would not update.
                    OnPropertyChanged("ErrorMessage");
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        /// <summary>
        /// 是否有错误信息
        /// </summary>
        public bool HasErrorMessage
        {
            // A message of only whitespace counts as no error.
            get { return !String.IsNullOrWhiteSpace(ErrorMessage); }
        }

        #endregion 界面显示信息

        #region 检查输入项

        public string Error
        {
            get
            {
                // Joins every non-blank per-column message with newlines. Since only To_name is
                // checked, the result is that single message or an empty string.
                var messages = new string[] { this["To_name"] };

                return string.Join(Environment.NewLine, messages.Where(e => !String.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns Resources.NotNull when To_name is null, empty or whitespace. Any other column,
        /// or a valid name, gives an empty string, which WPF treats as no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "To_name":
                        if (String.IsNullOrWhiteSpace(To_name))
                        {
                            return Resources.NotNull;
                        }
                        break;
                }

                return String.Empty;
            }
        }

        #endregion 检查输入项

        #region INotifyPropertyChanged 成员
        /// <summary>
        /// NonSerialized can only be placed on a field, so the event is declared with explicit
        /// accessors around this delegate field to keep subscribers out of serialized data.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// Virtual, so a subclass can extend notifications. It does nothing while there are no
        /// subscribers.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged 成员

        #region 界面显示所使用的字段

        /// <summary>
        /// Backing fields for the properties above, written only through those properties in this
        /// class. Until Reset or a setter assigns them, they hold their defaults: null, 0 or false.
        /// </summary>
        private ObservableCollection<OrderProduct> _containProducts;
        private string shopNumber;
        private MyTypes transType;
        private string addServices;
        private string remarks;
        private double package_weight, package_dimension;
        private string package_content_name;
        private string package_content_unit;
        private int package_content_count;
        private string package_content_cost;
        private string package_content_currencyType;
        private string package_content_goodsName;
        private string package_content_remarks;
        private string to_name;
        private string to_tel, to_countrycode, to_province, to_phone, to_city, to_address, to_postcode;
        private bool _isSubmitted;
        private string _errorMessage;

        #endregion 界面显示所使用的字段
    }
}
