/*
 * Shows the orders linked to a message, or one shipped order reached from a logistics view, and
 * lets the user act on the displayed order. The message constructor starts LoadRelateOrder on a
 * background thread through ThreadProxy; it filters the shop's order BLL Items, and
 * loadDatasCallback fills OrderForOrderIDs and selects the first entry. The packet constructor
 * builds a one-entry list directly. Setting CurrentOrderForOrderID rebinds the tab, the order-id
 * links, the buyer email and the split mark lists. Product and packet actions first check the
 * order's LocalState, and after a mark change the window reloads through whichever path opened it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using System.ComponentModel;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.BLL;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Ali.API;
using ImageButton = JSON.GTA.ControlLibrary.ImageButton;

namespace JSON.GTA.Ali.Views
{
    public partial class MessageOrderInfo : BaseWindow, INotifyPropertyChanged
    {
        #region 变量
        /// <summary>
        /// Order BLL for the current shop. LoadRelateOrder searches its Items, and every product,
        /// packet, remark, mark and time change below goes through it.
        /// </summary>
        JSON.GTA.Ali.BLL.Order _orderBLL;
        JSON.GTA.Entity.OnlineShop CurrentShop;
        /// <summary>
        /// MsgSources and MsgResult are set only by the message constructor and _orderPacketInfo
        /// only by the packet constructor. UpdateMarksCallback checks whether MsgResult is null to
        /// pick the reload path.
        /// </summary>
        readonly MsgSources MsgSources;
        readonly MsgRelationResult MsgResult;
        readonly OrderPacketInfo _orderPacketInfo;
        private ObservableCollection<OrderForOrderID> _orderForOrderIDs;
        private OrderForOrderID _currentOrderForOrderID;

        /// <summary>
        /// The current order's marks, split by GetMark into exception and non-exception collections
        /// for binding.
        /// </summary>
        private MarkCollection _normalMark;
        private MarkCollection _extreMark;
        #endregion

        #region 加载
        public MessageOrderInfo(JSON.GTA.Ali.Entity.MsgRelationResult msgResult, JSON.GTA.Ali.Entity.MsgSources msgSources, JSON.GTA.Entity.OnlineShop currentShop)
        {
            // InitializeComponent must run first, because progressBar and the other XAML elements
            // used below are created by it.
            InitializeComponent();
            this.CurrentShop = currentShop;
            this.MsgResult = msgResult;
            this.MsgSources = msgSources;
            // The BLL must be assigned before Load starts, because LoadRelateOrder reads
            // _orderBLL.Items on the worker thread.
            this._orderBLL = GetOrderBLL(currentShop);
            // The progress bar stays visible until loadDatasCallback hides it after the background
            // load.
            progressBar.IsShow = true;
            this.Load(msgResult, msgSources, this.CurrentShop);

        }
        /// <summary>
        /// 官方物流跳转点击事件判断
        /// </summary>
        /// <param name="orderPacketInfo"></param>
        public MessageOrderInfo(OrderPacketInfo orderPacketInfo)
        {
            InitializeComponent();

            var order = orderPacketInfo.ShipOrder;
            // When ShipOrder is null, no shop, BLL or order is bound, and the window opens without
            // a current order.
            if (order != null)
            {
                this.CurrentShop = order.CurrentShop;
                this._orderBLL = GetOrderBLL(CurrentShop);
                this._orderPacketInfo = orderPacketInfo;
                SetOrderInfoForTrackLogistic(order);
            }
        }

        /// <summary>
        /// Runs synchronously with no progress bar. On a non-null order it binds a one-entry list;
        /// on null it shows a message and closes the window. UpdateMarksCallback also uses it to
        /// rebind after a mark change.
        /// </summary>
        private void SetOrderInfoForTrackLogistic(AliOrder order)
        {
            if (order != null)
            {
                var orderForOrderID = new OrderForOrderID(GetOrderIDString(order), order);
                var orderForOrderIDList = new List<OrderForOrderID>();
                orderForOrderIDList.Add(orderForOrderID);
                // The list is assigned before the current entry, so the entry being selected is
                // already in the bound collection.
                this.OrderForOrderIDs = new ObservableCollection<OrderForOrderID>(orderForOrderIDList);
                // Setting CurrentOrderForOrderID is what binds the tab, the links and the marks to
                // the order.
                this.CurrentOrderForOrderID = this.OrderForOrderIDs[0];

            } else
            {
                MessageBoxHelper.ShowDialogMessage("该店铺的订单管理中没有找到任何与当前留言所关联的订单，您确定该店铺的订单管理中已同步并加载的相关联的订单吗？");
                base.Close();
            }
        }

        public void Load(MsgRelationResult msgResult, MsgSources msgSources, JSON.GTA.Entity.OnlineShop currentShop)
        {
            // ThreadProxy runs LoadRelateOrder with the three arguments and passes its return
            // value to loadDatasCallback as result.Result. UpdateMarksCallback calls this again to
            // refresh after marking.
            ThreadProxy.Execute(LoadRelateOrder, msgResult, msgSources, currentShop, loadDatasCallback);
        }
        /// <summary>
        /// 加载后的回调函数
        /// </summary>
        /// <param name="result"></param>
        private void loadDatasCallback(ThreadProxyCallbackResult result)
        {
            // Hidden first, so the bar clears on error, on empty results and on success alike.
            this.progressBar.IsShow = false;
            var orderForOrderIDs = (result.Result) as List<OrderForOrderID>;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                // A null list and an empty list are handled the same way. LoadRelateOrder returns
                // null when nothing matches.
                if (orderForOrderIDs != null && orderForOrderIDs.Count != 0)
                {
                    this.OrderForOrderIDs = new ObservableCollection<OrderForOrderID>(orderForOrderIDs);
                    // The first matched order becomes the displayed one. For a buyer with several
                    // orders, the others stay in OrderForOrderIDs.
                    this.CurrentOrderForOrderID = this.OrderForOrderIDs[0];
                }
                else
                {
                    MessageBoxHelper.ShowDialogMessage("该店铺的订单管理中没有找到任何与当前留言所关联的订单，您确定该店铺的订单管理中已同步并加载的相关联的订单吗？");
                    base.Close();
                }
            }

        }
        /// <summary>
        /// 加载订单
        /// </summary>
        /// <param name="msgResult"></param>
        /// <param name="MsgSources"></param>
        /// <param name="currentShop"></param>
        public List<OrderForOrderID> LoadRelateOrder(MsgRelationResult msgResult, MsgSources MsgSources, JSON.GTA.Entity.OnlineShop currentShop)
        {
          
            var aliOrders1 = new List<AliOrder>();

            if (this._orderBLL.Items != null && this._orderBLL.Items.Count != 0)
            {
                // From the message center, every order whose buyer LoginId equals OtherLoginId
                // matches, so one buyer can yield several orders.
                if (MsgSources == MsgSources.MsgCenter)
                {
                    aliOrders1 = this._orderBLL.Items.Where(p => p.BuyerInfo.LoginId == msgResult.OtherLoginId).ToList();

                }
                else
                {
                    // Otherwise ChannelId is compared with the order id's string form. For
                    // example, ChannelId "12345" matches only the order whose OrderID is 12345.
                    aliOrders1 =this._orderBLL.Items.Where(p => p.OrderID.ToString() == msgResult.ChannelId).ToList();

                }
                
                if (aliOrders1 != null && aliOrders1.Count != 0)
                {
                    var orderForOrderIDs = new List<OrderForOrderID>();
                    foreach (var order in aliOrders1)
                    {
                        // The display label comes from GetOrderIDString, so merged orders show a
                        // label built from their first child's id.
                        var orderForOrderID = new OrderForOrderID(GetOrderIDString(order), order);
                        orderForOrderIDs.Add(orderForOrderID);
                    }
                    return orderForOrderIDs;
                }
                return null;
               
            }
            return null;

        }


        private JSON.GTA.Ali.BLL.Order GetOrderBLL(JSON.GTA.Entity.OnlineShop currentShop)
        {
            // Each window gets the BLL through Order.EnsureInstance for the shop it was given.
            return JSON.GTA.Ali.BLL.Order.EnsureInstance(currentShop);
        }
        #endregion
        #region 包裹相关
        private void PacketListSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate box falls to UnselectAll together
            // with an unchecked one.
            if (((CheckBox)sender).IsChecked == true)
                this.packageList.SelectAll();
            else
                this.packageList.UnselectAll();
        }
        /// <summary>
        /// 货源搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FindSource_Click(object sender, RoutedEventArgs e)
        {
            // Each click creates its own worker. The button's Tag, expected to be an
            // AliOrderProduct, becomes the DoWork argument.
            var worker = new BackgroundWorker();
            worker.DoWork += findSourceWorker_DoWork;
            worker.RunWorkerCompleted += findSourceWorkerWorker_RunWorkerCompleted;
            worker.RunWorkerAsync((sender as ImageButton).Tag);
        }
        /// <summary>
        /// 搜索货源,查找的是本地数据库，而不是阿里的网站搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void findSourceWorkerWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            // The handlers are detached and the worker disposed, because every click creates a new
            // worker.
            worker.DoWork -= findSourceWorker_DoWork;
            worker.RunWorkerCompleted -= findSourceWorkerWorker_RunWorkerCompleted;
            worker.Dispose();

            // An exception from the lookup is rethrown from the completed handler, not shown as a
            // message.
            if (e.Error != null)
                throw e.Error;

            var sources = e.Result as JSON.GTA.Ali.Entity.AliProductSource[];

            if (sources != null && sources.Length > 0)
            {
                // One source is opened directly. Several are listed as hyperlinks in a dialog, and
                // none produces a not-found message.
                if (sources.Length == 1)
                {
                    ProcessHelper.OpenUri(sources[0].Uri);
                }
                else
                {
                    var inlines = new List<Inline>();
                    foreach (var s in sources)
                    {
                        // Each link carries its Uri in Tag for OpenSource_Click and shows the
                        // Remark as a tooltip only when the Remark has visible text.
                        var go = new Hyperlink(new Run(s.Title));
                        go.Tag = s.Uri;
                        if (!string.IsNullOrWhiteSpace(s.Remark))
                            go.ToolTip = s.Remark;
                        go.Click += OpenSource_Click;
                        inlines.Add(go);
                        inlines.Add(new LineBreak());
                    }

                    MessageBoxHelper.ShowDialogWindow(
                        Lang.ProductSourceTitle
                        , inlines.ToArray()
                        , Window.GetWindow(this)
                        , new string[] { Lang.OK }
                        , Lang.OK);
                }


            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.NotFindProductSourceMessage);
            }
        }
        /// <summary>
        /// 搜索到多个链接打开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenSource_Click(object sender, RoutedEventArgs e)
        {
            // Reads the Uri that findSourceWorkerWorker_RunWorkerCompleted stored in the link's
            // Tag.
            ProcessHelper.OpenUri((sender as Hyperlink).Tag.ToString());
        }
        /// <summary>
        /// 货源搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void findSourceWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var item = e.Argument as AliOrderProduct;
            // The lookup uses the shop that owns the product, not CurrentShop. Its array result is
            // read back in the completed handler.
            e.Result = JSON.GTA.Ali.BLL.Product.EnsureInstance(item.OwnShop, false).GetProdcutSourceForLocal(item.ProductID);
        }
        /// <summary>
        /// 编辑商品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProductItem_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The list item's Content is the AliOrderProduct it shows, so a double click edits the
            // same product as the edit button.
            var item = (sender as ListBoxItem).Content as AliOrderProduct;

            EditProduct(item);
        }

        private void EditProduct_Click(object sender, RoutedEventArgs e)
        {
            EditProduct((sender as ImageButton).Tag as AliOrderProduct);
        }

        private void DeleteProduct_Click(object sender, RoutedEventArgs e)
        {
            // Deletion needs a WaitSend order and a confirmation. Only the two BLL exceptions
            // caught below become messages; any other exception propagates.
            if (CanEditProduct())
            {
                if (MessageBoxHelper.Confirm(lang.ComfirmDeleteOrderProductMessage))
                {
                    try
                    {
                        _orderBLL.RemoveOrderProduct(CurrentOrderForOrderID.Order,
                            (sender as ImageButton).Tag as AliOrderProduct);
                    }
                    catch (OrderProductNumLimitException ex)
                    {
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }
                    catch (OrderHadSendException ex)
                    {
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }


                }
            }
        }
        /// <summary>
        /// 添加商品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddProduct_Click(object sender, RoutedEventArgs e)
        {
            if (CanEditProduct())
            {
                // Opens as a modal dialog owned by the containing window, so the order cannot
                // change while it is open.
                var win = new AddOrderProduct(CurrentOrderForOrderID.Order, false,null);
                win.Owner = Window.GetWindow(this);
                win.ShowDialog();
            }
        }

        private void EditProduct(AliOrderProduct value)
        {
            // Edits are allowed only under the same WaitSend rule as add and delete.
            if (CanEditProduct())
            {
                EditOrderProduct win = new EditOrderProduct(value);
                win.Owner = Window.GetWindow(this);
                win.ShowDialog();
            }
        }

        /// <summary>
        /// Returns true only when the current entry has an order in the WaitSend state; otherwise
        /// it shows a message and returns false. It reads CurrentOrderForOrderID without a null
        /// check, so an entry must already be selected.
        /// </summary>
        private bool CanEditProduct()
        {
            if (CurrentOrderForOrderID.Order != null
                && CurrentOrderForOrderID.Order.LocalState == AliOrderLocalState.WaitSend)
                return true;
            MessageBoxHelper.ShowMessage(lang.OnlyWaitSendOrderEditProductMessage);
            return false;
        }
        /// <summary>
        /// 批量填写物流信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BatchInputPackage_Click(object sender, RoutedEventArgs e)
        {
            // Needs at least one selected packet and a PackDelivery order. Because of &&, the
            // selection message shows before the state message.
            if (CheckAndPromptPackageBySelect() && CheckAndPromptPackageByPackDelivery())
            {
                // Only the selected items that are OrderPacketInfo are passed on to the dialog.
                var win = new BatchInputLogistics(_orderBLL, this.packageList.SelectedItems.OfType<OrderPacketInfo>().ToList());
                win.Owner = Window.GetWindow(this);
                win.ShowDialog();
            }
        }
        /// <summary>
        /// 合并包裹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MergePackage_Click(object sender, RoutedEventArgs e)
        {
            // Checks the PackDelivery state, then at least two selected packets, then that none is
            // submitted. The first failing check shows its message and stops the rest.
            if (CheckAndPromptPackageByPackDelivery() && CheckAndPromptPackageBySelect(2) && CheckAndPromptPackageByNotSubmit())
            {
                _orderBLL.MergePacket(this.packageList.SelectedItems.OfType<OrderPacketInfo>().ToArray());


            }


        }
        /// <summary>
        /// 重拆包裹号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecreatePackageCode_Click(object sender, RoutedEventArgs e)
        {
            if (CheckAndPromptPackageByPackDelivery() && CheckAndPromptPackageBySelect())
            {
                var selected = this.packageList.GetSelectedItems<OrderPacketInfo>();
                // The confirmation includes the selected count; for example, three selected
                // packets put 3 in the message.
                if (MessageBoxHelper.Confirm(string.Format("确定重建选中 {0} 个包裹的包裹号（<font color='Red'>提交第三方物流公司的数据将无法关联</font>）？", selected.Length)))
                    _orderBLL.RecreatePackageCode(CurrentOrderForOrderID.Order, selected, false);
            }
        }
        /// <summary>
        /// 录入物流信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputPackageInfo_Click(object sender, RoutedEventArgs e)
        {
            if (CheckAndPromptPackageByPackDelivery())
            {
                // The hyperlink's CommandParameter holds the packet of the row that was clicked.
                var pack = (OrderPacketInfo)(sender as Hyperlink).CommandParameter;
                var win = new InputLogistics(pack);
                win.Owner = Window.GetWindow(this);
                win.ShowDialog();

            }

        }

        private void SplitPackage_Click(object sender, RoutedEventArgs e)
        {
            if (CheckAndPromptPackageByPackDelivery())
            {
                var pack = (OrderPacketInfo)(sender as Hyperlink).CommandParameter;
                // A submitted packet cannot be split.
                if (pack.IsSubmit)
                {
                    MessageBoxHelper.ShowMessage(lang.SubmitSendOutNotSelectPackageMessage);
                    return;
                }

                // Quantities are summed over all products in the packet. One product with quantity
                // 2 passes, two products with quantity 1 pass, and a single product with quantity
                // 1 is rejected.
                if (pack.PacketOrderProductList.Sum(item => item.Quantity) < 2)
                {
                    MessageBoxHelper.ShowMessage(lang.PackageMustContainTwoProductsMessage);
                    return;
                }


                var win = new SplitPackage(pack);
                win.Owner = Window.GetWindow(this);
                // The split happens only when the dialog returns true, using the products the user
                // chose in it.
                if (win.ShowDialog() == true)
                {
                    _orderBLL.SplitPacket(pack, win.SplitProducts, false);
                }
            }

        }

        /// <summary>
        /// minNumber defaults to 1 and is also placed in the message. MergePackage_Click passes 2.
        /// </summary>
        private bool CheckAndPromptPackageBySelect(int minNumber = 1)
        {
            if (this.packageList.SelectedItems.Count >= minNumber)
                return true;

            MessageBoxHelper.ShowMessage(string.Format(lang.SelectOrderPacketUnderTheSeveralMessageFormat, minNumber));
            return false;

        }

        private bool CheckAndPromptPackageByPackDelivery()
        {
            // Packet operations are allowed only when the order's LocalState is PackDelivery.
            if (CurrentOrderForOrderID.Order.LocalState == AliOrderLocalState.PackDelivery)
                return true;

            MessageBoxHelper.ShowMessage(lang.OnlyPackDeliveryOperateOrderPacketMessage);
            return false;

        }

        private bool CheckAndPromptPackageByNotSubmit()
        {
            // Stops at the first selected packet marked as submitted; one submitted packet is
            // enough to block the operation.
            var item = this.packageList.SelectedItems.OfType<OrderPacketInfo>()?.FirstOrDefault(item2 => item2.IsSubmit == true);
            if (item != null)
            {
                MessageBoxHelper.ShowMessage(lang.SubmittedOrderPackageInoperableMessage);
                return false;
            }

            return true;
        }

        private bool CheckAndPromptOrderByNoException()
        {
            if (CurrentOrderForOrderID.Order.IsMarksContaiException)
            {
                var text = string.Join(",", CurrentOrderForOrderID.Order.Marks.Select(s => s.Title));
                MessageBoxHelper.ShowMessage(string.Format(lang.ExceptionOrderInoperableMessageFormat, text));
                return false;
            }

            return true;
        }
        #endregion
        #region 备注
        private void LocalRemark_LostFocus(object sender, RoutedEventArgs e)
        {
            // Nothing is saved when no order is displayed.
            if (CurrentOrderForOrderID?.Order == null)
                return;

            var txtbox = sender as TextBox;
            // The BLL is called only when the text really differs. The update runs on a worker
            // thread, and errors come back through NoReturnValueCallback.
            if (!CompareString(txtbox.Text, CurrentOrderForOrderID.Order.LocalRemark))
                ThreadProxy.Execute(_orderBLL.UpdateLocalRemark, CurrentOrderForOrderID.Order, txtbox.Text, NoReturnValueCallback);
        }

        /// <summary>
        /// Null, empty and whitespace-only strings count as equal to one another; for example, null
        /// and "  " match. Any other pair must be exactly equal, so "a" and "a " differ.
        /// </summary>
        private bool CompareString(string val1, string val2)
        {
            if (string.IsNullOrWhiteSpace(val1) && string.IsNullOrWhiteSpace(val2))
                return true;

            return val1 == val2;
        }
        #endregion



        /// <summary>
        /// Shared callback for background calls with no result; only errors reach the user.
        /// </summary>
        private void NoReturnValueCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        #region 订单号绑定

        private void BindOrderIds(AliOrder value)
        {
            // The inlines are cleared first, so switching orders replaces the links instead of
            // appending to them.
            orderIds.Inlines.Clear();
            if (value != null)
            {
                // For a merged order, each child id greater than zero becomes a link. The first
                // flag keeps a separator off the front, so children 11, 0 and 12 show as "11, 12".
                if (value.MergeFlag)
                {
                    var first = true;
                    foreach (var item in value.ChildOrders)
                    {
                        if (item.OrderID > 0)
                        {
                            if (!first)
                            {
                                orderIds.Inlines.Add(", ");
                            }
                            else
                            {
                                first = false;
                            }

                            orderIds.Inlines.Add(GenOrderId(item.OrderID));





                        }

                    }
                }
                else
                {
                    orderIds.Inlines.Add(GenOrderId(value.OrderID));
                }

            }
        }

        private static Inline GenOrderId(long orderId)
        {
            // A blue, underlined run with a hand cursor. Its Tag holds the id, so the one static
            // handler knows which order was clicked.
            var run = new Run(orderId.ToString())
            {
                TextDecorations = TextDecorations.Underline,
                Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 255)),
                Cursor = Cursors.Hand,
                Tag = orderId
            };

            run.MouseLeftButtonDown += link_MouseLeftButtonDown;

            return run;
        }

        private static void link_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The id from Tag is placed into the ShopOrderDetail href format, and the resulting
            // address is opened.
            ProcessHelper.OpenUri(WebUtility.GetHref(HrefFormats.ShopOrderDetail, (sender as Inline).Tag.ToString()));
        }
        #endregion

        #region 买家邮箱
        private void BindBuyerEmail(AliOrder value)
        {
            // Cleared before adding, so only the current order's email is shown.
            TxtBuyerEmail.Inlines.Clear();
            if (value != null)
            {

                TxtBuyerEmail.Inlines.Add(GetBuyerEmailInfo(value.BuyerInfo.Email));

            }
        }

        private static Inline GetBuyerEmailInfo(string buyerEmail)
        {
            var run = new Run(buyerEmail)
            {
                TextDecorations = TextDecorations.Underline,
                Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 255)),
                Cursor = Cursors.Hand,
                Tag = buyerEmail
            };
            run.MouseLeftButtonDown += BuyerEmail_MouseLeftButtonDown;
            return run;
        }

        private static void BuyerEmail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string mailuri = (sender as Inline).Tag.ToString();
            // A mailto: address passed to Process.Start opens the system's default mail handler
            // for the buyer.
            Process.Start(string.Format("mailto:{0}", mailuri));
        }
        #endregion

        #region 订单异常处理/订单标记
        public void ExceptionMarkOrder_Click(object sneder, RoutedEventArgs e)
        {
            // Opens the exception-mark menu below its button as a drop-down.
            this.excepMenu.PlacementTarget = btExceptionMarkOrder;
            this.excepMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            this.excepMenu.IsOpen = true;
        }

        private void btnMenuExceptionMarkOrder_Initialized(object sender, EventArgs e)
        {
            // Removes the button's ContextMenu once the button is initialized, so the menu appears
            // only when ExceptionMarkOrder_Click opens excepMenu.
            this.btExceptionMarkOrder.ContextMenu = null;
        }

        private void ExceptionMark_Executed(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag holds the MarkItem. Handled stops the routed event from reaching
            // parent menu items as well.
            OnMark((sender as MenuItem).Tag as MarkItem, true, MarkType.Exception);
            e.Handled = true;
        }

        public void MarkOrder_Click(object sneder, RoutedEventArgs e)
        {
            // Opens the normal mark menu below its button.
            this.normlMenu.PlacementTarget = btNormalMark;
            this.normlMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            this.normlMenu.IsOpen = true;
        }

        private void btnMenuMarkOrder_Initialized(object sender, EventArgs e)
        {
            // Removes the button's ContextMenu once the button is initialized, so the menu appears
            // only when MarkOrder_Click opens normlMenu.
            this.btNormalMark.ContextMenu = null;
        }

        private void Mark_Executed(object sender, RoutedEventArgs e)
        {
            // Normal marks are sent with isException false and MarkType.System.
            OnMark((sender as MenuItem).Tag as MarkItem, false, MarkType.System);
            e.Handled = true;
        }

        private void OnMark(MarkItem mark, bool isException, MarkType markType)
        {
            this.progressBar.IsShow = true;
            //自定义标记
            if (mark.Type == MarkItemType.Edit)
            {
                MarkView.ShowDialog(Window.GetWindow(this), markType);
                this.progressBar.IsShow = false;
                return;
            }
            if (this.CheckIsSelectOrders())
            {
                this.progressBar.IsShow = true;
                // Runs on a worker thread over a one-order array. Mark adds the item's parent
                // mark, Cancel removes that mark, CancelAll removes every mark of the kind chosen
                // by _isException, and any other type returns false. Each case also returns the
                // array.
                ThreadProxy.Execute((_items, _mark, _isException) =>
                {
                    switch (_mark.Type)
                    {
                        case MarkItemType.Mark:
                            return new object[] { _orderBLL.AddMark(_items, new MemberMark[] { _mark.Parent.Value }), _items };
                        case MarkItemType.Cancel:
                            return new object[] { _orderBLL.RemoveMark(_items, _mark.Parent.Value), _items };
                        case MarkItemType.CancelAll:
                            return new object[] { _orderBLL.RemoveAllMark(_items, _isException), _items };
                        default:
                            return new object[] { false, _items };
                    }
                }, 
                new AliOrder[] { CurrentOrderForOrderID.Order }, mark, isException, UpdateMarksCallback);
            }
        }

        /// <summary>
        /// Reads only the error state, not the returned object[]. On success it reloads the order
        /// so the new marks are split again by GetMark.
        /// </summary>
        private void UpdateMarksCallback(ThreadProxyCallbackResult result)
        {
            this.progressBar.IsShow = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                // A window opened from a message reloads through the background query. A window
                // opened from a packet rebinds its ship order.
                if (this.MsgResult != null)
                {
                    this.Load(MsgResult, MsgSources, this.CurrentShop);
                }
                else
                {
                    SetOrderInfoForTrackLogistic(this._orderPacketInfo.ShipOrder);

                }
                
            }
        }

        #endregion

        private bool CheckIsSelectOrders()
        {
            // True only when an entry and its order are both present; otherwise it shows a
            // message.
            if (this.CurrentOrderForOrderID != null && this.CurrentOrderForOrderID.Order != null)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage("当前没有可操作订单");
            return false;
        }

        public ObservableCollection<OrderForOrderID> OrderForOrderIDs
        {
            get { return _orderForOrderIDs; }
            set
            {
                // PropertyChanged fires only when a different collection instance is assigned.
                if (_orderForOrderIDs != value)
                {
                    _orderForOrderIDs = value; OnPropertyChanged("OrderForOrderIDs");
                }
            }
        }
        /// <summary>
        /// 当前显示的订单
        /// </summary>
        public OrderForOrderID CurrentOrderForOrderID
        {
            get { return _currentOrderForOrderID; }
            set
            {
                // Rebinding happens only when a different entry is assigned.
                if (_currentOrderForOrderID != value)
                {
                    _currentOrderForOrderID = value; OnPropertyChanged("CurrentOrderForOrderID");
                    // Assigning null raises the notification but leaves the tab, links and marks
                    // showing the previous order.
                    if (value != null)
                    {
                        this.tab.DataContext = value.Order;
                        this.BindOrderIds(value.Order);
                        this.BindBuyerEmail(value.Order);
                        this.GetMark(value.Order.Marks);
                    }

                }
            }
        }

        /// <summary>
        /// Exception marks go to ExtreMark and all other mark types to NormalMark. A null
        /// collection leaves both properties unchanged.
        /// </summary>
        private void GetMark(MarkCollection markCollenction)
        {
            if (markCollenction != null)
            {
                var normalMarks = new List<MemberMark>();
                //异常标记
                var extraMarks = new List<MemberMark>();
                // The loop runs over a copy made by ToList.
                foreach (var item in markCollenction.ToList())
                {
                    if (item.MType == MarkType.Exception)
                    {
                        extraMarks.Add(item);
                    }
                    else
                    {
                        normalMarks.Add(item);
                    }
                }
                this.NormalMark = new MarkCollection(normalMarks);
                this.ExtreMark = new MarkCollection(extraMarks);

            }


        }

        public MarkCollection NormalMark
        {
            get { return _normalMark; }
            set
            {
                if (_normalMark != value)
                {
                    _normalMark = value; OnPropertyChanged("NormalMark");
                }
            }
        }



        public MarkCollection ExtreMark
        {
            get { return _extreMark; }
            set
            {
                if (_extreMark != value)
                {
                    _extreMark = value; OnPropertyChanged("ExtreMark");
                }
            }
        }
        /// <summary>
        /// 合并订单的订单ID显示
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private string GetOrderIDString(AliOrder order)
        {
            // A non-null ChildOrders gives a label built from the first child's id, for example
            // "合并订单(1001....)". Otherwise the label is the order's own id. BindOrderIds uses
            // MergeFlag instead.
            if (order.ChildOrders != null)
            {
                return "合并订单(" + order.ChildOrders[0].OrderID.ToString() + "....)";
            }
            return order.OrderID.ToString();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Reads the event once; no handler means no notification.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Declared new, so it hides an inherited member named PropertyChanged. OnPropertyChanged
        /// raises this event.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        #region 延长收货时间按钮
        private void ExtendedAcceptGoodsTime_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelectOrders())
            {
                // The dialog starts at 7 days, writes the user's value back through ref, and
                // returns false on cancel.
                var date = 7;
                if (InputDialog.ShowInputDialog("请输入延长买家收货天数", ref date))
                {
                    this.progressBar.IsShow = true;
                    // The progress bar stays visible until DefaultCallBack runs on completion.
                    ThreadProxy.Execute<AliOrder, int>(this.ExtendsAcceptGoodsTime, CurrentOrderForOrderID.Order, date, DefaultCallBack);
                }
            }

        }

        /// <summary>
        /// Runs on a worker thread. When the BLL reports success, it waits until about two whole
        /// seconds have passed since the call started, then reloads the order. A false result skips
        /// the wait and the reload.
        /// </summary>
        private void ExtendsAcceptGoodsTime(AliOrder order, int day)
        {
            var time = DateTime.Now;
            if (_orderBLL.ExtendsBuyerAcceptGoodsTime(order, day))
            {
                // The elapsed time is truncated to whole seconds. A 0.4 s call gives 0 and sleeps
                // twice, a 1.5 s call sleeps once, and a 3 s call does not sleep.
                var now = (DateTime.Now - time).TotalSeconds;
                var timeLeft = (int)now;
                while (timeLeft < 2)
                {
                    ++timeLeft;
                    System.Threading.Thread.Sleep(1000);
                }
                // Refreshes the order after the wait.
                this._orderBLL.GetOnlineOrder(order);
            }


        }


        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // The progress bar is hidden, and any error shown, only when a result object is
            // present.
            if (result != null)
            {
                this.progressBar.IsShow = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);

                }
            }
        }
        #endregion
    }
}
