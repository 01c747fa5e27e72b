/*
 * Wraps one LogisticsProduct2 as an editable, bindable declaration line for a shipping order. The
 * constructor copies the names, quantity, SKU and HS code, fills defaults where the declared
 * weight or value is missing, and fixes currency, unit and origin. Every property setter stores
 * the value and raises PropertyChanged with its own name, but only when the value actually
 * changes. IDataErrorInfo reports a single rule: the English name must not be blank.
 */
using System.ComponentModel;
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Logistics.YunExpress
{
    /// <summary>
    /// Binding targets get change notifications from the setters and validation text from the
    /// indexer; no other members take part in either.
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 商品初始化
        /// </summary>
        /// <param name="product">商品</param>
        public OrderProduct(LogisticsProduct2 product)
        {
            this.Name = product.TradeNameEn;
            this.CnName = product.TradeNameCn;
            this.Count = product.Quantity;
            // A null declared weight becomes 0.1; otherwise it is converted and rounded to three
            // places, so 0.12345 becomes 0.123. Math.Round rounds midpoints to even by default.
            this.Weight = product.DeclareWeight == null ? 0.1 : Math.Round(Convert.ToDouble(product.DeclareWeight), 3);
            // A null declared value becomes 2; otherwise rounding to ten places leaves ordinary
            // amounts unchanged, so 3.5 stays 3.5.
            this.Amount = product.DeclareValue == null ? 2 : Math.Round(Convert.ToDouble(product.DeclareValue), 10);
            // Currency, unit and origin are not read from the product; every line starts as USD,
            // the 件 unit and CN.
            this.Currency = CurrencyCode.USD;
            this.Unit = UnitCode.件;
            this.SourceArea = "CN";
            this.Sku = product.SkuCode;
            // Remark joins SKU and quantity with an asterisk, so SKU AB12 with quantity 3 gives
            // AB12*3; later changes to Sku or Count do not update it.
            this.Remark = product.SkuCode + "*" + product.Quantity.ToString();
            this.HsCode = product.HsCode;
        }



        private string remark;
        public string Remark
        {
            get
            {
                return this.remark;
            }
            set
            {
                // String != compares by value, so null to empty still counts as a change and
                // raises the event.
                if (this.remark != value)
                {
                    this.remark = value;
                    this.OnPropertyChanged("Remark");
                }
            }
        }

        /// <summary>
        /// Handlers live in this field, marked NonSerialized, and are combined or removed by the
        /// explicit accessors below.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check means no event is raised while nobody is subscribed, which includes
            // the constructor's assignments.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        private string _name;
        /// <summary>
        /// 商品英文名称
        /// </summary>
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if (this._name != value)
                {
                    this._name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        private string _hsCode;
        /// <summary>
        /// 商品海关编码
        /// </summary>
        public string HsCode
        {
            get
            {
                return this._hsCode;
            }
            set
            {
                if (this._hsCode != value)
                {
                    this._hsCode = value;
                    this.OnPropertyChanged("HsCode");
                }
            }
        }

        private int _count;
        /// <summary>
        /// 商品数量
        /// </summary>
        public int Count
        {
            get
            {
                return this._count;
            }
            set
            {
                if (this._count != value)
                {
                    // No range check: zero or negative quantities are stored and announced like
                    // any other.
                    this._count = value;
                    this.OnPropertyChanged("Count");
                }
            }
        }

        private UnitCode _unit;
        /// <summary>
        /// 商品单位（在<see cref="UnitCode"/>枚举中）
        /// </summary>
        public UnitCode Unit
        {
            get
            {
                return this._unit;
            }
            set
            {
                if (this._unit != value)
                {
                    this._unit = value;
                    this.OnPropertyChanged("Unit");
                }
            }
        }
        private double _weight;
        /// <summary>
        /// 商品重量（以Kg为单位）
        /// </summary>
        public double Weight
        {
            get
            {
                return this._weight;
            }
            set
            {
                // Exact double comparison: any difference, however small, raises Weight.
                if (this._weight != value)
                {
                    this._weight = value;
                    this.OnPropertyChanged("Weight");
                }
            }
        }

        private string sku;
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

        private string _cnName;
        /// <summary>
        /// 商品中文名称
        /// </summary>
        public string CnName
        {
            get
            {
                return this._cnName;
            }
            set
            {
                if (this._cnName != value)
                {
                    this._cnName = value;
                    this.OnPropertyChanged("CnName");
                }
            }
        }

        private double _amount;
        /// <summary>
        /// 申报价值（大于2USD）
        /// </summary>
        public double Amount
        {
            get
            {
                return this._amount;
            }
            set
            {
                // The setter accepts any double, including zero or negative, and the indexer does
                // not check Amount.
                if (this._amount != value)
                {
                    this._amount = value;
                    this.OnPropertyChanged("Amount");
                }
            }
        }


        private CurrencyCode _currency;
        /// <summary>
        /// 申报币种（在<see cref="CurrencyCode"/>枚举中）
        /// </summary>
        public CurrencyCode Currency
        {
            get
            {
                return this._currency;
            }
            set
            {
                if (this._currency != value)
                {
                    this._currency = value;
                    this.OnPropertyChanged("Currency");
                }
            }
        }

        private string _sourceArea;
        /// <summary>
        /// 原产地区域 默认为CN
        /// </summary>
        public string SourceArea
        {
            get
            {
                return this._sourceArea;
            }
            set
            {
                if (this._sourceArea != value)
                {
                    this._sourceArea = value;
                    this.OnPropertyChanged("SourceArea");
                }
            }
        }

        /// <summary>
        /// 错误
        /// </summary>
        public string Error
        {

            get
            {
                // Only Name is collected, so Error is either empty or the single NotNull message;
                // checking another column means listing it here too.
                var properties = new[] { this["Name"] };
                return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// 获取错误这些特殊提示是在这里添加的
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {

            get
            {
                // A null or unknown column name returns the empty string, which binding treats as
                // no error.
                if (columnName != null)
                {
                    if (columnName == "Name")
                    {
                        // Whitespace-only names fail the same as null or empty ones.
                        if (string.IsNullOrWhiteSpace(this.Name))
                        {
                            return Properties.Resources.NotNull;
                        }
                    }
                }
                return string.Empty;
            }
        }
    }
}
