/*
 * Holds one shipping-service choice of an eBay listing template as bindable state: every property
 * setter stores the new value and raises PropertyChanged with the property's name through
 * OnPropertyChanged, but only when the value differs from the old one. Validation is pulled, not
 * pushed: the string indexer checks one named property and returns a message or an empty string,
 * and Error asks the indexer about the two properties it validates and joins whatever messages
 * come back. Nothing is checked on assignment, so an invalid value is stored and is reported only
 * when the indexer or Error is read.
 */
using System;
using System.ComponentModel;
using JSON.GTA.BasicLibrary;
using System.Collections.Generic;
using System.Linq;
namespace JSON.GTA.Ebay.Entity
{
    public class EbayItemShippingServiceOptions : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// The handler is kept in an explicit field behind custom add and remove accessors so that
        /// the field-targeted NonSerialized attribute can be placed on it. The accessors only
        /// combine delegates into that field or remove them from it.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// 通知UI属性发生了变化
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising when no one has subscribed. Subscribers receive this
            // instance as the sender and the literal name passed by the setter, which must match
            // the property for name-based listeners to react.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        #endregion

        #region Properties

        private int? _seqID;
        /// <summary>
        /// ID
        /// </summary>
        public int? SeqID
        {
            set
            {
                // Comparing int? values treats two nulls as equal, so assigning null over null
                // raises nothing, while going from null to 5 or from 5 to null does.
                if (_seqID != value)
                {
                    _seqID = value;
                    OnPropertyChanged("SeqID");
                }
            }
            get { return _seqID; }
        }


        private int _templateSeqID;
        /// <summary>
        /// 模板ID
        /// </summary>
        public int TemplateSeqID
        {
            set
            {
                if (_templateSeqID != value)
                {
                    _templateSeqID = value;
                    OnPropertyChanged("TemplateSeqID");
                }
            }
            get { return _templateSeqID; }
        }

        private bool _expeditedService;
        /// <summary>
        /// 是否加急
        /// </summary>
        public bool ExpeditedService
        {
            set
            {
                if (_expeditedService != value)
                {
                    _expeditedService = value;
                    OnPropertyChanged("ExpeditedService");
                }
            }
            get { return _expeditedService; }
        }

        private bool _supportFree;
        /// <summary>
        /// 是否支持包邮？廢棄
        /// </summary>
        public bool SupportFree
        {
            set
            {
                if (_supportFree != value)
                {
                    _supportFree = value;
                    OnPropertyChanged("SupportFree");
                }
            }
            get { return _supportFree; }
        }

        private bool _freeShipping;
        /// <summary>
        /// 是否免邮费
        /// </summary>
        public bool FreeShipping
        {
            set
            {
                // Changing this flag changes the outcome of the ShippingServiceCost check in the
                // indexer, yet only a FreeShipping notification is raised here.
                if (_freeShipping != value)
                {
                    _freeShipping = value;
                    OnPropertyChanged("FreeShipping");
                }
            }
            get { return _freeShipping; }
        }

        private double _importCharge;
        /// <summary>
        /// 进口附加费用
        /// </summary>
        public double ImportCharge
        {
            set
            {
                // The double comparison is exact: assigning 1.0 over 1.0 raises nothing. NaN never
                // equals itself, so assigning NaN raises the event on every assignment, even when
                // the field already holds NaN.
                if (_importCharge != value)
                {
                    _importCharge = value;
                    OnPropertyChanged("ImportCharge");
                }
            }
            get { return _importCharge; }
        }

        private bool _localPickup;
        /// <summary>
        /// 是否当地自提
        /// </summary>
        public bool LocalPickup
        {
            set
            {
                if (_localPickup != value)
                {
                    _localPickup = value;
                    OnPropertyChanged("LocalPickup");
                }
            }
            get { return _localPickup; }
        }

        private double _shippingInsuranceCost;
        /// <summary>
        /// 运费保险费用
        /// </summary>
        public double ShippingInsuranceCost
        {
            set
            {
                if (_shippingInsuranceCost != value)
                {
                    _shippingInsuranceCost = value;
                    OnPropertyChanged("ShippingInsuranceCost");
                }
            }
            get { return _shippingInsuranceCost; }
        }

        private string _shippingService;
        /// <summary>
        /// 配送方式
        /// </summary>
        public string ShippingService
        {
            set
            {
                // String != compares contents, so assigning an equal string from another instance
                // raises nothing.
                if (_shippingService != value)
                {
                    _shippingService = value;
                    OnPropertyChanged("ShippingService");
                }
            }
            get { return _shippingService; }
        }

        private double _shippingServiceAdditionalCost;
        /// <summary>
        /// 附加运费
        /// </summary>
        public double ShippingServiceAdditionalCost
        {
            set
            {
                if (_shippingServiceAdditionalCost != value)
                {
                    _shippingServiceAdditionalCost = value;
                    OnPropertyChanged("ShippingServiceAdditionalCost");
                }
            }
            get { return _shippingServiceAdditionalCost; }
        }

        private double _shippingServiceCost;
        /// <summary>
        /// 该配送方式的基本费用
        /// </summary>
        public double ShippingServiceCost
        {
            set
            {
                if (_shippingServiceCost != value)
                {
                    _shippingServiceCost = value;
                    OnPropertyChanged("ShippingServiceCost");
                }
            }
            get { return _shippingServiceCost; }
        }

        private int _shippingServicePriority;
        /// <summary>
        /// 配送方式优先级
        /// </summary>
        public int ShippingServicePriority
        {
            set
            {
                if (_shippingServicePriority != value)
                {
                    _shippingServicePriority = value;
                    OnPropertyChanged("ShippingServicePriority");
                }
            }
            get { return _shippingServicePriority; }
        }

        private double _shippingSurcharge;
        /// <summary>
        /// 偏远地区运费
        /// </summary>
        public double ShippingSurcharge
        {
            set
            {
                if (_shippingSurcharge != value)
                {
                    _shippingSurcharge = value;
                    OnPropertyChanged("ShippingSurcharge");
                }
            }
            get { return _shippingSurcharge; }
        }

        private int _shippingTimeMax;
        /// <summary>
        /// 最大配送时间
        /// </summary>
        public int ShippingTimeMax
        {
            set
            {
                if (_shippingTimeMax != value)
                {
                    _shippingTimeMax = value;
                    OnPropertyChanged("ShippingTimeMax");
                }
            }
            get { return _shippingTimeMax; }
        }

        private int _shippingTimeMin;
        /// <summary>
        /// 最小配送时间
        /// </summary>
        public int ShippingTimeMin
        {
            set
            {
                if (_shippingTimeMin != value)
                {
                    _shippingTimeMin = value;
                    OnPropertyChanged("ShippingTimeMin");
                }
            }
            get { return _shippingTimeMin; }
        }
        #endregion

        #region IDataErrorInfo
        public string Error
        {
            get
            {
                // Asks the indexer about the two validated properties in a fixed order, cost first
                // and then service, and drops blank results before joining. Example: with
                // FreeShipping false, ShippingServiceCost -1 and ShippingService null, both
                // messages are returned on two lines separated by Environment.NewLine. If both
                // checks pass, the result is an empty string.
                List<string> l = new List<string>();
                l.Add(this["ShippingServiceCost"]);
                l.Add(this["ShippingService"]);
                return String.Join(Environment.NewLine, l.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// 实体类型验证方法
        /// </summary>
        /// <param name="columnName">属性名</param>
        /// <returns>验证不通过的提示信息。验证通过则返回空字符串</returns>
        public string this[string columnName]
        {
            get
            {
                // Names are matched case-sensitively. Any property other than the two cases below,
                // including an unknown name or null, falls through to the empty string, which
                // means valid.
                switch (columnName)
                {

                    case "ShippingServiceCost":
                        // A negative cost is an error only when the service isn't free: -5 with
                        // FreeShipping false fails, and -5 with FreeShipping true passes. A cost
                        // of 0 passes either way because the test is strictly below zero.
                        if (!this.FreeShipping && this.ShippingServiceCost < 0)
                        {
                            return Lang.ShippingServiceCostNotNull;
                        }
                        break;

                    case "ShippingService":
                        // Null, empty and whitespace-only names all fail, so a value made only of
                        // spaces is rejected.
                        if (string.IsNullOrWhiteSpace(this.ShippingService))
                        {
                            return Lang.ShippingServiceNotNull;
                        }
                        break;

                   
                }
                return string.Empty;
            }
        }

        #endregion

    }
}
