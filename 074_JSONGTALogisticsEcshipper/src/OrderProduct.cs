/*
 * Wraps one LogisticsProduct2 as an editable, change-notifying item line that EcshipperOrders
 * holds in ContainProduct. The constructor copies the declaration data and fills defaults. The
 * setters raise PropertyChanged only on real changes, and IDataErrorInfo reports a blank Name.
 * Helper.Submit rejects an order while any item's Error is non-blank, then maps these properties
 * to the items of its request: Name to description_en, CnName to description_cn, Amount to value
 * and SourceArea to origin.
 */
namespace JSON.GTA.Logistics.Ecshipper
{
    using JSON.GTA.Logistics;
    using JSON.GTA.Logistics.Ecshipper.Properties;
    using System;
    using System.ComponentModel;
    using System.Linq;

    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private string _skuCode;
        private string _hsCode;
        private string _title;
        private string _name;
        private string _cnName;
        /// <summary>
        /// Submit multiplies Amount and Weight by this count when totalling an order.
        /// </summary>
        private int _count;
        private double _weight;
        private double _amount;
        private string _sourceArea;

        /// <summary>
        /// The product is dereferenced at once, so it must not be null. No handler can be attached
        /// before the constructor finishes, so these setter calls notify nobody.
        /// </summary>
        public OrderProduct(LogisticsProduct2 product)
        {
            this.Name = product.TradeNameEn;
            this.CnName = product.TradeNameCn;
            this.Count = product.Quantity;
            // A declared weight is scaled by 1000, so 0.25 becomes 250.0. Without a declared
            // weight, the value is 0.1 as is.
            this.Weight = !product.DeclareWeight.HasValue ? 0.1 : ((product.DeclareWeight.Value * 1000.0));
            // A declared value is rounded to 10 decimal places. Without one, the unit price
            // defaults to 2.0.
            this.Amount = !product.DeclareValue.HasValue ? 2.0 : Math.Round(Convert.ToDouble(product.DeclareValue), 10);
            // Every new item starts with origin "CN"; it can be changed through the setter
            // afterwards.
            this.SourceArea = "CN";
            SkuCode = product.SkuCode;
            Title = product.Title;
            HsCode = product.HsCode;
        }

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
        /// Raises PropertyChanged with the given name and does nothing when there are no
        /// subscribers.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// SKU
        /// </summary>
        public string SkuCode
        {
            get
            {
                return _skuCode;
            }
            set
            {
                if (_skuCode != value)
                {
                    _skuCode = value;
                    OnPropertyChanged("SkuCode");
                }
            }
        }

        /// <summary>
        /// 海关税则号
        /// </summary>
        public string HsCode
        {
            get
            {
                return _hsCode;
            }
            set
            {
                if (_hsCode != value)
                {
                    _hsCode = value;
                    OnPropertyChanged("HsCode");
                }
            }
        }

        /// <summary>
        /// 英文品名
        /// <remarks>取 LogisticsProduct.Title 属性</remarks>
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// 申报商品英文名字
        /// </summary>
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
        /// 申报商品的中文名字
        /// </summary>
        public string CnName
        {
            get
            {
                return _cnName;
            }
            set
            {
                if (_cnName != value)
                {
                    _cnName = value;
                    OnPropertyChanged("CnName");
                }
            }
        }

        /// <summary>
        /// 申报数量
        /// </summary>
        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                if (_count != value)
                {
                    _count = value;
                    OnPropertyChanged("Count");
                }
            }
        }

        /// <summary>
        /// 申报重量
        /// </summary>
        public double Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                // Doubles compare exactly here, so even a tiny rounding difference raises Weight.
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }

        /// <summary>
        /// 申报单价
        /// </summary>
        public double Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                if (_amount != value)
                {
                    _amount = value;
                    OnPropertyChanged("Amount");
                }
            }
        }

        /// <summary>
        /// 货物来源地区
        /// </summary>
        public string SourceArea
        {
            get
            {
                return _sourceArea;
            }
            set
            {
                if (_sourceArea != value)
                {
                    _sourceArea = value;
                    OnPropertyChanged("SourceArea");
                }
            }
        }

        /// <summary>
        /// Only Name is checked, so Error is either empty or Resources.NotNull. Submit shows the
        /// first non-blank product Error as the order's message.
        /// </summary>
        public string Error
        {
            get
            {
                string[] names = new string[] { this["Name"] };
                return string.Join(Environment.NewLine, from e in names
                                                        where !string.IsNullOrWhiteSpace(e)
                                                        select e);
            }
        }

        /// <summary>
        /// A blank Name yields Resources.NotNull, and any other column, null included, yields an
        /// empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string message = string.Empty;
                if (columnName == null)
                {
                }
                else if (columnName != "Name")
                {
                }
                else if (string.IsNullOrWhiteSpace(Name))
                {
                    message = Resources.NotNull;
                }
                return message;
            }
        }
    }
}
