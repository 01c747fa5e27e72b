/*
 * Checks how a server-side order filter, whose items carry JSON in Value, becomes typed condition
 * models and how those models match values. Defaults of empty conditions, a validation message and
 * the shop a filter field belongs to are checked too.
 */
using System.Collections.Generic;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using Xunit;

namespace Basic.Tests
{
    public class OrderFilterTests
    {
        [Fact]
        public void ServerFilterIsReadIntoTypedConditions()
        {
            var info = new OrderFilterInfo
            {
                SeqId = 12,
                Name = "欧洲大单",
                OrderFilterItems = new List<OrderFilterItem>
                {
                    new OrderFilterItem { FieldId = 2, Value = "{\"IsContains\":false,\"Datas\":[\"US\",\"ca\"]}" },
                    new OrderFilterItem { FieldId = 3, Value = "{\"MinValue\":50,\"MaxValue\":0,\"IsMatchingMaxPrice\":true}" },
                    null,
                },
            };

            // The null item is dropped, so two conditions remain.
            var filter = OrderFilterModel.SetOrderFileterConverter(info);

            Assert.Equal(2, filter.OrderFilterItems.Length);
            var country = (ContainsTypeModel)OrderFilterItemHelper.OrderFilterItemConverter(filter.OrderFilterItems[0]);
            Assert.Equal(FilterFieldType.Country, filter.OrderFilterItems[0].FilterField);
            // IsContains false makes the list an exclusion. DE is not in it and passes, while " CA
            // " matches "ca" once trimmed and case is ignored, so it fails.
            Assert.True(country.CompareWithContains("DE"));
            Assert.False(country.CompareWithContains(" CA "));
            var price = (IntervalMaxTypeModel)OrderFilterItemHelper.OrderFilterItemConverter(filter.OrderFilterItems[1]);
            // A MaxValue of 0 sets no upper bound here: 80 passes, and 49.9 is below the minimum
            // of 50. ToString gives the most-expensive-order rule, then the range.
            Assert.True(price.Compare(80));
            Assert.False(price.Compare(49.9));
            Assert.Equal("合并单匹配最贵单|大于50", price.ToString());
        }

        [Fact]
        public void EmptyConditionsMatchEverythingAndFieldsBelongToAliExpress()
        {
            var empty = new OrderFilterItemModel { FilterField = FilterFieldType.ReceiverChar };
            // An item with no Value still converts; its limits accept both 1 and 100.
            var limit = (IntValueTypeModel)OrderFilterItemHelper.OrderFilterItemConverter(empty);
            Assert.True(limit.Greater(1) && limit.Less(100));
            Assert.True(new StringArrayTypeModel().Compare("anything"));
            // A minimum above the maximum is reported through Error.
            Assert.Equal("最小值不能大于最大值", new IntervalTypeModel { MinValue = 5, MaxValue = 2 }.Error);

            Assert.Equal(FilterShopEnum.Ali, FilterFieldType.PostCodePattern.GetFilterShopType());
            // A number with no defined field gives FilterShopEnum.None rather than throwing.
            Assert.Equal(FilterShopEnum.None, ((FilterFieldType)200).GetFilterShopType());
        }
    }
}
