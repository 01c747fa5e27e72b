/*
 * Downloads two orders, sets a tracking number on the first package of each, and answers tracking
 * requests from a local HttpListener set as the CaiNiao address. TrackLogisticsViewModel queries
 * in the background, so the test polls IsLoading before checking the results. The number found in
 * the page's JSON is sorted as delivered, with its latest event. The number absent from the JSON
 * is left as not queried. The listener is closed in finally, which ends the serving thread.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using JSON.Trackers;
using Xunit;

namespace Ebay.Tests
{
    /// <summary>
    /// The tracking window (TrackLogistics): the selected orders' packages with a tracking number are
    /// queried and sorted into the window's categories.
    /// </summary>
    public class TrackLogisticsJobTests
    {
        [Fact]
        public void ShippedPackagesAreTrackedAndSortedByTheirState()
        {
            ProgramHost.Run(Track);
        }

        static void Track()
        {
            var shop = ProgramHost.CreateShop();
            using (var server = ProgramHost.StartServer())
            {
                server.AddListing(Fixtures.Listing());
                server.AddOrder(Fixtures.Order("ORD-5"));
                server.AddOrder(Fixtures.Order("ORD-6"));
                var bll = OrderBLL.CreateInstance(shop);
                bll.EndInitialize(bll.BeginInitialize());
                bll.DownloadOrder(null, null, new[] { EbayOrderStatusCodeType.All }, null, false, null, null, null);
                var invoices = bll.BeginInitialize();
                // The numbers are set on the loaded objects only, and the view model receives
                // these same invoices.
                invoices[0].ContainPackage[0].TrackingNumber = "LP00123";
                invoices[1].ContainPackage[0].TrackingNumber = "LP00999";

                // the tracking page as the CaiNiao site gives it: LP00123 delivered, LP00999 unknown
                const string json = "{\"data\":[{\"mailNo\":\"LP00123\",\"destCountry\":\"United States\",\"success\":true,\"status\":\"SIGNIN\","
                    + "\"latestTrackingInfo\":{\"time\":\"2026-12-10 10:00:00\",\"desc\":\"Delivered to buyer\"}}]}";
                // Binding to port 0 makes the system choose a free port. The TcpListener is
                // stopped at once so that the HttpListener can take that port.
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
                            // Every request, whatever its path, gets the same page. It holds the
                            // JSON HTML-encoded inside the textarea with id waybill_list_val_box.
                            var page = Encoding.UTF8.GetBytes("<html><body><textarea id=\"waybill_list_val_box\">" + WebUtility.HtmlEncode(json) + "</textarea></body></html>");
                            context.Response.OutputStream.Write(page, 0, page.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
                try
                {
                    // The address is a static setting set inside the program domain, so it
                    // disappears when that domain unloads.
                    Tracker.CaiNiaoTrackUri = uri + "detail.htm";
                    var model = new TrackLogisticsViewModel(invoices);
                    // Waits at most 200 × 50 ms = 10 s. If loading has not finished by then, the
                    // assertions run on whatever items exist.
                    for (int i = 0; i < 200 && model.IsLoading; i++)
                        Thread.Sleep(50);

                    var delivered = model.Items.Single(d => d.Packet.TrackingNumber == "LP00123");
                    Assert.Equal(TrackLogisticsViewModel.CategoryKey.Delivered, delivered.CategoryKeys);
                    Assert.Equal("Delivered to buyer", delivered.Result.LatestEvent.Message);
                    // LP00999 is missing from the page's data array, so its category stays
                    // NotQuery.
                    Assert.Equal(TrackLogisticsViewModel.CategoryKey.NotQuery, model.Items.Single(d => d.Packet.TrackingNumber == "LP00999").CategoryKeys);
                }
                finally
                {
                    site.Close();
                }
            }
        }
    }
}
