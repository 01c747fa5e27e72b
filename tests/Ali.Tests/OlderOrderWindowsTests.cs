/*
 * Tests the logic behind the older order page's message and evaluation windows, its package submit
 * and the logistics-rule editor, mostly against the StandIn server and the local stores. A static
 * constructor makes sure the settings store exists before any test runs, because the older order
 * BLL reads its settings there. Where a BLL reads counts from the local order store, orders are
 * put on the server and then copied in through the MSOrder DAL. The evaluation test sets an
 * application-wide account and clears it in a finally block. The task test calls non-public
 * execution methods by reflection to run one row directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views.Message;
using JSON.GTA.Exceptions;
using JSON.GTA.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The older order page's windows (017 OrderManage's order pane, its message windows), through
    /// the logic beneath them against the AliExpress stand-in.
    /// </summary>
    [Collection("stand-in")]
    public class OlderOrderWindowsTests
    {
        /// <summary>
        /// Runs once, before the first test of the class; the settings store is created only when
        /// its file is missing, so an existing store is kept.
        /// </summary>
        static OlderOrderWindowsTests()
        {
            // the older order BLL reads its settings from the local settings store (Data/Setting.db)
            System.Threading.Tasks.Task.Run(() => JSON.GTA.AppContext.ExecPath).Wait();
            if (!System.IO.File.Exists(JSON.GTA.Entity.DatabaseInfo.SettingDB.FullFilePath))
                new JSON.GTA.DAL.DB.Setting().CreateOrUpgrade();
        }

        [Fact]
        public void OrderPaneMessagesAreCountedReadAndSentThroughTheOlderMessageBll()
        {
            // OrderInfoControl's message tab: the older MessageBLL (order messages, counts in the store, read marks)
            using (var standIn = new StandIn())
            {
                // The buyer's message is linked to order 8701 through channel_id and type_id;
                // UpdateOrderMsgCount later counts it as the unread one.
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8701, DateTime.Now.AddDays(-1), "oldbuyer", "US", 507, 4.0, 1));
                standIn.Server.GetShop(StandIn.ShopIdentity).Messages.Add(new JObject
                {
                    { "id", 100 }, { "channel_id", "8701" }, { "buyer_id", "oldbuyer" }, { "sender_login_id", "oldbuyer" },
                    { "sender_name", "Old Buyer" }, { "message_type", "Order" }, { "type_id", "8701" }, { "content", "Where is my parcel?" },
                });
                // The order is read from the server and stored locally, because the message counts
                // below are written to this store and read back from it.
                var order = OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, 8701);
                var dal = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateMSOrderDAL();
                Assert.True(dal.AddOrder(standIn.Shop, order));
                var bll = MessageBLL.EnsureInstance(standIn.Shop);

                // The text holds an HTML entity, and the content read back shows a plain
                // ampersand, so the entity is decoded somewhere between sending and reading.
                Assert.True(bll.AddOrderMsg(8701, "It ships today &amp; arrives soon"));
                // Order 8799 was added neither to the server nor to the store, and adding a
                // message to it throws ApiException.
                Assert.Throws<ApiException>(() => bll.AddOrderMsg(8799, "no such order"));

                // Returns the buyer's message first and the seller's after it, both typed as order
                // messages, and updates the order's counts.
                var messages = bll.UpdateOrderMsgCount(order);
                Assert.Equal(new[] { "Where is my parcel?", "It ships today & arrives soon" }, messages.Select(m => m.Content));
                Assert.All(messages, m => Assert.Equal(AliCustomMessageType.OrderMessage, m.CustomMessageType));
                // the buyer's message is unread, the seller's own counts as read
                Assert.Equal(2, order.MsgCount);
                Assert.Equal(1, order.MsgReadCount);
                // The stored row, read through GetOrderList with no marks or logistics ways over
                // the last 30 days, already has read count 1, so UpdateOrderMsgCount writes its
                // counts to the store too.
                var stored = dal.GetOrderList(standIn.Shop, new JSON.GTA.API.Contract.MemberMark[0], new JSON.GTA.API.Contract.MemberAliLogisticsWay[0], DateTime.Now.AddDays(-30)).Single(o => o.OrderID == 8701);
                Assert.Equal(1, stored.MsgReadCount);

                // MarkReadOrderMsg counts every message as read: MsgReadCount rises from 1 to
                // match MsgCount 2.
                bll.MarkReadOrderMsg(order);
                Assert.Equal(2, order.MsgReadCount);

                // A merged order is refused by UpdateOrderMsgCount with
                // ArgumentOutOfRangeException.
                order.MergeFlag = true;
                Assert.Throws<ArgumentOutOfRangeException>(() => { bll.UpdateOrderMsgCount(order); });
            }
        }

        [Fact]
        public void MessageTaskFillsTheTemplateForEachConversationAndRefusesUnknownArguments()
        {
            // SendMessage2 over the message centre's conversations: the task's rows send the template with
            // the row's arguments through Message2BLL (TaskRecordBase runs them with the record's arguments)
            using (var standIn = new StandIn())
            {
                // One message-centre conversation with buyer chatbuyer, whose display name is Chat
                // Buyer; the task built from it has exactly one row.
                var relation = new MsgRelationResult(standIn.Shop, MsgSources.MsgCenter, null, DateTime.Now, 0, null, "chatbuyer", "Chat Buyer", default(MsgRank),
                    false, false, 0, 0, null, false, null);
                SendMessageTaskRecord2 record = SendMessageTaskRecordData2.CreateTaskRecord(standIn.Shop, false, new[] { relation }, null);
                Assert.Equal(MsgSources.MsgCenter, record.MsgSource);

                // An unknown bracketed key is named in Error, while [买家名称] is a known key and
                // leaves Error empty.
                record.Content = "Hello [买家名称], see [no-such-key]";
                Assert.Contains("no-such-key", record.Error);
                record.Content = "Hello [买家名称], thanks for your visit";
                Assert.True(string.IsNullOrEmpty(record.Error));

                // The arguments the record gives each row are taken by reflection from
                // TaskRecordBase, and the row's non-public Execute is invoked with them, so one
                // send runs directly.
                var arguments = (object[])typeof(TaskRecordBase).GetMethod("GetExecuteSingleArguments", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(record, null);
                var execute = typeof(TaskRecordData).GetMethod("Execute", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.True((bool)execute.Invoke(record.Datas.Single(), new object[] { arguments }));

                // The server now holds a single message to chatbuyer, with [买家名称] replaced by the
                // conversation's buyer name and the type Store for a message-centre send.
                var sent = standIn.Server.GetShop(StandIn.ShopIdentity).Messages.Single();
                Assert.Equal("chatbuyer", (string)sent["buyer_id"]);
                Assert.Equal("Hello Chat Buyer, thanks for your visit", (string)sent["content"]);
                Assert.Equal("Store", (string)sent["message_type"]);
            }
        }

        [Fact]
        public void EvaluationWindowsReadTheOrdersStillWaitingForTheBuyerAndTheirMessageCounts()
        {
            // AKeyEvaluation's rows (Order.GetEvaluationOrder) and SendMessage2's evaluation urging
            // (SendMessageTaskRecord2.CaptureEvaluationOrders) over the shop's finished orders
            using (var standIn = new StandIn())
            {
                // Both orders are finished; 8712 carries a buyer evaluation of 5 and 8711 has
                // none.
                var waiting = SampleData.Order(8711, DateTime.Now.AddDays(-20), "evalbuyer", "US", 508, 6.0, 2);
                waiting["orderStatus"] = "FINISH";
                var evaluated = SampleData.Order(8712, DateTime.Now.AddDays(-20), "happybuyer", "DE", 509, 3.0, 1);
                evaluated["orderStatus"] = "FINISH";
                evaluated["buyerEvaluation"] = "5";
                standIn.Server.AddOrder(StandIn.ShopIdentity, waiting);
                standIn.Server.AddOrder(StandIn.ShopIdentity, evaluated);
                // One message is sent as an order message on 8711 and one through the message
                // centre, both to evalbuyer.
                Assert.True(Message2BLL.Current.AddMsg(standIn.Shop, null, "evalbuyer", "Did it arrive?", MsgSources.OrderMsg, null, "8711"));
                Assert.True(Message2BLL.Current.AddMsg(standIn.Shop, null, "evalbuyer", "Enjoy!", MsgSources.MsgCenter, null, null));
                // the order page has the waiting order in its store already
                Assert.True(JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateMSOrderDAL().AddOrder(standIn.Shop, OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, 8711)));
                var bll = Order.EnsureInstance(standIn.Shop);

                var row = bll.GetEvaluationOrder(8711, true, true);
                Assert.Equal("evalbuyer", row.BuyerLoginId);
                Assert.Equal(12.0, row.OrderAmout, 3);
                // OrderMsgCount counts only the order message, while MsgCenterCount is 2, so both
                // messages to the buyer count there; with both flags false the order-message count
                // stays 0.
                Assert.Equal(1, row.OrderMsgCount);
                Assert.Equal(2, row.MsgCenterCount);
                Assert.Equal(0, bll.GetEvaluationOrder(8711, false, false).OrderMsgCount);

                // the order BLL reads local orders with the program's marks: the program's stores and an account
                new JSON.GTA.DAL.DB.Maintainer().CreateOrUpgrade();
                // CaptureEvaluationOrders reads local orders with the account's marks, so the
                // program's stores are created and an account with no marks, no logistics ways and
                // this one shop is set.
                JSON.GTA.DAL.DB.Maintainer.UserDBCreateOrUpgrade();
                new JSON.GTA.DAL.DB.AliCommon().CreateOrUpgrade();
                JSON.GTA.AppContext.SetAccount(new JSON.GTA.API.Contract.MemberInfo(1, "seller", "password", new System.Collections.Generic.List<JSON.GTA.API.Contract.ShopInfo>()) { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<JSON.GTA.API.Contract.MemberMark>(new JSON.GTA.API.Contract.MemberMark[0]), AliLogisticsWays = new System.Collections.ObjectModel.ReadOnlyCollection<JSON.GTA.API.Contract.MemberAliLogisticsWay>(new JSON.GTA.API.Contract.MemberAliLogisticsWay[0]) }, null, new[] { standIn.Shop });
                // The account is application-wide, so the finally block clears it even when an
                // assert fails, keeping it away from later tests.
                try
                {
                    var urging = new SendMessageTaskRecord2(bll, MsgSources.OrderMsg);
                    var orders = urging.CaptureEvaluationOrders(null);
                    // Only 8711 is captured, not the evaluated 8712, and the record keeps the
                    // source it was built with.
                    Assert.Equal(new long[] { 8711 }, orders.Select(o => o.OrderID));
                    Assert.Equal(MsgSources.OrderMsg, urging.MsgSource);
                }
                finally
                {
                    JSON.GTA.AppContext.SetAccount(null, null, null);
                }
            }
        }

        [Fact]
        public void PackageSubmitAsksAboutUnpaidOrdersAndSendsNothingTheUserDeclines()
        {
            // PackageInfo's 提交发货 (Order.SubmitSendOut): orders not paid yet are handed to the
            // confirmation first; the declined ones' packages are not submitted
            using (var standIn = new StandIn())
            {
                // An OrderPayTime of null leaves the order unpaid, which is what sends it to the
                // confirmation callback.
                var order = new AliOrder(standIn.Shop) { OrderID = 8721, OrderPayTime = null };
                var package = new OrderPacketInfo(order) { PackageCode = "P8721", TrackingNumber = "LP8721" };
                order.OrderPacketInfoList = new[] { package };
                Dictionary<AliOrder, string> asked = null;

                // The callback receives each order to ask about, with its warning text, and
                // returns the orders the user accepts; returning none declines them all.
                Order.EnsureInstance(standIn.Shop).SubmitSendOut(new[] { package }, warnings => { asked = warnings; return new AliOrder[0]; }, false);

                // Only the unpaid order was asked about, with a non-blank warning, and the
                // declined package stays unsubmitted with no delivery on the server.
                Assert.Equal(new[] { order }, asked.Keys);
                Assert.False(string.IsNullOrWhiteSpace(asked[order]));
                Assert.False(package.IsSubmit);
                Assert.Empty(standIn.Server.GetShop(StandIn.ShopIdentity).Deliveries);
            }
        }

        [Fact]
        public void ShippingRuleKeepsItsAccountAndTheCompanysOwnParametersThroughItsJson()
        {
            // FrmLogisticsRuleDetailView's logistics part: the rule is saved with the company, its
            // account and the company's own submit parameters as JSON (as the view model's SaveRule
            // writes them), and an edited rule reads them back
            var editor = new JSON.GTA.Ali.Views.UcLogisticParmAndWayViewModel(null, JSON.GTA.API.Contract.ShopType.Ali, null) { Name = "Russia by Flytex" };
            Assert.Contains("请选择物流公司", editor.Error);
            editor.Company = JSON.GTA.Logistics.LogisticsCompany.Flytexpress;
            Assert.Contains("请填写物流账号", editor.Error);
            editor.AccountSeqId = 12;
            ((JSON.GTA.Logistics.FlytexSubmitParameter)editor.LogisticsParameter).SelecPackType = (JSON.GTA.Logistics.PackType)1;
            // Once the company is set, LogisticsParameter holds the Flytex parameter type; with
            // the account and pack type also set, Error is empty.
            Assert.True(string.IsNullOrEmpty(editor.Error));

            var rule = editor.ConvertToLogisticsRule();
            // The parameters are kept on the rule as JSON strings, and the company as its int
            // value.
            rule.LogisticsSubmitParameter = Newtonsoft.Json.JsonConvert.SerializeObject(editor.LogisticsParameter);
            rule.LogisticsPrintParameter = Newtonsoft.Json.JsonConvert.SerializeObject(editor.PrintParameter);
            Assert.Equal(12, rule.AccountSeqId);
            Assert.Equal((int)JSON.GTA.Logistics.LogisticsCompany.Flytexpress, rule.LogisticsCompany);

            // Passing the saved rule builds the editor for an edit, which reads the name, the
            // account and the Flytex pack type back out of the rule and its parameter JSON.
            var edited = new JSON.GTA.Ali.Views.UcLogisticParmAndWayViewModel(null, JSON.GTA.API.Contract.ShopType.Ali, rule);
            Assert.Equal("Russia by Flytex", edited.Name);
            Assert.Equal(12, edited.AccountSeqId);
            Assert.Equal((JSON.GTA.Logistics.PackType)1, ((JSON.GTA.Logistics.FlytexSubmitParameter)edited.LogisticsParameter).SelecPackType);
        }
    }
}
