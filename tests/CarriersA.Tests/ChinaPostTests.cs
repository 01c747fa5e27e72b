using System.Linq;
using System.Text;
using CarrierServers;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;
using JSON.GTA.Logistics.ChinaPost;
using JSON.GTA.Logistics.ChinaPostInformation;
using JSON.GTA.LogisticsFactory;
using Xunit;
using Order = JSON.GTA.Logistics.ChinaPostInformation.Order;

using Capture.Tests;

namespace CarriersA.Tests
{
    /// <summary>
    /// China Post family (signed logistics_interface XML): 070's submission as its order screen
    /// calls it, and the label of the carrier the factory creates, against the stand-in.
    /// </summary>
    public class ChinaPostTests
    {
        [Fact]
        public void AnOrderIsSubmittedUnderANewMailNumberAndItsLabelFetchedAsPdf()
        {
            // The customer id and key must match those saved through Helper.Save.
            using (var server = new ChinaPostServer("90000001", "secret"))
            {
                server.Start(StandInServer.FreePort());
                ProgramHost.Run(SubmitAndLabel, "ChinaPostServiceUri", server.Address, "ChinaPostBarCodeUri", server.Address);
                // A single key shows the refused order never reached the server.
                Assert.Equal(new[] { "LK000000001CN" }, server.Orders.Keys.ToArray());
                Assert.Equal("B3001", server.Orders["LK000000001CN"]["logisticsOrderId"]);
            }
        }

        private static void SubmitAndLabel()
        {
            // Must come before GetCusPas, which reads back the saved account.
            Helper.Save(false, LogisticsCompany.ChinaPost, "90000001", "secret", "true");
            var account = Helper.GetCusPas();
            var order = NewOrder("B3001");
            var refused = NewOrder("B3002");
            refused.ContainProduct[0].ProductNameEN = string.Empty;

            // ErrorMessage is the assertion text, so a failure shows the carrier's reason.
            Assert.True(Helper.Submit(account, order), order.ErrorMessage);
            // no English customs name: refused before anything is sent
            Assert.False(Helper.Submit(account, refused));
            Assert.False(string.IsNullOrWhiteSpace(refused.ErrorMessage));

            var result = order.Source.NewLogistics;
            Assert.Equal("LK000000001CN", result.TrackingNumber);
            Assert.Equal("e邮宝", result.ShippingWay);
            // 13 declared per piece times the default quantity 2 from Orders.Create gives 26.
            Assert.Equal(26.0, result.DeclareValue);
            var logistics = (ChinaPostInformationLogistics)Factory.CreateLogistics2(LogisticsCompany.ChinaPostInformation);
            var label = logistics.GetLabels(new[] { result.TrackingNumber }, "10x10");
            // A PDF starts with "%PDF".
            Assert.Equal("%PDF", Encoding.ASCII.GetString(label, 0, 4));
        }

        private static Order NewOrder(string number)
        {
            return new Order(Orders.Create(number, 13))
            {
                ShipWay = new MyTypes { Name = "e邮宝", Value = "66" },
                LogisticsCompany = new MyTypes { Name = "中国邮政", Value = "POST" },
                Address = new SenderAddress { Sname = "Li Lei", Sprovince = "广东", Scity = "深圳", Saddress = "南山区科技园1号", Sphone = "075512345678", Spostcode = "518000" }
            };
        }
    }
}
