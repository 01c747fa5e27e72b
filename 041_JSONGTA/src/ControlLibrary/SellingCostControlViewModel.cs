/*
 * Holds the purchase cost, shipping cost and shipping inputs for one product and works out the
 * shipping cost from a freight template. Setting Weight or SelectCountryCode runs calculate. It
 * looks up the template chosen by SelectFreightId in the freight list of the OrderLogisticsRuleBLL
 * instance and finds the first item for the chosen country whose weight range holds the weight. It
 * then writes the price into ShippingCost. Choosing a new template clears the country, so the user
 * picks a country again before a new price is worked out. The IDataErrorInfo indexer requires the
 * template, country and weight only when SelectEstimateType is EstimateType.运费模板.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity.LogisticsRule;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary
{
    public class SellingCostControlViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region 属性

        /// <summary>
        /// Handlers are stored here through the explicit add/remove accessors of PropertyChanged.
        /// NonSerialized keeps the subscribers out of binary serialization of the object.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private EstimateType _selectEstimateType;
        /// <summary>
        /// 选择估算类似
        /// </summary>
        public EstimateType SelectEstimateType
        {
            get { return _selectEstimateType; }
            set
            {
                if (_selectEstimateType != value)
                {
                    _selectEstimateType = value;
                    OnPropertyChanged("SelectEstimateType");
                }
            }
        }
        private double _cost;

        /// <summary>
        /// 进货成本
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
                }
            }
        }

        private double _shippingCost;
        /// <summary>
        /// 运输成本
        /// </summary>
        public double ShippingCost
        {
            get { return _shippingCost; }
            set
            {
                if (_shippingCost != value)
                {
                    _shippingCost = value;
                    OnPropertyChanged("ShippingCost");
                }
            }
        }
        private int _weight;

        /// <summary>
        /// 单品重量(g)
        /// </summary>
        public int Weight
        {
            get { return _weight; }
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                    // A weight change prices the shipping again at once. Nothing is computed until
                    // a template, a country and a positive weight are all set.
                    calculate();
                }
            }
        }

        private int _selectFreightId;

        /// <summary>
        /// 选择的运费模板Id
        /// </summary>
        public int SelectFreightId
        {
            get { return _selectFreightId; }
            set
            {
                if (_selectFreightId != value)
                {
                    // Clearing the country raises its change and runs calculate, which stops early
                    // because the country is now null. ShippingCost keeps its last value until a
                    // new country is chosen.
                    _selectFreightId = value;
                    OnPropertyChanged("SelectFreightId");

                    //改变目的国家
                    SelectCountryCode = null;
                }
            }
        }



        private List<string> _countrys;
        /// <summary>
        /// 运输国家
        /// </summary>
        public List<string> Countrys
        {
            get { return _countrys; }
            set
            {
                if (_countrys != value)
                {
                    _countrys = value;
                    OnPropertyChanged("Countrys");
                }
            }
        }


        private string _selectCountryCode;
        /// <summary>
        /// 选择的运输国家
        /// </summary>
        public string SelectCountryCode
        {
            get { return _selectCountryCode; }
            set
            {
                if (_selectCountryCode != value)
                {
                    _selectCountryCode = value;
                    OnPropertyChanged("SelectCountryCode");

                    //自动计算成本
                    calculate();
                }
            }
        }


        /// <summary>
        /// 根据重量、国家计算成本
        /// </summary>
        private void calculate()
        {
            //最后再计算运费
            if (SelectFreightId > 0 && !string.IsNullOrWhiteSpace(SelectCountryCode) && Weight > 0)
            {
                //根据选中的运费模板找到匹配的国家的价格数据
                LogisticsFreightModel model = OrderLogisticsRuleBLL.CreateInstances().Freights.FirstOrDefaultForThread(s => s.SeqId == SelectFreightId);
                // If no template has this SeqId, ShippingCost is left as it was.
                if (model != null)
                {
                    // Items are checked in list order, and the break below makes the first item
                    // that matches both country and weight the one that sets the price.
                    foreach (LogisticsFreightItemModel item in model.LogisticsFreightItems)
                    {
                        if (SelectCountryCode == item.CountryCode)
                        {
                            // Both ends of the range are inclusive, so a weight equal to EndWeight
                            // of one item and StartWeight of the next is priced by the earlier
                            // item.
                            if (Weight >= item.StartWeight && Weight <= item.EndWeight)
                            {
                                double result = 0;
                                ////（R-K）/P再将得数规整为小数点后2位，即如果K的单位为KG，P的单位为千克，则单位是元/千克
                                double oneResult = Weight - item.OneWeight.GetValueOrDefault();
                                // Weight minus first weight is zero or less, so only the
                                // first-weight price and the registered fee apply. For example,
                                // OneWeight 100, OneWeightFreight 10, RegisteredFreight 8 and
                                // Weight 80 give 18.
                                if (oneResult <= 0)//第一个区间内，不需要算续磅
                                {
                                    result = Math.Round(item.OneWeightFreight ?? 0, 5) + Math.Round(item.RegisteredFreight ?? 0, 5);
                                }
                                else
                                {
                                    int continueResult = 0;
                                    //再将得数向上取整数，即如果得数的小数型数值大于0，则取整数部分+1为续磅的重量
                                    double valResult = Math.Round(((Weight - item.OneWeight) / (double?)item.ContinueWeight).GetValueOrDefault(), 2);
                                    if (valResult > (int)valResult)
                                    {
                                        continueResult = (int)valResult + 1;
                                    }
                                    else
                                    {
                                        continueResult = (int)valResult;
                                    }

                                    // Each fee is rounded to 5 places before summing. Continuing
                                    // the example with ContinueWeightFreight 3, 4 units give 10 +
                                    // 4 × 3 + 8 = 30.
                                    result = Math.Round(item.OneWeightFreight ?? 0, 5) + continueResult * Math.Round(item.ContinueWeightFreight ?? 0, 5) + Math.Round(item.RegisteredFreight ?? 0, 5);
                                }
                                // The total is rounded to 2 places, and the setter raises
                                // ShippingCost only if the value changed.
                                ShippingCost = Math.Round(result, 2);
                                break;
                            }
                        }
                    }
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
                    case "Cost":
                        // Purchase cost and shipping cost must be positive in every estimate mode.
                        if (Cost <= 0)
                        {
                            return "请输入采购成本！";
                        }
                        break;
                    case "ShippingCost":
                        if (ShippingCost <= 0)
                        {
                            return "请输入运费成本！";
                        }
                        break;
                    case "SelectCountryCode":
                        // The country, template and weight checks apply only in EstimateType.运费模板
                        // mode, so in other modes those fields may stay empty.
                        if (SelectEstimateType == EstimateType.运费模板 && string.IsNullOrWhiteSpace(SelectCountryCode))
                        {
                            return "请选择运送区域！";
                        }
                        break;
                    case "SelectFreightId":
                        if (SelectEstimateType == EstimateType.运费模板 && SelectFreightId <= 0)
                        {
                            return "请选择运费模板！";
                        }
                        break;
                    case "Weight":
                        if (SelectEstimateType == EstimateType.运费模板 && Weight <= 0)
                        {
                            return "请输入产品重量！";
                        }
                        break;
                    default:
                        break;
                }
                // An empty string tells the binding that the property has no error.
                return string.Empty;
            }
        }

        #endregion
    }
}
