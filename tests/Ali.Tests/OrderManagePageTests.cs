using System;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The older order page (017 OrderManage) through its view model's search panel.
    /// </summary>
    public class OrderManagePageTests
    {
        private static AliOrder Order(long id, DateTime placed)
        {
            return new AliOrder(null) { OrderID = id, OrderState = AliOrderState.WAIT_SELLER_SEND_GOODS, OrderBeginDate = placed };
        }

        [Fact]
        public void SearchFiltersByStateOrderNumberAndDateAndKeepsTheLastFilterOnABadDate()
        {
            var disputed = Order(1001, new DateTime(2026, 12, 1));
            disputed.IssueStatus = IssueStatus.IN_ISSUE;
            var plain = Order(1002, new DateTime(2026, 12, 10));
            var merged = Order(2000, new DateTime(2026, 12, 12));
            merged.MergeFlag = true;
            merged.ChildOrders = new[] { Order(3001, merged.OrderBeginDate), Order(3002, merged.OrderBeginDate) };

            var search = new OrderManageViewModel.SearchInfo();
            Assert.True(search.Filter(disputed) && search.Filter(plain) && search.Filter(merged));

            // "in dispute" also takes an order whose dispute flag is set, whatever its state
            search.OrderStatus = AliOrderState.IN_ISSUE;
            Assert.True(search.Search());
            Assert.True(search.Filter(disputed));
            Assert.False(search.Filter(plain));

            // order numbers: exact, a merged order through its child orders
            search.OrderStatus = AliOrderState.All;
            search.SelectedOption = search.SearchOptionList.OfType<OrderManageViewModel.SearchInfo.OrderIdSearchOption>().Single();
            search.Keyword = "3002；1002";
            Assert.True(search.Search());
            Assert.True(search.Filter(merged));
            Assert.True(search.Filter(plain));
            Assert.False(search.Filter(disputed));

            // placed from the 11th on
            search.DateType = AliOrderDateType.OrderDate;
            search.BeginDate = "2026-12-11";
            Assert.True(search.Search());
            Assert.True(search.Filter(merged));
            Assert.False(search.Filter(plain));

            // a date that is no date is refused; the filter in force stays
            search.BeginDate = "the 11th";
            Assert.NotEmpty(search.Error);
            Assert.False(search.Search());
            Assert.False(search.Filter(plain));
            search.Reset();
            Assert.True(search.Filter(plain) && search.Filter(disputed));
        }
    }
}
