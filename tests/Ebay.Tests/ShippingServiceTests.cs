/*
 * Checks that refreshing ShippingBLL from the server adds the server's services to the carriers
 * the store starts with. After the seller checks one service and adds a user-defined one, a second
 * refresh must keep both and add only the new server service. ShippingBLL.Instance is a single
 * shared object, so its Datas and ShippingDatas carry over between the two refreshes.
 */
using System.Linq;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using Xunit;

namespace Ebay.Tests
{
    /// <summary>
    /// The eBay shipping services the order screen offers (OrderBLL.RefreshShipping → ShippingBLL).
    /// </summary>
    public class ShippingServiceTests
    {
        [Fact]
        public void RefreshingTheServicesKeepsTheSellersChoicesAndOwnServices()
        {
            ProgramHost.Run(RefreshServices);
        }

        static void RefreshServices()
        {
            var shop = ProgramHost.CreateShop();
            JSON.GTA.AppContext.CurrentShop = shop;
            using (var server = ProgramHost.StartServer())
            {
                server.AddShippingService(1, "USPSFirstClass", "USPS First Class");
                server.AddShippingService(2, "ChinaPost", "China Post");
                var shipping = ShippingBLL.Instance;
                shipping.Refresh(shop, 0);
                var names = shipping.Datas.Select(d => d.ShippingServiceName).ToArray();
                Assert.Contains("ChinaPost", names);
                Assert.Contains("USPSFirstClass", names);
                // the carriers the store starts with are the seller's own and stay
                Assert.Contains("China Post", names);
                // This is the baseline for the second refresh, which must grow by exactly 2.
                int count = names.Length;

                // the seller picks one, adds an own service, then refreshes again
                shipping.Datas.First(d => d.ShippingServiceName == "ChinaPost").IsChecked = true;
                // Add and then AddNew follow the window's save. AddNew receives the whole current
                // list with the user-defined service appended.
                shipping.Add();
                shipping.AddNew(shipping.Datas.Concat(new[] { new EbayShippingDetails { ShippingServiceName = "My courier", ShippingServiceId = 900, IsUserDefined = true } }));
                server.AddShippingService(3, "DHLExpress", "DHL Express");
                shipping.Refresh(shop, 0);

                // count + 2 counts DHLExpress, newly on the server, and "My courier". The checked
                // ChinaPost is not duplicated.
                Assert.Equal(count + 2, shipping.Datas.Length);
                // After the refresh, ShippingDatas holds exactly the one checked service.
                Assert.Equal("ChinaPost", Assert.Single(shipping.ShippingDatas).ShippingServiceName);
                Assert.Contains(shipping.Datas, d => d.ShippingServiceName == "My courier" && d.IsUserDefined);
            }
        }
    }
}
