/*
 * A WPF user control that shows an AliOrder's basic details and offers actions on it. Its order
 * IDs are drawn as clickable, underlined blue text that opens the order-details page. It can open
 * buyer details or email, submit logistics, extend the buyer's receipt time, blacklist the buyer
 * and refresh the blacklist count. Both the bound Order dependency property and visibility changes
 * feed DisplayOrderIds, which skips work while the control is hidden or the same order is already
 * drawn. Slow actions show the progress bar, run through ThreadProxy.Execute, and end in
 * DefaultCallback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;
using ProcessHelper = JSON.GTA.ControlLibrary.ProcessHelper;
using MessageBoxHelper = JSON.GTA.ControlLibrary.MessageBoxHelper;
using ThreadProxy = JSON.GTA.Utilities.ThreadProxy;
using ThreadProxyCallbackResult = JSON.GTA.Utilities.ThreadProxyCallbackResult;
using WebUtility = JSON.GTA.Utilities.WebUtility;
using HrefFormats = JSON.GTA.Utilities.HrefFormats;


namespace JSON.GTA.Ali.CustomControls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using JSON.GTA.ControlLibrary;
    using global::GTA.Collect.Model;

    /// <summary>
    /// OrderBasicInfo.xaml 的交互逻辑
    /// </summary>
    public partial class OrderBasicInfo : UserControl
    {
        /// <summary>
        /// The default value is null, and the OnOrderChanged callback redraws the order IDs every
        /// time a new Order value is assigned.
        /// </summary>
        public static readonly DependencyProperty OrderProperty =
            DependencyProperty.Register("Order", typeof(AliOrder), typeof(OrderBasicInfo), new PropertyMetadata(null, OnOrderChanged));

        /// <summary>
        /// Holds the order last drawn into orderIds, and DisplayOrderIds compares against it to
        /// skip a redundant rebuild. It is only updated while the control is visible, so an order
        /// assigned while hidden stays pending until the control is shown.
        /// </summary>
        private AliOrder _currentDisplayOrder;

        public OrderBasicInfo()
        {
            InitializeComponent();
            // DisplayOrderIds returns early while the control is hidden, so this handler redraws
            // an order that was set during that time. When the control becomes hidden, the same
            // early return makes the call do nothing.
            IsVisibleChanged += OrderBasicInfo_IsVisibleChanged;
        }

        private void OrderBasicInfo_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DisplayOrderIds(Order);
        }

        public AliOrder Order
        {
            get { return (AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        private static void OnOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((OrderBasicInfo)d).DisplayOrderIds((AliOrder)e.NewValue);
        }

        private void BuyerLoginId_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens TradeDetails as a modal dialog owned by the hosting window, using the shop,
            // the buyer login ID and the order. Order and BuyerInfo must be non-null here.
            new TradeDetails(Order.CurrentShop, Order.BuyerInfo.LoginId, Order) { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void BuyerEmail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A null or empty email does nothing; otherwise a mailto URI is handed to
            // ProcessHelper.OpenFile.
            if (!string.IsNullOrEmpty(Order.BuyerInfo.Email))
            {
                ProcessHelper.OpenFile(string.Format("mailto:{0}", Order.BuyerInfo.Email));
            }
        }
        /// <summary>
        /// 显示订单号
        /// </summary>
        private void DisplayOrderIds(AliOrder order)
        {
            // Nothing is rebuilt while the control is hidden or when the requested order equals
            // the one already shown.
            if (_currentDisplayOrder == order || !IsVisible)
            {
                return;
            }
            // 订单号
            var inlines = new List<Inline>();

            // A null order leaves the list empty, so the IDs are cleared and null is recorded as
            // the current order.
            if (order != null)
            {
                // For a merged order, child IDs are joined with ", " and children whose OrderID is
                // not positive are skipped. For example, children 101, 0 and 102 give "101, 102".
                // The isFirst flag puts a separator only between IDs that are actually emitted.
                if (order.MergeFlag)
                {
                    var isFirst = true;

                    foreach (var childOrder in order.ChildOrders)
                    {
                        if (childOrder.OrderID > 0)
                        {
                            if (!isFirst)
                            {
                                inlines.Add(new Run(", "));
                            }
                            else
                            {
                                isFirst = false;
                            }

                            inlines.Add(GenOrderId(childOrder.OrderID));
                        }
                    }
                }
                else
                {
                    // An order that is not merged shows its own OrderID, with no positivity check.
                    inlines.Add(GenOrderId(order.OrderID));
                }
            }

            // Existing inlines are cleared first so that IDs from the previous order never remain
            // alongside the new ones.
            orderIds.Inlines.Clear();

            if (inlines.Count > 0) 
            {
                orderIds.Inlines.AddRange(inlines);
            }

            _currentDisplayOrder = order;
        }

        /// <summary>
        /// Builds a Run that looks like a link and stores the ID in Tag as a boxed long.
        /// OrderId_MouseLeftButtonDown later reads that Tag to build the URL.
        /// </summary>
        private static Inline GenOrderId(long orderId)
        {
            var inline = new Run(orderId.ToString());
            inline.TextDecorations.Add(TextDecorations.Underline);
            inline.Foreground = Brushes.Blue;
            inline.Cursor = Cursors.Hand;
            inline.Tag = orderId;
            inline.MouseLeftButtonDown += OrderId_MouseLeftButtonDown;

            return inline;
        }

        private static void OrderId_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag's string form fills the OrderDetails href format, and the resulting link is
            // opened.
            ProcessHelper.OpenUri(WebUtility.GetHref(HrefFormats.OrderDetails, ((Inline)sender).Tag.ToString()));
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (!Order.IsArchive)
            {
                progressBar.IsShow = true;
                // Runs SelectedLogistics on a worker with the order and the argument true.
                // DefaultCallback then hides the progress bar.
                ThreadProxy.Execute<AliOrder, bool>(QuickOnlineSubmitBLL.Current.SelectedLogistics, Order, true, DefaultCallback);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult e)
        {
            progressBar.IsShow = false;
            // On error, only the progress bar is hidden here and no success message appears.
            if (!e.HasError)
            {
                MessageBoxHelper.ShowMessage("操作成功");
            }
        }
        private void Inventory_Click(object sender, MouseButtonEventArgs e)
        {
            if (!Order.IsArchive)
            {
                // Raises ProductCost with the string "DeclareInfo" as sender and null arguments.
                // With no subscriber, the action is reported as unsupported.
                if (ProductCost != null)
                {
                    ProductCost("DeclareInfo", null);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("不支持该操作！");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
            }
        }

        public event EventHandler ProductCost;

        private void ExtendsBuyerAcceptGoodsTime_Click(object sender, MouseButtonEventArgs e)
        {
            // Seven days is prefilled in the input dialog, and the ref argument receives the value
            // the user enters.
            int days = 7;
            if (JSON.GTA.ControlLibrary.InputDialog.ShowInputDialog("请输入延长买家收货天数", ref days))
            {
                // Zero or negative entries, such as 0, are rejected before any work starts.
                if (days <= 0)
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("延长天数必须大于0");
                    return;
                }
                // The order comes from the clicked Run's Tag rather than from the Order property.
                // The as-casts yield null if the source is not a Run tagged with an AliOrder.
                AliOrder order = (e.Source as Run).Tag as AliOrder;
                progressBar.IsShow = true;
                ThreadProxy.Execute(ExtendsBuyerAcceptGoodsTime, order, days, DefaultCallback);
            }
        }

        private void ExtendsBuyerAcceptGoodsTime(AliOrder order, int day)
        {
            try
            {
                // This method runs on the ThreadProxy worker, not the UI thread.
                var orderService = JSON.GTA.Ali.BLL.Order.EnsureInstance(order.CurrentShop);
                if (orderService.ExtendsBuyerAcceptGoodsTime(order, day))
                {
                    // After a successful extension, the order is fetched again online.
                    orderService.GetOnlineOrder(order);
                }
            }
            catch (Exception ex)
            {
                // The failure is logged as an ExtensionOrderTime operating record with the order
                // ID, the current time and the exception message. It is then rethrown so the
                // callback sees an error and skips the success message.
                OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop, new OperatingRecordClass(order.OrderID, DateTime.Now, OperatingRecordEnum.ExtensionOrderTime, string.Format("延长买家收货时间失败-{0}", ex.Message)));
                throw;
            }
        }


#region 添加黑名单

        private void AddBlackList_Click(object sender, MouseButtonEventArgs e)
        {
            AddMyBlackList addMyBlackWindow = new AddMyBlackList();
            if (addMyBlackWindow.ShowDialog() == true)
            {
                progressBar.IsShow = true;
                // The payload pairs the reason typed in the dialog with a list holding a single
                // entry: the buyer's login ID tagged with ShopType "AliExpress".
                var info = new { Describe = addMyBlackWindow._why.Text, BuyerMessage = new ArrayList() };
                info.BuyerMessage.Add(new { BuyerId = Order.BuyerInfo.LoginId, ShopType = "AliExpress" });

                ThreadProxy.Execute(ErpMethods.CreateInstance().AddBlackList, info, DefaultCallback);
            }
        }

        private void AddBlackList(AliOrder order, ReportReasonsType reasonsType, string otherDescribe)
        {
            BlackListBLL service = BlackListBLL.EnsureInstance(order.CurrentShop);
            var blackList = NewBlackList(order, reasonsType, otherDescribe);
            try
            {
                if (service.AddBlackList(blackList))
                {
                    GetBlackList(order);
                }
            }
            catch (Exception ex)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
        private void GetBlackList(AliOrder order)
        {
            var service = JSON.GTA.BLL.BlackListBLL.EnsureInstance(order.CurrentShop);
            // Fetches the buyer's blacklist count, stores it on BuyerInfo, then saves it through
            // the order service. Refresh_Click runs this on a worker thread.
            var count = service.GetBuyerBlackList(order.BuyerInfo.LoginId);
            order.BuyerInfo.BlackListCount = count;
            JSON.GTA.Ali.BLL.Order.EnsureInstance(order.CurrentShop).UpdateBuyerBlackListCount(order.BuyerInfo.LoginId, count);

        }
        public BlackList NewBlackList(AliOrder order, ReportReasonsType type, string OtherReasons)
        {
            return new BlackList()
            {
                ShopType = order.CurrentShop.ShopType,
                BuyerId = order.BuyerInfo.LoginId,
                _blackAddressInfo = new BlackAddressInfo()
                {
                    Contact = order.ContactName,
                    BuyerName = order.BuyerInfo.Name,
                    StreetAddress = order.Address,
                    City = order.City,
                    Province = order.Province,
                    Country = order.Country,
                    Tel = order.Tel,
                    Phone = order.PhoneNumber,
                    Postcode = order.ZIP
                },
                _blackListRelate = new BlackListRelate()
                {
                    ReportReasons = type,
                    OtherReasons = OtherReasons,
                    IsStatistics = false
                }
            };
        }
#endregion


        private void Refresh_Click(object sender, MouseButtonEventArgs e)
        {
            progressBar.IsShow = true;
            ThreadProxy.Execute(GetBlackList, Order, DefaultCallback);
        }
        private void SeeBlackListDetail_Click(object sender, MouseButtonEventArgs e)
        {
            // The detail window opens only when GetBlackList has recorded at least one blacklist
            // entry for the buyer.
            if (Order.BuyerInfo.BlackListCount > 0)
            {
                new BlackListDetail(Order.CurrentShop, Order.BuyerInfo.LoginId) { Owner = Window.GetWindow(this) }.ShowDialog();
            }
        }


    }
}
