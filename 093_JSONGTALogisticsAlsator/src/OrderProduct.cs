/*
 * An editable line item for an order form, seeded from a LogisticsProduct2 with fallback
 * declaration values. Each property setter stores the value and raises PropertyChanged only when
 * it actually changes, so bound controls refresh once per real edit. Validation through
 * IDataErrorInfo covers only Name; every other property always reports no error.
 */
using JSON.GTA.Logistics.Alsator.Service;
using System;
using System.Linq;
using System.ComponentModel;
using JSON.GTA.Logistics.Alsator.Properties;

namespace JSON.GTA.Logistics.Alsator
{
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        public OrderProduct(LogisticsProduct2 product)
        {
            this.Name = product.TradeNameEn;
            this.CnName = product.TradeNameCn;
            this.Count = product.Quantity;
            // A missing declared weight becomes 0.1. Otherwise it is rounded to three places; for
            // example, 0.12345 becomes 0.123.
            this.Weight = (product.DeclareWeight == null) ? 0.1 : Math.Round(Convert.ToDouble(product.DeclareWeight), 3);
            // A missing declared value becomes 2. Otherwise rounding to ten places keeps nearly
            // all precision; for example, 3.5 stays 3.5.
            this.Amount = (product.DeclareValue == null) ? 2 : Math.Round(Convert.ToDouble(product.DeclareValue), 10);
            // Currency, unit and origin are fixed defaults that the user can change through the
            // setters.
            this.Currency = CurrencyCode.USD;
            this.Unit = UnitCode.件;
            this.SourceArea = "CN";
            // Joins the SKU code and properties with " / ", so A100 and Red give "A100 / Red". A
            // null part is treated as empty, giving "A100 / ".
            this.Remark = string.Join(" / ", new string[] { product.SkuCode, product.SkuProperties });
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Keeps subscribers out of binary serialization of the object.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local means a handler removed on another thread between the check and
            // the call cannot cause a null invocation.
            var handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        string remark;
        /// <summary>
        /// 应税品备注
        /// </summary>
        public string Remark
        {
            get { return remark; }
            set
            {
                // The inequality guard suppresses the event when the same value is assigned again.
                // Every setter below repeats this pattern.
                if (remark != value)
                {
                    remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }

        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        string customsNo;
        /// <summary>
        /// 应税品编码
        /// </summary>
        public string CustomsNo
        {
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

        string _name;
        /// <summary>
        /// 应税品名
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

        string _cnName;
        /// <summary>
        /// 应税品中文名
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

        /// <summary>
        /// Copied straight from Quantity with no range check, so zero or negative counts pass
        /// through.
        /// </summary>
        int _count;
        /// <summary>
        /// 应税品数量
        /// </summary>
        public int Count
        {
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

        UnitCode _unit;
        /// <summary>
        /// 应税品规格 
        /// </summary>
        public UnitCode Unit
        {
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

        double _weight;
        /// <summary>
        /// 重量
        /// </summary>
        public double Weight
        {
            get { return _weight; }
            set
            {
                // Doubles are compared exactly, so any change, even in the last digit, raises the
                // event.
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }

        double _amount;
        /// <summary>
        /// 申报价值
        /// </summary>
        public double Amount
        {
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

        CurrencyCode _currency;
        /// <summary>
        /// 申报价值的币制
        /// </summary>
        public CurrencyCode Currency
        {
            get { return _currency; }
            set
            {
                if (_currency != value)
                {
                    _currency = value;
                    OnPropertyChanged("Currency");
                }
            }
        }

        string _sourceArea;
        /// <summary>
        /// 应税品原产国
        /// </summary>
        public string SourceArea
        {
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

        #region IDataErrorInfo Members

        /// <summary>
        /// Collects messages from the column indexer, which currently checks only Name, and drops
        /// blanks. An empty string means the item is valid.
        /// </summary>
        public string Error
        {
            get
            {

                var errors = new string[] { this["Name"] };
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Column names are compared case-sensitively, so only the exact property name
                // "Name" is checked.
                if (columnName == "Name" && string.IsNullOrWhiteSpace(Name))
                {
                    return Resources.NotNull;
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
