/*
 * Tests the order module's screens through the logic beneath them: evaluation template checks, the
 * login controller, the preferred logistics channel, shop login, marketing promotions, dispute
 * issues and sellers' evaluation feedback. Most tests seed the StandIn server with orders,
 * products, promotions or issues as JSON objects, then run a BLL or API call. They then check both
 * the returned objects and the server-side JSON the call changed. Tests that set an account
 * through AppContext.SetAccount clear it in a finally block, and the test that subscribes to the
 * static login event unsubscribes there too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The order module's screens (017 JSON.GTA.Ali), through the logic beneath them.
    /// </summary>
    [Collection("stand-in")]
    public class OrderModuleTests
    {
        [Fact]
        public void EvaluationTemplateIsSavedOnlyWithTitleAndNonChineseContent()
        {
            // EvaluationTemplate's save and save-and-close go ahead only when the template's Error is empty.
            var template = new TemplateEvaluation { Title = "Good buyer", Content = "Thank you, welcome back!" };
            // A title and English-only content give an empty Error.
            Assert.Equal(string.Empty, template.Error);
            // A newly built template reports IsUpdate as true.
            Assert.True(template.IsUpdate);

            template.Content = "谢谢";
            // Content with Chinese characters sets Error to a fixed message, even though the title
            // is valid.
            Assert.Equal("评价内容不能输入中文", template.Error);

            template.Content = "Thanks";
            template.Title = " ";
            // A title of only whitespace counts as empty and gives the resource's title message.
            Assert.Equal(JSON.GTA.Ali.lang.EvaluationTitleNoEmpty, template.Error);
            // This check keeps the equality above meaningful. If the resource were empty, it would
            // also equal an empty Error.
            Assert.False(string.IsNullOrEmpty(JSON.GTA.Ali.lang.EvaluationTitleNoEmpty));
        }

        [Fact]
        public void AliLoginControllerRefusesWithoutCodeAndLogsInOnlyWithToken()
        {
            // The older host path's login (AliModule registers it): no code, no login; the sign-in
            // stand-in accepts no code, so the login reports failure; a shop with a live token logs in.
            var controller = new JSON.GTA.Ali.AliLoginController();
            // With no authorization code, Add throws, and the exception message is the resource
            // text.
            var error = Assert.Throws<System.ArgumentException>(() => controller.Add());
            Assert.Equal(JSON.GTA.Ali.lang.AuthorizationCodeEmpty, error.Message);

            controller.AuthorizationCode = "code";
            var args = new JSON.GTA.Entity.RequireLoginEventArgs(new JSON.GTA.Entity.OnlineShop(0, JSON.GTA.API.Contract.ShopType.Ali, "seller"));
            // Login through event args fails and leaves args.Result false.
            Assert.False(controller.Login(args));
            Assert.False(args.Result);

            var shop = new JSON.GTA.Entity.ONLINE_SHOP((byte)JSON.GTA.API.Contract.ShopType.Ali, "seller") { SHOP_AccessToken = "token" };
            // Any shop with an access token logs in, until it is marked expired.
            Assert.True(controller.Login(shop));
            shop.Expired = true;
            Assert.False(controller.Login(shop));
        }

        /// <summary>
        /// Each channel has one freight item for one country, covering weights 0 to 100000 in a
        /// single step. In this test, an order's estimate equals the first-step freight plus the
        /// registered fee, so "Line" gives 8 + 1 = 9, as asserted below.
        /// </summary>
        private static JSON.GTA.Entity.LogisticsRule.LogisticsFreightModeNew Channel(int id, string name, string country, double first, double registered)
        {
            var freight = new JSON.GTA.Entity.LogisticsRule.LogisticsFreightModel
            {
                SeqId = id,
                Name = name,
                LogisticsFreightItems = new[] { new JSON.GTA.Entity.LogisticsRule.LogisticsFreightItemModel { CountryCode = country, StartWeight = 0, EndWeight = 100000, OneWeight = 100000, OneWeightFreight = first, RegisteredFreight = registered } },
            };
            // The id serves as the channel's sequence id and, as text, as its code.
            return new JSON.GTA.Entity.LogisticsRule.LogisticsFreightModeNew(freight, name, null, id, null, null, id.ToString(), 0);
        }

        [Fact]
        public void PreferredChannelIsTheCheapestEnabledRuleForTheCountryAndIsSavedAndCleared()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8201, System.DateTime.Now.AddDays(-1), "buyer1", "US", 501, 12.5, 1));
                var order = JSON.GTA.Ali.API.OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, 8201);
                var packet = new JSON.GTA.Ali.Entity.OrderPacketInfo(order) { PackageCode = "8201401" };
                packet.PacketOrderProductList = order.OrderProducts.Select(p => new JSON.GTA.Ali.Entity.PacketOrderProduct(standIn.Shop, packet, p, p.Quantity)).ToArray();
                // The preferred channel and estimate are stored on the package, so the order needs
                // one package before it is saved.
                order.OrderPacketInfoList = new[] { packet };
                var dal = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateMSOrderDAL();
                Assert.True(dal.AddOrder(standIn.Shop, order));

                // The rules are replaced on the shared rule instance, which SelectedLogistics
                // reads. Rule 3 holds the cheapest US channel but is disabled.
                JSON.GTA.BLL.OrderLogisticsRuleBLL.CreateInstances().ChannelRules = new System.Collections.ObjectModel.ObservableCollection<JSON.GTA.Entity.LogisticsRule.LogistucsChannelRuleModel>
                {
                    new JSON.GTA.Entity.LogisticsRule.LogistucsChannelRuleModel { SeqId = 1, Priority = 1, IsEnable = true, FreightDatas = new List<JSON.GTA.Entity.LogisticsRule.LogisticsFreightModeNew> { Channel(11, "Post", "US", 10, 2), Channel(12, "UK only", "GB", 1, 0) } },
                    new JSON.GTA.Entity.LogisticsRule.LogistucsChannelRuleModel { SeqId = 2, Priority = 2, IsEnable = true, FreightDatas = new List<JSON.GTA.Entity.LogisticsRule.LogisticsFreightModeNew> { Channel(21, "Line", "US", 8, 1) } },
                    new JSON.GTA.Entity.LogisticsRule.LogistucsChannelRuleModel { SeqId = 3, Priority = 0, IsEnable = false, FreightDatas = new List<JSON.GTA.Entity.LogisticsRule.LogisticsFreightModeNew> { Channel(31, "Off", "US", 1, 0) } },
                };

                JSON.GTA.Ali.BLL.QuickOnlineSubmitBLL.Current.SelectedLogistics(new List<JSON.GTA.Ali.Entity.AliOrder> { order }, true);
                // The package is read back from the store, so the assertions check what
                // SelectedLogistics saved.
                var stored = dal.GetOrderList(standIn.Shop, new JSON.GTA.API.Contract.MemberMark[0], new JSON.GTA.API.Contract.MemberAliLogisticsWay[0], System.DateTime.Now.AddDays(-30)).Single().OrderPacketInfoList.Single();
                Assert.Equal("Line", stored.PreferredChannel);
                Assert.Equal(9.0, stored.EstimateFreight);

                JSON.GTA.Ali.BLL.QuickOnlineSubmitBLL.Current.ClearProferredChannelInfo(order);
                stored = dal.GetOrderList(standIn.Shop, new JSON.GTA.API.Contract.MemberMark[0], new JSON.GTA.API.Contract.MemberAliLogisticsWay[0], System.DateTime.Now.AddDays(-30)).Single().OrderPacketInfoList.Single();
                Assert.True(string.IsNullOrEmpty(stored.PreferredChannel));
                // Clearing writes an empty channel and a zero estimate back to the store.
                Assert.Equal(0.0, stored.EstimateFreight);
            }
        }

        [Fact]
        public void ShopLoginAsksForAuthorizationWhenTheShopIsNotAuthorized()
        {
            // AliShopContrller.Login(shop) goes through 035 AliShopBLL: an unauthorized shop raises the
            // program's re-login request, and the login fails when that request is refused.
            var shop = new JSON.GTA.Entity.OnlineShop(8, JSON.GTA.API.Contract.ShopType.Ali, "seller8");
            var asked = new List<JSON.GTA.Entity.OnlineShop>();
            // The handler records which shop asked and refuses the login.
            System.EventHandler<JSON.GTA.Entity.RequireLoginEventArgs> refuse = (sender, e) => { asked.Add(e.Shop); e.Result = false; };
            // RequireLogin is static, so the handler is removed in finally to keep it out of other
            // tests.
            JSON.GTA.Entity.OnlineShop.RequireLogin += refuse;
            try
            {
                Assert.False(JSON.GTA.BLL.AliShopBLL.Current.Login(shop));
                // The re-login request was raised exactly once, for the very shop passed in.
                Assert.Same(shop, asked.Single());
                // A null shop also fails. The assertion that the event was raised once was already
                // made before this call.
                Assert.False(JSON.GTA.BLL.AliShopBLL.Current.Login(null));
            }
            finally
            {
                JSON.GTA.Entity.OnlineShop.RequireLogin -= refuse;
            }
        }

        [Fact]
        public void MarketingPromotionsAreDownloadedFilteredByStatusCleanedOfOfflineProductsAndRestocked()
        {
            // MarketingManage: "下载活动" (MarketingBLL.Download), the status tabs (Filter),
            // "删除已下架产品" (DeletePromotionProducts) and "批量补库存" (BatchRestock, only SKUs with own stock when HasSell)
            using (var standIn = new StandIn())
            {
                // A SKU with no properties and its own stock of 5.
                var sku = new JObject { { "aeopSKUProperty", new JArray() }, { "ipmSkuStock", 5 } };
                standIn.Server.AddProduct(StandIn.ShopIdentity, new JObject { { "productId", 11L }, { "subject", "on sale" }, { "aeopAeProductSKUs", new JArray(sku) } });
                // Product 12 is offline and has no SKUs.
                standIn.Server.AddProduct(StandIn.ShopIdentity, new JObject { { "productId", 12L }, { "subject", "offline" }, { "productStatusType", "offline" } });
                // The promotion started a day ago and ends in three days, so it downloads as
                // ongoing. Each of its two products has one SKU with a promotion stock of 2.
                JObject online = new JObject
                {
                    { "promotion_id", 500L }, { "promotion_name", "winter" }, { "promotion_type", 1 },
                    { "start_time", DateTime.Now.AddDays(-1).ToString("yyyyMMddHHmmss") }, { "end_time", DateTime.Now.AddDays(3).ToString("yyyyMMddHHmmss") },
                    { "products", JArray.Parse("[{product_id:11,discount:10,skus:[{sku_id:'11',sku_attr:'',promotion_stock:2}]},{product_id:12,discount:10,skus:[{sku_id:'12',sku_attr:'x',promotion_stock:2}]}]") },
                };
                // The later assertions read this same JObject, so changes made by the BLL show up
                // in it.
                standIn.Server.GetShop(StandIn.ShopIdentity).Promotions.Add(online);

                var bll = JSON.GTA.Ali.BLL.MarketingBLL.EnsureInstance(standIn.Shop);
                // Only product-discount promotions are downloaded.
                bll.Download(new[] { PromotionType.ProductDiscount });
                var promotion = bll.Promotions.Single();
                Assert.Equal(PromotionStatus.Ongoing, promotion.Status);
                Assert.Equal(2, promotion.ProductCount);
                Assert.Equal(1, bll.Categories.Single(c => c.Status == PromotionStatus.Ongoing).Count);
                bll.SelectedCategory = bll.Categories.Single(c => c.Status == PromotionStatus.Finished);
                // With the Finished tab selected, the ongoing promotion is filtered out.
                Assert.False(bll.Filter(promotion));

                bll.DeletePromotionProducts(new[] { promotion });
                // Only the offline product 12 is removed from the promotion on the server.
                Assert.Equal(new[] { 11L }, online["products"].Select(p => (long)p["product_id"]));
                Assert.Equal(1, promotion.ProductCount);

                bll.HasSell = true;
                bll.BatchRestock(new[] { promotion }, 10);
                // Product 11's SKU has its own stock, so it is restocked: 2 + 10 = 12.
                Assert.Equal(12, (int)online["products"][0]["skus"][0]["promotion_stock"]);
                // An end time before the start time makes Create throw.
                Assert.Throws<ArgumentException>(() => { long? id; bll.Create("late", DateTime.Now, DateTime.Now.AddHours(-1), false, null, out id); });
            }
        }

        [Fact]
        public void IssuesAreDownloadedWithTheirDetailKeepTheirLocalMarksAndAreDeleted()
        {
            // IssueManage: "全部下载" (IssueOrderBLL.DownloadIssueInfoList over the shops and statuses chosen),
            // marks (AddMark), a later download keeps them, "删除" (DeleteIssue), and agreeing to the buyer's solution
            using (var standIn = new StandIn())
            {
                new JSON.GTA.DAL.DB.Maintainer().CreateOrUpgrade();
                JSON.GTA.DAL.DB.Maintainer.UserDBCreateOrUpgrade();
                // The mark with sequence id 5 is the one later expected to survive a new download.
                var mark = new JSON.GTA.API.Contract.MemberMark { SeqId = 5, Title = "urgent" };
                JSON.GTA.AppContext.SetAccount(new JSON.GTA.API.Contract.MemberInfo(1, "seller", "password", new List<JSON.GTA.API.Contract.ShopInfo>())
                    { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<JSON.GTA.API.Contract.MemberMark>(new[] { mark }) }, null, new[] { standIn.Shop });
                try
                {
                    // A processing issue with a refund limit of 12.5 USD and one buyer solution,
                    // id 31.
                    standIn.Server.GetShop(StandIn.ShopIdentity).Issues.Add(JObject.Parse(
                        "{id:9001,parent_order_id:77,order_id:7701,issue_status:'PROCESSING',gmt_create:'20261201101010000-0800',buyer_login_id:'b1',buyer_name:'Ann'," +
                        "product_name:'cup',refund_money_max:{amount:12.5,currency_code:'USD'},buyer_solution_list:[{id:31,content:'refund',status:'wait'}]}"));
                    // A finished issue, which the PROCESSING-only download below skips.
                    standIn.Server.GetShop(StandIn.ShopIdentity).Issues.Add(JObject.Parse("{id:9002,issue_status:'FINISH',buyer_login_id:'b2'}"));
                    // the program's marks (MarkBLL) are read once per run: another test may have read them first
                    if (!JSON.GTA.BLL.MarkBLL.Instance.Items.Any(m => m.SeqId == mark.SeqId))
                        JSON.GTA.BLL.MarkBLL.Instance.Items.Add(mark);
                    var bll = JSON.GTA.Ali.BLL.IssueOrderBLL.CreateInstance();
                    // Issues stored by earlier runs are deleted first, so the later Single calls
                    // count only this test's issue.
                    foreach (var old in bll.BeginInitialize())
                        bll.DeleteIssue(old);
                    var errors = new List<string>();
                    // Download errors are gathered in the list rather than thrown.
                    bll.DownloadIssueInfoList(new[] { standIn.Shop }, new[] { AliIssueStatusEnum.PROCESSING }, null, null, errors.Add, null);

                    var issue = bll.Items.Single();
                    Assert.Empty(errors);
                    Assert.Equal("Ann", issue.BuyerName);
                    Assert.Equal(12.5, issue.LimitRefundAmount);
                    // Buyer name, refund limit and the buyer's solution are filled in from the
                    // issue's detail.
                    Assert.Equal(31, issue.BuyerSolutionList.Single().Id);
                    Assert.True(bll.AddMark(new[] { issue }, new[] { mark }));
                    // Both the mark and the remark exist only locally, not on the server.
                    bll.UpdateLocalRemark(issue.IssueID, "call back");

                    bll.DownloadIssueInfoList(new[] { standIn.Shop }, new[] { AliIssueStatusEnum.PROCESSING }, null, null, errors.Add, null);
                    // Reading back from the store shows that the second download kept the local
                    // mark and remark.
                    var stored = bll.BeginInitialize().Single();
                    Assert.Equal(5, stored.Marks.Single().SeqId);
                    Assert.Equal("call back", stored.LocalRemake);

                    // Agreeing to the buyer's solution 31 changes the first server issue, 9001, to
                    // the seller-accepted status.
                    Assert.True(bll.AcceptIssue(issue.IssueID, issue.BuyerID, null, 31, standIn.Shop));
                    Assert.Equal("SELLER_ACCEPT_ISSUE", (string)standIn.Server.GetShop(StandIn.ShopIdentity).Issues[0]["issue_status"]);
                    bll.DeleteIssue(issue);
                    Assert.Empty(bll.Items);
                    // Deleting clears the issue from both the in-memory Items and the store.
                    Assert.Empty(bll.BeginInitialize());
                }
                finally
                {
                    JSON.GTA.AppContext.SetAccount(null, null, null);
                }
            }
        }

        [Fact]
        public void OneKeyEvaluationListsFinishedOrdersAndTheSellersFeedbackTakesThemOff()
        {
            // 017 MSAKeyEvaluation pages through the orders waiting for the seller's feedback, reads
            // their evaluations and saves the feedback through OrderQmApi.
            using (var standIn = new StandIn())
            {
                // The id is built from the same base and tick remainder as the archive test's
                // order id.
                var finished = 8400000000L + DateTime.Now.Ticks % 100000;
                var order = SampleData.Order(finished, new DateTime(2025, 5, 6), "rated buyer", "FR", 601, 12.0, 1);
                order["orderStatus"] = "FINISH";
                order["buyerEvaluation"] = 5;
                // Only this order is finished and carries a buyer rating and feedback. The open
                // order keeps the default state SampleData gives it.
                order["buyerFeedback"] = "Great";
                standIn.Server.AddOrder(StandIn.ShopIdentity, order);
                var open = SampleData.Order(finished + 1, new DateTime(2025, 5, 6), "open buyer", "FR", 602, 8.0, 1);
                standIn.Server.AddOrder(StandIn.ShopIdentity, open);
                var api = JSON.GTA.Ali.API.OrderQmApi.Current;

                int total;
                Assert.Equal(new[] { finished }, api.GetSellerEvaluationOrderList(standIn.Shop, 1, 20, out total));
                // Only the finished order waits for the seller's feedback, and the total is 1.
                Assert.Equal(1, total);
                var evaluation = api.EvaluationListorderevaluationGet(standIn.Shop, new[] { finished }).Single();
                Assert.Equal(finished, evaluation.ParentOrderId);
                Assert.Equal("Great", evaluation.BuyerFeedback);
                // The buyer's feedback is already there, but the seller has not evaluated yet.
                Assert.Null(evaluation.SellerEvaluation);
                Assert.Equal("rated buyer", api.GetEvaluationOrder(standIn.Shop, finished).BuyerLoginId);

                Assert.True(api.SaveSellerFeedback(standIn.Shop, finished, 5, "Thank you"));
                // Once the feedback is saved, the order leaves the waiting list.
                Assert.Empty(api.GetSellerEvaluationOrderList(standIn.Shop, 1, 20, out total));
                Assert.Equal("Thank you", api.EvaluationListorderevaluationGet(standIn.Shop, new[] { finished }).Single().SellerFeedback);
                // an order not finished yet is refused
                Assert.ThrowsAny<Exception>(() => api.SaveSellerFeedback(standIn.Shop, finished + 1, 5, "Thanks"));
            }
        }
    }
}
