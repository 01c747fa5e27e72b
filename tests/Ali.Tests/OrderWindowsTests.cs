/*
 * Tests the logic beneath the order page's logistics windows: the automatic channel choice for a
 * packed order, the cloud-print documents built per logistics order, and the checks a freight row
 * reports through its Error property. The channel test stores an order with one package and
 * replaces the channel rules on OrderLogisticsRuleBLL before choosing. The print test reads only
 * from StandIn's Server.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The order page's logistics windows (017: AutoQuickLogistics, FreightEdit ...), through the logic beneath them.
    /// </summary>
    [Collection("stand-in")]
    public class OrderWindowsTests
    {
        [Fact]
        public void AnOrderWithoutAMatchingChannelCarriesWhyAndKeepsNoPreferredChannel()
        {
            // AutoQuickLogistics lists (and keeps after a new preference) only the orders whose
            // PreferredMessage is set: no enabled rule has a freight for the buyer's country.
            using (var standIn = new StandIn())
            {
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8301, System.DateTime.Now.AddDays(-1), "buyer1", "FR", 501, 12.5, 1));
                var order = JSON.GTA.Ali.API.OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, 8301);
                // The order needs a package holding all its products and must be in the local
                // store before the channel is chosen.
                var packet = new JSON.GTA.Ali.Entity.OrderPacketInfo(order) { PackageCode = "8301401" };
                packet.PacketOrderProductList = order.OrderProducts.Select(p => new JSON.GTA.Ali.Entity.PacketOrderProduct(standIn.Shop, packet, p, p.Quantity)).ToArray();
                order.OrderPacketInfoList = new[] { packet };
                Assert.True(JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateMSOrderDAL().AddOrder(standIn.Shop, order));

                // The only freight item covers US for weights 0 to 100000, so the order to FR
                // matches no channel.
                var freight = new JSON.GTA.Entity.LogisticsRule.LogisticsFreightModel
                {
                    SeqId = 41,
                    Name = "US line",
                    LogisticsFreightItems = new[] { new JSON.GTA.Entity.LogisticsRule.LogisticsFreightItemModel { CountryCode = "US", StartWeight = 0, EndWeight = 100000, OneWeight = 100000, OneWeightFreight = 5 } },
                };
                var channel = new JSON.GTA.Entity.LogisticsRule.LogisticsFreightModeNew(freight, "US line", null, 41, null, null, "41", 0);
                // The rule list is replaced with one enabled rule of priority 1 that carries this
                // channel.
                JSON.GTA.BLL.OrderLogisticsRuleBLL.CreateInstances().ChannelRules = new System.Collections.ObjectModel.ObservableCollection<JSON.GTA.Entity.LogisticsRule.LogistucsChannelRuleModel>
                {
                    new JSON.GTA.Entity.LogisticsRule.LogistucsChannelRuleModel { SeqId = 4, Priority = 1, IsEnable = true, FreightDatas = new List<JSON.GTA.Entity.LogisticsRule.LogisticsFreightModeNew> { channel } },
                };

                // With no match, PreferredMessage names the package code 8301401 and the package
                // gets no preferred channel.
                JSON.GTA.Ali.BLL.QuickOnlineSubmitBLL.Current.SelectedLogistics(order, true);
                Assert.Contains("8301401", order.PreferredMessage);
                Assert.True(string.IsNullOrEmpty(packet.PreferredChannel));

                // Changing only the country to US makes the same call pick the channel: the
                // message becomes null and the package takes the channel's name.
                order.CountryCode = "US";
                JSON.GTA.Ali.BLL.QuickOnlineSubmitBLL.Current.SelectedLogistics(order, true);
                Assert.Null(order.PreferredMessage);
                Assert.Equal("US line", packet.PreferredChannel);
            }
        }

        [Fact]
        public void CloudPrintGivesOneDocumentPerLogisticsOrderWithProductsOnlyForDetail()
        {
            // MSOrderManage hands 035 CaiNiaoBLL its GetpdfsCloudPrint: the LP number and the template's
            // extend data go to Ali.API, one print document comes back per logistics order.
            using (var standIn = new StandIn())
            {
                var order = SampleData.Order(8331, System.DateTime.Now.AddDays(-1), "buyer1", "US", 501, 12.5, 2);
                order["logisticsOrders"] = new Newtonsoft.Json.Linq.JArray
                {
                    new Newtonsoft.Json.Linq.JObject { { "logistics_order_id", 7201 }, { "international_logistics_type", "Cainiao Standard" }, { "international_logistics_num", "TN1" }, { "lp_number", "LP8331" } },
                };
                standIn.Server.AddOrder(StandIn.ShopIdentity, order);
                var api = JSON.GTA.Ali.API.LogisticsQmApi.Current;

                // The logistics order is found by its lp_number. Without detail, the single
                // document carries that order's tracking number and the extend data given, but no
                // products.
                var brief = Newtonsoft.Json.Linq.JObject.Parse(Assert.Single(api.GetpdfsCloudPrint(standIn.Shop, false, new JSON.GTA.Ali.API.PdfsCloudPrint { InternationalLogisticsId = "LP8331", ExtendData = "tmpl" })));
                Assert.Equal("TN1", (string)brief["tracking_number"]);
                Assert.Equal("tmpl", (string)brief["extend_data"]);
                Assert.Null(brief["products"]);

                // With detail set to true, the document lists the order's products.
                var detail = Newtonsoft.Json.Linq.JObject.Parse(Assert.Single(api.GetpdfsCloudPrint(standIn.Shop, true, new JSON.GTA.Ali.API.PdfsCloudPrint { InternationalLogisticsId = "LP8331" })));
                Assert.NotEmpty((Newtonsoft.Json.Linq.JArray)detail["products"]);

                // An LP number that no logistics order holds throws ApiException.
                Assert.Throws<JSON.GTA.Exceptions.ApiException>(() => api.GetpdfsCloudPrint(standIn.Shop, false, new JSON.GTA.Ali.API.PdfsCloudPrint { InternationalLogisticsId = "LP0" }));
            }
        }

        [Fact]
        public void AFreightRowNeedsACountryAndAnEndWeightNotBelowItsStart()
        {
            // FreightEdit closes (and CustomFreight keeps the row) only when the row's Error is empty.
            var item = new JSON.GTA.API.Contract.LogisticsFreightItem { StartWeight = 0, EndWeight = 500, OneWeight = 100, OneWeightFreight = 12.5 };
            Assert.Equal("请选择国家", item.Error);

            item.CountryCode = "US";
            // With a country set and nothing else wrong, Error is null rather than empty.
            Assert.Null(item.Error);

            // A start weight of 600 above the end weight of 500 yields the end-weight message.
            item.StartWeight = 600;
            Assert.Equal("结束重量不能小于开始重量", item.Error);

            item.StartWeight = 0;
            // With the weights valid again, a registered freight of -1 yields the negative-fee
            // message.
            item.RegisteredFreight = -1;
            Assert.Equal("挂号费不能为负", item.Error);
        }
    }
}
