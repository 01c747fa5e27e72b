using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using JSON.GTA.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.Morego.Properties;

namespace JSON.GTA.Logistics.Morego
{
    public class MoregoOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        public MoregoOrder(LogisticsOrder2 order)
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
            this.Refernumb = this.Source.Number;
            this.ReName = this.Source.Receiver.Name;
            this.Billid = this.Source.OldLogistics.TrackingNumber;
            if (string.IsNullOrWhiteSpace(this.Source.Receiver.Tel))
            {
                this.Rectel = this.Source.Receiver.Mobile;
            }
            else
            {
                this.Rectel = this.Source.Receiver.Tel;
            }
            this.RecEmail = this.Source.Receiver.Email;
            this.RecPost = this.Source.Receiver.Postcode;
            this.Recaddr = this.Source.Receiver.Street;
            this.ReProvince = this.Source.Receiver.Province;
            this.ReCity = this.Source.Receiver.City;
            this.Country = Country2Collection.Current.FirstOrDefault(p => p.Code == this.Source.Receiver.Country.Code);
            if (null != this.Source.Products && this.Source.Products.Count() > 0)
            {
                this.ContainProduct = new ObservableCollection<OrderProduct>(
                    this.Source.Products.Select(p => new OrderProduct(p)).ToArray());
            }
        }

        #region INotifyPropertyChanged 成员

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// 单号
        /// </summary>
        public LogisticsOrder2 Source { get; private set; }

        /// <summary>
        /// 包裹内的产品。
        /// </summary>
        private ObservableCollection<OrderProduct> _containProduct;
        public ObservableCollection<OrderProduct> ContainProduct
        {
            get { return this._containProduct; }
            set
            {
                if (this._containProduct != value)
                {
                    this._containProduct = value;
                    this.OnPropertyChanged("ContainProduct");
                }
            }
        }

        private string _billid;
        /// <summary>
        /// 运单号
        /// </summary>
        public string Billid
        {
            get { return this._billid; }
            set
            {
                if (this._billid != value)
                {
                    this._billid = value;
                    this.OnPropertyChanged("Billid");
                }
            }
        }

        /// <summary>
        /// 订单号
        /// </summary>
        private string _refernumb;
        public string Refernumb
        {
            get { return this._refernumb; }
            set
            {
                if (this._refernumb != value)
                {
                    this._refernumb = value;
                    this.OnPropertyChanged("Refernumb");
                }
            }
        }

        /// <summary>
        /// 渠道号
        /// </summary>
        private Channels _channelid;
        public Channels Channelid
        {
            get { return this._channelid; }
            set
            {
                if (this._channelid != value)
                {
                    this._channelid = value;
                    this.OnPropertyChanged("Channelid");
                }
            }
        }

        /// <summary>
        /// 联系人
        /// </summary>
        private string _reName;
        public string ReName
        {
            get { return this._reName; }
            set
            {
                if (this._reName != value)
                {
                    this._reName = value;
                    this.OnPropertyChanged("ReName");
                }
            }
        }

        /// <summary>
        /// 地址
        /// </summary>
        private string _recaddr;
        public string Recaddr
        {
            get { return this._recaddr; }
            set
            {
                if (this._recaddr != value)
                {
                    this._recaddr = value;
                    this.OnPropertyChanged("Recaddr");
                }
            }
        }

        /// <summary>
        /// 电话
        /// </summary>
        private string _rectel;
        public string Rectel
        {
            get { return this._rectel; }
            set
            {
                if (this._rectel != value)
                {
                    this._rectel = value;
                    this.OnPropertyChanged("Rectel");
                }
            }
        }

        /// <summary>
        /// 公司
        /// </summary>
        private string _reccorp;
        public string Reccorp
        {
            get { return this._reccorp; }
            set
            {
                if (this._reccorp != value)
                {
                    this._reccorp = value;
                    this.OnPropertyChanged("Reccorp");
                }
            }
        }

        /// <summary>
        /// 省
        /// </summary>
        private string _reProvince;
        public string ReProvince
        {
            get { return this._reProvince; }
            set
            {
                if (this._reProvince != value)
                {
                    this._reProvince = value;
                    this.OnPropertyChanged("ReProvince");
                }
            }
        }

        /// <summary>
        /// 市
        /// </summary>
        private string _reCity;
        public string ReCity
        {
            get { return this._reCity; }
            set
            {
                if (this._reCity != value)
                {
                    this._reCity = value;
                    this.OnPropertyChanged("ReCity");
                }
            }
        }

        /// <summary>
        /// 邮政编码
        /// </summary>
        private string _recPost;
        public string RecPost
        {
            get { return this._recPost; }
            set
            {
                if (this._recPost != value)
                {
                    this._recPost = value;
                    this.OnPropertyChanged("RecPost");
                }
            }
        }

        /// <summary>
        /// 邮箱
        /// </summary>
        private string _recEmail;
        public string RecEmail
        {
            get { return this._recEmail; }
            set
            {
                if (this._recEmail != value)
                {
                    this._recEmail = value;
                    this.OnPropertyChanged("RecEmail");
                }
            }
        }

        /// <summary>
        /// 国家
        /// </summary>
        private Country2 _country;
        public Country2 Country
        {
            get { return this._country; }
            set
            {
                if (this._country != value)
                {
                    this._country = value;
                    this.OnPropertyChanged("Country");
                }
            }
        }

        /// <summary>
        /// 是否已经提交
        /// </summary>
        private bool _isSubmitted;
        public bool IsSubmitted
        {
            get { return this._isSubmitted; }
            set
            {
                if (this._isSubmitted != value)
                {
                    this._isSubmitted = value;
                    this.OnPropertyChanged("IsSubmitted");
                }
            }
        }

        /// <summary>
        /// 产生的错误消息。
        /// </summary>
        private string _errorMessage;
        public string ErrorMessage
        {
            get { return this._errorMessage; }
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

        public bool HasErrorMessage
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.ErrorMessage);
            }
        }

        #region IDataErrorInfo 成员
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ReName":
                        if (string.IsNullOrWhiteSpace(this.ReName))
                        {
                            return Resources.NotNull;
                        }
                        if (this.ReName.Length > 60)
                        {
                            return Resources.ContactLength;
                        }
                        break;
                    case "Country":
                        if (null == this.Country)
                        {
                            return Resources.NotNull;
                        }
                        break;
                    case "Channelid":
                        if (null == this.Channelid)
                        {
                            return Resources.NotNull;
                        }
                        break;
                    case "Refernumb":
                        if (null == this.Refernumb)
                        {
                            return Resources.NotNull;
                        }
                        break;
                    case "Recaddr":
                        if (string.IsNullOrWhiteSpace(this.Recaddr))
                        {
                            return Resources.NotNull;
                        }
                        if (this.Recaddr.Length > 499)
                        {
                            return Resources.RecipientAddressBeyond;
                        }
                        break;
                }
                return string.Empty;
            }
        }

        public string Error
        {
            get
            {
                var strs = new string[] { 
                    this["ReName"],
                    this["Country"],
                    this["Channelid"],
                    this["Refernumb"],
                    this["Recaddr"]
                };
                return string.Join(Environment.NewLine, strs.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
        #endregion
    }
}
