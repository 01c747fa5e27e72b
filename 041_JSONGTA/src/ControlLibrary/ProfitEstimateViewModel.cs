/*
 * Holds the inputs and results of a profit estimate and recalculates them whenever an input
 * changes. A change to SellingPrice or SelectExchange converts the price to RMB through
 * ConversionPrice. That conversion, or a change to Commission, Cost or Freight, runs calculate,
 * which fills PlatformCost, Profit, SellingRate and CostRates. The IDataErrorInfo indexer requires
 * all four inputs to be positive. calculate does nothing while Error (from
 * ErrorDataInfoExt.GetError) is non-blank, so the results keep their last values meanwhile.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 利润估算
    /// </summary>
    public class ProfitEstimateViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 当属性改变的时候引发此事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性更改触发
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private double _sellingPrice;
        /// <summary>
        /// 预期售价
        /// </summary>
        public double SellingPrice
        {
            get { return _sellingPrice; }
            set
            {
                if (_sellingPrice != value)
                {
                    _sellingPrice = value;
                    OnPropertyChanged("SellingPrice");
                    // Only the conversion runs here. calculate follows through the SellingPriceRMB
                    // setter, and only if the converted value differs from the current one.
                    ConversionPrice();
                }
            }
        }

        private double _sellingPriceRMB;
        /// <summary>
        /// 售价（人民币）
        /// </summary>
        public double SellingPriceRMB
        {
            get { return _sellingPriceRMB; }
            set
            {
                if (_sellingPriceRMB != value)
                {
                    _sellingPriceRMB = value;
                    OnPropertyChanged("SellingPriceRMB");
                    // Recalculates on every actual RMB change, whether it comes from
                    // ConversionPrice or from a direct assignment.
                    calculate();
                }
            }
        }

        private double _commission;
        /// <summary>
        /// 平台佣金（百分比）
        /// </summary>
        public double Commission
        {
            get { return _commission; }
            set
            {
                if (_commission != value)
                {
                    _commission = value;
                    OnPropertyChanged("Commission");
                    calculate();
                }
            }
        }

        private double _cost;
        /// <summary>
        /// 成本
        /// </summary>
        public double Cost
        {
            get { return _cost; }
            set
            {
                if (_cost != value)
                {
                    _cost = value;
                    OnPropertyChanged("Cost");
                    calculate();
                }
            }
        }

        private double _freight;
        /// <summary>
        /// 运费
        /// </summary>
        public double Freight
        {
            get { return _freight; }
            set
            {
                if (_freight != value)
                {
                    _freight = value;
                    OnPropertyChanged("Freight");
                    calculate();
                }
            }
        }

        /// <summary>
        /// A result property filled by calculate; setting it triggers no further recalculation.
        /// </summary>
        private double _platformCost;
        /// <summary>
        /// 平台费用
        /// </summary>
        public double PlatformCost
        {
            get { return _platformCost; }
            set
            {
                if (_platformCost != value)
                {
                    _platformCost = value;
                    OnPropertyChanged("PlatformCost");
                }
            }
        }

        private double _profit;
        /// <summary>
        /// 利润
        /// </summary>
        public double Profit
        {
            get { return _profit; }
            set
            {
                if (_profit != value)
                {
                    _profit = value;
                    OnPropertyChanged("Profit");
                }
            }
        }

        private double _sellingRate;
        /// <summary>
        /// 销售利润率
        /// </summary>
        public double SellingRate
        {
            get { return _sellingRate; }
            set
            {
                if (_sellingRate != value)
                {
                    _sellingRate = value;
                    OnPropertyChanged("SellingRate");
                }
            }
        }

        private double _costRates;
        /// <summary>
        /// 成本利润率
        /// </summary>
        public double CostRates
        {
            get { return _costRates; }
            set
            {
                if (_costRates != value)
                {
                    _costRates = value;
                    OnPropertyChanged("CostRates");
                }
            }
        }

        private JSON.GTA.Entity.ExchangeRate _selectExchange;
        /// <summary>
        /// 选中汇率
        /// </summary>
        public JSON.GTA.Entity.ExchangeRate SelectExchange
        {
            get { return _selectExchange; }
            set
            {
                if (_selectExchange != value)
                {
                    _selectExchange = value;
                    OnPropertyChanged("SelectExchange");
                    ConversionPrice();
                }
            }
        }

        /// <summary>
        /// Example: RMB 650, commission 5, cost 400 and freight 150 give PlatformCost 32.5 and
        /// Profit 67.5. SellingRate is 67.5 / 650 ≈ 0.1038, rounded to 0.10, and CostRates is 67.5
        /// / 550 ≈ 0.1227, rounded to 0.12. Both rates are fractions, not percentages.
        /// </summary>
        private void calculate()
        {
            if (string.IsNullOrWhiteSpace(Error))
            {
                PlatformCost = round(SellingPriceRMB * Commission / 100d);
                // Profit itself is left unrounded; only PlatformCost and the two rates pass
                // through round.
                Profit = SellingPriceRMB - Cost - Freight - PlatformCost;
                SellingRate = round(Profit / SellingPriceRMB);
                CostRates = round(Profit / (Cost + Freight));
            }
        }

        /// <summary>
        /// Treats Rate as the RMB amount for 100 units of the selling currency, so a price of 100
        /// at rate 650 gives 650. The product is computed in decimal and converted back to double
        /// before rounding. With no rate selected, SellingPriceRMB keeps its previous value.
        /// </summary>
        private void ConversionPrice()
        {
            if (SelectExchange == null)
            {
                return;
            }
            SellingPriceRMB = round(Convert.ToDouble((decimal)SellingPrice * SelectExchange.Rate / 100m));
        }

        /// <summary>
        /// Rounds to two decimals with ties away from zero, so 0.125 becomes 0.13 rather than 0.12.
        /// </summary>
        private double round(double value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }

        public string Error
        {
            get { return ErrorDataInfoExt.GetError(this); }
        }

        /// <summary>
        /// Validation per property: SellingPrice, Commission, Cost and Freight must each be above
        /// zero, with one message for each, and any other property name is valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SellingPrice":
                        if (SellingPrice <= 0d)
                        {
                            return "请输入预期售价";
                        }
                        break;
                    case "Commission":
                        if (Commission <= 0d)
                        {
                            return "请输入平台佣金";
                        }
                        break;
                    case "Cost":
                        if (Cost <= 0d)
                        {
                            return "请填写成本！";
                        }
                        break;
                    case "Freight":
                        if (Freight <= 0d)
                        {
                            return "请填写运费！";
                        }
                        break;
                }
                return string.Empty;
            }
        }
    }
}
