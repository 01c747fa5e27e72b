using System.Linq;
using System.Net;
using CarrierServers;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;
using JSON.GTA.LogisticsFactory;
using Obreza = JSON.GTA.Logistics.Obreza;
using Xunit;

using Capture.Tests;

namespace CarriersB.Tests
{
    /// <summary>
    /// The WebCOrder family against its stand-in: an order submitted as 083 Obreza's create-order
    /// window submits it, its label fetched, and the tracking number queried through the factory
    /// (140 ywbb, the same family). Obreza's server is written as an IP address (appSettings
    /// LogisticsServerUri), ywbb's comes from appSettings YwbbServiceUri.
    /// </summary>
    [Collection("program")]
    public class WebCOrderTests
    {
        [Fact]
        public void AnOrderIsSubmittedQueriedAndItsLabelFetched()
        {
            using (var server = new WebCOrderServer("C1008", "t-556"))
            {
                server.Start(StandInServer.FreePort());
                ProgramHost.Run(Submit, "LogisticsServerUri", server.Address, "YwbbServiceUri", server.Address);
                Assert.Equal("Ceramic cup", (string)server.Orders["90001"].Descendants("itemcustoms").Single());
            }
        }

        private static void Submit()
        {
            Program.CreateSettingStore();
            var account = new[] { "C1008", "t-556" };
            Program.SaveAccount(LogisticsCompany.Obreza, account);
            Program.SaveAccount(LogisticsCompany.YWZJ, account);
            var channel = Obreza.Channels.GetChannelsByXml(Obreza.Helper.GetLoginXml(account)).Single(c => c.Name == "挂号小包");
            var order = new Obreza.ObrezaOrder(Program.Order("W5001")) { Channelid = channel };
            Assert.True(Obreza.Helper.Submit(account, order), order.ErrorMessage);
            var result = order.Source.NewLogistics;
            Assert.Equal("WC90001CN", result.TrackingNumber);
            Assert.Equal("挂号小包", result.ShippingWay);
            Assert.Equal(13.0, result.DeclareValue);
            Assert.Equal("90001&3302", result.PostAccountId);

            // no receiver name: refused before anything is sent
            var refused = new Obreza.ObrezaOrder(Program.Order("W5002", receiver: " ")) { Channelid = channel };
            Assert.False(Obreza.Helper.Submit(account, refused));
            Assert.False(string.IsNullOrWhiteSpace(refused.ErrorMessage));
            // a wrong token is refused by the carrier
            var stranger = new Obreza.ObrezaOrder(Program.Order("W5003")) { Channelid = channel };
            Assert.False(Obreza.Helper.Submit(new[] { "C1008", "wrong" }, stranger));
            Assert.Equal("客户编号或授权码错误", stranger.ErrorMessage);

            var label = new WebClient().DownloadData(Obreza.Helper.GetLabelUri(new[] { "90001" }, "100-100", "1,2", false));
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(label, 0, 4));
            using (var carrier = Factory.CreateLogistics2(LogisticsCompany.YongWang))
            {
                var found = carrier.QueryLogisticsInfo(new LogisticsPackage("W5001", null, result.PostAccountId), ShopType.Ali);
                Assert.Equal("WC90001CN", found.TrackingNumber);
            }
        }
    }
}
