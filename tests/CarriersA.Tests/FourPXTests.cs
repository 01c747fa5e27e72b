using System.Linq;
using CarrierServers;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;
using JSON.GTA.Logistics.EtsExpress;
using JSON.GTA.LogisticsFactory;
using Xunit;

using Capture.Tests;

namespace CarriersA.Tests
{
    /// <summary>
    /// 4PX OrderOnline family (SOAP): 077 EtsExpress's submission through 080's OrderOnline client,
    /// as its order screen calls it, 080's tracking-number query and the label of the carrier the
    /// factory creates, against the stand-in (addresses from appSettings EtsExpressServiceUri and
    /// FourPXServiceUri).
    /// </summary>
    public class FourPXTests
    {
        [Fact]
        public void AnOrderIsSubmittedQueriedAndItsLabelFetchedAsPdf()
        {
            using (var server = new FourPXServer("ets-key", "AE", "AF"))
            {
                server.Start(StandInServer.FreePort());
                ProgramHost.Run(Submit, "EtsExpressServiceUri", server.Address, "FourPXServiceUri", server.Address);
                Assert.Equal(new[] { "D5001" }, server.Orders.Keys.ToArray());
                Assert.Equal("RU", server.Orders["D5001"]["destinationCountryCode"]);
            }
        }

        private static void Submit()
        {
            var sender = new SendAddressInfo { ShipperName = "Li Lei", ShipperAddress = "南山区科技园1号", ShipperCity = "深圳", ShipperPostCode = "518000" };
            var order = NewOrder("D5001");
            var refused = NewOrder("D5002");
            refused.ConsigneeName = string.Empty;
            var unknown = NewOrder("D5003");
            unknown.ProductCode = EtsExpresOrder.ProductCodes.First(p => p.Value == "AC");

            Assert.True(Helper.Submit("ets-key", order, sender), order.ErrorMessage);
            // no consignee: refused before anything is sent
            Assert.False(Helper.Submit("ets-key", refused, sender));
            Assert.False(string.IsNullOrWhiteSpace(refused.ErrorMessage));
            // a channel the customer may not use: refused by the service, its message shown
            Assert.False(Helper.Submit("ets-key", unknown, sender));
            Assert.Equal("产品代码不存在(请修改后重新提交)", unknown.ErrorMessage);

            var result = order.Source.NewLogistics;
            Assert.Equal("RF100000001CN", result.TrackingNumber);
            Assert.Equal(26.0, result.DeclareValue);
            Assert.Equal("D5001", result.PostAccountId);
            LogisticsClientHelper.Save(LogisticsCompany.FourPX, "1", "ets-key");
            Assert.Equal(result.TrackingNumber, JSON.GTA.Logistics.FourPX.OrderOnline.EnsureInstance("ets-key").FindTrackingNumber(new[] { "D5001" })[0].trackingNumber);
            var label = Factory.CreateLogistics5(LogisticsCompany.FourPx).GetPdfLabel(new LogisticsPacket("P1", "D5001", result.TrackingNumber, null, null, null), ShopType.Ebay);
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(label, 0, 4));
        }

        private static EtsExpresOrder NewOrder(string number)
        {
            return new EtsExpresOrder(Orders.Create(number, 13))
            {
                ProductCode = EtsExpresOrder.ProductCodes.First(p => p.Value == "AE"),
                DestinationCountryCode = EtsExpresOrder.Countrys.First(c => c.Value == "RU")
            };
        }
    }
}
