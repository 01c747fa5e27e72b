using System.Linq;
using CarrierServers;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;
using JSON.GTA.Logistics.ylexp;
using JSON.GTA.LogisticsFactory;
using Xunit;

using Capture.Tests;

namespace CarriersB.Tests
{
    /// <summary>
    /// The Niumen DoApp family against its stand-in (139 ylexp, its address from appSettings
    /// YlexpServiceUri): an order submitted as the create-order window submits it, its tracking
    /// number queried and its label fetched as PDF through the factory.
    /// </summary>
    [Collection("program")]
    public class NiumenTests
    {
        [Fact]
        public void AnOrderIsSubmittedQueriedAndItsLabelFetched()
        {
            using (var server = new NiumenServer("1001", "k-9"))
            {
                server.Start(StandInServer.FreePort());
                ProgramHost.Run(Submit, "YlexpServiceUri", server.Address);
                var sent = server.Orders.Values.Single();
                Assert.Equal("N7001", (string)sent["cNum"]);
                Assert.Equal("陶瓷杯", (string)sent["GoodsList"][0]["cxGoods"]);
            }
        }

        private static void Submit()
        {
            Program.CreateSettingStore();
            var account = new[] { "1001", "k-9" };
            Program.SaveAccount(LogisticsCompany.ylexp, account);
            Assert.Contains("E邮宝", Helper.GetEmsKinds(account));

            var order = new ylexpOrder(Program.Order("N7001")) { EMSKIND = "E邮宝" };
            Assert.True(Helper.Submit(account, order), order.ErrorMessage);
            var result = order.Source.NewLogistics;
            Assert.Equal("NM000000101CN", result.TrackingNumber);
            Assert.Equal(13.0, result.DeclareValue);
            Assert.Equal(0.5, result.Weight);

            // no express kind chosen: refused before anything is sent
            var refused = new ylexpOrder(Program.Order("N7002"));
            Assert.False(Helper.Submit(account, refused));
            Assert.StartsWith("快递类别", refused.ErrorMessage);
            // a wrong key: the signature is refused
            Assert.Throws<UnlicensedException>(() => Helper.GetEmsKinds(new[] { "1001", "other" }));

            using (var carrier = Factory.CreateLogistics2(LogisticsCompany.Ylexp))
            {
                Assert.Equal("NM000000101CN", carrier.QueryLogisticsInfo(new LogisticsPackage("N7001", "NM000000101CN", null), ShopType.Ali).TrackingNumber);
            }
            var label = Factory.CreateLogistics5(LogisticsCompany.Ylexp).GetPdfLabel(new LogisticsPacket("N7001", "N7001", "NM000000101CN", null, "shop-7", new PickingList[0]), ShopType.Ali);
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(label, 0, 4));
        }
    }
}
