using System.Linq;
using JSON.GTA.Logistics;
using Xunit;

using Data.Tests;

namespace Logistics.Tests
{
    /// <summary>
    /// The carriers' order (LogisticsOrder2) as the platforms' order screens build it from a
    /// packet, and the rule-based submission's order (LogisticsOrder) made from it.
    /// </summary>
    public class LogisticsOrderTests
    {
        /// <summary>
        /// RuleSubmissionTests uses this order too. The first product has quantity 2 and a declared
        /// value of 2.0. The second has quantity 0, no declared value and no image or link, which
        /// exercises the defaults.
        /// </summary>
        internal static LogisticsOrder2 CreateOrder(string country)
        {
            // as the Wish order BLL builds one from an invoice
            var receiver = new Addresser2("John Smith", "1 Main St", "Apt 2", "Springfield", "IL", country, "62701", "217-555-0100", "", "john@example.com", "", "");
            var products = new[]
            {
                new LogisticsProduct2("P1", "1001", "Phone case", "http://img.example/1.jpg", "手机壳", "Phone case", "SKU-1", "Red", 2, "piece", 3.5, 2.0, 0.05, "", "http://item.example/1", "392690"),
                new LogisticsProduct2("P2", "1001", "Cable", null, "数据线", "Cable", "SKU-2", "1m", 0, "piece", 1.2, null, 0.02, "fragile", null, null),
            };
            return new LogisticsOrder2("80011001", receiver, new LogisticsResult2("", "EPacket"), products, "gift", new object(), null);
        }

        [Fact]
        public void AnOrderOfAPacketBecomesTheRuleSubmissionOrder()
        {
            ProgramHost.Run(Convert);
        }

        static void Convert()
        {
            var order2 = CreateOrder("US");
            Assert.Equal("United States", order2.Receiver.Country.NameEN);
            // Street joins the two address lines with a single space.
            Assert.Equal("1 Main St Apt 2", order2.Receiver.Street);
            Assert.Equal(2, order2.Quantity);
            // The totals come from the product list, with quantities 2 and 0 and declared values
            // 2.0 and none. The value 3 compares 4.0 to three decimal places.
            Assert.Equal(4.0, order2.DeclareValue, 3);
            // TradeName matches the first product's English name.
            Assert.Equal("Phone case", order2.TradeName);

            // The order is converted for one company, here Yanwen. Country then holds the
            // two-letter code, not the English name checked above.
            var order = new LogisticsOrder(order2, LogisticsCompany.Yanwen);
            Assert.Equal("80011001", order.Number);
            Assert.Equal("US", order.Country);
            Assert.Equal("美国", order.CountryCn);
            Assert.Equal("Springfield", order.City);
            Assert.Equal(new[] { "SKU-1", "SKU-2" }, order.ProductList.Select(p => p.SkuCode));
            // a quantity below one is sent as one, a missing declared value as zero
            Assert.Equal(1, order.ProductList[1].Quantity);
            Assert.Equal(0m, order.ProductList[1].DeclareValue);
            // The first product is expected to be marked Exclusive, although the test data gives
            // no battery value.
            Assert.Equal(BatteryIncludeType.Exclusive, order.ProductList[0].BatteryIncludeType);
            // Error is an empty string, not null, when the converted order has nothing wrong.
            Assert.Equal(string.Empty, order.Error);
        }

        [Fact]
        public void ACountryIsFoundByCodeOrNameAndAnUnknownOneIsLeftForTheCarrierToMap()
        {
            ProgramHost.Run(Countries);
        }

        static void Countries()
        {
            // A lower-case English name and a Chinese name both resolve to the code DE.
            Assert.Equal("DE", CreateOrder("germany").Receiver.Country.Code);
            Assert.Equal("DE", CreateOrder("德国").Receiver.Country.Code);
            var unknown = CreateOrder("Atlantis").Receiver;
            // An unknown country leaves Country null and keeps the text as given in SourceCountry.
            Assert.Null(unknown.Country);
            Assert.Equal("Atlantis", unknown.SourceCountry);
            Assert.Throws<System.NullReferenceException>(() => new LogisticsOrder(CreateOrder("Atlantis"), LogisticsCompany.Yanwen));
        }
    }
}
