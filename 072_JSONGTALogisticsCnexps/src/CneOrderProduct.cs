/*
 * Customs declaration line for one product in a CNE order, filled from a source product and
 * validated for data binding. The constructor copies names, price, quantity, weight, SKU and HS
 * code, substituting defaults for a missing price or weight. Only the English name, price and
 * quantity are validated. Setters raise change events only on real changes. Error joins the
 * failing checks so the owning order can report them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Logistics.Cnexps
{
    /// <summary>
    /// CNE 物流下单结构 商品描述
    /// </summary>
    public class CneOrderProduct : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// The source must not be null, as every line here reads from it.
        /// </summary>
        public CneOrderProduct(LogisticsProduct2 source)
        {
            this.DeclareNameEn = source.TradeNameEn;
            this.DeclareNameCn = source.TradeNameCn;
            // A missing declared value becomes 0, which the price rule rejects, so the line stays
            // invalid until a price is entered.
            if (source.DeclareValue.HasValue)
                this.DeclarePrice = (double)source.DeclareValue;
            else
                this.DeclarePrice = 0.0D;
            // Quantity is copied as is; the indexer reports zero or less.
            this.DeclareQuantity = source.Quantity;
            // A missing weight defaults to 0.3. Weight has no validation rule, so any value
            // passes.
            this.DeclareWeight = source.DeclareWeight.HasValue?source.DeclareWeight.Value:0.3;
            this.CxGCodeA = source.SkuCode;
            this.HsCode = source.HsCode;
        }

        string _hsCode;
        /// <summary>海关编码
        /// 
        /// </summary>
        [Display(Name = "HsCode", ResourceType = typeof(Keywords))]
        public string HsCode
        {
            get { return _hsCode; }
            set
            {
                if (_hsCode != value)
                {
                    _hsCode = value;
                    OnPropertyChanged("HsCode");
                }
            }
        }

        string _cxGCodeA;
        /// <summary>
        /// 商品货位
        /// </summary>
        [Display(Name = "CxGCodeA", ResourceType = typeof(Keywords))]
        public string CxGCodeA
        {
            get { return _cxGCodeA; }
            set
            {
                if (_cxGCodeA != value)
                {
                    _cxGCodeA = value;
                    OnPropertyChanged("CxGCodeA");
                }
            }
        }

        [field: NonSerializedAttribute()]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        string _declareNameEn;
        /// <summary>
        /// 申报名称English
        /// </summary>
        [Display(Name = "DeclareNameEn", ResourceType = typeof(Keywords))]
        public string DeclareNameEn
        {
            get { return _declareNameEn; }
            set
            {
                if (_declareNameEn != value)
                {
                    _declareNameEn = value;
                    OnPropertyChanged("DeclareNameEn");
                }
            }
        }

        string _declareNameCn;
        /// <summary>
        /// 申报名称Chinese
        /// </summary>
        [Display(Name = "DeclareNameCn", ResourceType = typeof(Keywords))]
        public string DeclareNameCn
        {
            get { return _declareNameCn; }
            set
            {
                if (_declareNameCn != value)
                {
                    _declareNameCn = value;
                    OnPropertyChanged("DeclareNameCn");
                }
            }
        }

        double _declarePrice;
        /// <summary>
        /// 申报价值
        /// </summary>
        [Display(Name = "DeclarePrice", ResourceType = typeof(Keywords))]
        public double DeclarePrice
        {
            get { return _declarePrice; }
            set
            {
                // Doubles are compared exactly, so any change, however small, raises the event.
                if (_declarePrice != value)
                {
                    _declarePrice = value;
                    OnPropertyChanged("DeclarePrice");
                }
            }
        }

        int _declareQuantity;
        /// <summary>
        /// 商品件数
        /// </summary>
        [Display(Name = "DeclareQuantity", ResourceType = typeof(Keywords))]
        public int DeclareQuantity
        {
            get { return _declareQuantity; }
            set
            {
                if (_declareQuantity != value)
                {
                    _declareQuantity = value;
                    OnPropertyChanged("DeclareQuantity");
                }
            }
        }

        double _declareWeight;
        /// <summary>
        /// 商品重量
        /// </summary>
        [Display(Name = "DeclareWeight", ResourceType = typeof(Keywords))]
        public double DeclareWeight
        {
            get { return _declareWeight; }
            set
            {
                if (_declareWeight != value)
                {
                    _declareWeight = value;
                    OnPropertyChanged("DeclareWeight");
                }
            }
        }

        public string Error
        {
            get
            {
                // HsCode, CxGCodeA, DeclareNameCn and DeclareWeight have no checks and are not
                // listed.
                List<string> list = new List<string>(new string[]
                    {
                        this["DeclareNameEn"],
                        this["DeclarePrice"],
                        this["DeclareQuantity"]
                    });
                // Empty entries are dropped. A blank English name with quantity 0 yields the two
                // messages joined by "、". A valid line yields null, which CneOrder's product check
                // treats as no error.
                list.RemoveAll(e => string.IsNullOrEmpty(e));
                if (list.Count > 0)
                    return string.Join("、", list);
                return null;
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "DeclareNameEn":
                        if (string.IsNullOrEmpty(this.DeclareNameEn))
                            return string.Format(Formats.NotNull, Keywords.DeclareNameEn);
                        break;
                    case "DeclarePrice":
                        // Zero counts as invalid, so the price must be strictly positive; there is
                        // no upper bound and no rounding.
                        if (this.DeclarePrice <= 0)
                            return string.Format(Formats.GreaterThanZero, Keywords.DeclarePrice);
                        break;
                    case "DeclareQuantity":
                        // Same rule for quantity: at least one piece is required.
                        if (this.DeclareQuantity <= 0)
                            return string.Format(Formats.GreaterThanZero, Keywords.DeclareQuantity);
                        break;
                }
                // Unchecked names and passing fields return an empty string, meaning no error.
                return string.Empty;
            }
        }
    }
}
