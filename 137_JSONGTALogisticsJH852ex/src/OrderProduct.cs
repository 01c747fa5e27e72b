/*
 * Wraps one LogisticsProduct2 as a bindable declaration line that the order window bulk-edits. The
 * constructor copies the declared value, trade names, quantity and weight, and fills gaps with
 * defaults: price 0, weight 0.3, currency "USD" and unit "件". It also copies the trade names into
 * the category fields. Each setter raises PropertyChanged only on a real change, and
 * IDataErrorInfo checks only that the English declared name is not empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Logistics.JH852ex;
using JSON.GTA.Logistics.JH852ex.Properties;

namespace JSON.GTA.Logistics.JH852ex
{
    /// <summary>
    /// 订单内
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 构造新的实例
        /// </summary>
        public OrderProduct(LogisticsProduct2 source)
        {
            // A missing declared value becomes 0, and a present one is cast to double. The source
            // is not null-checked, so a null source throws here.
            this.DeclarePrice = source.DeclareValue.HasValue ? (double)source.DeclareValue.Value : 0;
            this.DeclareNameCn = source.TradeNameCn;
            this.DeclareNameEn = source.TradeNameEn;
            this.CategoryEn = source.TradeNameEn;
            this.CategoryCn = source.TradeNameCn;
            this.DeclareQuantity = source.Quantity;
            // A product without a declared weight gets 0.3, not 0.
            this.DeclareWeight = source.DeclareWeight.HasValue ? source.DeclareWeight.Value : 0.3;
            this.Currentcy = "USD";

            // The fixed unit choices. The window's unit menu takes effect only for headers that
            // appear in this list.
            this.Units = new string[] { "件", "套", "打", "公斤", "米", "双", "个", "箱" };
            // Assigns the field directly and skips notification, which has no subscribers yet
            // during construction. The lookup yields "件" because it is in the list.
            unit = Units.FirstOrDefault(s => s == "件");
            // Joins the code and properties with a slash: code A1 with properties Red gives
            // A1/Red. A null part concatenates as empty, so a null properties value gives A1/.
            Sku = source.SkuCode + "/" + source.SkuProperties;
        }

        public string[] Units { get; set; }

        #region 界面显示用
        public string Sku
        {
            get { return sku; }
            set
            {
                if (sku != value)
                {
                    sku = value;
                    OnPropertyChanged("Sku");
                }
            }
        }

        public string Unit
        {
            get { return unit; }
            set
            {
                // Setting Unit to null still notifies; the unit menu does this for a header that
                // is not in Units.
                if (unit != value)
                {
                    unit = value;
                    OnPropertyChanged("Unit");
                }
            }
        }

        public string CategoryEn
        {
            get { return _categoryEn; }
            set
            {
                if (_categoryEn != value)
                {
                    _categoryEn = value;
                    OnPropertyChanged("CategoryEn");
                }
            }
        }

        public string CategoryCn
        {
            get { return _categoryCn; }
            set
            {
                if (_categoryCn != value)
                {
                    _categoryCn = value;
                    OnPropertyChanged("CategoryCn");
                }
            }
        }

        public string Currentcy
        {
            get { return currentcy; }
            set
            {
                // Starts as USD from the constructor; nothing in this class changes it afterwards.
                if (currentcy != value)
                {
                    currentcy = value;
                    OnPropertyChanged("Currentcy");
                }
            }
        }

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

        public double DeclarePrice
        {
            get { return _declarePrice; }
            set
            {
                if (_declarePrice != value)
                {
                    _declarePrice = value;
                    OnPropertyChanged("DeclarePrice");
                }
            }
        }

        public int DeclareQuantity
        {
            get { return _declareQuantity; }
            set
            {
                // There is no lower bound here; the order window itself keeps bulk-edited
                // quantities at 1 or more.
                if (_declareQuantity != value)
                {
                    _declareQuantity = value;
                    OnPropertyChanged("DeclareQuantity");
                }
            }
        }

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

        #endregion

        #region 检查输入项

        public string Error
        {
            get
            {
                // Unlike JH852exOrder, this returns null rather than an empty string when nothing
                // is wrong, and it joins several messages with "、".
                var messages = new string[] { this["DeclareNameEn"] };
                var result = new List<string>(messages);
                result.RemoveAll(e => string.IsNullOrEmpty(e));
                if (result.Count > 0)
                {
                    return string.Join("、", result);
                }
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
                        // Uses IsNullOrEmpty, so a name of only spaces passes here, whereas the
                        // order checks its receiver name with IsNullOrWhiteSpace.
                        if (string.IsNullOrEmpty(DeclareNameEn))
                        {
                            return Resources.NotNull;
                        }
                        break;
                }

                return string.Empty;
            }
        }

        #endregion

        #region INotifyPropertyChanged 成员
        /// <summary>
        /// Same explicit-accessor event pattern as JH852exOrder, so that the delegate field can
        /// carry NonSerialized.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// Not virtual, unlike the version in JH852exOrder. It does nothing while there are no
        /// subscribers.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region 界面显示用
        /// <summary>
        /// Backing fields, written only through their properties, except unit, which the
        /// constructor sets directly.
        /// </summary>
        private string sku;
        private string unit;
        private string _categoryEn;
        private string _categoryCn;
        private string currentcy;
        private string _declareNameEn;
        private string _declareNameCn;
        private double _declarePrice;
        private int _declareQuantity;
        private double _declareWeight;
        #endregion
    }
}
