/*
 * Models one variation of a listing: stock and sold quantities, start and reference prices,
 * product codes and the specifics that set it apart. Each setter raises PropertyChanged only when
 * the value changes. Validation through IDataErrorInfo stays silent until Verify(true) is called;
 * after that the indexer checks SKU, Quantity, StatrPrice, UPC, ISBN and EAN, and Error collects
 * every non-empty message.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Linq;

namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// Binary serialization covers the fields, except the event field below, which is excluded.
    /// </summary>
    [Serializable]
    public class EbayItemVariation : INotifyPropertyChanged, IDataErrorInfo
    {
        private bool _delete;
        /// <summary>
        /// 是否删除
        /// </summary>
        public bool Delete
        {
            get { return _delete; }
            set {
                if (_delete != value)
                {
                    _delete = value;
                    OnPropertyChanged("Delete");
                }
            }
        }


        private Boolean _isSelct;
        public Boolean IsSelct
        {
            get { return _isSelct; }
            set
            {
                if (_isSelct != value)
                {
                    _isSelct = value;
                    OnPropertyChanged("IsSelct");
                }
            }
        }


        private int _quantity;
        /// <summary>
        /// 销售数量
        /// </summary>
        public int Quantity
        {
            get { return _quantity; }
            set {
                if (_quantity != value)
                {
                    _quantity = value;
                    OnPropertyChanged("Quantity");
                }
            }
        }


        private int _quantitySold;
        /// <summary>
        /// 售出数量
        /// </summary>
        public int QuantitySold
        {
            get { return _quantitySold; }
            set {
                if (_quantitySold != value)
                {
                    _quantitySold = value;
                    OnPropertyChanged("QuantitySold");
                }
            }
        }

        private string _sKU;
        /// <summary>
        /// 库存管理ID
        /// </summary>
        public string SKU
        {
            get { return _sKU; }
            set {
                if (_sKU != value)
                {
                    _sKU = value;
                    OnPropertyChanged("SKU");
                }
            }
        }


        private bool _soldOffeBay;
        /// <summary>
        /// 从eBay站点之外出售变量item
        /// </summary>
        public bool SoldOffeBay
        {
            get { return _soldOffeBay; }
            set {
                if (_soldOffeBay != value)
                {
                    _soldOffeBay = value;
                    OnPropertyChanged("SoldOffeBay");
                }
            }
        }

        private bool _soldOneBay;
        /// <summary>
        /// 在单个物品出售变量item
        /// </summary>
        public bool SoldOneBay
        {
            get { return _soldOneBay; }
            set {
                if (_soldOneBay != value)
                {
                    _soldOneBay = value;
                    OnPropertyChanged("SoldOneBay");
                }
            }
        }

        private double _originalRetailPrice;
        /// <summary>
        /// 单个变体的公平零售值
        /// </summary>
        public double OriginalRetailPrice
        {
            get { return _originalRetailPrice; }
            set {
                if (_originalRetailPrice != value)
                {
                    _originalRetailPrice = value;
                    OnPropertyChanged("OriginalRetailPrice");
                }
            }
        }


        private EbayMinimumAdvertisedPriceExposureCodeType _minimumAdvertisedPriceExposure;
        /// <summary>
        /// MAP政策下的市场暴露水平
        /// </summary>
        public EbayMinimumAdvertisedPriceExposureCodeType MinimumAdvertisedPriceExposure
        {
            get { return _minimumAdvertisedPriceExposure; }
            set
            {
                if (_minimumAdvertisedPriceExposure != value)
                {
                    _minimumAdvertisedPriceExposure = value;
                    OnPropertyChanged("MinimumAdvertisedPriceExposure");
                }
            }
        }


        private double _minimumAdvertisedPrice;
        /// <summary>
        /// 项目的最低广告价格
        /// </summary>
        public double MinimumAdvertisedPrice
        {
            get { return _minimumAdvertisedPrice; }
            set {
                if (_minimumAdvertisedPrice != value)
                {
                    _minimumAdvertisedPrice = value;
                    OnPropertyChanged("MinimumAdvertisedPrice");
                }
            }
        }


        private double _madeForOutletComparisonPrice;
        /// <summary>
        /// 用于比较价格的构造物品的工厂direct store inventory listings
        /// </summary>
        public double MadeForOutletComparisonPrice
        {
            get {
                return _madeForOutletComparisonPrice;
            }
            set {
                if (_madeForOutletComparisonPrice != value)
                {
                    _madeForOutletComparisonPrice = value;
                    OnPropertyChanged("MadeForOutletComparisonPrice");
                }
            }
        }


        /// <summary>
        /// StatrPrice is the price field that validation checks: it must be above zero once
        /// verification is on.
        /// </summary>
        private double _statrPrice;
        /// <summary>
        /// 起算价
        /// </summary>
        public double StatrPrice
        {
            get { return _statrPrice; }
            set {
                if (_statrPrice != value)
                {
                    _statrPrice = value;
                    OnPropertyChanged("StatrPrice");
                }
            }
        }



        private string _upc;
        /// <summary>
        /// 通用产品代码，是由一组相对应的通用的条形码符号组成、用于对商品进行标识的一组数字。
        /// </summary>
        public string UPC
        {
            get { return _upc; }
            set {
                if (_upc != value)
                {
                    _upc = value;
                    OnPropertyChanged("UPC");
                }
            }
        }


        private string _isbn;
        /// <summary>
        /// （ISBN）国际标准书号
        /// </summary>
        public string ISBN
        {
            get { return _isbn; }
            set {
                if (_isbn != value)
                {
                    _isbn = value;
                    OnPropertyChanged("ISBN");
                }
            }
        }


        private string _ean;
        /// <summary>
        /// EAN 欧洲商品编码
        /// </summary>
        public string EAN
        {
            get { return _ean; }
            set {
                if (_ean != value)
                {
                    _ean = value;
                    OnPropertyChanged("EAN");
                }
            }
        }


        private EbayItemAttr[] _variationSpecifics;
        public EbayItemAttr[] VariationSpecifics
        {
            get { return _variationSpecifics; }
            set {
                // Arrays are compared by reference, so only assigning a different array instance
                // notifies. Changing an element in place raises nothing.
                if (_variationSpecifics != value)
                {
                    _variationSpecifics = value;
                    OnPropertyChanged("VariationSpecifics");
                }
            }
        }


        /// <summary>
        /// Starts false, so the indexer reports no errors until Verify(true) switches checking on.
        /// </summary>
        bool _isVerify;
        /// <summary>
        /// Excludes the subscribers from serialization, so bound views are not carried along when
        /// the variation is serialized.
        /// </summary>
        [field: NonSerializedAttribute()]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Turns validation on or off. It then announces SKU, Quantity and StatrPrice so that bound
        /// views query the indexer again and show or clear those three errors.
        /// </summary>
        public void Verify(bool isVerify)
        {
            _isVerify = isVerify;
            // UPC, ISBN and EAN are not announced here, so their error display refreshes only when
            // those values change or the view queries them itself.
            OnPropertyChanged("SKU");
            OnPropertyChanged("Quantity");
            OnPropertyChanged("StatrPrice");
        }

        [XmlIgnore]
        public string Error
        {
            get
            {
                // Errors are gathered in a fixed order: SKU, Quantity, StatrPrice, UPC, ISBN, EAN.
                var sb = new System.Collections.Generic.List<string>();
                sb.Add(this["SKU"]);
                sb.Add(this["Quantity"]);
                sb.Add(this["StatrPrice"]);
                sb.Add(this["UPC"]);
                sb.Add(this["ISBN"]);
                sb.Add(this["EAN"]);
                // Blank entries are dropped and the rest are joined with newlines. With
                // verification on, a 45-character SKU and a Quantity of 0 give two lines; with
                // verification off the result is empty.
                return string.Join(Environment.NewLine, sb.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        [XmlIgnore]
        public string this[string columnName]
        {
            get
            {
                // With verification off, every column, including unknown names, reports no error.
                if (!_isVerify)
                    return string.Empty;
                switch (columnName)
                {
                    case "SKU":
                        // A blank SKU passes. Only a non-blank SKU longer than 40 characters is
                        // rejected, so exactly 40 characters is accepted.
                        if (!string.IsNullOrWhiteSpace(SKU) && SKU.Length > 40)
                        {
                            return Lang.SKUMaxLength;
                        }
                        break;
                    case "Quantity":
                        // Zero and negative quantities are both rejected.
                        if (Quantity <= 0)
                        {
                            return Lang.QuantityNotNull;
                        }
                        break;
                    case "StatrPrice":
                        if (StatrPrice <= 0)
                        {
                            return Lang.PriceNotnull;
                        }
                        break;
                    case "UPC":
                        // A blank UPC passes. A UPC longer than 18 characters is rejected. The
                        // ISBN and EAN cases below use the same 18-character test.
                        if (!string.IsNullOrWhiteSpace(UPC) && (UPC).Length > 18)
                        {
                            return "UPC长度不能超过12！";
                        }
                        break;
                    case "ISBN":
                        if (!string.IsNullOrWhiteSpace(ISBN) && (ISBN).Length > 18)
                        {
                            return "ISBN长度不能超过13！";
                        }
                        break;
                    case "EAN":
                        if (!string.IsNullOrWhiteSpace(EAN) && (EAN).Length > 18)
                        {
                            return "EAN长度不能超过13！";
                        }
                        break;
                }
                // Any column not listed in the switch, and any listed column that passes, yields
                // an empty string, which IDataErrorInfo treats as no error.
                return string.Empty;
            }
        }
    }
}
