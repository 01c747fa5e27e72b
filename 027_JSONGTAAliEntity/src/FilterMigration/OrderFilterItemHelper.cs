/*
 * Builds contract OrderFilterItems from raw condition values, picks the filter model from the
 * inputs, and returns null when there is nothing to filter on.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.Ali.Entity.FilterType;
using System;
using System.Linq;
using JSON.GTA.Ali.Entity.FilterMigration;
using OrderFilterItem = JSON.GTA.API.Contract.Entity.Filter.OrderFilterItem;

namespace JSON.GTA.Ali.Entity.FilterMigration
{
    public static class OrderFilterItemHelper
    {
        /// <summary>
        /// 生成区间条件
        /// </summary>
        /// <param name="field"></param>
        /// <param name="maxValue"></param>
        /// <param name="minValue"></param>
        /// <returns></returns>
        public static OrderFilterItem GenInvervalItem(this FilterFieldEnum field, double? maxValue, double? minValue, bool? isMatchingMax = null)
        {
            // A null bound compares as false, so an item is built only if some bound is positive;
            // max null and min 5 give MaxValue 0 and MinValue 5, while 0 and 0 give null.
            if (maxValue > 0 || minValue > 0)
            {
                IOrderFilterType filterModel;
                // A non-null flag selects IntervalMaxModel, which also stores the flag.
                if (isMatchingMax != null)
                {
                    filterModel = new IntervalMaxModel { MaxValue = maxValue ?? 0, MinValue = minValue ?? 0, IsMatchingMaxPrice = (bool)isMatchingMax };
                }
                else
                {
                    filterModel = new IntervalModel { MaxValue = maxValue ?? 0, MinValue = minValue ?? 0 };
                }

                return filterModel.ToFilterItem(field);
            }
            return null;
        }

        /// <summary>
        /// 生成整数条件
        /// </summary>
        public static OrderFilterItem GenIntItem(this FilterFieldEnum field, double? value)
        {
            if (value != null)
            {
                // The value goes through its text form, so 3 parses to 3, but a fractional value
                // such as 2.5 makes int.Parse throw FormatException.
                IOrderFilterType filterModel = new IntValueModel { Value = int.Parse(value.ToString()) };
                return filterModel.ToFilterItem(field);
            }
            return null;
        }

        /// <summary>
        /// 生成数组包含的条件
        /// </summary>
        public static OrderFilterItem GenContainItem(this FilterFieldEnum field, string[] data, FilterConditionKinds? conditionKinds = null)
        {
            // A null or empty array means no condition and returns null.
            if (data == null || !data.Any()) return null;
            IOrderFilterType filterModel;
            if (conditionKinds != null)
            {
                // Any kind other than Contains stores IsContains as false, which is exclude mode;
                // with no kind, the plain StringArrayModel is used.
                filterModel = new ContainsModel { IsContains = conditionKinds == FilterConditionKinds.Contains, Datas = data.ToList() };
            }
            else
            {
                filterModel = new StringArrayModel { Datas = data.ToList() };
            }
            return filterModel.ToFilterItem(field);
        }
    }
}
