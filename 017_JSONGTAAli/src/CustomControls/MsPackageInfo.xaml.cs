/*
 * Shows an order's packages in a list (packageList) and runs package actions on the selected rows
 * or on a clicked row: batch or single tracking-number entry, merge, split, rebuilding package
 * codes, submitting for delivery, setting a preferred channel and copying text. Each click handler
 * chains the guard methods with &&, so the first failing check shows its own message and the later
 * checks and the action are skipped. The guards read the Order dependency property and the list
 * selection, and the work goes through MsOrderBLL, so the host must set both before any action
 * runs. After a dialog returns true, or after a merge or split, RefreshOrderList is raised so the
 * host can reload the list.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.BLL.DeliveryEvent;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.CaptureData;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ImageButton = JSON.GTA.ControlLibrary.ImageButton;
using LogisticsBLL = JSON.GTA.LogisticsNew.BLL.LogisticsBLL;

namespace JSON.GTA.Ali.CustomControls {
    /// <summary>
    /// 包裹信息
    /// </summary>
    public partial class MsPackageInfo : UserControl {

        public MsPackageInfo() {
            InitializeComponent();
        }

        #region 属性

        /// <summary>
        /// 获取或设置交易订单信息
        /// </summary>
        public AliOrder Order {
            get { return (AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }
        /// <summary>
        /// 当交易信息改变时，执行
        /// </summary>
        /// <param name="d">操作的控件</param>
        /// <param name="e">相关参数</param>
        static void OnOrderProperty(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // A new order whose CurrentShop equals ManualOnlineShop hides _write and _write1, and
            // any other new value shows them; the ?. keeps a null new value from throwing.
            if ((e.NewValue as AliOrder)?.CurrentShop == StaticConfiguration.ManualOnlineShop) {
                (d as MsPackageInfo)._write.Visibility = System.Windows.Visibility.Collapsed;
                (d as MsPackageInfo)._write1.Visibility = System.Windows.Visibility.Collapsed;
            } else {
                (d as MsPackageInfo)._write.Visibility = System.Windows.Visibility.Visible;
                (d as MsPackageInfo)._write1.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Registered with OnOrderProperty so the visibility of the two writing elements is
        /// recomputed every time Order is replaced; no default value is given, so Order starts as
        /// null.
        /// </summary>
        public static readonly DependencyProperty OrderProperty =
            DependencyProperty.Register("Order", typeof(AliOrder), typeof(MsPackageInfo), new PropertyMetadata(OnOrderProperty));

        /// <summary>
        /// 获取或设置问题件处理业务逻辑主体程序
        /// </summary>
        public IssueOrderBLL IssueOrderBLL {
            get { return (IssueOrderBLL)GetValue(IssueOrderBLLProperty); }
            set { SetValue(IssueOrderBLLProperty, value); }
        }
        public static readonly DependencyProperty IssueOrderBLLProperty =
                                DependencyProperty.Register("IssueOrderBLL", typeof(IssueOrderBLL), typeof(MsPackageInfo), new PropertyMetadata(null));

        /// <summary>
        /// 获取或设置订单处理业务逻辑主体程序
        /// </summary>
        public MSOrderBLL MsOrderBLL {
            get { return (MSOrderBLL)GetValue(MsOrderBLLProperty); }
            set { SetValue(MsOrderBLLProperty, value); }
        }
        public static readonly DependencyProperty MsOrderBLLProperty =
                                DependencyProperty.Register("MsOrderBLL", typeof(MSOrderBLL), typeof(MsPackageInfo), new PropertyMetadata(null));

        /// <summary>
        /// 获取或设置一个值，该值表示是否等着物流单号的返回
        /// </summary>
        public bool IsWaiting {
            get { return (bool)GetValue(IsWaitingProperty); }
            set { SetValue(IsWaitingProperty, value); }
        }
        /// <summary>
        /// Set to true just before the background submit in SubmitSendOut_Click and back to false
        /// in SubmitSendOutCallback, on both the error and the success path.
        /// </summary>
        public static readonly DependencyProperty IsWaitingProperty =
                                DependencyProperty.Register("IsWaiting", typeof(bool), typeof(MsPackageInfo),
                                new PropertyMetadata(false));

        #endregion

        #region 操作前检查



        /// <summary>
        /// 检查当前交易是否归档了，如果归档了就提示，且返回false，否则返回true
        /// </summary>
        /// <returns></returns>
        private bool CheckIsArchive() {
            // Every action calls this first, so a null Order makes it throw here rather than show
            // a message.
            if (Order.IsArchive) {
                MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 检查是否选择了订单包裹，且数量是否满足的要求
        /// </summary>
        /// <param name="minNumber">要选包裹数量的所有数量</param>
        /// <returns></returns>
        private bool CheckAndPromptPackageBySelect(int minNumber = 1) {
            // Merge passes 2; for example, with one row selected and minNumber 2, the format
            // message is shown with 2 and the method returns false.
            if (packageList.SelectedItems.Count >= minNumber) {
                return true;
            }
            MessageBoxHelper.ShowMessage(string.Format(lang.SelectOrderPacketUnderTheSeveralMessageFormat, minNumber));
            return false;
        }

        /// <summary>
        /// 检查当前物流订单状态是否是已打单，检查不是的话弹出消息，返回false，是的话返回true
        /// </summary>
        private bool CheckAndPromptPackageByPackDelivery() {
            // Only the PackDelivery local state passes; every other state shows the message.
            if (Order.LocalState == AliOrderLocalState.PackDelivery) {
                return true;
            }
            MessageBoxHelper.ShowMessage(lang.OnlyPackDeliveryOperateOrderPacketMessage);
            return false;
        }

        /// <summary>
        /// 检查是否已提交了则，弹出消息
        /// </summary>
        /// <returns></returns>
        private bool CheckAndPromptPackageByNotSubmit() {
            // Fails as soon as any selected package has IsSubmit set.
            if (packageList.SelectedItems.OfType<OrderPacketInfo>().FirstOrDefault(item => item.IsSubmit) != null) {
                MessageBoxHelper.ShowMessage(lang.SubmittedOrderPackageInoperableMessage);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查是否有异常标记
        /// </summary>
        /// <returns></returns>
        private bool CheckAndPromptOrderByNoException() {
            if (Order.IsMarksContaiException) {
                // The message lists the titles of all marks on the order, joined by commas, not
                // only the marks that count as exceptions.
                var memo = string.Join(",", Order.Marks.Select(s => s.Title));
                MessageBoxHelper.ShowMessage(string.Format(lang.ExceptionOrderInoperableMessageFormat, memo));
                return false;
            }
            return true;
        }

        
        #endregion

        public event EventHandler RefreshOrderList;

        #region 批量

        /// <summary>
        /// 调用书写物流单号窗口
        /// </summary>
        private void BatchInputPackage_Click(object sender, RoutedEventArgs e) {
            // The archive check runs first, then the selection check, then the state check, so the
            // user sees only the first problem found.
            if (
                CheckIsArchive()
                && CheckAndPromptPackageBySelect()
                && CheckAndPromptPackageByPackDelivery()) {

                // The dialog gets a list of the rows selected at this moment, and the refresh is
                // raised only when ShowDialog returns true; a cancelled or closed dialog returns
                // false or null and changes nothing here.
                if (new MSBatchInputLogistics(MsOrderBLL, packageList.SelectedItems.OfType<OrderPacketInfo>().ToList()) { Owner = Window.GetWindow(this) }.ShowDialog() == true) {
                    if (RefreshOrderList != null) {
                        RefreshOrderList.Invoke(null, new EventArgs());
                    }
                }
            }
        }

        #endregion

        #region 包裹

        /// <summary>
        /// 合并订单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MergePackage_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the batch input, the state is checked before the selection. At least two
            // packages are needed, and none of them may be submitted.
            if (
                CheckIsArchive()
                && CheckAndPromptPackageByPackDelivery()
                && CheckAndPromptPackageBySelect(2)
                && CheckAndPromptPackageByNotSubmit())
            {

                // No confirmation is asked before merging, and the refresh is raised after
                // MergePacket returns.
                MsOrderBLL.MergePacket(packageList.SelectedItems.OfType<OrderPacketInfo>().ToArray());
                if (RefreshOrderList != null)
                {
                    RefreshOrderList.Invoke(null, new EventArgs());
                }
            }
        }
        /// <summary>
        /// 调用重建包裹号方法
        /// </summary> 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecreatePackageCode_Click(object sender, RoutedEventArgs e) {
            if (
                CheckIsArchive()
                && CheckAndPromptPackageBySelect()) {

                var packages = packageList.GetSelectedItems<OrderPacketInfo>();
                // The confirm text includes the count of selected packages. This action raises no
                // RefreshOrderList, unlike merge and split.
                if (
                    MessageBoxHelper.Confirm(
                        string.Format("确定重建选中 {0} 个包裹的包裹号（<font color='Red'>提交第三方物流公司的数据将无法关联</font>）？",
                                      packages.Length))) {

                    MsOrderBLL.RecreatePackageCode(Order, packages, isRemoveTrackingNumber: false);
                }

            }
        }

        /// <summary>
        /// 订单-包裹-已打印-确认送货按钮
        /// </summary> 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitSendOut_Click(object sender, RoutedEventArgs e) {
            if (
                CheckIsArchive()
                && CheckAndPromptPackageByPackDelivery()
                && CheckAndPromptPackageBySelect()
                && CheckAndPromptOrderByNoException()
                && MessageBoxHelper.Confirm(lang.ComfirmSelectOrdersSumbitSendOut)) {

                var packages = packageList.GetSelectedItems<OrderPacketInfo>();

                // SetCurrentValue changes the value without replacing a binding or local value
                // that a host may have set on IsWaiting.
                SetCurrentValue(IsWaitingProperty, true);
                // MsOrderBLL is read here on the UI thread, where dependency property access is
                // allowed, so the delegate given to ThreadProxy uses the local copy instead of
                // touching the control.
                var bll = this.MsOrderBLL;

                ThreadProxy.Execute(() =>
                {
                    // SubmitSendOut runs first, and the list it returns is what is passed to
                    // delivery with IsAutoSubmit set to true.
                    var list = bll.SubmitSendOut(packages);
                    DeliveryManager.CreateInstance(bll).Delivery(list, new DeliveryConfig() { IsAutoSubmit = true },true);
                }, SubmitSendOutCallback);
            }
        }

        private void SubmitSendOutCallback(ThreadProxyCallbackResult obj) {
            // The wait flag is cleared before the error check, so it is reset whether the work
            // failed or succeeded.
            SetCurrentValue(IsWaitingProperty, false);
            if (obj.HasError) {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage("执行完成");
        }
        /// <summary>
        /// 弹出书写物流单号窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputPackageInfo_Click(object sender, RoutedEventArgs e)
        {
            if (
                        CheckIsArchive()
                        && CheckAndPromptPackageByPackDelivery()
                    )
            {
                // The package comes from the clicked hyperlink's CommandParameter rather than from
                // the selection, so no selection check is made.
                if (new MSInputLogistics((sender as Hyperlink).CommandParameter as OrderPacketInfo, MsOrderBLL) { Owner = System.Windows.Window.GetWindow(this) }.ShowDialog() == true)
                {
                    if (RefreshOrderList != null)
                    {
                        RefreshOrderList.Invoke(null, new EventArgs());
                    }
                }
            }
        }

        #endregion

        #region 拆分

        private void SplitPackage_Click(object sender, RoutedEventArgs e) {
            if (CheckIsArchive() && CheckAndPromptPackageByPackDelivery()) {
                var packageInfo = (sender as Hyperlink).CommandParameter as OrderPacketInfo;
                // The checks run in order: a merged ship order, then a submitted package, then the
                // product count, each stopping with its own message.
                if (packageInfo.ShipOrder.MergeFlag) {
                    MessageBoxHelper.ShowMessage("已合并订单不可拆分包裹！");
                    return;
                }
                //拆分的时候要检查是否已提交
                if (packageInfo.IsSubmit) {
                    MessageBoxHelper.ShowMessage(lang.SubmitSendOutNotSelectPackageMessage);
                    return;
                }
                // Quantities are summed across the package's products: one line with quantity 2
                // passes, two lines with quantity 1 each sum to 2 and pass, and a single line with
                // quantity 1 fails.
                if(packageInfo.PacketOrderProductList.Sum(item=>item.Quantity) < 2) {
                    MessageBoxHelper.ShowMessage(lang.PackageMustContainTwoProductsMessage);
                    return;
                }
                var w = new SplitPackage(packageInfo) { Owner = System.Windows.Window.GetWindow(this) };
                if (w.ShowDialog() == true) {
                    //开始拆分
                    MsOrderBLL.SplitPacket(packageInfo, w.SplitProducts, false);
                    if (RefreshOrderList != null) {
                        RefreshOrderList.Invoke(null, new EventArgs());
                    }
                }
            }
        }

        #endregion

        #region 列表事件

        private void PacketListSelectAll_Click(object sender, RoutedEventArgs e) {
            // A header check box that is checked selects every row; unchecked or indeterminate
            // clears the selection.
            if (((CheckBox)sender).IsChecked == true) {
                packageList.SelectAll();
            } else {
                packageList.UnselectAll();
            }
        }

        private void Copy_errorMessage_Click(object sender, RoutedEventArgs e) {
            if (IsSelected) {
                System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
                // One entry is added per selected package, in SelectedItems order; string.Join
                // writes a null ErrorMessage as an empty entry between the commas.
                foreach (OrderPacketInfo pack in packageList.SelectedItems) {
                    list.Add(pack.ErrorMessage);
                }
                ClipboardUtility.SetText(string.Join(",", list));
            }
        }

        public bool IsSelected {
            get { return packageList.SelectedItems.Count > 0; }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e) {
            OrderPacketInfo pack = (OrderPacketInfo)((sender as Hyperlink).Tag);
            // The records are loaded on every click, by shop and by the package code as a string,
            // and are stored on the package object.
            pack.AliSubmitRecords = SubmitRecordBLL.Current.SelectSubmitRecordPackageID(pack.ShipOrder.CurrentShop, pack.PackageCode.ToString());
        }

        private void SetterLogistics_Click(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                // OriginalSource is the clicked menu item, whose Header is a LogisticsManager
                // because ContextMenuDisable_Opened fills menuLogistics with those objects.
                if ((e.OriginalSource as MenuItem).Header is LogisticsManager)
                {
                    LogisticsManager channel = (LogisticsManager)((e.OriginalSource as MenuItem).Header);
                    foreach (OrderPacketInfo pack in packageList.SelectedItems)
                    {
                        // The channel name and id are written to each selected package in memory
                        // first, then the whole Order is saved in the background with no callback,
                        // so nothing is reported here when the save finishes.
                        pack.PreferredChannel = channel.Name;
                        pack.PreferredChannelId = channel.SeqId;
                    }
                    ThreadProxy.Execute(() =>
                    {
                        MsOrderBLL.SavePreferredChannel(Order);
                    });

                }
                else
                {
                    MessageBoxHelper.ShowMessage("没有选择渠道，请选择一个渠道！");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要修改的包裹！");
            }
        }

        private void ContextMenuDisable_Opened(object sender, RoutedEventArgs e)
        {
            // The source is rebuilt on each opening and holds only the enabled channels; Where is
            // lazy, so the filter runs when the menu enumerates its items.
            this.menuLogistics.ItemsSource = LogisticsBLL.CreateInstance().LogisticsDatas.Where(s => s.IsEnable == true);
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            //复制单元格的内容（包裹号  操作数量 操作员 物流单号）
            ClipboardUtility.SetText((sender as ImageButton)?.Tag?.ToString());
            MessageBoxHelper.ShowMessage("复制成功");
        }

        private void Copy_Clicknew(object sender, MouseButtonEventArgs e)
        {
            //复制单元格的内容（包裹号  操作数量 操作员 物流单号）
            ClipboardUtility.SetText((sender as TextBlock).Tag.ToString());
            MessageBoxHelper.ShowMessage("复制成功");
        }

        #endregion



        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // A held Enter key sends repeated Return presses; marking the repeats as handled lets
            // only the first press reach the control's children.
            if (e.Key == Key.Return && e.IsRepeat)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }
    }
}
