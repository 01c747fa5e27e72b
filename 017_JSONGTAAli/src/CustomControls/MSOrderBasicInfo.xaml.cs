/*
 * A WPF user control that shows the basic details of one AliOrder and hosts the buyer and order
 * actions for it. Setting the Order property, or a change in the control's visibility, calls
 * DisplayOrderIds. That method decides whether the IOSS "设置" label appears and rebuilds the
 * clickable order-id links. Slow actions (logistics selection, extending the buyer's receipt time,
 * blacklist add, delete and refresh, buyer level query) run through ThreadProxy.Execute and all
 * finish in DefaultCallback, which hides progressBar and reports the outcome. _currentDisplayOrder
 * remembers the last order rendered, so links are rebuilt only for a different order while the
 * control is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;

using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.BLL;
using JSON.GTA.BLL;
using System.Windows.Documents;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// MsOrderBasicInfo.xaml 的互動邏輯
    /// </summary>
    public partial class MsOrderBasicInfo : UserControl
    {
        public MsOrderBasicInfo()
        {
            this.InitializeComponent();
            // Link rebuilding is skipped while the control is hidden, so this hook re-runs the
            // display when visibility changes and an order set while hidden gets rendered once
            // shown.
            this.IsVisibleChanged += OrderBasicInfo_IsVisibleChanged;
        }


        void OrderBasicInfo_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Also fires on hide; the IsVisible check then skips the links, but the IOSS label is
            // still recomputed.
            this.DisplayOrderIds(Order);
        }
        public ErpMethods ErpMethod
        {
            get { return (ErpMethods)GetValue(ErpMethodProperty); }
            set { SetValue(ErpMethodProperty, value); }
        }

        /// <summary>
        /// The default instance is created once at registration and shared by every control as the
        /// metadata default.
        /// </summary>
        public static readonly DependencyProperty ErpMethodProperty =
            DependencyProperty.Register("ErpMethod", typeof(ErpMethods), typeof(MsOrderBasicInfo), new PropertyMetadata(ErpMethods.CreateInstance()));

        /// <summary>
        /// 当前显示的订单
        /// </summary>
        public AliOrder Order
        {
            get { return (AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        public static readonly DependencyProperty OrderProperty =
            DependencyProperty.Register("Order", typeof(AliOrder), typeof(MsOrderBasicInfo), new PropertyMetadata(null, OnOrderChanged));

        private static void OnOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (MsOrderBasicInfo)d;
            // Every new Order value, including null, refreshes the label and the links.
            ctrl.DisplayOrderIds((AliOrder)e.NewValue);
        }

        private void BuyerLoginId_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The modal window is owned by the hosting window, so it stays in front of it and
            // blocks it until closed.
            new TradeDetails(Order.CurrentShop, Order.BuyerInfo.LoginId, Order) { Owner = System.Windows.Window.GetWindow(this) }.ShowDialog();
        }

        private void BuyerEmail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(Order.BuyerInfo.Email))
            {
                ProcessHelper.OpenFile(string.Format("mailto:{0}", Order.BuyerInfo.Email));
            }
        }

        #region IOSS

        public string Ioss
        {
            get { return (string)GetValue(IossProperty); }
            set { SetValue(IossProperty, value); }
        }

        /// <summary>
        /// No change callback is registered, so setting Ioss does not refresh anything in this
        /// control.
        /// </summary>
        public static readonly DependencyProperty IossProperty =
            DependencyProperty.Register("Ioss", typeof(string), typeof(MsOrderBasicInfo), new PropertyMetadata(null, null));
        #endregion

        #region 订单号显示(含合并订单的显示)

        /// <summary>
        /// 当前显示订单Id
        /// </summary>
        private AliOrder _currentDisplayOrder;
        /// <summary>
        /// 显示订单Id列表
        /// </summary>
        /// <param name="order"></param>
        private void DisplayOrderIds(AliOrder order)
        {
            //设置归属
            this.runSetting.Text = null;
            // The label has already been cleared above and becomes "设置" only when Marks passes
            // IsEmptyAndGreaterThanZero, no mark has SeqId 268362, and CountryCode is in
            // AppContext.EUCountryCode; a null order leaves it empty.
            if (order != null && order.Marks.IsEmptyAndGreaterThanZero())
            {
                bool existMark = order.Marks.Contains(s => s.SeqId == 268362);
                if (existMark)
                {
                    this.runSetting.Text = null;
                }
                else
                {
                    bool isContryISO = AppContext.EUCountryCode.Contains(order.CountryCode);
                    if (!isContryISO)
                    {
                        this.runSetting.Text = null;
                    }
                    else
                    {
                        this.runSetting.Text = "设置";
                    }
                }
            }

            // This is a reference comparison, so re-assigning the same order instance after its
            // ids change does not rebuild the links.
            if (_currentDisplayOrder != order && IsVisible)
            {
                var inlines = new List<Inline>();
                if (order != null)
                {
                    if (order.MergeFlag)
                    {
                        bool isFirst = true;
                        // Merged orders list each child whose OrderID is above zero, with commas
                        // only between entries; children 11, 0 and 12 give "11, 12".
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
                        inlines.Add(GenOrderId(order.OrderID));
                    }
                }

                // The old links are always cleared here, so a null order or a merge with no valid
                // children leaves the area empty.
                orderIds.Inlines.Clear();
                if (inlines.Count > 0)
                {
                    orderIds.Inlines.AddRange(inlines);
                }

                // This is recorded only after rendering, so an order that arrives while the
                // control is hidden is still drawn once it becomes visible.
                _currentDisplayOrder = order;
            }
        }

        /// <summary>
        /// 生成插入的订单Id
        /// </summary>
        /// <param name="orderId">订单Id</param>
        /// <returns></returns>
        static Inline GenOrderId(long orderId)
        {
            // The id is kept in Tag so the single static click handler can recover which order was
            // clicked.
            var run = new Run(orderId.ToString()) { TextDecorations = TextDecorations.Underline, Foreground = Brushes.Blue, Cursor = Cursors.Hand, Tag = orderId };
            run.MouseLeftButtonDown += OrderId_MouseLeftButtonDown;
            return run;
        }

        /// <summary>
        /// 打开浏览器查看订单详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void OrderId_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var run = (Inline)sender;
            // Tag holds the long id set in GenOrderId; its string form fills the
            // HrefFormats.OrderDetail URL opened in the browser.
            ProcessHelper.OpenUri(WebUtility.GetHref(HrefFormats.OrderDetail, run.Tag.ToString()));
        }

        #endregion




        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {

            // For archived orders a message is shown and no work is started.
            if (!this.Order.IsArchive)
            {
                this.progressBar.IsShow = true;
                // SelectedLogistics runs off the UI thread with isSelected fixed to true;
                // DefaultCallback hides the progress bar afterwards.
                ThreadProxy.Execute((order, isSelected) =>
                {
                    QuickOnlineSubmitBLL.Current.SelectedLogistics(order, isSelected);
                }, this.Order, true, DefaultCallback);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
            }
        }

        /// <summary>
        /// This is the shared completion for every background action here: it hides the progress
        /// bar first, then shows either the error or "操作成功".
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult e)
        {
            progressBar.IsShow = false;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error);
            }
            else
            {
                MessageBoxHelper.ShowMessage("操作成功");
            }
        }


        private void Inventory_Click(object sender, MouseButtonEventArgs e)
        {
            if (!this.Order.IsArchive)
            {
                // The work is delegated to whoever subscribed to ProductCost, with the string
                // "DeclareInfoCost" passed as sender; without a subscriber an unsupported message
                // is shown.
                if (this.ProductCost != null)
                {
                    this.ProductCost("DeclareInfoCost", null);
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

        private void ExtendsBuyerAcceptGoodsTime_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts at 7 days, and ref day receives the user's entry when it is
            // confirmed.
            int day = 7;
            if (InputDialog.ShowInputDialog("请输入延长买家收货天数", ref day))
            {
                this.progressBar.IsShow = true;
                // Zero or negative input, for example 0, is rejected before any background work
                // starts.
                if (day <= 0)
                {
                    this.progressBar.IsShow = false;
                    MessageBoxHelper.ShowMessage("延长天数必须大于0!");
                    return;
                }

                ThreadProxy.Execute((o, p) =>
                {
                    this.ExtendsBuyerAcceptGoodsTime(o, p);
                }, this.Order, day, DefaultCallback);
            }
        }

        /// <summary>
        /// Runs on the worker thread. Orders whose IssueStatus is not NO_ISSUE are refused by
        /// throwing, so they go through the same failure path as API errors.
        /// </summary>
        private void ExtendsBuyerAcceptGoodsTime(AliOrder order, int day)
        {
            try
            {
                if (order.IssueStatus != IssueStatus.NO_ISSUE)
                {
                    throw new Exception("纠纷订单不支持延长过期时间!");
                }
                //实际调用api 延长时间
                MSOrderBLL.ExtendsBuyerGoodsTime(order, day);
            }
            catch (Exception ex)
            {
                //操作日志
                OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop, new[] { new OperatingRecordClass(order.OrderID, DateTime.Now, OperatingRecordEnum.ExtensionOrderTime, string.Format("延长买家收货时间失败-{0}", ex.Message)) });
                // The failure is written to the operating record and then rethrown, so
                // DefaultCallback still receives it and shows the error.
                throw;
            }
        }

        private void AddBlackList_Click(object sender, MouseButtonEventArgs e)
        {
            // The clicked Run's text picks the mode: exactly "加入黑名单" means add, and any other text
            // means delete.
            if ((sender as Run).Text == "加入黑名单")
            {
                AddMyBlackList _win = new AddMyBlackList();
                bool? _result = _win.ShowDialog();
                if (_result == true)
                {
                    progressBar.IsShow = true;
                    // The reason text comes from the dialog, and the order's buyer login id is
                    // added with the "AliExpress" label.
                    BlackInfo _temp = new BlackInfo(_win._why.Text, new System.Collections.ArrayList());
                    _temp.BuyerMessage.Add(new BlacklistBuyer(Order.BuyerInfo.LoginId, "AliExpress"));
                    ThreadProxy.Execute((info) => { ErpMethods.CreateInstance().AddBlackList(info); }, _temp, DefaultCallback);
                }
            }
            else//删除
            {
                // Delete finds this buyer's entry in Datas1 by login id and sends its Id as a
                // one-element array.
                ThreadProxy.Execute((arr) => { ErpMethods.CreateInstance().DeleteBlackList(arr); }, new string[] { ErpMethods.CreateInstance().Datas1.FirstOrDefault(i => i.BuyerLoginId == this.Order.BuyerInfo.LoginId).Id }, DefaultCallback);
            }
        }

        private void AddBlackList(AliOrder order, ReportReasonsType reasonsType, string otherDescribe)
        {
            // Builds the record with NewBlackList; after a successful add, GetBlackList refreshes
            // the stored count, and any exception is shown in a message box.
            var blackListBLL = BlackListBLL.EnsureInstance(order.CurrentShop);
            var blackInfo = this.NewBlackList(order, reasonsType, otherDescribe);
            try
            {
                if (blackListBLL.AddBlackList(blackInfo))
                {
                    this.GetBlackList(order);
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void GetBlackList(AliOrder order)
        {
            // The count is written both to the in-memory BuyerInfo and through MSOrderDAL, so the
            // display and the stored data agree.
            int blackListCount = BlackListBLL.EnsureInstance(order.CurrentShop).GetBuyerBlackList(order.BuyerInfo.LoginId);
            order.BuyerInfo.BlackListCount = blackListCount;
            MSOrderDAL.Current.UpdateBuyerBlackListCount(order.CurrentShop, order.BuyerInfo.LoginId, blackListCount);
        }

        public JSON.GTA.API.Contract.BlackList NewBlackList(AliOrder order, ReportReasonsType type, string OtherReasons)
        {
            // The order's contact and address fields are copied one to one into the blacklist
            // address record.
            var blackAddressInfo = new BlackAddressInfo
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
            };
            // IsStatistics is always false for records built here.
            var relate = new BlackListRelate
            {
                ReportReasons = type,
                OtherReasons = OtherReasons,
                IsStatistics = false
            };
            return new JSON.GTA.API.Contract.BlackList()
            {
                ShopType = order.CurrentShop.ShopType,
                BuyerId = order.BuyerInfo.LoginId,
                _blackAddressInfo = blackAddressInfo,
                _blackListRelate = relate
            };
        }

        private void Refresh_Click(object sender, MouseButtonEventArgs e)
        {
            this.progressBar.IsShow = true;
            // The blacklist count is re-queried and stored off the UI thread, and the progress bar
            // is cleared by DefaultCallback.
            JSON.GTA.Utilities.ThreadProxy.Execute((o) =>
                {
                    this.GetBlackList(o);
                }, this.Order, DefaultCallback);
        }

        private void SeeBlackListDetail_Click(object sender, MouseButtonEventArgs e)
        {
            // Nothing opens when the buyer has no blacklist entries.
            if (this.Order.BuyerInfo.BlackListCount > 0)
            {
                BlackListDetail w = new BlackListDetail(this.Order.CurrentShop, this.Order.BuyerInfo.LoginId) { Owner = Window.GetWindow(this) };
                w.ShowDialog();
            }
        }

        private void UpdateBuyerLevel_Click(object sender, RoutedEventArgs e)
        {

            this.progressBar.IsShow = true;
            ThreadProxy.Execute((info) =>
            {
                // The buyer info object is passed to BatchQueryBuyerLevel on a worker thread.
                MSOrderBLL.BatchQueryBuyerLevel(info);
            }, Order.BuyerInfo, DefaultCallback);
        }

        private void IossSetting_Click(object sender, MouseButtonEventArgs e)
        {
            // The tax manager window is shown modally without an owner window.
            EUVTATaxManager window = new EUVTATaxManager();
            window.ShowDialog();
        }
    }
}
