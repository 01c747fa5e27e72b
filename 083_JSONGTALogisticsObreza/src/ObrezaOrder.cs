using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.Obreza
{
    /// <summary>
    /// 物流订单[已构造]
    /// </summary>
    internal class ObrezaOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        #region 属性 

        /// <summary>
        /// 预先缴纳增值税选项
        /// </summary>
        public static List<Channels> PrePaymentOfVats = new List<Channels>() { new Channels("IOSS", "1300"), new Channels("NO-IOSS", "1301"), new Channels("OTHER", "1302") };


        /// <summary>
        /// 要处理的数据
        /// </summary>
        public LogisticsOrder2 Source
        {
            get;
            private set;
        }

        /// <summary>
        /// 包含的商品列表
        /// </summary>
        public ObservableCollection<OrderProduct> ContainProduct
        {
            get
            {
                return _containProduct;
            }
            set
            {
                if (_containProduct != value)
                {
                    _containProduct = value;
                    this.OnPropertyChanged("ContainProduct");
                }
            }
        }

        /// <summary>
        /// 收件人手机
        /// </summary>
        public string RecMobile
        {
            get
            {
                return recMobile;
            }
            set
            {
                if (recMobile != value)
                {
                    recMobile = value;
                    this.OnPropertyChanged("RecMobile");
                }
            }
        }

        /// <summary>
        /// 物流跟踪号
        /// </summary>
        public string Billid
        {
            get
            {
                return _billid;
            }
            set
            {
                if (_billid != value)
                {
                    _billid = value;
                    this.OnPropertyChanged("Billid");
                }
            }
        }

        /// <summary>
        /// 订单号
        /// </summary>
        public string Refernumb
        {
            get
            {
                return _refernumb;
            }
            set
            {
                if (_refernumb != value)
                {
                    _refernumb = value;
                    this.OnPropertyChanged("Refernumb");
                }
            }
        }

        /// <summary>
        /// 订单类型
        /// </summary>
        public Channels Channelid
        {
            get
            {
                return _channelid;
            }
            set
            {
                if (_channelid != value)
                {
                    _channelid = value;
                    this.OnPropertyChanged("Channelid");
                }
            }
        }

        /// <summary>
        /// 收件人
        /// </summary>
        public string ReName
        {
            get
            {
                return _reName;
            }
            set
            {
                if (_reName != value)
                {
                    _reName = value;
                    this.OnPropertyChanged("ReName");
                }
            }
        }

        /// <summary>
        /// 收件人地址
        /// </summary>
        public string Recaddr
        {
            get
            {
                return _recaddr;
            }
            set
            {
                if (_recaddr != value)
                {
                    _recaddr = value;
                    this.OnPropertyChanged("Recaddr");
                }
            }
        }

        /// <summary>
        /// 收件人座机
        /// </summary>
        public string Rectel
        {
            get
            {
                return _rectel;
            }
            set
            {
                if (_rectel != value)
                {
                    _rectel = value;
                    this.OnPropertyChanged("Rectel");
                }
            }
        }

        /// <summary>
        /// 收件人公司
        /// </summary>
        public string Reccorp
        {
            get
            {
                return _reccorp;
            }
            set
            {
                if (_reccorp != value)
                {
                    _reccorp = value;
                    this.OnPropertyChanged("Reccorp");
                }
            }
        }

        /// <summary>
        /// 收件人省份
        /// </summary>
        public string ReProvince
        {
            get
            {
                return _reProvince;
            }
            set
            {
                if (_reProvince != value)
                {
                    _reProvince = value;
                    this.OnPropertyChanged("ReProvince");
                }
            }
        }

        /// <summary>
        /// 收件人城市
        /// </summary>
        public string ReCity
        {
            get
            {
                return _reCity;
            }
            set
            {
                if (_reCity != value)
                {
                    _reCity = value;
                    this.OnPropertyChanged("ReCity");
                }
            }
        }

        /// <summary>
        /// 收件人邮编（必填）
        /// </summary>
        public string RecPost
        {
            get
            {
                return _recPost;
            }
            set
            {
                if (_recPost != value)
                {
                    _recPost = value;
                    this.OnPropertyChanged("RecPost");
                }
            }
        }

        /// <summary>
        /// 收件人邮箱
        /// </summary>
        public string RecEmail
        {
            get
            {
                return _recEmail;
            }
            set
            {
                if (_recEmail != value)
                {
                    _recEmail = value;
                    this.OnPropertyChanged("RecEmail");
                }
            }
        }

        /// <summary>
        /// 收件人国家
        /// </summary>
        public Country2 Country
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
                    this.OnPropertyChanged("Country");
                }
            }
        }

        /// <summary>
        /// 是否提交过
        /// </summary>
        public bool IsSubmitted
        {
            get
            {
                return _isSubmitted;
            }
            set
            {
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    this.OnPropertyChanged("IsSubmitted");
                }
            }
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    this.OnPropertyChanged("ErrorMessage");
                    this.OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        /// <summary>
        /// 是否有错误信息
        /// </summary>
        public bool HasErrorMessage
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.ErrorMessage);
            }
        }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string Number
        {
            get { return Source.Number; }
        }

        private CurrencyCode _ccyCode { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public CurrencyCode CcyCode { get => _ccyCode; set {
                if (_ccyCode != value)
                {
                    _ccyCode = value;
                    OnPropertyChanged("CcyCode");
                }
        } }



        /// <summary>
        /// 税号（联邦id）企业海c关等级
        /// </summary>
        public string Vatnumber
        {
            get
            {
                return _vatnumber;
            }
            set
            {
                if (_vatnumber != value)
                {
                    _vatnumber = value;
                    this.OnPropertyChanged("Vatnumber");
                }
            }
        }

        /// <summary>
        /// 预先缴纳增值税 1300=IOSS不用缴纳，1301=No IOSS需要缴纳，1302=其他
        /// </summary>
        public Channels PrePaymentOfVat
        {
            get
            {
                return _prePaymentOfVat;
            }
            set
            {
                if (_prePaymentOfVat != value)
                {
                    _prePaymentOfVat = value;
                    this.OnPropertyChanged("PrePaymentOfVat");
                }
            }
        }

        /// <summary>
        /// IOSS交易号
        /// </summary>
        public string Ioss
        {
            get
            {
                return _ioss;
            }
            set
            {
                if (_ioss != value)
                {
                    _ioss = value;
                    this.OnPropertyChanged("Ioss");
                }
            }
        }

        #endregion 属性

        #region 构造

        /// <summary>
        /// 构造 
        /// </summary>
        public ObrezaOrder(LogisticsOrder2 order)
        {
            if (order == null)
            {
                throw new ArgumentNullException("data");
            }
            this.Source = order;
            this.reset();
        }

        public void reset()
        {
            CcyCode = CurrencyCode.USD;
            this.Refernumb = this.Source.Number;
            this.ReName = this.Source.Receiver.Name;
            this.Billid = this.Source.OldLogistics.TrackingNumber;
            this.RecMobile = this.Source.Receiver.Mobile;
            this.Rectel = string.IsNullOrWhiteSpace(this.Source.Receiver.Tel) ? this.Source.Receiver.Mobile : this.Source.Receiver.Tel;
            this.RecEmail = this.Source.Receiver.Email;
            this.RecPost = this.Source.Receiver.Postcode;
            this.Recaddr = this.Source.Receiver.Street;
            this.ReProvince = this.Source.Receiver.Province;
            this.ReCity = this.Source.Receiver.City;
            this.Country = Country2Collection.Current.FirstOrDefault(p => p.Code == this.Source.Receiver.Country.Code);


            #region 填充申报产品列表
            if (this.Source.Products != null && this.Source.Products.Count() > 0)
            {
                this.ContainProduct = new ObservableCollection<OrderProduct>(
                     this.Source.Products.Select(p => new OrderProduct(p)).ToArray());
            }
            #endregion
            #region 增值税
            PrePaymentOfVat = PrePaymentOfVats.FirstOrDefault(o => o.Code == "1300");
            var _vatnumber = SettingBLL.CreateInstance().GetTax(Source.CurrentShop.ShopId);
            switch (Source.AlreadyTaxedType)
            {
                case EUOrderType.IossNumOrder:
                    Vatnumber = Source.IossNum;
                    break;
                case EUOrderType.VatOrder:
                    Vatnumber = _vatnumber;
                    break;
                case EUOrderType.Order:
                    Vatnumber = _vatnumber;
                    break;
                case EUOrderType.Other:
                    Vatnumber = "";
                    PrePaymentOfVat = PrePaymentOfVats.FirstOrDefault(o => o.Code == "1302");
                    break;
            }
            #endregion

        }
        #endregion

        #region 字段

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private ObservableCollection<OrderProduct> _containProduct;
        private string recMobile;
        private string _billid;
        private string _refernumb;
        private Channels _channelid;
        private string _reName;
        private string _recaddr;
        private string _rectel;
        private string _reccorp;
        private string _reProvince;
        private string _reCity;
        private string _recPost;
        private string _recEmail;
        private Country2 _country;
        private bool _isSubmitted;
        private string _errorMessage;
        private string _vatnumber;
        private Channels _prePaymentOfVat;
        private string _ioss;

        #endregion

        #region INotifyPropertyChanged成员

        /// <summary>
        /// 属性值更改事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 属性值更改处理
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IDataErrorInfo 成员

        /// <summary>
        /// 验证
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ReName": if (string.IsNullOrWhiteSpace(ReName)) return Properties.Resources.NotNull;
                        else if (ReName.Length > 60) return Properties.Resources.ContactLength;
                        break;
                    case "Country": if (Country == null) return Properties.Resources.NotNull; break;
                    case "Channelid": if (Channelid == null) return Properties.Resources.NotNull; break;
                    case "Refernumb": if (Refernumb == null) return Properties.Resources.NotNull; break;
                    case "Recaddr":
                        if (string.IsNullOrWhiteSpace(Recaddr)) return Properties.Resources.NotNull;
                        else if (Recaddr.Length > 499) return Properties.Resources.RecipientAddressBeyond;
                        break;
                }

                return String.Empty;
            }
        }

        #region 没用到
        public string Error
        {
            get
            {
                string[] columns = new string[] { this["ReName"], this["Country"], this["Channelid"], this["Refernumb"], this["Recaddr"] };

                return string.Join(Environment.NewLine, columns.Where(e => !string.IsNullOrWhiteSpace(e)));

            }
        }
        #endregion      
        #endregion
    }
}
