using System;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Exceptions;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The order side's own calls: the seller's remark on an order kept at the platform (what the
    /// order page's remark edit and sync call), and the postal-code check behind the zip-error mark.
    /// </summary>
    [Collection("stand-in")]
    public class OrderSideTests
    {
        [Fact]
        public void SellerRemarkIsSavedAtThePlatformAndReadBackAndAnUnknownOrderIsRefused()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8101, DateTime.Now.AddDays(-1), "buyer1", "US", 501, 12.5, 1));
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8102, DateTime.Now.AddDays(-1), "buyer2", "FR", 502, 3.0, 2));

                Assert.True(OrderRemarkApi.Current.SaveOrderRemark(standIn.Shop, 8101, "gift wrap"));

                var remarks = OrderRemarkApi.Current.QueryOrderRemarks(standIn.Shop, new long[] { 8101, 8102 });
                Assert.Equal("gift wrap", remarks.Single(r => r.Key == 8101).Value);
                Assert.False(remarks.ContainsKey(8102));
                Assert.Null(OrderRemarkApi.Current.QueryOrderRemark(standIn.Shop, 8102));

                Assert.Throws<ApiException>(() => OrderRemarkApi.Current.SaveOrderRemark(standIn.Shop, 9999, "x"));
            }
        }

        [Fact]
        public void PostalCodeIsCheckedAgainstItsCountrysFormOnly()
        {
            Assert.Equal(string.Empty, ZipHelper.GetZipErrorMessage("US", "12345-6789"));
            Assert.Equal(string.Empty, ZipHelper.GetZipErrorMessage("br", "01310-100"));
            Assert.NotEmpty(ZipHelper.GetZipErrorMessage("RU", "12345"));
            Assert.NotEmpty(ZipHelper.GetZipErrorMessage("US", " "));
            // A country without a known form is not checked.
            Assert.Equal(string.Empty, ZipHelper.GetZipErrorMessage("XX", "anything"));
        }
    }
}
