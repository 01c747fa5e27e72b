/*
 * Lists an order's packets and runs packet operations on the selected ones: batch logistics input,
 * merge, package code rebuild, send-out submission, single-packet logistics input and split. All
 * of these except single-packet logistics input first require OrderBLL to be set. Each then runs a
 * chain of check helpers in a fixed order. Every helper shows its own message and returns false,
 * and && stops at the first failure, so only one message appears. The work itself is done by
 * OrderBLL methods or by modal dialogs owned by the containing window. Send-out goes through
 * ThreadProxy, with IsWaiting raised while it is pending and cleared in SubmitSendOutCallback.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using JSON.GTA.Utilities;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using Order = JSON.GTA.Ali.BLL.Order;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Exceptions;


namespace JSON.GTA.Ali.CustomControls
{

    /// <summary>
    /// PackageInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PackageInfo : UserControl
    {
        public PackageInfo()
        {
            InitializeComponent();
        }

        public AliOrder Order
        {
            get { return (AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }
        public static readonly DependencyProperty OrderProperty =
           DependencyProperty.Register("Order",
                                       typeof(AliOrder),
                                       typeof(PackageInfo),
                                       new PropertyMetadata(null));

        public Order OrderBLL
        {
            get { return (Order)GetValue(OrderBLLProperty); }
            set { SetValue(OrderBLLProperty, value); }
        }
        public static readonly DependencyProperty OrderBLLProperty =
            DependencyProperty.Register("OrderBLL",
                                        typeof(Order),
                                        typeof(PackageInfo),
                                        new PropertyMetadata(null));


        public bool IsWaiting
        {
            get { return (bool)GetValue(IsWaitingProperty); }
            set { SetValue(IsWaitingProperty, value); }
        }
        public static readonly DependencyProperty IsWaitingProperty =
           DependencyProperty.Register("IsWaiting",
                                       typeof(bool),
                                       typeof(PackageInfo),
                                       new PropertyMetadata(false));


        /// <summary>
        /// 检查训订单是够已经归档；如果已经归档就不允许操作
        /// </summary>
        private bool CheckIsArchive()
        {
            // Archived orders block every packet operation here; Order must be set, as it is read
            // without a null check.
            if (Order.IsArchive)
            {
                MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
                return false;
            }

            return true;
        }
        /// <summary>
        /// 检查包裹选中数量
        /// </summary>
        /// <param name="minNumber">最少需要选中的数量</param>
        private bool CheckAndPromptPackageBySelect(int minNumber = 1)
        {
            // minNumber is 1 for most operations and 2 for merge. For example, one selected packet
            // with minNumber 2 gives 1 < 2, and the prompt is formatted with the number 2.
            if (packageList.SelectedItems.Count < minNumber)
            {
                MessageBoxHelper.ShowMessage(string.Format(lang.SelectOrderPacketUnderTheSeveralMessageFormat, minNumber));
                return false;
            }

            return true;
        }
        /// <summary>
        /// 检查元包裹是否是已打包
        /// </summary>
        private bool CheckAndPromptPackageByPackDelivery()
        {
            // The state checked is the order's LocalState, not each packet's; any state other than
            // PackDelivery is refused.
            if (Order.LocalState == AliOrderLocalState.PackDelivery)
                return true;

            MessageBoxHelper.ShowMessage(lang.OnlyPackDeliveryOperateOrderPacketMessage);

            return false;
        }
        /// <summary>
        /// 检查元包裹是否是提交的
        /// </summary>
        private bool CheckAndPromptPackageByNotSubmit()
        {
            // Fails if any selected packet has already been submitted; with nothing selected it
            // passes.
            if (packageList.SelectedItems.OfType<OrderPacketInfo>().Any(item => item.IsSubmit))
            {
                MessageBoxHelper.ShowMessage(lang.SubmittedOrderPackageInoperableMessage);
                return false;
            }

            return true;
        }
        /// <summary>
        /// 检查订单标签是否有异常标签
        /// </summary>
        private bool CheckAndPromptOrderByNoException()
        {
            // The message lists the titles of all marks on the order, joined by commas, not only
            // the exception ones.
            if (Order.IsMarksContaiException)
            {
                string m = string.Join(",", Order.Marks.Select(s => s.Title));

                MessageBoxHelper.ShowMessage(string.Format(lang.ExceptionOrderInoperableMessageFormat, m));
                return false;
            }

            return true;
        }

        /// <summary>
        /// 批量录入物流单号
        /// </summary>
        private void BatchInputPackage_Click(object sender, RoutedEventArgs e)
        {
            // These operations call into OrderBLL, so without it they stop with a message saying
            // they are only available in order management.
            if (OrderBLL == null)
            {
                MessageBoxHelper.ShowMessage("当前操作仅支持在订单管理中操作！");
                return;
            }


            if (CheckIsArchive())
            {
                if (CheckAndPromptPackageBySelect(1) &&
                    CheckAndPromptPackageByPackDelivery())
                {
                    // The selected packets are copied into a new list for the dialog, so later
                    // selection changes do not alter what it receives.
                    var orderPacketInfos = packageList.SelectedItems.OfType<OrderPacketInfo>().ToList();
                    var view = new JSON.GTA.Ali.Views.BatchInputLogistics(OrderBLL, orderPacketInfos) { Owner = Window.GetWindow(this) };
                    view.ShowDialog();
                }
            }
        }
        /// <summary>
        /// 合并选择的包裹
        /// </summary>
        private void MergePackage_Click(object sender, RoutedEventArgs e)
        {
            if (OrderBLL == null)
            {
                MessageBoxHelper.ShowMessage("当前操作仅支持在订单管理中操作！");
                return;
            }


            if (CheckIsArchive())
            {
                // Merge needs a PackDelivery order with at least two selected packets, none of
                // them submitted, checked in that order.
                if (CheckAndPromptPackageByPackDelivery() &&
                    CheckAndPromptPackageBySelect(2) &&
                    CheckAndPromptPackageByNotSubmit())
                {
                    OrderBLL.MergePacket(packageList.SelectedItems.OfType<OrderPacketInfo>().ToArray());
                }
            }
        }
        /// <summary>
        /// 重建包裹号
        /// </summary>
        private void RecreatePackageCode_Click(object sender, RoutedEventArgs e)
        {
            if (OrderBLL == null)
            {
                MessageBoxHelper.ShowMessage("当前操作仅支持在订单管理中操作！");
                return;
            }


            if (CheckIsArchive())
            {
                if (CheckAndPromptPackageBySelect(1))
                {
                    var selectItems = packageList.GetSelectedItems<OrderPacketInfo>();
                    // The confirmation states how many packets are affected. It also warns, in
                    // red, that data already sent to a third-party logistics company will no
                    // longer link to the rebuilt codes.
                    if (MessageBoxHelper.Confirm(string.Format("确定重建选中 {0} 个包裹的包裹号（<font color='Red'>提交第三方物流公司的数据将无法关联</font>）？", selectItems.Length)))
                    {
                        OrderBLL.RecreatePackageCode(Order, selectItems, false);
                    }
                }
            }
        }
        /// <summary>
        /// 提交发货
        /// </summary>
        private void SubmitSendOut_Click(object sender, RoutedEventArgs e)
        {
            if (OrderBLL == null)
            {
                MessageBoxHelper.ShowMessage("当前操作仅支持在订单管理中操作！");
                return;
            }


            if (CheckIsArchive())
            {
                // Submission also refuses orders carrying exception marks; the confirm dialog
                // comes only after all checks pass.
                if (CheckAndPromptPackageByPackDelivery() && 
                    CheckAndPromptPackageBySelect(1) &&
                    CheckAndPromptOrderByNoException())
                {

                    if (MessageBoxHelper.Confirm(lang.ComfirmSelectOrdersSumbitSendOut))
                    {
                        var selectItems = packageList.GetSelectedItems<OrderPacketInfo>();

                        // The confirmation delegate receives orders mapped to strings and hands
                        // them to ConfirmOrders.HandOrderConfirm with this control. selectItems is
                        // passed again as the tag, so the callback can check which packets ended
                        // up submitted.
                        ThreadProxy.Execute(OrderBLL.SubmitSendOut, selectItems, (Dictionary<AliOrder, string> collection) =>
                        {
                            return JSON.GTA.Ali.Views.ConfirmOrders.HandOrderConfirm(collection, this);
                        }, false, SubmitSendOutCallback, selectItems);

                        // SetCurrentValue keeps any binding on IsWaiting in place, which a plain
                        // assignment would replace; the flag is cleared in SubmitSendOutCallback.
                        SetCurrentValue(IsWaitingProperty, true);
                    }
                    
                }
            }
        }
        private void SubmitSendOutCallback(ThreadProxyCallbackResult obj)
        {
            SetCurrentValue(IsWaitingProperty, false);

            if (obj.Error == null)
            {
                // Success is reported only if every packet in the tag now has IsSubmit set; a
                // single unsubmitted packet gives the error message instead.
                if ((obj.Tag as OrderPacketInfo[]).FirstOrDefault(i => !i.IsSubmit) == null)
                {
                    MessageBoxHelper.ShowMessage(lang.SumbitSendOutFinishMessage);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(lang.SumbitSendOutErrorMessage);
                }
            }
            else
            {
                // An expired plugin is reported as a message; any other error is rethrown from the
                // callback.
                if (obj.Error is PluginExpiredException)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    throw obj.Error;
                }
            }
        }



        private void InputPackageInfo_Click(object sender, RoutedEventArgs e)
        {
            // Works on the single packet bound to the clicked hyperlink. Unlike the batch
            // operations, it needs neither OrderBLL nor a list selection.
            if (CheckIsArchive() && CheckAndPromptPackageByPackDelivery())
            {
                var packet = (OrderPacketInfo)((Hyperlink)sender).CommandParameter;

                var view = new JSON.GTA.Ali.Views.InputLogistics(packet) { Owner = Window.GetWindow(this) };
                view.ShowDialog();
            }
        }

        private void SplitPackage_Click(object sender, RoutedEventArgs e)
        {
            if (OrderBLL == null)
            {
                MessageBoxHelper.ShowMessage("当前操作仅支持在订单管理中操作！");
                return;
            }


            if (CheckIsArchive())
            {
                if (CheckAndPromptPackageByPackDelivery())
                {
                    var packet = (OrderPacketInfo)((Hyperlink)sender).CommandParameter;
                    // Submitted packets cannot be split.
                    if (packet.IsSubmit)
                    {
                        MessageBoxHelper.ShowMessage(lang.SubmitSendOutNotSelectPackageMessage);
                        return;
                    }
                    // Splitting needs at least two units in total. One product with quantity 2
                    // gives 2 and passes, while a single product with quantity 1 gives 1 < 2 and
                    // is refused.
                    if (packet.PacketOrderProductList.Sum(item => item.Quantity) < 2)
                    {
                        MessageBoxHelper.ShowMessage(lang.PackageMustContainTwoProductsMessage);
                        return;
                    }


                    var view = new JSON.GTA.Ali.Views.SplitPackage(packet) { Owner = Window.GetWindow(this) };
                    // ShowDialog returns bool?; only an explicit true applies the split, using the
                    // products chosen in the dialog.
                    if (view.ShowDialog() == true)
                    {
                        OrderBLL.SplitPacket(packet, view.SplitProducts, false);
                    }
                }
            }
        }

        private void PacketListSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?; both false and the indeterminate null state clear the selection.
            if (((CheckBox)sender).IsChecked == true)
            {
                packageList.SelectAll();
            }
            else { 
                packageList.UnselectAll();
            }
        }

        private void Copy_errorMessage_Click(object sender, RoutedEventArgs e)
        {
            // With no selection nothing is copied and the clipboard is left as it was. Otherwise
            // the selected packets' error messages are joined with commas in SelectedItems order.
            if (this.IsSelected)
            {
                List<string> list = new List<string>();
                foreach (var item in this.packageList.SelectedItems)
                {
                    list.Add(((OrderPacketInfo)item).ErrorMessage);
                }
                ClipboardUtility.SetText(string.Join(",", list));
            }
        }

        
        /// <summary>
        /// True when at least one packet is selected in the list.
        /// </summary>
        public bool IsSelected
        {
            get { return this.packageList.SelectedItems.Count > 0; }
        }
    }
}
