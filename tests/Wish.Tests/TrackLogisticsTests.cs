using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.ViewModels;
using JSON.Trackers;
using Xunit;

namespace Wish.Tests
{
    /// <summary>
    /// The order page's tracking window (126 Views/TrackLogistics): the selected invoices with a
    /// tracking number are queried and sorted into the window's categories.
    /// </summary>
    public class TrackLogisticsTests
    {
        private static WishInvoice Invoice(string orderId, string trackingNumber)
        {
            var shop = new WishShop { ShopSeqID = 1, ShopName = "wish-track" };
            return new WishInvoice(new WishOrder { OrderID = orderId, ShippingProvider = "YanWen" }, shop) { TrackingNumber = trackingNumber };
        }

        [Fact]
        public void ShippedInvoicesAreTrackedAndSortedByTheirState()
        {
            // the tracking page as the CaiNiao site gives it: LP00123 delivered, LP00999 unknown
            const string json = "{\"data\":[{\"mailNo\":\"LP00123\",\"destCountry\":\"United States\",\"success\":true,\"status\":\"SIGNIN\","
                + "\"latestTrackingInfo\":{\"time\":\"2026-12-10 10:00:00\",\"desc\":\"Delivered to buyer\"}}]}";
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string uri = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            var site = new HttpListener();
            site.Prefixes.Add(uri);
            site.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = site.GetContext();
                        var page = Encoding.UTF8.GetBytes("<html><body><textarea id=\"waybill_list_val_box\">" + WebUtility.HtmlEncode(json) + "</textarea></body></html>");
                        context.Response.OutputStream.Write(page, 0, page.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            string before = Tracker.CaiNiaoTrackUri;
            try
            {
                Tracker.CaiNiaoTrackUri = uri + "detail.htm";
                var model = new TrackLogisticsViewModel(null, null, new[] { Invoice("o-1", "LP00123"), Invoice("o-2", "LP00999"), Invoice("o-3", null) });
                for (int i = 0; i < 200 && model.IsLoading; i++)
                    Thread.Sleep(50);

                Assert.False(model.IsLoading);
                Assert.Equal(2, model.Items.Count);
                var delivered = model.Items.Single(d => d.Packet.TrackingNumber == "LP00123");
                Assert.Equal(TrackLogisticsViewModel.CategoryKey.Delivered, delivered.CategoryKeys);
                Assert.Equal("Delivered to buyer", delivered.Result.LatestEvent.Message);
                Assert.Equal(TrackLogisticsViewModel.CategoryKey.NotQuery, model.Items.Single(d => d.Packet.TrackingNumber == "LP00999").CategoryKeys);
            }
            finally
            {
                Tracker.CaiNiaoTrackUri = before;
                site.Close();
            }
        }
    }
}
