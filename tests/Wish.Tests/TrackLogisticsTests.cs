using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.ViewModels;
using JSON.Trackers;
using Xunit;

namespace Wish.Tests
{
    /// <summary>
    /// The order page's tracking window (126 Views/TrackLogistics): the selected invoices with a
    /// tracking number are queried; a query that fails files the package under the exceptions.
    /// (Sorting by the tracking page's answer: Ebay.Tests' TrackLogisticsJobTests, same base.)
    /// </summary>
    public class TrackLogisticsTests
    {
        private static WishInvoice Invoice(string orderId, string trackingNumber)
        {
            var shop = new WishShop { ShopSeqID = 1, ShopName = "wish-track" };
            return new WishInvoice(new WishOrder { OrderID = orderId, ShippingProvider = "YanWen" }, shop) { TrackingNumber = trackingNumber };
        }

        [Fact]
        public void InvoicesWithATrackingNumberAreQueriedAndAFailedQueryIsAnException()
        {
            // a tracking site that refuses the connection
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string uri = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/detail.htm";
            listener.Stop();
            string before = Tracker.CaiNiaoTrackUri;
            try
            {
                Tracker.CaiNiaoTrackUri = uri;
                var model = new TrackLogisticsViewModel(null, null, new[] { Invoice("o-1", "LP00123"), Invoice("o-2", null), Invoice("o-3", " ") });
                for (int i = 0; i < 200 && model.IsLoading; i++)
                    Thread.Sleep(50);

                Assert.False(model.IsLoading);
                var item = Assert.Single(model.Items);
                Assert.Equal("o-1", item.Packet.OrderList[0].OrderID);
                Assert.Equal(TrackLogisticsViewModel.CategoryKey.Exception, item.CategoryKeys);
                Assert.False(string.IsNullOrEmpty(item.Result.Message));
            }
            finally
            {
                Tracker.CaiNiaoTrackUri = before;
            }
        }
    }
}
