using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.BLL.DeliveryEvent;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The AliExpress order page (MSOrderManage over MSOrderBLL): its orders loaded from the
    /// order store, the search and the tab counts, and the stock delivery's checks.
    /// </summary>
    [Collection("stand-in")]
    public class MsOrderPageTests
    {
        /// <summary>
        /// The program's message box (the user interface assembly is not loaded in tests): keeps the
        /// messages the BLL shows.
        /// </summary>
        private class Messages : MarshalByRefObject, JSON.GTA.IUserInterface.IMessage
        {
            public readonly List<string> Shown = new List<string>();
            public void ShowMessage(string message) { lock (Shown) Shown.Add(message); }
            public void ShowMessage(Exception ex) { lock (Shown) Shown.Add(ex.Message); }
            public void ShowErrorMessage(string message) { lock (Shown) Shown.Add(message); }
            public void ShowMessage(string title, string message) { lock (Shown) Shown.Add(message); }
            public void ShowDialogMessage(string message) { lock (Shown) Shown.Add(message); }
            public void ShowDialogMessage(string title, string message) { lock (Shown) Shown.Add(message); }
            public bool Confirm(string title, string message) { return true; }
            public bool Confirm(string message) { return true; }
            public bool ConfirmYesNo(string title, string message) { return true; }
            public bool ConfirmYesNo(string message) { return true; }
            public bool? ConfirmYesNoCancel(string title, string message) { return true; }
            public bool? ConfirmYesNoCancel(string message) { return true; }
            public string ShowDialogWindow(string title, string message, string[] buttons, string defaultButton, string cancelButton) { return defaultButton; }
        }

        private static void UseMessages()
        {
            typeof(JSON.GTA.BasicLibrary.UserInterfaceFactory).GetField("_message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new Messages());
        }

        private static void SetAccount(JSON.GTA.Entity.OnlineShop shop)
        {
            new JSON.GTA.DAL.DB.AliCommon().CreateOrUpgrade();
            JSON.GTA.AppContext.SetAccount(new MemberInfo(1, "seller", "password", new List<ShopInfo>()) { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<MemberMark>(new MemberMark[0]), AliLogisticsWays = new System.Collections.ObjectModel.ReadOnlyCollection<MemberAliLogisticsWay>(new MemberAliLogisticsWay[0]) }, null, new[] { shop });
        }

        [Fact]
        public void PageLoadsTheShopsOrdersAndCountsItsTabsThroughTheSearch()
        {
            using (var standIn = new StandIn())
            {
                long first = 8400000000L + DateTime.Now.Ticks % 100000, second = first + 1;
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(first, DateTime.Now.AddDays(-1), "page buyer", "US", 601, 10.0, 1));
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(second, DateTime.Now.AddDays(-1), "page buyer2", "FR", 602, 5.0, 2));
                var dal = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateMSOrderDAL();
                foreach (var id in new[] { first, second })
                {
                    var online = OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, id);
                    online.LocalState = AliOrderLocalState.WaitSend;
                    Assert.True(dal.AddOrder(standIn.Shop, online));
                }
                SetAccount(standIn.Shop);
                // the order rules load from the program server, which this test does not start: its message is kept here
                UseMessages();
                try
                {
                    var bll = MSOrderBLL.CreateInstance(standIn.Shop);
                    bll.BeginInitialize();
                    bll.EndInitialize();
                    Assert.False(bll.IsWaiting);
                    Assert.Contains(bll.Datas, o => o.OrderID == first);
                    Assert.Contains(bll.Datas, o => o.OrderID == second);
                    Func<CategoryName, int> count = name => bll.Categories.Single(c => c.CategoryName == name).Count;
                    int waiting = count(CategoryName.WaitSend);
                    Assert.True(waiting >= 2);

                    // the order-id search: only the found order passes the list's filter and the counts
                    bll.SearchValue.SelectedOption = bll.SearchValue.SearchOptionList.OfType<MSOrderBLL.SearchInfo.OrderIdSearchOption>().Single();
                    bll.SearchValue.Keyword = first.ToString();
                    Assert.True(bll.SearchValue.Search());
                    Assert.Equal(new[] { first }, bll.ReCount().ToArray());
                    Assert.Equal(1, count(CategoryName.WaitSend));
                    Assert.True(bll.Filter(bll.Datas.Single(o => o.OrderID == first)));
                    Assert.False(bll.Filter(bll.Datas.Single(o => o.OrderID == second)));

                    // another tab hides the order; no search shows both again
                    bll.SelectedCategory = bll.Categories.Single(c => c.CategoryName == CategoryName.SendOff);
                    Assert.False(bll.Filter(bll.Datas.Single(o => o.OrderID == first)));
                    bll.SearchValue.Reset();
                    bll.ReCount();
                    Assert.Equal(waiting, count(CategoryName.WaitSend));
                }
                finally
                {
                    typeof(JSON.GTA.BasicLibrary.UserInterfaceFactory).GetField("_message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                    JSON.GTA.AppContext.SetAccount(null, null, null);
                }
            }
        }

        [Fact]
        public void StockDeliveryRefusesUnpaidOrdersAndPackagesWithoutLogistics()
        {
            using (var standIn = new StandIn())
            {
                // DeliveryManager's checks run before anything is submitted: payment first, then
                // the package's logistics (a refused package keeps the first reason).
                Func<bool, bool, SellerDeliveryModel> model = (paid, tracked) =>
                {
                    var order = new AliOrder(standIn.Shop) { OrderID = paid ? 1001 : 1002, OrderPayTime = paid ? DateTime.Now : (DateTime?)null };
                    var package = new OrderPacketInfo(order) { SendGoodsOperator = SendGoodsOperator.SELLER_SEND_GOODS, PackageCode = "P" + order.OrderID };
                    if (tracked)
                    {
                        package.Logistics = new MemberAliLogisticsWay { ServiceName = "CAINIAO_STANDARD", DisplayName = "Cainiao" };
                        package.TrackingNumber = "LP00098765";
                    }
                    order.OrderPacketInfoList = new[] { package };
                    return new SellerDeliveryModel(order, package);
                };
                var unpaid = model(false, true);
                var untracked = model(true, false);
                var ready = model(true, true);
                var manager = DeliveryManager.CreateInstance(MSOrderBLL.CreateInstance(standIn.Shop));
                manager.Delivery(new List<SellerDeliveryModel> { unpaid, untracked, ready }, new DeliveryConfig { Inventory = false, IsAutoSubmit = false }, false);

                Assert.False(string.IsNullOrWhiteSpace(unpaid.Message));
                Assert.Equal(((OrderPacketInfo)untracked.OrderPacket).VeryfyLogistics(), untracked.Message);
                Assert.NotEqual(unpaid.Message, untracked.Message);
                Assert.True(string.IsNullOrEmpty(ready.Message));
            }
        }
    }
}
