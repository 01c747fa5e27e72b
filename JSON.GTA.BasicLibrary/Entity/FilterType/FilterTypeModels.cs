/*
 * Holds the typed condition values that order-filter items store as JSON, with helpers that test
 * an order's value against them. OrderFilterItemHelper picks the condition class from the item's
 * field. When the item has no stored condition, it falls back to an empty one, which in each class
 * accepts any value and shows as empty text. Property setters raise change notices, and the
 * interval class reports reversed bounds so a bound editor can show the message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity.Filter;

namespace JSON.GTA.Entity.FilterType
{
    /// <summary>
    /// 筛选条件一项的条件值（以 JSON 保存在 OrderFilterItemModel.FilterJson）
    /// </summary>
    public interface IOrderFilterInterface
    {
    }

    /// <summary>
    /// 一组值；比较时不分大小写、忽略首尾空白。没有值时任何值都满足。
    /// </summary>
    public class StringArrayTypeModel : NotifyEntity, IOrderFilterInterface
    {
        private List<string> _datas;
        public List<string> Datas
        {
            get { return _datas; }
            set { _datas = value; OnPropertyChanged("Datas"); }
        }

        public bool Compare(string value)
        {
            // A null or empty list matches everything, so an untouched condition filters nothing.
            if (Datas == null || Datas.Count == 0)
                return true;
            // Null input is treated as empty text; for example, the list [" Paypal "] matches
            // "paypal".
            return Datas.Any(d => d != null && d.Trim().Equals((value ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public override string ToString()
        {
            return Datas != null && Datas.Count > 0 ? string.Join(",", Datas) : string.Empty;
        }
    }

    /// <summary>
    /// 包含或不包含这组值
    /// </summary>
    public class ContainsTypeModel : StringArrayTypeModel
    {
        private bool _isContains;
        public bool IsContains
        {
            get { return _isContains; }
            set { _isContains = value; OnPropertyChanged("IsContains"); }
        }

        /// <summary>
        /// 包含时值要在这组中，不包含时值不能在这组中
        /// </summary>
        public bool CompareWithContains(string value)
        {
            // With IsContains false the result is the inverse of Compare; for Datas ["US"], the
            // value "us" gives false.
            return Compare(value) == IsContains;
        }

        public override string ToString()
        {
            if (Datas == null || Datas.Count == 0)
                return string.Empty;
            return (IsContains ? "包含 | " : "不包含 | ") + string.Join(",", Datas);
        }
    }

    /// <summary>
    /// 区间；0 表示这一端不限
    /// </summary>
    public class IntervalTypeModel : NotifyEntity, IOrderFilterInterface, IDataErrorInfo
    {
        private double _maxValue;
        public double MaxValue
        {
            get { return _maxValue; }
            // Both bounds are re-notified so the IDataErrorInfo check on the other field refreshes
            // too.
            set { _maxValue = value; OnPropertyChanged("MaxValue"); OnPropertyChanged("MinValue"); }
        }

        private double _minValue;
        public double MinValue
        {
            get { return _minValue; }
            set { _minValue = value; OnPropertyChanged("MinValue"); OnPropertyChanged("MaxValue"); }
        }

        public bool Compare(double value)
        {
            // Bounds are inclusive, and a bound of 0 or less is ignored. With Min 10 and Max 0, 10
            // passes, 9 fails and any larger value passes.
            if (MinValue > 0 && value < MinValue) return false;
            if (MaxValue > 0 && value > MaxValue) return false;
            return true;
        }

        public override string ToString()
        {
            // The text depends on which ends are set: Min 0 and Max 50 gives 小于50, and Min 10 and
            // Max 0 gives 大于10.
            if (MinValue == 0 && MaxValue == 0) return string.Empty;
            if (MinValue == 0) return string.Format("小于{0}", MaxValue);
            if (MaxValue == 0) return string.Format("大于{0}", MinValue);
            return string.Format("{0} - {1}", MinValue, MaxValue);
        }

        public string Error
        {
            get { return this["MinValue"]; }
        }

        public string this[string columnName]
        {
            get
            {
                // Reversed bounds are reported only when both are non-zero, under either
                // property's name.
                if ((columnName == "MinValue" || columnName == "MaxValue") && MinValue != 0 && MaxValue != 0 && MinValue > MaxValue)
                    return "最小值不能大于最大值";
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// 订单金额区间；IsMatchingMaxPrice 时合并订单按其中最贵的子单比较
    /// </summary>
    public class IntervalMaxTypeModel : IntervalTypeModel
    {
        private bool _isMatchingMaxPrice;
        public bool IsMatchingMaxPrice
        {
            get { return _isMatchingMaxPrice; }
            set { _isMatchingMaxPrice = value; OnPropertyChanged("IsMatchingMaxPrice"); }
        }

        public override string ToString()
        {
            string s = base.ToString();
            // The prefix is added only when a range is shown, so an empty interval stays empty
            // text.
            return IsMatchingMaxPrice && s.Length > 0 ? "合并单匹配最贵单|" + s : s;
        }
    }

    /// <summary>
    /// 一个整数界限；0 表示不限（比较总是满足）
    /// </summary>
    public class IntValueTypeModel : NotifyEntity, IOrderFilterInterface
    {
        private int _value;
        public int Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); }
        }

        public bool Greater(int value)
        {
            // Both tests are strict: with Value 5, Greater(5) and Less(5) are false and Greater(6)
            // is true; Value 0 passes every number.
            return Value == 0 || value > Value;
        }

        public bool Less(int value)
        {
            return Value == 0 || value < Value;
        }

        public override string ToString()
        {
            // Negative values also show as empty.
            return Value > 0 ? Value.ToString() : string.Empty;
        }
    }

    public static class OrderFilterItemHelper
    {
        /// <summary>
        /// 按字段读出条件；没有条件时为该字段类型的空条件
        /// </summary>
        public static IOrderFilterInterface OrderFilterItemConverter(OrderFilterItemModel item)
        {
            // Fields not listed, such as Country or ProductName, use ContainsTypeModel, as does
            // any unnamed field value.
            switch (item.FilterField)
            {
                case FilterFieldType.OrderTotalPrice:
                    // A null result falls back to a new empty condition, so this method does not
                    // return null for an item it can read.
                    return item.ToFilterTypeModel<IntervalMaxTypeModel>() ?? new IntervalMaxTypeModel();
                case FilterFieldType.DeclaredWeight:
                case FilterFieldType.DeclaredTotalPrice:
                case FilterFieldType.ProductQuantity:
                case FilterFieldType.ShippingCost:
                case FilterFieldType.FinishDay:
                    return item.ToFilterTypeModel<IntervalTypeModel>() ?? new IntervalTypeModel();
                case FilterFieldType.ReceiverChar:
                case FilterFieldType.ReceiverWord:
                    return item.ToFilterTypeModel<IntValueTypeModel>() ?? new IntValueTypeModel();
                case FilterFieldType.ShopId:
                case FilterFieldType.ProductProperty:
                case FilterFieldType.HandlerContainsNumber:
                case FilterFieldType.LogisticsStatus:
                case FilterFieldType.IsAePlusOrder:
                case FilterFieldType.CommodityCharacteristics:
                case FilterFieldType.BlackList:
                case FilterFieldType.IsTrsOrder:
                    return item.ToFilterTypeModel<StringArrayTypeModel>() ?? new StringArrayTypeModel();
                default:
                    return item.ToFilterTypeModel<ContainsTypeModel>() ?? new ContainsTypeModel();
            }
        }
    }
}
