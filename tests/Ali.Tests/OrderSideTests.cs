/*
 * Exercises order-side calls against the shop that StandIn sets up. Each test seeds orders or
 * disputes on StandIn's Server, drives the API or BLL under test, then asserts on the returned
 * values and on what the server or the local order store now holds. The archive test and the
 * dispute-order test build the databases and set an account holding the StandIn shop before their
 * calls. Both reset the account to null in a finally block, so later tests start with no account.
 * The postal-code and tab tests use no server and check logic only.
 */
using System;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Exceptions;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The order side's own calls: the seller's remark on an order kept at the platform (what the
    /// order page's remark edit and sync call), and the postal-code check behind the zip-error mark.
    /// </summary>
    [Collection("stand-in")]
    public class OrderSideTests
    {
        [Fact]
        public void SellerRemarkIsSavedAtThePlatformAndReadBackAndAnUnknownOrderIsRefused()
        {
            using (var standIn = new StandIn())
            {
                // Two orders are seeded so the query below can show that only the order given a
                // remark comes back; 8102 is asked for but has none.
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8101, DateTime.Now.AddDays(-1), "buyer1", "US", 501, 12.5, 1));
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8102, DateTime.Now.AddDays(-1), "buyer2", "FR", 502, 3.0, 2));

                // SaveOrderRemark returns true on success; for order 9999, which was never added,
                // it must throw ApiException rather than return false.
                Assert.True(OrderRemarkApi.Current.SaveOrderRemark(standIn.Shop, 8101, "gift wrap"));

                // The bulk query returns a map keyed by order id, and an order with no remark gets
                // no key at all rather than a null or empty value; the single-order query gives
                // null for it.
                var remarks = OrderRemarkApi.Current.QueryOrderRemarks(standIn.Shop, new long[] { 8101, 8102 });
                Assert.Equal("gift wrap", remarks.Single(r => r.Key == 8101).Value);
                Assert.False(remarks.ContainsKey(8102));
                Assert.Null(OrderRemarkApi.Current.QueryOrderRemark(standIn.Shop, 8102));

                Assert.Throws<ApiException>(() => OrderRemarkApi.Current.SaveOrderRemark(standIn.Shop, 9999, "x"));
            }
        }

        [Fact]
        public void PostalCodeIsCheckedAgainstItsCountrysFormOnly()
        {
            // An empty string, not null, means the code passed; the nine-digit US form with a
            // hyphen is accepted.
            Assert.Equal(string.Empty, ZipHelper.GetZipErrorMessage("US", "12345-6789"));
            // The country code is given in lower case and still finds the BR form, so the lookup
            // must not depend on case.
            Assert.Equal(string.Empty, ZipHelper.GetZipErrorMessage("br", "01310-100"));
            // A five-digit code fails for RU while five digits pass for US, so each country is
            // checked against its own form.
            Assert.NotEmpty(ZipHelper.GetZipErrorMessage("RU", "12345"));
            // A blank code gets a message for a country with a known form instead of being
            // skipped.
            Assert.NotEmpty(ZipHelper.GetZipErrorMessage("US", " "));
            // A country without a known form is not checked.
            Assert.Equal(string.Empty, ZipHelper.GetZipErrorMessage("XX", "anything"));
        }

        [Fact]
        public void ArchivedOrderLeavesTheStoreAndIsFoundAndReadBackFromTheArchive()
        {
            using (var standIn = new StandIn())
            {
                // Adding the clock's ticks modulo 100000 gives an id between 8300000000 and
                // 8300099999 that varies from run to run; for example, ticks ending in 04217 give
                // 8300004217.
                var orderId = 8300000000L + DateTime.Now.Ticks % 100000;
                // A fixed pay date in an earlier year is used so that the archive files the order
                // under that year, which the GetAllYear and Year checks below rely on.
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(orderId, new DateTime(2025, 3, 4), "archived buyer", "DE", 503, 20.0, 2));
                // The order is read back through OrderQmApi and added to the local store first, so
                // that archiving has an order to move out of it.
                var order = OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, orderId);
                var dal = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateMSOrderDAL();
                Assert.True(dal.AddOrder(standIn.Shop, order));
                // the common store (built-in logistics ways) as the program's start makes it
                // the user store (marks) as the program's login makes it
                JSON.GTA.DAL.DB.Maintainer.UserDBCreateOrUpgrade();
                new JSON.GTA.DAL.DB.AliCommon().CreateOrUpgrade();
                // OrderArchiveBLL and the store reads run with a current account holding empty
                // mark and logistics-way lists and only the StandIn shop.
                JSON.GTA.AppContext.SetAccount(new JSON.GTA.API.Contract.MemberInfo(1, "seller", "password", new System.Collections.Generic.List<JSON.GTA.API.Contract.ShopInfo>()) { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<JSON.GTA.API.Contract.MemberMark>(new JSON.GTA.API.Contract.MemberMark[0]), AliLogisticsWays = new System.Collections.ObjectModel.ReadOnlyCollection<JSON.GTA.API.Contract.MemberAliLogisticsWay>(new JSON.GTA.API.Contract.MemberAliLogisticsWay[0]) }, null, new[] { standIn.Shop });
                try
                {
                    // After archiving, the order must be missing from the store's list even with a
                    // from-date far in the past, so the date filter can't be why it is absent.
                    OrderArchiveBLL.Current.OrderArchive(new[] { order });

                    Assert.Empty(dal.GetOrderList(standIn.Shop, new JSON.GTA.API.Contract.MemberMark[0], new JSON.GTA.API.Contract.MemberAliLogisticsWay[0], new DateTime(2000, 1, 1)).Where(o => o.OrderID == orderId));
                    Assert.Contains(2025, OrderArchiveBLL.Current.GetAllYear());
                    int total;
                    // The search combines year, country, order id and shop id. total is the count
                    // over all pages (here 1), and CurrentShop must be the very shop instance of
                    // the account.
                    var found = OrderArchiveBLL.Current.QueryArchiveOrders(new JSON.GTA.Ali.Entity.AliOrderArchiveSeach { Year = 2025, CountryCode = "DE", OrderIds = new[] { orderId }, ShopIds = new System.Collections.Generic.List<int> { standIn.Shop.ShopId } }, 1, 10, out total);
                    Assert.Equal(1, total);
                    Assert.Same(standIn.Shop, found.Single().CurrentShop);
                    // The same id searched under another year finds nothing, so archive searches
                    // are bounded by the year given.
                    Assert.Equal(0, OrderArchiveBLL.Current.QueryArchiveOrders(new JSON.GTA.Ali.Entity.AliOrderArchiveSeach { Year = 2024, OrderIds = new[] { orderId } }, 1, 10, out total).Count);

                    // Reading the whole order back takes the year and the brief the search found;
                    // the result is flagged IsArchive and keeps the pay amount and the product
                    // count.
                    var back = OrderArchiveBLL.Current.GetOrderByOrderId(2025, found.Single());
                    Assert.Equal(orderId, back.OrderID);
                    Assert.True(back.IsArchive);
                    Assert.Equal(order.PayAmount, back.PayAmount);
                    Assert.Equal(order.OrderProducts.Length, back.OrderProducts.Length);

                    // DeleteArchiveOrder takes the year, order id and shop id; afterwards a search
                    // that sets only the order id must find nothing.
                    OrderArchiveBLL.Current.DeleteArchiveOrder(2025, orderId, standIn.Shop.ShopId);
                    Assert.Empty(OrderArchiveBLL.Current.QueryArchiveOrders(new JSON.GTA.Ali.Entity.AliOrderArchiveSeach { OrderIds = new[] { orderId } }, 1, 10, out total));
                }
                finally
                {
                    JSON.GTA.AppContext.SetAccount(null, null, null);
                }
            }
        }

        [Fact]
        public void TradePageReadsBuyerLevelsAndTradeOrdersFromTheGateway()
        {
            // TradeBLL (the buyer page) asks through TradeAPI; its constructor needs the program's
            // folders (AppUtility), so the test calls the API it hands on to.
            using (var standIn = new StandIn())
            {
                // SetBuyerLevel gives a level to one buyer login; asking for a login with no level
                // yields null rather than an exception.
                standIn.Server.SetBuyerLevel(StandIn.ShopIdentity, "levelbuyer", "A2");
                // TradeAPI is built for a single shop, so its calls take no shop argument.
                var trade = new TradeAPI(standIn.Shop);
                Assert.Equal("A2", trade.QueryAccountLevel("levelbuyer"));
                Assert.Null(trade.QueryAccountLevel("nobody"));

                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8401, new DateTime(2025, 5, 6), "trade buyer", "FR", 504, 7.5, 3));
                // FindOrderById maps the seeded order to a trade order: the buyer country and the
                // one product line's quantity of 3 carry over, and CurrentShop is the shop the API
                // was built for.
                var order = trade.FindOrderById(8401);
                Assert.Equal(8401, order.OrderId);
                Assert.Equal("FR", order.BuyerCountry);
                Assert.Equal(3, order.TradeProdcuts.Single().Quantity);
                Assert.Same(standIn.Shop, order.CurrentShop);
            }
        }

        [Fact]
        public void DeclaredShipmentIsReadBackAndChangedToTheNewNumberAndAnUnknownOldOneIsRefused()
        {
            // ModifyShipmentsBLL lists an order's declared shipments and submits each change.
            using (var standIn = new StandIn())
            {
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8501, DateTime.Now.AddDays(-1), "ship buyer", "US", 505, 4.0, 1));
                var order = OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, 8501);
                // The shipment is declared first with a service, a tracking number and
                // SendType.All for sub-order 1, so that there is a declaration to change.
                var send = new OrderPacketSendInfo(order, 1, "850101") { LogisticsServiceName = "CAINIAO_STANDARD", LogisticsTracking = "LP001CN", OrderSubs = new System.Collections.Generic.List<OrderSubList> { new OrderSubList { OrderSubIndex = 1, SendType = SendType.All } } };
                Assert.True(LogisticsQmApi.Current.AliexpressLogisticsOrderShipment(standIn.Shop, send).Success);

                // One declaration is expected, holding the tracking number and service just sent.
                var declared = OrderQmApi.Current.GetOrderTackingInfoByOrderId(standIn.Shop, 8501).Single();
                Assert.Equal("LP001CN", declared.TrackingNumber);
                Assert.Equal("CAINIAO_STANDARD", declared.LogisticsService.ServiceName);

                // NewUpdateShipment names the old service and number and the new ones; afterwards
                // the order still has a single declaration, now showing the new values.
                Assert.True(LogisticsQmApi.Current.NewUpdateShipment(standIn.Shop, 8501, "CAINIAO_STANDARD", "LP001CN", "EMS", "EE002CN", SendType.Part, "wrong label", order.HBAUPEXPRESS(), null, order.OrderProducts, null));
                declared = OrderQmApi.Current.GetOrderTackingInfoByOrderId(standIn.Shop, 8501).Single();
                Assert.Equal("EE002CN", declared.TrackingNumber);
                Assert.Equal("EMS", declared.LogisticsService.ServiceName);

                // The old number no longer exists after the change, so changing from it again must
                // throw ApiException.
                Assert.Throws<ApiException>(() => LogisticsQmApi.Current.NewUpdateShipment(standIn.Shop, 8501, "CAINIAO_STANDARD", "LP001CN", "EMS", "EE003CN", SendType.Part, null, false, null, null, null));
            }
        }

        [Fact]
        public void OrderMessageIsSentAndCountedOnTheOrderAndItsBuyerInTheStore()
        {
            // The order page's "send message" and message-count refresh (Message2BLL).
            using (var standIn = new StandIn())
            {
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8601, DateTime.Now.AddDays(-1), "msgbuyer", "US", 506, 3.0, 1));
                var order = OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, 8601);
                var dal = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateMSOrderDAL();
                // The order is also put in the local store, because the message counts are checked
                // on the stored row as well as on the object.
                Assert.True(dal.AddOrder(standIn.Shop, order));

                // Two messages go to the same buyer for order 8601, one from the order source and
                // one from the message centre; a blank content must throw ApiException.
                Assert.True(Message2BLL.Current.AddMsg(standIn.Shop, null, "msgbuyer", "Your parcel ships today", MsgSources.OrderMsg, null, "8601"));
                Assert.True(Message2BLL.Current.AddMsg(standIn.Shop, null, "msgbuyer", "Thanks for visiting", MsgSources.MsgCenter, null, "8601"));
                Assert.Throws<ApiException>(() => Message2BLL.Current.AddMsg(standIn.Shop, null, "msgbuyer", " ", MsgSources.MsgCenter, null, null));

                // Only the message sent with MsgSources.OrderMsg is listed for the order, and it
                // is typed MsgTypes.Order.
                var orderMessages = Message2BLL.Current.QueryOrderMsgList(standIn.Shop, 8601);
                Assert.Equal("Your parcel ships today", orderMessages.Single().Content);
                Assert.Equal(MsgTypes.Order, orderMessages.Single().MessageType);

                // The order counts 1 (its order message) and the buyer counts 2 (both messages),
                // and the stored row read below holds the same numbers.
                Message2BLL.Current.UpdateOrderMsgCount(order);
                Assert.Equal(1, order.MsgCount);
                Assert.Equal(2, order.BuyerInfo.MsgCount);
                var stored = dal.GetOrderList(standIn.Shop, new JSON.GTA.API.Contract.MemberMark[0], new JSON.GTA.API.Contract.MemberAliLogisticsWay[0], DateTime.Now.AddDays(-30)).Single(o => o.OrderID == 8601);
                Assert.Equal(1, stored.MsgCount);
                Assert.Equal(2, stored.BuyerInfo.MsgCount);

                // Marking read by the order message's channel id succeeds; an unknown channel
                // returns false instead of throwing.
                Assert.True(Message2BLL.Current.UpdateMsgRead(standIn.Shop, orderMessages.Single().ChannelId, MsgSources.MsgCenter));
                Assert.False(Message2BLL.Current.UpdateMsgRead(standIn.Shop, "no-such-channel", MsgSources.MsgCenter));
            }
        }
    

        [Fact]
        public void RefusedDisputeGetsTheSellersSolutionAndEvidenceAndAnOverLimitRefundIsRefused()
        {
            // IssueBatchRefused: "提交" saves the seller's solution against the buyer's (IssueOrderBLL.SolutionSave), then uploads the evidence images
            using (var standIn = new StandIn())
            {
                // The dispute waits for the seller to confirm a refund of at most 12.5 USD, and
                // the seller answers the buyer's solution 41.
                var online = Newtonsoft.Json.Linq.JObject.Parse("{id:9101,issue_status:'WAIT_SELLER_CONFIRM_REFUND',buyer_login_id:'b1'," +
                    "refund_money_max:{amount:12.5,currency_code:'USD'},buyer_solution_list:[{id:41,content:'refund all',status:'wait'}]}");
                // The JObject itself is added to the shop's issue list, so the changes the calls
                // make are asserted directly on it.
                standIn.Server.GetShop(StandIn.ShopIdentity).Issues.Add(online);
                var bll = IssueOrderBLL.CreateInstance();

                // A refund of 20 above the 12.5 maximum throws, and so does a return-and-refund
                // solution whose last argument is null; the refund of 5 succeeds.
                Assert.ThrowsAny<Exception>(() => bll.SolutionSave(standIn.Shop, true, "b1", 9101, 41, null, 20, "USD", "too much", AliIssueSolutionType.refund, null));
                Assert.ThrowsAny<Exception>(() => bll.SolutionSave(standIn.Shop, true, "b1", 9101, 41, null, 5, "USD", "return it", AliIssueSolutionType.return_and_refund, null));
                Assert.True(bll.SolutionSave(standIn.Shop, true, "b1", 9101, 41, null, 5, "USD", "half back", AliIssueSolutionType.refund, 77));

                // The successful save refuses the buyer's solution, moves the issue to
                // SELLER_REFUSE_REFUND and adds one refund solution for 5, whose return address id
                // is 0 even though 77 was passed.
                Assert.Equal("SELLER_REFUSE_REFUND", (string)online["issue_status"]);
                Assert.Equal("refused", (string)online["buyer_solution_list"][0]["status"]);
                var seller = online["seller_solution_list"].Single();
                Assert.Equal("refund", (string)seller["solution_type"]);
                Assert.Equal(5.0, (double)seller["refund_money"]["amount"]);
                Assert.Equal(0L, (long)seller["return_good_address_id"]);

                // A three-byte file with a .jpg ending is passed as a file URI; the evidence
                // entry's size of 3 shows the bytes were read from that file.
                string file = System.IO.Path.GetTempFileName() + ".jpg";
                System.IO.File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
                try
                {
                    Assert.True(bll.UploadIssueImage(9101, "b1", new Uri(file).AbsoluteUri, standIn.Shop));
                    Assert.Equal(3, (int)online["evidence_images"].Single()["size"]);
                }
                finally
                {
                    System.IO.File.Delete(file);
                }

                // FillIssueDetail reads the issue by its id and buyer into the entity; the
                // solution saved above comes back owned by the seller with an amount of 5.
                var issue = new AliIssueInfo(standIn.Shop) { IssueID = 9101, BuyerID = "b1" };
                IssueQmApi.Current.FillIssueDetail(issue);
                Assert.Equal(MenberType.seller, issue.SellerSolutionList.Single().SolutionOwner);
                Assert.Equal(5.0, issue.SellerSolutionList.Single().RefundMoney.Amount);
            }
        }
    

        [Fact]
        public void DisputesOrderIsReadFromThePlatformAndItsShipmentsTrackingEventsComeInOrder()
        {
            // IssueManageViewModels.GetConnectionAliOrder (Order.GetOnlineOrderForIssue) and "追踪信息" (MSOrderBLL.QueryTrackingResult over ILogisticsApi)
            using (var standIn = new StandIn())
            {
                // The logistics order's two tracking events are listed with the later, signed one
                // first, so the query has to sort them.
                var online = SampleData.Order(8401, DateTime.Now.AddDays(-3), "buyer1", "US", 501, 12.5, 1);
                online["logisticsOrders"] = new Newtonsoft.Json.Linq.JArray
                {
                    new Newtonsoft.Json.Linq.JObject { { "logistics_order_id", 7101 }, { "international_logistics_type", "Cainiao Standard" }, { "international_logistics_num", "LP777" },
                        { "tracking_events", Newtonsoft.Json.Linq.JArray.Parse("[{event_date:'2026-12-05 10:00:00',event_desc:'arrived',signed:true},{event_date:'2026-12-01 08:00:00',event_desc:'accepted'}]") } },
                };
                standIn.Server.AddOrder(StandIn.ShopIdentity, online);
                // The databases are built and an account holding the shop is set before the issue
                // order lookup.
                new JSON.GTA.DAL.DB.Maintainer().CreateOrUpgrade();
                JSON.GTA.DAL.DB.Maintainer.UserDBCreateOrUpgrade();
                new JSON.GTA.DAL.DB.AliCommon().CreateOrUpgrade();
                JSON.GTA.AppContext.SetAccount(new JSON.GTA.API.Contract.MemberInfo(1, "seller", "password", new System.Collections.Generic.List<JSON.GTA.API.Contract.ShopInfo>()) { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<JSON.GTA.API.Contract.MemberMark>(new JSON.GTA.API.Contract.MemberMark[0]), AliLogisticsWays = new System.Collections.ObjectModel.ReadOnlyCollection<JSON.GTA.API.Contract.MemberAliLogisticsWay>(new JSON.GTA.API.Contract.MemberAliLogisticsWay[0]) }, null, new[] { standIn.Shop });
                try
                {
                var order = Order.EnsureInstance(standIn.Shop).GetOnlineOrderForIssue(8401);
                Assert.Equal(8401, order.OrderID);
                Assert.Equal("buyer1", order.BuyerInfo.LoginId);
                // An order id the server doesn't hold throws ApiException rather than returning
                // null.
                Assert.Throws<ApiException>(() => Order.EnsureInstance(standIn.Shop).GetOnlineOrderForIssue(8499));

                // Events come back in date order (accepted, then arrived) and the last, signed one
                // maps to Delivery; a tracking number with no logistics order gives an empty list.
                var events = LogisticsQmApi.Current.QueryTrackingResult(standIn.Shop, "CAINIAO_STANDARD", "LP777", "US", 8401);
                Assert.Equal(new[] { "accepted", "arrived" }, events.Select(e => e.EventDesc).ToArray());
                Assert.Equal(JSON.GTA.Entity.LogisticsTrackingStatus.Delivery, events.Last().Status);
                Assert.Empty(LogisticsQmApi.Current.QueryTrackingResult(standIn.Shop, "CAINIAO_STANDARD", "LP000", "US", 8401));
                }
                finally
                {
                    JSON.GTA.AppContext.SetAccount(null, null, null);
                }
            }
        }
    

        [Fact]
        public void OrderPageTabsSortOrdersByLocalStateExceptionMarkAndTrackingNumber()
        {
            // MSOrderManage's tabs (MSOrderBLL.Categories, Category.Filter): an exception order leaves its state's tab for the
            // exception tab; a packed order is waiting for a number, waiting for allocation (LP number) or applied
            var tabs = Category.CreateCategories();
            // tab finds a category by its name; Filter's three flags stay false throughout, so
            // only the order's state, marks and packages change the outcome.
            Func<CategoryName, Category> tab = name => tabs.Single(c => c.CategoryName == name);
            var waiting = new AliOrder(null) { LocalState = AliOrderLocalState.WaitSend };
            Assert.True(tab(CategoryName.WaitSend).Filter(waiting, false, false, false));
            Assert.False(tab(CategoryName.Exception).Filter(waiting, false, false, false));
            // A mark of type Exception moves the order from its state's tab to the exception tab,
            // while All still shows it.
            waiting.Marks = new JSON.GTA.API.Contract.MarkCollection(new[] { new JSON.GTA.API.Contract.MemberMark { SeqId = 40, MType = JSON.GTA.API.Contract.MarkType.Exception } });
            Assert.False(tab(CategoryName.WaitSend).Filter(waiting, false, false, false));
            Assert.True(tab(CategoryName.Exception).Filter(waiting, false, false, false));
            Assert.True(tab(CategoryName.All).Filter(waiting, false, false, false));

            // A packed order with one package goes to WaitApply with no tracking number, to
            // WaitAllot once the number starts with LP, and to ApplySuccess for any other number;
            // each step leaves the previous tab.
            var packed = new AliOrder(null) { LocalState = AliOrderLocalState.PackDelivery };
            var package = new OrderPacketInfo(packed);
            packed.OrderPacketInfoList = new[] { package };
            Assert.True(tab(CategoryName.WaitApply).Filter(packed, false, false, false));
            Assert.False(tab(CategoryName.WaitAllot).Filter(packed, false, false, false));
            package.TrackingNumber = "LP00012345";
            Assert.True(tab(CategoryName.WaitAllot).Filter(packed, false, false, false));
            Assert.False(tab(CategoryName.ApplySuccess).Filter(packed, false, false, false));
            package.TrackingNumber = "RB123456789CN";
            Assert.True(tab(CategoryName.ApplySuccess).Filter(packed, false, false, false));
            Assert.False(tab(CategoryName.WaitApply).Filter(packed, false, false, false));
        }
    }
}
