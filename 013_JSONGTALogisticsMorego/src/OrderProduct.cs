using JSON.GTA.Entity;
using JSON.GTA.Logistics.Morego.Properties;
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.Morego
{
    /// <summary>
    /// 包裹内的产品。
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        string itemImgUrl;
        public string ItemImgUrl
        {
            get { return this.itemImgUrl; }
            set
            {
                if (this.itemImgUrl != value)
                {
                    this.itemImgUrl = value;
                    this.OnPropertyChanged("ItemImgUrl");
                }
            }
        }

        private string _remark;
        public string Remark
        {
            get { return this._remark; }
            set
            {
                if (this._remark != value)
                {
                    this._remark = value;
                    this.OnPropertyChanged("Remark");
                }
            }
        }

        public OrderProduct(LogisticsProduct2 product)
        {
            this.Name = product.TradeNameEn;
            this.CnName = product.TradeNameCn;
            this.Count = product.Quantity;
            //申报重量 Morego默认按Kg为单位
            if (product.DeclareWeight == null)
            {
                this.Weight = 0.1;
            }
            else
            {
                this.Weight = Math.Round(Convert.ToDouble(product.DeclareWeight), 3);//申报重量
            }
            //申报金额 Morego默认为美元
            if (product.DeclareValue == null)
            {
                this.Amount = 2;//申报金额
            }
            else
            {
                this.Amount = Math.Round(Convert.ToDouble(product.DeclareValue), 10);
            }
            this.Currency = CurrencyCode.USD;
            this.Unit = UnitCode.件;
            this.SourceArea = "CN";
            this.Remark = product.SkuCode + "*" + product.Quantity;//SKU编码*数量
            this.ItemImgUrl = product.ImageUri;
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
        /// (英文)
        /// </summary>
        private string _name;
        public string Name
        {
            get { return this._name; }
            set
            {
                if (this._name != value)
                {
                    this._name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// 数量
        /// </summary>
        private int _count;
        public int Count
        {
            get { return this._count; }
            set
            {
                if (this._count != value)
                {
                    this._count = value;
                    this.OnPropertyChanged("Count");
                }
            }
        }

        /// <summary>
        /// 单位
        /// </summary>
        private UnitCode _unit;
        public UnitCode Unit
        {
            get { return this._unit; }
            set
            {
                if (this._unit != value)
                {
                    this._unit = value;
                    this.OnPropertyChanged("Unit");
                }
            }
        }

        /// <summary>
        /// 申报重量
        /// </summary>
        private double _weight;
        public double Weight
        {
            get { return this._weight; }
            set
            {
                if (this._weight != value)
                {
                    this._weight = value;
                    this.OnPropertyChanged("Weight");
                }
            }
        }

        /// <summary>
        /// (中文)
        /// </summary>
        private string _cnName;
        public string CnName
        {
            get { return this._cnName; }
            set
            {
                if (this._cnName != value)
                {
                    this._cnName = value;
                    this.OnPropertyChanged("CnName");
                }
            }
        }

        /// <summary>
        /// 申报价值
        /// </summary>
        private double _amount;
        public double Amount
        {
            get { return this._amount; }
            set
            {
                if (this._amount != value)
                {
                    this._amount = value;
                    this.OnPropertyChanged("Amount");
                }
            }
        }

        /// <summary>
        /// 币种
        /// </summary>
        private CurrencyCode _currency;
        public CurrencyCode Currency
        {
            get { return this._currency; }
            set
            {
                if (this._currency != value)
                {
                    this._currency = value;
                    this.OnPropertyChanged("Currency");
                }
            }
        }

        /// <summary>
        /// 原产国代码
        /// </summary>
        private string _sourceArea;
        public string SourceArea
        {
            get { return this._sourceArea; }
            set
            {
                if (this._sourceArea != value)
                {
                    this._sourceArea = value;
                    this.OnPropertyChanged("SourceArea");
                }
            }
        }

        #region IDataErrorInfo 成员
        public string Error
        {
            get
            {
                var strs = new string[] { 
                    this["Name"],
                    this["CnName"],
                };
                return string.Join(Environment.NewLine, strs.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Name":
                        if (string.IsNullOrWhiteSpace(this.Name))
                        {
                            return Resources.NotNull;
                        }
                        break;
                    case "CnName":
                        if (string.IsNullOrWhiteSpace(this.CnName))
                        {
                            return Resources.NotNull;
                        }
                        break;
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
