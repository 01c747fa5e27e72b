/*
 * Holds one shipment's recipient, addresses, products and submit parameters in a form that a bound
 * UI can edit and validate. Each settable property raises PropertyChanged only when its value
 * actually changes. Through IDataErrorInfo the order reports blank required fields plus the first
 * product error. Three constructors build an empty order with a given submit parameter, a bare
 * order tied to a shop, number and company, or a copy of a LogisticsOrder2's receiver and
 * products. Each constructor leaves different properties unset, so which members can be null
 * depends on the one that was used.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流订单信息
    /// </summary>
    public class LogisticsOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// NonSerialized keeps subscribers out of binary serialization of the order.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        /// <summary>
        /// Each setter passes its own property name as a string literal, so renaming a property
        /// requires changing that string too, or bindings stop refreshing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 单号
        /// </summary>
        public string Number { get; private set; }
        /// <summary>
        /// Set only by the constructors; the first constructor uses LogisticsCompany.None.
        /// </summary>
        public LogisticsCompany Company { get; private set; }
        /// <summary>
        /// 订单所属店铺
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }
        /// <summary>
        /// 物流方式
        /// </summary>
        private string _logisticsWay;
        public string LogisticsWay
        {
            get
            {
                return _logisticsWay;
            }
            set
            {
                // Strings compare by value, so assigning equal text raises no notification.
                if (_logisticsWay != value)
                {
                    _logisticsWay = value;
                    OnPropertyChanged("LogisticsWay");
                }
            }
        }
        /// <summary>
        /// 物流号
        /// </summary>
        private string _trackingNumber;
        public string TrackingNumber
        {
            get
            {
                return _trackingNumber;
            }
            set
            {
                if (_trackingNumber != value)
                {
                    _trackingNumber = value;
                    OnPropertyChanged("TrackingNumber");
                }
            }
        }
        /// <summary>
        /// 备注
        /// </summary>
        private string _remark;
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                if (_remark != value)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }

        /// <summary>
        /// 收货人名字
        /// </summary>
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// 收货国家二位代码
        /// </summary>
        private string _country;
        /// <summary>
        /// Country holds the two-letter code that validation checks; CountryEn and CountryCn have
        /// no validation rule.
        /// </summary>
        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                if (_country != value)
                {
                    _country = value;
                    OnPropertyChanged("Country");
                }
            }
        }
        /// <summary>
        /// 收货国家英文名
        /// </summary>
        private string _countryEn;
        public string CountryEn
        {
            get
            {
                return _countryEn;
            }
            set
            {
                if (_countryEn != value)
                {
                    _countryEn = value;
                    OnPropertyChanged("CountryEn");
                }
            }
        }
        /// <summary>
        /// 收货国家中文名
        /// </summary>
        private string _countryCn;
        public string CountryCn
        {
            get
            {
                return _countryCn;
            }
            set
            {
                if (_countryCn != value)
                {
                    _countryCn = value;
                    OnPropertyChanged("CountryCn");
                }
            }
        }
        /// <summary>
        /// 省
        /// </summary>
        private string _province;
        public string Province
        {
            get
            {
                return _province;
            }
            set
            {
                if (_province != value)
                {
                    _province = value;
                    OnPropertyChanged("Province");
                }
            }
        }
        /// <summary>
        /// 城市
        /// </summary>
        private string _city;
        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                if (_city != value)
                {
                    _city = value;
                    OnPropertyChanged("City");
                }
            }
        }
        /// <summary>
        /// 街道1
        /// </summary>
        private string _street1;
        public string Street1
        {
            get
            {
                return _street1;
            }
            set
            {
                if (_street1 != value)
                {
                    _street1 = value;
                    OnPropertyChanged("Street1");
                }
            }
        }
        /// <summary>
        /// 街道2
        /// </summary>
        private string _street2;
        public string Street2
        {
            get
            {
                return _street2;
            }
            set
            {
                if (_street2 != value)
                {
                    _street2 = value;
                    OnPropertyChanged("Street2");
                }
            }
        }
        /// <summary>
        /// 邮编
        /// </summary>
        private string _postcode;
        public string Postcode
        {
            get
            {
                return _postcode;
            }
            set
            {
                if (_postcode != value)
                {
                    _postcode = value;
                    OnPropertyChanged("Postcode");
                }
            }
        }
        /// <summary>
        /// 电话
        /// </summary>
        private string _tel;
        public string Tel
        {
            get
            {
                return _tel;
            }
            set
            {
                if (_tel != value)
                {
                    _tel = value;
                    OnPropertyChanged("Tel");
                }
            }
        }
        /// <summary>
        /// 移动电话
        /// </summary>
        private string _mobile;
        public string Mobile
        {
            get
            {
                return _mobile;
            }
            set
            {
                if (_mobile != value)
                {
                    _mobile = value;
                    OnPropertyChanged("Mobile");
                }
            }
        }
        /// <summary>
        /// 电子邮箱
        /// </summary>
        private string _emial;
        public string Email
        {
            get
            {
                return _emial;
            }
            set
            {
                if (_emial != value)
                {
                    _emial = value;
                    OnPropertyChanged("Email");
                }
            }
        }
        /// <summary>
        /// 发货地址
        /// </summary>
        private LogisticsAddress _sender;
        public LogisticsAddress Sender
        {
            get
            {
                return _sender;
            }
            set
            {
                // Only assigning a different address raises PropertyChanged; edits to fields
                // inside the current address object do not pass through this setter.
                if (_sender != value)
                {
                    _sender = value;
                    OnPropertyChanged("Sender");
                }
            }
        }
        /// <summary>
        /// 接货地址
        /// </summary>
        private LogisticsAddress _pickup;
        public LogisticsAddress Pickup
        {
            get
            {
                return _pickup;
            }
            set
            {
                if (_pickup != value)
                {
                    _pickup = value;
                    OnPropertyChanged("Pickup");
                }
            }
        }
        /// <summary>
        ///其他1
        /// </summary>
        private string _other1;
        public string Other1
        {
            get
            {
                return _other1;
            }
            set
            {
                if (_other1 != value)
                {
                    _other1 = value;
                    OnPropertyChanged("Other1");
                }
            }
        }
        /// <summary>
        /// 提交参数
        /// </summary>
        public SubmitParameterBase SubmitParameters { get; set; }

        /// <summary>
        /// 物流商品列表
        /// </summary>
        private ObservableCollection<LogisticsOrderProduct> _productList;
        public ObservableCollection<LogisticsOrderProduct> ProductList
        {
            get
            {
                return _productList;
            }
            set
            {
                // Replacing the collection raises PropertyChanged here; adding or removing
                // products is reported by the ObservableCollection itself.
                if (_productList != value)
                {
                    _productList = value;
                    OnPropertyChanged("ProductList");
                }
            }
        }

        /// <summary>
        /// Every string starts as empty text and both addresses as new objects, so validation
        /// immediately reports each blank required field. CurrentShop stays null. The setters run
        /// before any handler can subscribe, so no events are raised.
        /// </summary>
        public LogisticsOrder(SubmitParameterBase submitParameter)
        {
            this.City = string.Empty;
            this.Company = LogisticsCompany.None;
            this.Country = string.Empty;
            this.CountryCn = string.Empty;
            this.CountryEn = string.Empty;
            this.Email = string.Empty;
            this.LogisticsWay = string.Empty;
            this.Mobile = string.Empty;
            this.Name = string.Empty;
            this.Number = string.Empty;
            this.Pickup = new LogisticsAddress();
            this.Postcode = string.Empty;
            this.ProductList = new ObservableCollection<LogisticsOrderProduct>();
            this.Province = string.Empty;
            this.Remark = string.Empty;
            this.Sender = new LogisticsAddress();
            this.Street1 = string.Empty;
            this.Street2 = string.Empty;
            this.SubmitParameters = submitParameter;
            this.Tel = string.Empty;
            this.TrackingNumber = string.Empty;
        }

        /// <summary>
        /// Only Number, CurrentShop, Company and ProductList are set; all text fields, Sender,
        /// Pickup and SubmitParameters stay null until assigned.
        /// </summary>
        public LogisticsOrder(string number, OnlineShop currentShop, LogisticsCompany company)
        {
            this.Number = number;
            this.CurrentShop = currentShop;
            this.Company = company;
            this.ProductList = new ObservableCollection<LogisticsOrderProduct>();
        }

        /// <summary>
        /// Copies the receiver fields and the old tracking number from the source order, while
        /// Sender, Pickup, LogisticsWay, CurrentShop and SubmitParameters remain null. Receiver,
        /// its Country, OldLogistics and Products are read without null checks, so each must be
        /// present.
        /// </summary>
        public LogisticsOrder(LogisticsOrder2 logisticsOrder2, LogisticsCompany company)
        {
            ProductList = new ObservableCollection<LogisticsOrderProduct>();
            Company = company;
            Number = logisticsOrder2.Number;
            City = logisticsOrder2.Receiver.City;
            Country = logisticsOrder2.Receiver.Country.Code;
            CountryCn = logisticsOrder2.Receiver.Country.NameCN;
            CountryEn = logisticsOrder2.Receiver.Country.NameEN;
            Email = logisticsOrder2.Receiver.Email;
            Mobile = logisticsOrder2.Receiver.Mobile;
            Name = logisticsOrder2.Receiver.Name;
            Postcode = logisticsOrder2.Receiver.Postcode;
            Province = logisticsOrder2.Receiver.Province;
            Remark = logisticsOrder2.Remark;
            Street1 = logisticsOrder2.Receiver.Street1;
            Street2 = logisticsOrder2.Receiver.Street2;
            Tel = logisticsOrder2.Receiver.Tel;
            TrackingNumber = logisticsOrder2.OldLogistics.TrackingNumber;
            // 添加商品
            logisticsOrder2.Products.ToList().ForEach(p =>
            {
                // Each product is copied with fixed defaults: battery type Exclusive and an empty
                // HS code. A missing declared value or weight becomes 0. Quantity is raised to at
                // least 1, so 0 or -2 become 1 while 3 stays 3.
                ProductList.Add(new LogisticsOrderProduct(p.ProductId, p.OrderId) { BatteryIncludeType = BatteryIncludeType.Exclusive, DeclareValue = (decimal)(p.DeclareValue ?? 0), DeclareWeight = (decimal)(p.DeclareWeight ?? 0), HSCode = "", ImageUri = p.ImageUri, Quantity = p.Quantity < 1 ? 1 : p.Quantity, SkuCode = p.SkuCode, Remark = p.Remark, SkuProperties = p.SkuProperties, Subject = p.Title, TradeNameCn = p.TradeNameCn, TradeNameEn = p.TradeNameEn, Unit = p.Unit, UnitPrice = (decimal)p.UnitPrice });
            });
        }

        #region

        /// <summary>
        /// Joins every non-blank message with semicolons in the fixed field order. For example, a
        /// blank Name and Postcode give 名字不能为空;邮编不能为空, and an empty result means no errors. Tel,
        /// Mobile and Email are queried but have no case in the indexer, so they never add a
        /// message.
        /// </summary>
        public string Error
        {
            get
            {
                string[] props = new string[] 
                {  
                   this["Name"] ,
                   this["Country"] ,
                   this["Province"] ,
                   this["City"] ,
                   this["Postcode"] ,
                   this["Tel"] , 
                   this["Mobile"] , 
                   this["Email"] ,
                   this["ProductList"]
                };
                var result = from prop in props
                             where !string.IsNullOrWhiteSpace(prop)
                             select prop;
                return string.Join(";", result);
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Unknown column names, including fields with no rule, return an empty string,
                // which IDataErrorInfo treats as valid.
                switch (columnName)
                {
                    case "Name": if (string.IsNullOrWhiteSpace(Name)) return "名字不能为空";
                        break;
                    case "Country": if (string.IsNullOrWhiteSpace(Country)) return "国家简称不能为空";
                        break;
                    case "Province": if (string.IsNullOrWhiteSpace(Province)) return "省份不能为空";
                        break;
                    case "City": if (string.IsNullOrWhiteSpace(City)) return "城市不能为空";
                        break;
                    case "Postcode": if (string.IsNullOrWhiteSpace(Postcode)) return "邮编不能为空";
                        break;
                    // Stops at the first product whose Error is non-blank, so only one product
                    // message appears even when several products are invalid; an empty list
                    // passes.
                    case "ProductList": foreach (var p in ProductList)
                        {
                            if (!string.IsNullOrWhiteSpace(p.Error))
                            {
                                return p.Error;
                            }
                        }
                        break;
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
