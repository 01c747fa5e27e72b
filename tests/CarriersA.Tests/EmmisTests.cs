using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using CarrierServers;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;
using JSON.GTA.Logistics.Emmis;
using JSON.GTA.Logistics.Emmis.ViewModel;
using JSON.GTA.LogisticsFactory;
using Xunit;

using Capture.Tests;

namespace CarriersA.Tests
{
    /// <summary>
    /// EMMIS family (LogisticsService.svc SOAP): the carrier the factory creates for USPS, against
    /// the stand-in on this machine (the carrier's server is written as an IP address).
    /// </summary>
    public class EmmisTests
    {
        [Fact]
        public void AnOrderIsSubmittedQueriedAndItsLabelFetchedAsPdf()
        {
            // Id 7 and "seller" must match the account saved in SubmitQueryAndLabel.
            using (var server = new EmmisServer(7, "seller"))
            {
                server.Start(StandInServer.FreePort());
                ProgramHost.Run(SubmitQueryAndLabel, "LogisticsServerUri", server.Address);
                Assert.Equal(new[] { "A1001" }, server.Orders.Keys.ToArray());
                Assert.Equal("26", server.Orders["A1001"]["DeclareAmount"]);
            }
        }

        private static void SubmitQueryAndLabel()
        {
            new EmmisAccount { Id = 7, Name = "seller" }.Save(LogisticsCompany.USPS);
            var logistics = (EmmisLogistics)Factory.CreateLogistics2(LogisticsCompany.USPS);
            var viewModel = new CreateOrdersViewModel(new ReadOnlyCollection<LogisticsOrder2>(new[] { Orders.Create("A1001", 13), Orders.Create("A1002", null) }), ShopType.Ebay, LogisticsCompany.USPS, logistics);
            viewModel.ReadShippingWays();
            foreach (var order in viewModel.Orders)
            {
                order.ShippingWay = viewModel.ShippingWays[1];
            }

            // Each order keeps its own outcome in IsSubmitted and ErrorMessage.
            viewModel.SubmitAll();

            var result = viewModel.Orders[0].Source.NewLogistics;
            Assert.True(viewModel.Orders[0].IsSubmitted);
            Assert.Equal("EM100000001CN", result.TrackingNumber);
            Assert.Equal("ePacket", result.ShippingWay);
            // 13 per piece times quantity 2 gives 26.
            Assert.Equal(26.0, result.DeclareValue);
            // no customs value: refused before anything is sent
            Assert.False(viewModel.Orders[1].IsSubmitted);
            Assert.False(string.IsNullOrWhiteSpace(viewModel.Orders[1].ErrorMessage));
            // Querying by order number must return the tracking number the submission got.
            Assert.Equal(result.TrackingNumber, logistics.QueryLogisticsInfo(new LogisticsPackage("A1001", null, null), ShopType.Ebay).TrackingNumber);
            var label = logistics.GetLabels(logistics.GetLabelType()[0], new[] { result.TrackingNumber });
            Assert.Equal("%PDF", Encoding.ASCII.GetString(label, 0, 4));
        }
    }
}
