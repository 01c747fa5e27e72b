/*
 * Tests OrderFilterConditions.Filter on one invoice built in memory, with a 28.0 total, country US
 * and street "1 Main St". Each call sets one kind of condition and checks whether the invoice
 * passes. The last check fails because "1 Main St" holds the digit 1 while IsContainsNumber is
 * false. ProgramHost.CreateShop runs first, and its result is not used.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using Xunit;

namespace Ebay.Tests
{
    /// <summary>
    /// The custom filters of the order screen (OrderBLL's SelectFilterItem).
    /// </summary>
    public class OrderFilterTests
    {
        [Fact]
        public void AFilterKeepsOnlyTheInvoicesThatMeetEverySetCondition()
        {
            ProgramHost.Run(FilterInvoices);
        }

        static void FilterInvoices()
        {
            ProgramHost.CreateShop();
            var order = new EbayOrder { OrderID = "ORD-9", Total = 28.0 };
            order.Address.Country = EbayCountryCodeType.US;
            order.Address.Street1 = "1 Main St";
            var invoice = new EbayInvoice(order);

            // With no conditions set, the invoice passes.
            Assert.True(OrderFilterConditions.Filter(invoice, OrderFilterConditions.Empty));
            // amount ranges: 0 is no bound
            Assert.True(OrderFilterConditions.Filter(invoice, new OrderFilterConditions { MinPrice = 20, MaxPrice = 0 }));
            // 28.0 is below the minimum of 30, so the invoice is filtered out.
            Assert.False(OrderFilterConditions.Filter(invoice, new OrderFilterConditions { MinPrice = 30 }));
            // countries: contains / does not contain
            Assert.True(OrderFilterConditions.Filter(invoice, new OrderFilterConditions { CountryCodes = new[] { "us", "GB" } }));
            // The same country list that matched under the default kind, where lower-case "us"
            // also matched US, now excludes the invoice.
            Assert.False(OrderFilterConditions.Filter(invoice, new OrderFilterConditions { CountryCodes = new[] { "US" }, SelectCountryFCKinds = FilterConditionKinds.DoesNotContain }));
            // the address holds a number
            Assert.False(OrderFilterConditions.Filter(invoice, new OrderFilterConditions { IsContainsNumber = false }));
        }
    }
}
