using System.Linq;
using System.Net;
using CarrierServers;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;
using JSON.GTA.Logistics.Mxe56;
using JSON.GTA.LogisticsFactory;
using Qy6 = JSON.GTA.Logistics.Qy6;
using Xunit;

using Capture.Tests;

namespace CarriersB.Tests
{
    /// <summary>
    /// The Hualei system against its stand-in: an order submitted as 086 Qy6's create-order window
    /// submits it (the forwarder chosen by the company value), and the tracking number and label read
    /// back through the factory (084 Mxe56, the same system). Both servers are written as IP
    /// addresses, sent here by appSettings LogisticsServerUri.
    /// </summary>
    [Collection("program")]
    public class HualeiTests
    {
        [Fact]
        public void AnOrderIsSubmittedQueriedAndItsLabelFetched()
        {
            using (var server = new HualeiServer("seller", "secret"))
            {
                server.Start(StandInServer.FreePort());
                ProgramHost.Run(Submit, "LogisticsServerUri", server.Address);
                Assert.Equal("陶瓷杯", (string)server.Orders["9001"]["orderInvoiceParam"][0]["sku"]);
                Assert.Equal("US", (string)server.Orders["9001"]["country"]);
            }
        }

        private static void Submit()
        {
            Qy6.Helper.Company = LogisticsCompany.QingYangDey;
            // the account as the login window saves it: name, password, customer_userid, customer_id, in use, label key
            Program.SaveAccount(LogisticsCompany.QingYangDey, "seller", "secret", HualeiServer.CustomerUserId, HualeiServer.CustomerId, "true", "k1");
            var account = Qy6.Helper.GetAccounts().Single(a => a.IsOpen);
            var channel = new Qy6.Qy6Channel { Id = "101", Name = "E邮宝" };

            var order = new Qy6.Qy6Order(Program.Order("H6001")) { Channel = channel };
            Assert.True(order.Submit(account, null), order.ErrorMessage);
            var result = order.Source.NewLogistics;
            Assert.Equal("HL9001CN", result.TrackingNumber);
            Assert.Equal("E邮宝", result.ShippingWay);
            Assert.Equal(13.0, result.DeclareValue);
            Assert.Equal(0.5, result.Weight);
            Assert.Equal("9001", result.PostAccountId);

            // no channel chosen: refused before anything is sent
            var refused = new Qy6.Qy6Order(Program.Order("H6002"));
            Assert.False(refused.Submit(account, null));
            Assert.Contains("渠道", refused.ErrorMessage);
            // a channel the forwarder doesn't have is refused by it
            var unknown = new Qy6.Qy6Order(Program.Order("H6003")) { Channel = new Qy6.Qy6Channel { Id = "999", Name = "?" } };
            Assert.False(unknown.Submit(account, null));
            Assert.Equal("渠道不存在", unknown.ErrorMessage);

            using (var carrier = Factory.CreateLogistics2(LogisticsCompany.MXE56))
            {
                Assert.Equal("HL9001CN", carrier.QueryLogisticsInfo(new LogisticsPackage("H6001", null, "9001SH"), ShopType.Ali).TrackingNumber);
            }
            var label = new WebClient().DownloadData(Mxe56Logistics.GetLabelUri(new[] { "9001SH" }));
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(label, 0, 4));
        }
    }
}
