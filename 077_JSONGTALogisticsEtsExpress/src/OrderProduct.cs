/*
 * Turns one LogisticsProduct2 into an editable, bindable customs declaration line for
 * EtsExpresOrder.ContainProduct. The constructor fills names, quantity, weight, value, unit,
 * origin and a remark, with defaults where data is missing, and each setter raises PropertyChanged
 * only on a real change. Validation requires an English name. Helper.Submit reads Error before
 * sending and maps each line into a declareInvoice entry.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace JSON.GTA.Logistics.EtsExpress
{
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The event accessors use this delegate field, and the attribute keeps it out of binary
        /// serialization.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The product is used without a null check, so it must not be null.
        /// </summary>
        public OrderProduct(LogisticsProduct2 product)
        {
            this.Name = product.TradeNameEn;
            this.CnName = product.TradeNameCn;
            this.Count = product.Quantity;
            // A missing weight defaults to 0.1. A given weight is rounded to 3 decimal places, so
            // 0.12345 becomes 0.123.
            this.Weight = !product.DeclareWeight.HasValue ? .1 : Math.Round(Convert.ToDouble(product.DeclareWeight), 3);
            // A missing value defaults to 2. A given value is rounded to 10 places, which leaves
            // ordinary prices such as 12.5 unchanged.
            this.Amount = !product.DeclareValue.HasValue ? 2 : Math.Round(Convert.ToDouble(product.DeclareValue), 10);
            // Defaults to the piece unit PCE, matched by Value.
            this.Unit = Units.FirstOrDefault(s => s.Value == "PCE");
            this.SourceArea = "CN";
            // Combines SKU and quantity, so SKU A1 with quantity 3 gives "A1*3". Submit sends this
            // as declareNote.
            this.Remark = product.SkuCode + "*" + product.Quantity.ToString();
        }
        /// <summary>
        /// 报关单号码
        /// </summary>
        public string CustomsNo
        {
            // Empty unless the user fills it. Submit sends it as the declare line's name, while
            // Name goes out as eName.
            get { return customsNo; }
            set
            {
                if (customsNo != value)
                {
                    customsNo = value;
                    OnPropertyChanged("CustomsNo");
                }
            }
        }
        private string customsNo;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return remark; }
            set
            {
                if (remark != value)
                {
                    remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }
        private string remark;
        /// <summary>
        /// 商品名称-英文
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        string _name;
        /// <summary>
        /// 商品名称-中文
        /// </summary>
        public string CnName
        {
            get { return _cnName; }
            set
            {
                if (_cnName != value)
                {
                    _cnName = value;
                    OnPropertyChanged("CnName");
                }
            }
        }
        string _cnName;
        /// <summary>
        /// 商品数量 6位以内整数
        /// </summary>
        public int Count
        {
            // Submit sends it as declarePieces and multiplies it by Amount to get the order's
            // declared total.
            get { return _count; }
            set
            {
                if (_count != value)
                {
                    _count = value;
                    OnPropertyChanged("Count");
                }
            }
        }
        int _count;
        /// <summary>
        /// 商品单位
        /// </summary>
        public static readonly MyType[] Units = { new MyType("件", "PCE"),
                                                  new MyType("套", "SET"),
                                                  new MyType("打", "DZN"),
                                                  new MyType("公斤", "KG"),
                                                  new MyType("米", "MTR"),
                                                  new MyType("双", "PR"),
                                                  new MyType("单个", "EA"),
                                                  new MyType("米", "MT"),
                                                  new MyType("箱", "BOX")
                                                };
        /// <summary>
        /// 商品单位
        /// </summary>
        public MyType Unit
        {
            // Two unit entries share the display name 米, with codes MTR and MT. Match selections
            // by Value or by instance, not by Name.
            get { return _unit; }
            set
            {
                if (_unit != value)
                {
                    _unit = value;
                    OnPropertyChanged("Unit");
                }
            }
        }
        MyType _unit;
        /// <summary>
        /// 单件重量(KG) 2位小数
        /// </summary>
        public double Weight
        {
            // Rounding to 3 places happens only in the constructor; values set later through this
            // setter are stored exactly as given.
            get { return _weight; }
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }
        double _weight;
        /// <summary>
        /// 单件申报金额（RUB） 2位小数
        /// </summary>
        public double Amount
        {
            // This is the per-unit value. The total declared for the order is Sum(Amount × Count)
            // in Submit.
            get { return _amount; }
            set
            {
                if (_amount != value)
                {
                    _amount = value;
                    OnPropertyChanged("Amount");
                }
            }
        }
        double _amount;
        /// <summary>
        /// 生产国
        /// </summary>
        public string SourceArea
        {
            // The constructor defaults this to "CN".
            get { return _sourceArea; }
            set
            {
                if (_sourceArea != value)
                {
                    _sourceArea = value;
                    OnPropertyChanged("SourceArea");
                }
            }
        }
        string _sourceArea;

        #region IDataError Members

        /// <summary>
        /// Only Name is checked, so the result is either empty or the single NotNull message.
        /// Submit stops at the first product whose result is not blank.
        /// </summary>
        public string Error
        {
            get
            {
                string[] errors = new string[1];
                errors[0] = this["Name"];

                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
        /// <summary>
        /// Unknown columns return an empty string, which means no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                switch (columnName)
                {
                    case "Name":
                        if (string.IsNullOrWhiteSpace(this.Name))
                            result = Properties.Resources.NotNull;
                        break;
                }

                return result;
            }
        }
        #endregion
    }
}
