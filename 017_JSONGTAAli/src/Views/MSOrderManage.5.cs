/*
 * Covers two order-handling UI flows. On the order page, a scanned print order is looked up by
 * exact order code, and a receipt dialog opens when one of its packages matches. Two helpers fetch
 * LP numbers online on a background thread, save the first logistics entry of each package in the
 * UI callback, and then open the receipt dialog. The out-inventory window binds a nested view
 * model holding an observable order list. Its click handler splits the selected orders by mark 104
 * and confirms through StorageConfirm, and the view model runs Delivery in the background, reports
 * success and failure counts and can prune finished orders.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity.CaiNiao;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MSOrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class MSOrderManage : Page
    {

        /// <summary>
        /// 扫描到菜鸟需要打印的时候提示打印
        /// </summary>
        /// <param name="caiNiaoPrintOrder"></param>
        public void ShowPrintPrompt(CaiNiaoPrintOrder caiNiaoPrintOrder)
        {
            // Exact search on the order-code field under the All filter, using the scanned
            // JosOrderNo as the keyword.
            var aliOrders = _msOrderBLL.searchOrder.SearchOrderBy(new SearchCondition() { OrderFilter = OrderFilter.All, OrderSearch = new SearchContent { Rule = OrderSearchRules.AccuratelySearch, Keyword = caiNiaoPrintOrder.JosOrderNo, Scope = OrderSearchRules.OrderCode } });
            if (aliOrders.Length > 0)
            {
                foreach (var order in aliOrders)
                {
                    // Orders with a null packet list are skipped. The dialog is given the whole
                    // result array, not just the order whose package code equals PackageID.
                    if (order.OrderPacketInfoList != null && order.OrderPacketInfoList.Any(o => o.PackageCode == caiNiaoPrintOrder.PackageID))
                    {
                        new ReceiptCreate(aliOrders, _msOrderBLL, false, false) { Owner = Window.GetWindow(this) }.ShowDialog();
                        // Stops after the first match, so the dialog opens at most once per scan.
                        break;
                    }


                }


            }
        }

        /// <summary>
        /// Looks up LP numbers for the orders that lack them by handing each order to the lookup as
        /// a one-element array, merges the results into one dictionary, and then opens the receipt
        /// dialog for all of aliOrders.
        /// </summary>
        private void GetLPInThread(AliOrder[] aliOrders, IEnumerable<AliOrder> lplOrderEmpty)
        {
            //先在线获取lp单号。如果成功，则打Receipt
            int success = 0;
            ThreadProxy.Execute<Dictionary<OrderPacketInfo, LogisticsInfo[]>>(() =>
            {
                // One dictionary collects the results of every per-order call. Dictionary.Add
                // throws if the same package key comes back twice.
                var keys = new Dictionary<OrderPacketInfo, LogisticsInfo[]>();
                using (var multitask = new Multitask<AliOrder, string>(5, lplOrderEmpty.ToArray(), (order) =>
                {
                    foreach (var item in _msOrderBLL.GetLogisticsInfoForOnlie(new AliOrder[] { order }, false, ref success))
                    {
                        keys.Add(item.Key, item.Value);
                    }
                    // The string returned per order is ignored; the collected dictionary is the
                    // only result that matters.
                    return "";
                }))
                {
                    // Waits for every order before returning, so the callback sees the complete
                    // dictionary.
                    multitask.WaitAll();
                }
                return keys;
            }, (obj) =>
            {
                // Cleared before the error check, so the waiting state ends even when the lookup
                // failed.
                _msOrderBLL.IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    // On error the receipt dialog is not opened.
                    return;
                }

                var logisticsInfos = obj.Result as Dictionary<OrderPacketInfo, LogisticsInfo[]>;
                if (logisticsInfos != null && logisticsInfos.Count > 0)
                {
                    foreach (var item in logisticsInfos)
                    {
                        // Only packages with at least one logistics entry are saved, and the first
                        // entry is the one kept. For example, a package with three entries saves
                        // entry 0 and shows the message once for that package.
                        if (item.Value.Length != 0)
                        {
                            _msOrderBLL.SavePackage(item.Key, item.Value.FirstOrDefault());
                            MessageBoxHelper.ShowMessage(String.Format("包裹id:{0},物流信息为多个，已自动获取最近的LP单号", item.Key.PackageID));
                        }
                    }
                }
                // Opens even when no LP number was found, using the original aliOrders. The fourth
                // argument here is false.
                new ReceiptCreate(aliOrders, _msOrderBLL, false, false) { Owner = Window.GetWindow(this) }.ShowDialog();
            });
        }

        /// <summary>
        /// Same flow as GetLPInThread, except that all orders go to the lookup in a single call and
        /// the delegate does not return the lookup's dictionary.
        /// </summary>
        private void GetLPTask(AliOrder[] aliOrders, IEnumerable<AliOrder> lplOrderEmpty)
        {
            //先在线获取lp单号。如果成功，则打Receipt
            int success = 0;
            ThreadProxy.Execute(() =>
            {
                _msOrderBLL.GetLogisticsInfoForOnlie(lplOrderEmpty.ToArray(), false, ref success);
            }, (obj) =>
            {
                _msOrderBLL.IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }

                // The cast gives null unless the callback result is a dictionary. In that case the
                // save loop is skipped and the dialog opens straight away.
                var logisticsInfos = obj.Result as Dictionary<OrderPacketInfo, LogisticsInfo[]>;
                if (logisticsInfos != null && logisticsInfos.Count > 0)
                {
                    foreach (var item in logisticsInfos)
                    {
                        if (item.Value.Length != 0)
                        {
                            _msOrderBLL.SavePackage(item.Key, item.Value.FirstOrDefault());
                            MessageBoxHelper.ShowMessage(String.Format("包裹id:{0},物流信息为多个，已自动获取最近的LP单号", item.Key.PackageID));
                        }
                    }
                }
                // Unlike GetLPInThread, this passes true as the last ReceiptCreate argument.
                new ReceiptCreate(aliOrders, _msOrderBLL, false, true) { Owner = Window.GetWindow(this) }.ShowDialog();
            });
        }
    }

    /// <summary>
    /// MSOutInventory.xaml 的交互逻辑
    /// </summary>
    public partial class MSOutInventory : BaseWindow
    {
        #region ViewModel

        /// <summary>
        /// Holds the order list and the waiting and message state that the window binds to, and
        /// drives the delivery call and its follow-up.
        /// </summary>
        class ViewModel : INotifyPropertyChanged
        {
            PropertyChangedEventHandler _propertyChanged;
            MSOrderBLL _msOrderBLL;
            MSOutInventory _owner;
            string _waitMessage;
            bool _isWaitting;

            #region INotifyPropertyChanged Members

            /// <summary>
            /// Explicit accessors route subscriptions to the private delegate that
            /// OnPropertyChanged raises.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            public ViewModel(MSOrderBLL msOrderBLL, AliOrder[] orders, MSOutInventory owner)
            {
                // Copies the orders into an ObservableCollection, so removals made in RemoveSubmit
                // show up in the bound list.
                AliOrders = new System.Collections.ObjectModel.ObservableCollection<AliOrder>(orders);
                _msOrderBLL = msOrderBLL;
                _owner = owner;
            }

            public System.Collections.ObjectModel.ObservableCollection<AliOrder> AliOrders { get; private set; }

            /// <summary>
            /// 提交订单执行出库
            /// </summary>
            /// <param name="orders"></param>
            public void SubmitOutInventory(AliOrder[] orders)
            {
                IsWaitting = true;
                // Runs Delivery off the UI thread with the orders, an operation label, false and
                // SetMessage as the message callback, and then hands its OperateResult to
                // DeliveryCallback.
                ThreadProxy.Execute<AliOrder[], string, bool, Action<String>, OperateResult>(_msOrderBLL.Delivery, orders, "出库（扣库存）", false, SetMessage, DeliveryCallback);

            }

            private void DeliveryCallback(ThreadProxyCallbackResult obj)
            {
                // Reset before the error check so the waiting indicator always clears.
                IsWaitting = false;

                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }

                var result = obj.Result as OperateResult;
                // Fail equal to 0 counts as full success. Otherwise both counts are shown, for
                // example 3 successful and 2 failed packages.
                if (result.Fail == 0)
                {
                    MessageBoxHelper.ShowMessage("选中项已全部出库（扣库存）成功。");
                }
                else
                {
                    MessageBoxHelper.ShowMessage(String.Format("批量出库（扣库存）操作中 {0} 个包裹成功，{1} 个包裹失败，详情请看订单标记与包裹错误消息", result.Success, result.Fail));
                }

                // Runs after both the full-success and the partial outcome, but not after an
                // error.
                RemoveSubmit();//将出库成功的移出提交出库列表
            }

            private void RemoveSubmit()
            {
                if (MessageBoxHelper.Confirm("移除已出库的订单"))
                {
                    // ToArray snapshots the matches first, because removing from the collection
                    // while the Where query is enumerating it would throw.
                    foreach (var order in AliOrders.Where(o => o.IsOutInventorySuccess).ToArray())
                    {
                        AliOrders.Remove(order);
                    }

                    if (AliOrders.Count == 0)
                    {
                        // Setting DialogResult closes a window opened with ShowDialog, so the
                        // window closes once every order has been removed.
                        _owner.DialogResult = true;
                    }
                }
            }

            public void SetMessage(string message)
            {
                WaitMessage = message;
            }

            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    // Raises PropertyChanged only on a real change, so setting the same message
                    // again triggers no update.
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            public bool IsWaitting
            {
                get { return _isWaitting; }
                set
                {
                    if (_isWaitting != value)
                    {
                        _isWaitting = value;
                        OnPropertyChanged("IsWaitting");
                    }
                }
            }

        }

        #endregion

        private ViewModel viewModel;

        public MSOutInventory(MSOrderBLL msOrderBLL, AliOrder[] orders)
        {
            InitializeComponent();

            DataContext = viewModel = new ViewModel(msOrderBLL, orders, this);
            // Every passed-in order starts out selected.
            listView.SelectAll();
        }

        /// <summary>
        /// 用户点击确认出库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitSelects_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectOrders())
            {
                AliOrder[] orders = GetSelectedItems();
                var hasOutInventory = new List<AliOrder>();
                var hasNotOutInventory = new List<AliOrder>();
            

                // A mark with SeqId 104 puts an order in hasOutInventory. For example, if A has
                // mark 104 and B has no marks, hasOutInventory is [A] and hasNotOutInventory is
                // [B].
                foreach (var m in orders)
                {
                    if (m.Marks != null)
                    {
                        if (m.Marks.FirstOrDefault(s => s.SeqId == 104) != null)
                        {
                            hasOutInventory.Add(m);
                            continue;
                        }
                    }

                    hasNotOutInventory.Add(m);

                }

                // Stays null when the confirmation dialog is not accepted, and then nothing is
                // submitted.
                bool? isYesOrNo = null;
                if (hasOutInventory.Count() > 0)
                {
                    var storageConfirm = new StorageConfirm("当前选中订单包含已出库(扣库存)订单,是否需要重新扣库存？", true);
                    storageConfirm.Owner = Window.GetWindow(this);
                    bool? resultStorage = storageConfirm.ShowDialog();
                    if (true == resultStorage)
                    {
                        isYesOrNo = storageConfirm.isYesOrNo;

                    }
                    // True resubmits every selected order, A and B in the example. False submits
                    // only B, and nothing is submitted if that list is empty.
                    if (true == isYesOrNo)
                    {
                        viewModel.SubmitOutInventory(orders);
                    }
                    else if (false == isYesOrNo)
                    {
                        if (hasNotOutInventory.Count > 0)
                        {
                            viewModel.SubmitOutInventory(hasNotOutInventory.ToArray());
                        }
                    }
                }
                else
                {
                    // The prompt includes the selection count, and false is passed as the second
                    // StorageConfirm argument, unlike the true passed for the already-out case.
                    var storageConfirm = new StorageConfirm(String.Format("确定将选中的 {0} 个订单出库（扣库存）？", orders.Length), false);
                    storageConfirm.Owner = Window.GetWindow(this);
                    var resultStorage = storageConfirm.ShowDialog();
                    if (true == resultStorage)
                    {
                        isYesOrNo = storageConfirm.isYesOrNo;
                    }
                    if (true == isYesOrNo)
                    {
                        viewModel.SubmitOutInventory(orders);
                    }
                }
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so both an indeterminate checkbox and an unchecked one clear
            // the selection.
            if (true == ((CheckBox)sender).IsChecked)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        /// <summary>
        /// 提交出库前校验是否有订单选中
        /// </summary>
        /// <returns></returns>
        private bool CheckIsSelectOrders()
        {
            if (listView.IsSelected())
            {
                return true;
            }

            MessageBoxHelper.ShowMessage("请选中需提交的订单");

            return false;
        }

        /// <summary>
        /// 获取选中的订单实体数组
        /// </summary>
        /// <returns></returns>
        private AliOrder[] GetSelectedItems()
        {
            return listView.GetSelectedItems<AliOrder>();
        }

    }
}
