/*
 * Computes a suggested selling price from cost, freight, profit settings and platform commission.
 * It converts that price with a chosen exchange rate and saves or loads the profit settings as
 * named templates. Every input setter calls calculate, which runs only when Error is empty or
 * whitespace. It then fills Estimate, Profit, PlatformCost, SellingRate and CostRates, and
 * refreshes Conversion when a rate is set. Templates hold the mode and the four profit settings as
 * JSON; selecting one writes them back through the setters, which recalculates. The constructor
 * loads the saved templates from SettingBLL.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary
{
    public class SellingPriceEstimateViewModel : INotifyPropertyChanged, IDataErrorInfo
    {

        #region 属性

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Created once in the constructor and used for loading, saving and deleting templates.
        /// </summary>
        private SettingBLL SettingBLL;

        private ObservableCollection<EstimateTemplate> _templates;
        /// <summary>
        /// 售价估算模板
        /// </summary>
        public ObservableCollection<EstimateTemplate> Templates
        {
            get { return _templates; }
            set
            {
                if (_templates != value)
                {
                    _templates = value;
                    OnPropertyChanged("Templates");
                }
            }
        }

        private EstimateTemplate _selectTemplate;
        /// <summary>
        /// 选择的费用估算模板
        /// </summary>
        public EstimateTemplate SelectTemplate
        {
            get { return _selectTemplate; }
            set
            {
                if (_selectTemplate != value)
                {
                    _selectTemplate = value;
                    OnPropertyChanged("SelectTemplate");
                    // Loading a template goes through the public setters, so each assigned value
                    // raises its change and recalculates.
                    setValue();
                }
            }
        }
        /// <summary>
        /// 赋值
        /// </summary>
        private void setValue()
        {
            if (SelectTemplate != null)
            {
                // Save writes the keys read here, so the anonymous type's property names in Save
                // must stay the same as these key strings.
                JObject selectJson = JsonConvert.DeserializeObject<JObject>(SelectTemplate.Content);
                // The mode is stored as the enum's name and parsed back by name. The mode is set
                // first, so the calculations that follow use the template's mode.
                SelectEstimateType = (ProfitType)Enum.Parse(typeof(ProfitType), selectJson["SelectEstimateType"].ToString());
                CostProfitRatio = selectJson["CostProfitRatio"].ToDouble(0);
                FixedProfit = selectJson["FixedProfit"].ToDouble(0);
                SellingProfit = selectJson["SellingProfit"].ToDouble(0);
                Commission = selectJson["Commission"].ToDouble(0);
            }
        }

        private ProfitType _selectEstimateType;
        /// <summary>
        /// 计算方式
        /// </summary>
        public ProfitType SelectEstimateType
        {
            get { return _selectEstimateType; }
            set
            {
                if (_selectEstimateType != value)
                {
                    _selectEstimateType = value;
                    OnPropertyChanged("SelectEstimateType");
                    calculate();
                }
            }
        }

        private double _costProfitRatio;
        /// <summary>
        /// 成本利润率
        /// </summary>
        public double CostProfitRatio
        {
            get { return _costProfitRatio; }
            set
            {
                if (_costProfitRatio != value)
                {
                    _costProfitRatio = value;
                    OnPropertyChanged("CostProfitRatio");
                    // Validation of CostProfitRatio and FixedProfit depends on both values.
                    // Raising both names makes a binding that validates either field read its
                    // error again.
                    OnPropertyChanged("FixedProfit");
                    calculate();
                }
            }
        }

        private double _fixedProfit;
        /// <summary>
        /// 固定利润
        /// </summary>
        public double FixedProfit
        {
            get { return _fixedProfit; }
            set
            {
                if (_fixedProfit != value)
                {
                    _fixedProfit = value;
                    OnPropertyChanged("FixedProfit");
                    // Raises CostProfitRatio as well, for the same shared check as in its setter.
                    OnPropertyChanged("CostProfitRatio");
                    calculate();
                }
            }
        }

        private double _sellingProfit;
        /// <summary>
        /// 销售利润
        /// </summary>
        public double SellingProfit
        {
            get { return _sellingProfit; }
            set
            {
                if (_sellingProfit != value)
                {
                    _sellingProfit = value;
                    OnPropertyChanged("SellingProfit");
                    calculate();
                }
            }
        }

        private double _commission;
        /// <summary>
        /// 平台佣金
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

        private JSON.GTA.Entity.ExchangeRate _selectExchange;
        /// <summary>
        /// 汇率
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
                    // A new rate converts the current estimate again without recomputing it.
                    ConversionPrice();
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

        private double _platformCost;
        /// <summary>
        /// 平台花费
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




        private double _estimate;
        /// <summary>
        /// 固定售价(美元)
        /// </summary>
        public double Estimate
        {
            get { return _estimate; }
            set
            {
                if (_estimate != value)
                {
                    _estimate = value;
                    OnPropertyChanged("Estimate");
                }
            }
        }

        private double _conversion;
        /// <summary>
        /// 换算后售价(RMB)
        /// </summary>
        public double Conversion
        {
            get { return _conversion; }
            set
            {
                if (_conversion != value)
                {
                    _conversion = value;
                    OnPropertyChanged("Conversion");
                }
            }
        }

        private double _sellingRate;
        /// <summary>
        /// 售价利润率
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
        /// 采购利润率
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




        #endregion

        #region INotifyPropertyChanged 成员

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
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

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public SellingPriceEstimateViewModel()
        {
            SettingBLL = SettingBLL.CreateInstance();
            // Templates start as the list returned by SettingBLL.
            Templates = new ObservableCollection<EstimateTemplate>(SettingBLL.GetTemplates());
        }

        /// <summary>
        /// 保存模板
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool Save(string name)
        {

            // The property names of this anonymous type become the JSON keys that setValue reads
            // back.
            var model = new
            {
                SelectEstimateType,
                CostProfitRatio,
                FixedProfit,
                SellingProfit,
                Commission
            };
            ////保存更新模板
            EstimateTemplate template = new EstimateTemplate() { Name = name, Content = JsonConvert.SerializeObject(model) };
            int seqid = SettingBLL.SaveEstimateTemplate(template);
            // A positive id counts as saved. The template then gets that id and joins Templates,
            // so the list shows it without a reload.
            if (seqid > 0)
            {
                template.SeqId = seqid;
                Templates.AddForThread(template);
                MessageBoxHelper.ShowMessage("保存成功！");
                return true;
            }
            MessageBoxHelper.ShowMessage("保存失败！");
            return false;
        }

        /// <summary>
        /// 删除
        /// </summary>
        public bool Delete(EstimateTemplate template)
        {
            // The template leaves Templates only if SettingBLL reports that it was deleted.
            if (SettingBLL.DeleteTemplate(template.SeqId))
            {
                Templates.RemoveForThread(template);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 计算销售价格
        /// </summary>
        private void calculate()
        {
            // No output is recomputed while Error reports a problem, so the outputs keep their
            // previous values.
            if (string.IsNullOrWhiteSpace(Error))
            {
                if (SelectEstimateType == ProfitType.成本利润)
                {
                    // Percentages are entered as whole numbers and divided by 100. With Cost 50,
                    // Freight 10, CostProfitRatio 20, FixedProfit 5 and Commission 10, the price
                    // is (60 × 1.2 + 5) / 0.9 = 85.56. Profit is 85.56 × 0.2 + 5 = 22.11, taking
                    // the ratio of the estimate, not of the cost.
                    Estimate = round(((Cost + Freight) * (1 + CostProfitRatio / 100) + FixedProfit) / (1 - Commission / 100));
                    Profit = round(Estimate * CostProfitRatio / 100 + FixedProfit);
                }
                else
                {
                    // With Cost 50, Freight 10, SellingProfit 20 and Commission 10, the price is
                    // 60 / 0.7 = 85.71, and Profit is 85.71 × 0.2 = 17.14.
                    Estimate = round((Cost + Freight) / (1 - SellingProfit / 100 - Commission / 100));
                    Profit = round(Estimate * SellingProfit / 100);
                }
                PlatformCost = round(Estimate * Commission / 100);
                // The rates are plain fractions rounded to 2 places. In the first example,
                // SellingRate is 22.11 / 85.56 = 0.26, CostRates is 22.11 / 60 = 0.37, and
                // PlatformCost is 85.56 × 0.1 = 8.56.
                SellingRate = round(Profit / Estimate);
                CostRates = round(Profit / (Cost + Freight));
                if (SelectExchange != null)
                {
                    ConversionPrice();
                }
            }
        }

        private void ConversionPrice()
        {
            if (Estimate > 0)
            {
                // Works in decimal and rounds to 2 places. For example, Estimate 85.71 with Rate
                // 650 gives 85.71 / 650 × 100 = 13.19.
                Conversion = round(Convert.ToDouble((decimal)Estimate / SelectExchange.Rate * 100));
            }
        }

        private double round(double value)
        {
            // Midpoints round away from zero, so 0.125 becomes 0.13 rather than 0.12.
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }





        #region IDataErrorInfo 成员

        public string Error
        {
            get { return this.GetError(); }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "CostProfitRatio":
                        // In cost-profit mode at least one of the two profit inputs must be
                        // positive. Both fields show the same message, so both are flagged
                        // together.
                        if (SelectEstimateType == ProfitType.成本利润 && FixedProfit <= 0 && CostProfitRatio <= 0)
                        {
                            return "成本利润率与固定利润必须填写一项！";
                        }
                        break;
                    case "FixedProfit":
                        if (SelectEstimateType == ProfitType.成本利润 && FixedProfit <= 0 && CostProfitRatio <= 0)
                        {
                            return "成本利润率与固定利润必须填写一项！";
                        }
                        break;
                    case "SellingProfit":
                        // The selling-profit rate is required only in selling-profit mode.
                        if (SelectEstimateType == ProfitType.销售利润 && SellingProfit <= 0)
                        {
                            return "请填写销售利润利润率！";
                        }
                        break;
                    case "Cost":
                        // Cost and freight must be positive in both modes.
                        if (Cost <= 0)
                        {
                            return "请填写成本！";
                        }
                        break;
                    case "Freight":
                        if (Freight <= 0)
                        {
                            return "请填写运费！";
                        }
                        break;
                    default:
                        break;
                }
                return string.Empty;
            }
        }

        #endregion
    }
}
