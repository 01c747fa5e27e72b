using System.Linq;
using CarrierServers;
using JSON.GTA.Logistics.Fooing;
using Xunit;

using Capture.Tests;

namespace CarriersA.Tests
{
    /// <summary>
    /// A REST/JSON carrier (001 Fooing): its products and the submission of its order screen,
    /// against the stand-in (the carrier's address from appSettings FooingServiceUri).
    /// </summary>
    public class FooingTests
    {
        [Fact]
        public void AnOrderIsSubmittedAndItsTrackingNumberReadBack()
        {
            using (var server = new FooingServer("u1001", "k-2024"))
            {
                server.Start(StandInServer.FreePort());
                ProgramHost.Run(Submit, "FooingServiceUri", server.Address);
                Assert.Equal(new[] { "C4001" }, server.Orders.Keys.ToArray());
                Assert.Equal("FYZX", (string)server.Orders["C4001"]["productCode"]);
            }
        }

        private static void Submit()
        {
            var account = new[] { "u1001", "k-2024" };
            var product = Helper.GetProducts(account).Single(p => p.Name == "福英专线");
            var order = new FooingOrder(Orders.Create("C4001", 13)) { ShippingMethod = product };
            var refused = new FooingOrder(Orders.Create("C4002", null)) { ShippingMethod = product };

            Assert.True(Helper.Submit(account, order), order.ErrorMessage);
            // no customs value: refused before anything is sent
            Assert.False(Helper.Submit(account, refused));
            Assert.False(string.IsNullOrWhiteSpace(refused.ErrorMessage));

            var result = order.Source.NewLogistics;
            Assert.Equal("FY100000001CN", result.TrackingNumber);
            Assert.Equal("福英专线", result.ShippingWay);
            Assert.Equal(26.0, result.DeclareValue);
            Assert.Equal(0.5, result.Weight);
            // a wrong key is refused by the server
            var stranger = new FooingOrder(Orders.Create("C4003", 13)) { ShippingMethod = product };
            Assert.False(Helper.Submit(new[] { "u1001", "wrong" }, stranger));
            Assert.Equal("用户验证失败", stranger.ErrorMessage);
        }
    }
}
