/*
 * Backs a WPF list of warehouse orders that are prepared for submission, with row buttons and a
 * context menu of bulk edits. Everything reads and writes a QuickOnlineSubmitViewModels set
 * through the ViewModels dependency property, whose change callback runs Init to bind the view and
 * fill the menus. Most bulk commands follow one pattern: CheckIsSelected guards them, an input or
 * confirm dialog collects a value, and the value is written to each selected WarehouseOrder,
 * usually only where CanSubmit is true. Submission is not done here; it is raised through
 * SubmitEvent with the orders to send. Channel refreshes and address decryption run through
 * ThreadProxy and finish in callbacks that clear the view model's waiting state.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using OnlineLogisticsService = JSON.GTA.Entity.Warehouse.OnlineLogisticsService;
using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views.Warehouse
{
    /// <summary>
    /// OldSubmitControl.xaml 的交互逻辑
    /// </summary>
    public partial class OldSubmitControl : UserControl
    {
        /// <summary>
        /// Address verifier, created afresh each time Init runs.
        /// </summary>
        VerifyAddress _verifyAddress = null;
        public OldSubmitControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Registered with OnPropertyChanged as its change callback, so each new view model
        /// assigned to ViewModels runs Init and rebinds the control.
        /// </summary>
        public static readonly DependencyProperty ViewModelsProperty = DependencyProperty.Register("ViewModels", typeof(QuickOnlineSubmitViewModels), typeof(OldSubmitControl), new PropertyMetadata(null, OnPropertyChanged));
        public QuickOnlineSubmitViewModels ViewModels
        {
            get { return (QuickOnlineSubmitViewModels)GetValue(ViewModelsProperty); }
            set { SetValue(ViewModelsProperty, value); }
        }
        /// <summary>
        /// Path of the text file that lists the online logistics service ids to show;
        /// HiddenLogistics_Click reads it and writes it back.
        /// </summary>
        private string _fileName = Path.Combine(Path.Combine(JSON.GTA.Entity.OnlineShop.GetPlatformPath(JSON.GTA.API.Contract.ShopType.Ali), "Setting", "OnlineLogisticsService.txt"));
        /// <summary>
        /// Path of the text file that lists the domestic logistics names to show;
        /// HiddenDomesticLogistics_Click reads it and writes it back.
        /// </summary>
        private string _fileDomesticLogisticsName = Path.Combine(Path.Combine(JSON.GTA.Entity.OnlineShop.GetPlatformPath(JSON.GTA.API.Contract.ShopType.Ali), "Setting", "OnlineDomesticLogistics.txt"));
        /// <summary>
        /// Static dependency-property callback; it forwards the new value to the owning instance's
        /// Init.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OldSubmitControl).Init(e.NewValue);
        }
        /// <summary>
        /// Binds the new view model as DataContext and copies its saved flags and settings into the
        /// menu checkboxes. The ViewModels getter already returns the new value here, because the
        /// change callback runs after it is stored.
        /// </summary>
        private void Init(object newVale)
        {
            this.DataContext = newVale;
            _verifyAddress = new VerifyAddress();
            // Checkbox states are set here rather than bound, so later changes to them go through
            // the click handlers that persist them.
            isPrintSku.IsChecked = this.ViewModels.IsPrintSku;
            isValidationWeight.IsChecked = this.ViewModels.IsRemindWeight;
            //如果判别有自送的仓库,则选择
            _name.Items.Clear();
            // Menu items are added only when IsEmptyAndGreaterThanZero returns true for the list;
            // otherwise the submenu stays empty.
            if (this.ViewModels.WlbDomesticLogisticses.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in this.ViewModels.WlbDomesticLogisticses)
                {
                    _name.Items.Add(new CustomMenuItem { Header = item });
                }
            }
            // Both merge flags come from stored settings, and false is the fallback passed to
            // ToBoolean.
            isMergeSku.IsChecked = ConvertExt.ToBoolean(SettingBLL.CreateInstance().GetSetting(SettingKeys.MergeSku), false);
            isMergeChannel.IsChecked = ConvertExt.ToBoolean(SettingBLL.CreateInstance().GetSetting(SettingKeys.MergeChannel), false);
        }
        /// <summary>
        /// Counts the rows whose IsSelected is set, using WhereForThread on Datas; it is recomputed
        /// on every read.
        /// </summary>
        public int SelectItemsCount
        {
            get
            {
                return this.ViewModels.Datas.WhereForThread(s => s.IsSelected).Count();
            }
        }
        /// <summary>
        /// Guard for the selection-based commands: it returns true when at least one row is
        /// selected, and otherwise shows the no-selection message and returns false.
        /// </summary>
        private bool CheckIsSelected()
        {
            if (SelectItemsCount > 0)
                return true;
            MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
            return false;
        }
        /// <summary>
        /// Returns the currently selected rows as a fresh array on each read, so the bulk loops
        /// below iterate over a snapshot.
        /// </summary>
        public WarehouseOrder[] SelectedWarehouseOrder
        {
            get
            {
                return this.ViewModels.Datas.WhereForThread(s => s.IsSelected);
            }
        }
        /// <summary>
        /// The carrier-service submenu is refilled from the view model only when something is
        /// selected; with no selection the message appears and the previous items stay.
        /// </summary>
        private void listView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (CheckIsSelected())
            {
                this.warehouseCarrierServiceMenuItem.ItemsSource = this.GetLogisticsServiceListForThe();
            }
        }
        /// <summary>
        /// Copies the view model's online logistics services into an array for use as the submenu's
        /// ItemsSource.
        /// </summary>
        private OnlineLogisticsService[] GetLogisticsServiceListForThe()
        {
            return this.ViewModels.OnlineLogisticsServices.ToArray();
        }
        private void IsSelected_Click(object sender, RoutedEventArgs e)
        {
            SelectedChanged();
        }
        /// <summary>
        /// Writes the number of selected rows into the TheOption text; the row checkbox and
        /// select-all handlers call it after changing selection.
        /// </summary>
        public void SelectedChanged()
        {
            TheOption.Text = this.ViewModels.Datas.Where(o => o.IsSelected).Count().ToString();
        }
        /// <summary>
        /// Row buttons carry their WarehouseOrder in CommandParameter; callers assume the sender is
        /// a Button bound this way.
        /// </summary>
        private static WarehouseOrder GetCurrentItem(object sender)
        {
            return (sender as Button).CommandParameter as WarehouseOrder;
        }
        /// <summary>
        /// Puts a row back to NoSubmit and makes it submittable again, so a later submit includes
        /// it.
        /// </summary>
        private void ResumbitCurrent_Click(object sender, RoutedEventArgs e)
        {
            GetCurrentItem(sender).SubmitStatus = WarehouseSubmitStatus.NoSubmit;
            GetCurrentItem(sender).CanSubmit = true;
        }

        /// <summary>
        /// Reverses ResumbitCurrent_Click by restoring the HasSubmitedTrackingNoSFG status and
        /// blocking submission.
        /// </summary>
        private void CancelResumbitCurrent_Click(object sender, RoutedEventArgs e)
        {
            GetCurrentItem(sender).SubmitStatus = WarehouseSubmitStatus.HasSubmitedTrackingNoSFG;
            GetCurrentItem(sender).CanSubmit = false;
        }

        /// <summary>
        /// Subscribers receive the orders to submit as the sender argument, either a one-element
        /// array or a filtered sequence, with the original routed args.
        /// </summary>
        public event EventHandler<RoutedEventArgs> SubmitEvent;
        /// <summary>
        /// Raises SubmitEvent for only the row whose button was clicked.
        /// </summary>
        private void SubmitCurrent_Click(object sender, RoutedEventArgs e)
        {
            if (SubmitEvent != null)
                SubmitEvent?.Invoke(new[] { GetCurrentItem(sender) }, e);
        }

        /// <summary>
        /// After confirmation, the view model resets just this row.
        /// </summary>
        private void ResetCurrent_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定重置当前项？"))
            {
                this.ViewModels.Reseet(new[] { GetCurrentItem(sender) });
            }
        }
        /// <summary>
        /// After confirmation, the view model removes just this row.
        /// </summary>
        private void RemoveCurrent_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(lang.ConfirmRemoveCurrentItem))
            {
                this.ViewModels.Remove(new[] { GetCurrentItem(sender) });
            }
        }
        /// <summary>
        /// Copies the row's Message text to the clipboard.
        /// </summary>
        private void CopyErrorInfo_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText(GetCurrentItem(sender).Message);
        }
        /// <summary>
        /// 更新渠道
        /// </summary>
        private void RefreshChannel_Click(object sender, RoutedEventArgs e)
        {
            // The waiting flag and message are set before the background call; ProductSaveCallback
            // clears the flag when it finishes.
            this.ViewModels.IsWaiting = true;
            this.ViewModels.WaitMessage = "正在更新渠道...";
            var obj = GetCurrentItem(sender);
            // RefreshOnlineLogisticsService is given the row's shop, trade order id and the
            // ChildId of each declared product, and its result is handled by ProductSaveCallback.
            ThreadProxy.Execute(JSON.GTA.Ali.BLL.LogisticsBLL.EnsureInstance().RefreshOnlineLogisticsService, obj.CurrentShop, obj.TradeOrderId, obj.DeclareProducts.Select(o => o.ChildId).ToArray(), ProductSaveCallback);
        }
        /// <summary>
        /// Completion handler for the channel refresh. It clears the waiting flag first, then
        /// reports the error, success or failure. Success requires the result to be a boolean true,
        /// and then the view model reloads its logistics services. Any exception in this handling
        /// is caught and only shown as a message.
        /// </summary>
        private void ProductSaveCallback(ThreadProxyCallbackResult result)
        {
            try
            {
                this.ViewModels.IsWaiting = false;
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                else if ((bool)result.Result)
                {
                    //回调保存
                    this.ViewModels.RefreshLogisticsService();
                    MessageBoxHelper.ShowMessage("渠道更新成功!");
                }
                else
                    MessageBoxHelper.ShowMessage("渠道更新失败,请重试!");
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
        /// <summary>
        /// Runs each time the context menu opens, so menu contents match the selection at that
        /// moment.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The return-or-abandon submenu is enabled only when at least one selected row has
            // NoChinaPost set, which are the rows SetIsRefundp_Click changes.
            var hasNoChinaPost = SelectedWarehouseOrder.Count(s => s.NoChinaPost) > 0;
            isRefundp.IsEnabled = hasNoChinaPost;
            // The domestic logistics list is rebuilt the same way as in Init, so changes made
            // through HiddenDomesticLogistics_Click appear the next time the menu opens.
            _name.Items.Clear();
            //如果判别有自送的仓库,则选择
            if (this.ViewModels.WlbDomesticLogisticses.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in this.ViewModels.WlbDomesticLogisticses)
                {
                    _name.Items.Add(new CustomMenuItem { Header = item });
                }
            }
            // Passes the event on to CustomMenuItem's shared handler after the items are filled.
            CustomMenuItem.ContextMenu_Opened(sender, e);
        }
        /// <summary>
        /// 全部修改线上物流仓库
        /// </summary>
        private void MappingWaysForAll_Click(object sender, RoutedEventArgs e)
        {
            // Opens the modal warehouse logistics setter for every row in Datas.
            WarehouseLogisticsSetter setter = new WarehouseLogisticsSetter(this.ViewModels.Datas.ToArray());
            setter.ShowDialog();
        }
        /// <summary>
        /// 选中修改线上物流仓库
        /// </summary>
        private void MappingWaysForSelect_Click(object sender, RoutedEventArgs e)
        {
            // Same setter, limited to the selected rows.
            WarehouseLogisticsSetter setter = new WarehouseLogisticsSetter(this.SelectedWarehouseOrder);
            setter.ShowDialog();
        }
        /// <summary>
        /// 未匹配仓库渠道的修改
        /// </summary>
        private void MappingWaysForNotFilled_Click(object sender, RoutedEventArgs e)
        {
            // Same setter, limited to rows whose WarehouseCarrierService is null, empty or
            // whitespace.
            WarehouseLogisticsSetter setter = new WarehouseLogisticsSetter(this.ViewModels.Datas.Where(i => string.IsNullOrWhiteSpace(i.WarehouseCarrierService)).ToArray());
            setter.ShowDialog();
        }
        /// <summary>
        /// The clicked submenu item's Header is the OnlineLogisticsService chosen from the list
        /// filled in listView_ContextMenuOpening.
        /// </summary>
        private void SetWarehouseCarrierService_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                var code = (e.OriginalSource as MenuItem).Header as OnlineLogisticsService;
                foreach (var item in SelectedWarehouseOrder)
                {
                    // Both the id string and the service object are stored; the insurance checks
                    // later read LogisticsServiceName from SelectWarehouseService.
                    item.WarehouseCarrierService = code.LogisticsServiceId;
                    item.SelectWarehouseService = code;
                }
            }
        }

        /// <summary>
        /// The MenuItem Tag holds a boolean string. "True" maps to UndeliverableDecision.Return and
        /// anything else that parses maps to Abandoned.
        /// </summary>
        private void SetIsRefundp_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                var value = bool.Parse((e.OriginalSource as MenuItem).Tag.ToString()) ? UndeliverableDecision.Return : UndeliverableDecision.Abandoned;
                foreach (var item in SelectedWarehouseOrder)
                {
                    // Only NoChinaPost rows take the decision, which matches the rule that enables
                    // this submenu in ContextMenu_Opened.
                    if (item.NoChinaPost)
                    {
                        item.IsRefund = value;
                    }
                }
            }
        }
        private void SetIsPickup_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // The Tag is converted to a PickupType by ToEmun, with PickupType.No passed as the
                // second argument.
                var value = (e.OriginalSource as MenuItem).Tag.ToEmun(PickupType.No);
                foreach (var item in this.ViewModels.Datas)
                {
                    item.PickupType = value;
                }
            }
        }
        private void SetIsInsure_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // The Tag holds a boolean string for insuring or not insuring.
                var value = bool.Parse((e.OriginalSource as MenuItem).Tag.ToString());
                foreach (var item in this.ViewModels.Datas)
                {
                    // A row changes only when IsCanInsure is true and its Insurance is at least
                    // 45; other rows keep their IsInsure value.
                    if (item.IsCanInsure && item.Insurance >= 45)
                    {
                        item.IsInsure = value;
                    }
                }
            }
        }
        /// <summary>
        /// Asks for one domestic tracking number and gives it to each selected row that can still
        /// be submitted and has no pickup.
        /// </summary>
        private void SetDomesticTrackingNo_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                var value = string.Empty;
                // When the dialog is cancelled, nothing is changed.
                if (InputDialog.ShowInputDialog(lang.WarehouseOrderInputDomesticTrackingNo, ref value))
                {
                    foreach (var item in SelectedWarehouseOrder)
                    {
                        if (item.CanSubmit && !item.GetIsPickup())
                        {
                            item.DomesticTrackingNo = value;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets the domestic logistics company on selected rows that can still be submitted. The
        /// chosen entry's Id and Name decide how the company is filled in.
        /// </summary>
        private void SetWlbDomesticLogisticse_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                var logistics = (e.OriginalSource as MenuItem).Header as WlbDomesticLogistics;
                if (logistics != null)
                {
                    var nanme = string.Empty;
                    // Id -1 marks the special entries. The one named by the literal below fills in
                    // a fixed company and a "None" tracking number. Any other -1 entry asks for a
                    // company name by hand. If that prompt is cancelled, control falls through to
                    // the generic Code assignment below.
                    if (logistics.Id == -1)
                    {
                        if (logistics.Name == "自送")
                        {
                            foreach (var item in SelectedWarehouseOrder)
                            {
                                if (item.CanSubmit)
                                {
                                    item.DomesticLogisticsCompanyId = logistics.Id;
                                    item.DomesticLogisticsCompany = "自送";
                                    // A fixed tracking number is set because this entry has no
                                    // tracking number of its own.
                                    item.DomesticTrackingNo = "None";
                                }
                            }
                            return;
                        }

                        // The typed name is stored together with the -1 id, so the row records
                        // that the company was entered by hand.
                        if (InputDialog.ShowInputDialog(lang.WarehouseOrderInputDomesticLogisticsCompany, ref nanme))
                        {
                            foreach (var item in SelectedWarehouseOrder)
                            {
                                if (item.CanSubmit)
                                {
                                    item.DomesticLogisticsCompanyId = logistics.Id;
                                    item.DomesticLogisticsCompany = nanme;
                                }
                            }
                            return;
                        }
                    }

                    // Ordinary entries copy only the Code into DomesticLogisticsCompany and leave
                    // the company id unchanged.
                    foreach (var item in SelectedWarehouseOrder)
                    {
                        if (item.CanSubmit)
                        {
                            item.DomesticLogisticsCompany = logistics.Code;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the same typed remark on every selected row, including rows that cannot be
        /// submitted.
        /// </summary>
        private void SetRemark_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                var value = string.Empty;
                if (InputDialog.ShowInputDialog("请输入本地备注", ref value))
                {
                    foreach (var item in SelectedWarehouseOrder)
                    {
                        item.Remark = value;
                    }
                }
            }
        }
        /// <summary>
        /// Copies each selected row's LocalRemark from the matching order in ViewModels.Orders,
        /// matched on OrderID against TradeOrderId.
        /// </summary>
        private void SetRemarkForLocalRemark_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                foreach (var data in SelectedWarehouseOrder)
                {
                    // If Orders is null or has no matching order, the null-conditional chain makes
                    // Remark null.
                    data.Remark = this.ViewModels.Orders?.FirstOrDefault(o => o.OrderID == data.TradeOrderId)?.LocalRemark;
                }
            }
        }
        /// <summary>
        /// Sets the typed English category description on every declared product of each selected
        /// row that can still be submitted.
        /// </summary>
        private void SetCategoryEnDesc_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                var value = string.Empty;
                if (InputDialog.ShowInputDialog(lang.WarehouseOrderInputDeclareProductCategoryEnDesc, ref value))
                {
                    foreach (var item in SelectedWarehouseOrder)
                    {
                        if (item.CanSubmit)
                        {
                            foreach (var product in item.DeclareProducts)
                            {
                                product.CategoryEnDesc = value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as the English version, but for the Chinese category description.
        /// </summary>
        private void SetCategoryCnDesc_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                var value = string.Empty;
                if (InputDialog.ShowInputDialog(lang.WarehouseOrderInputDeclareProductCategoryCnDesc, ref value))
                {
                    foreach (var item in SelectedWarehouseOrder)
                    {
                        if (item.CanSubmit)
                        {
                            foreach (var product in item.DeclareProducts)
                            {
                                product.CategoryCnDesc = value;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets the battery flag on all declared products of submittable selected rows.
        /// </summary>
        private void SetContainsBattery_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // ConfirmYesNoCancel returns a nullable bool: yes or no sets the flag, and cancel
                // (null) leaves everything unchanged. The four handlers below follow the same
                // pattern, each for a different product flag.
                var r = MessageBoxHelper.ConfirmYesNoCancel(lang.WarehouseOrderIsContainsBattery);
                if (r.HasValue)
                {
                    foreach (var item in SelectedWarehouseOrder)
                    {
                        if (item.CanSubmit)
                        {
                            foreach (var product in item.DeclareProducts)
                            {
                                product.IsContainsBattery = r.Value;
                            }
                        }
                    }
                }
            }
        }
        private void SetOnlyBattery_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                var r = MessageBoxHelper.ConfirmYesNoCancel("是否包含纯电池？");
                if (r.HasValue)
                {
                    foreach (var item in SelectedWarehouseOrder)
                    {
                        if (item.CanSubmit)
                        {
                            foreach (var product in item.DeclareProducts)
                            {
                                product.IsOnlyBattery = r.Value;
                            }
                        }
                    }
                }
            }
        }
        private void SetAneroidMarkup_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                var r = MessageBoxHelper.ConfirmYesNoCancel("是否包含化妆品(非液体)？");
                if (r.HasValue)
                {
                    foreach (var item in SelectedWarehouseOrder)
                    {
                        if (item.CanSubmit)
                        {
                            foreach (var product in item.DeclareProducts)
                            {
                                product.IsAneroidMarkup = r.Value;
                            }
                        }
                    }
                }
            }
        }
        private void SetSpecialGoods_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                var r = MessageBoxHelper.ConfirmYesNoCancel("是否包含特货？");
                if (r.HasValue)
                {
                    foreach (var item in SelectedWarehouseOrder)
                    {
                        if (item.CanSubmit)
                        {
                            foreach (var product in item.DeclareProducts)
                            {
                                product.ContainsSpecialGoods = r.Value;
                            }
                        }
                    }
                }
            }
        }
        private void SetBreakable_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                var r = MessageBoxHelper.ConfirmYesNoCancel("是否包含易碎？");
                if (r.HasValue)
                {
                    foreach (var item in SelectedWarehouseOrder)
                    {
                        if (item.CanSubmit)
                        {
                            foreach (var product in item.DeclareProducts)
                            {
                                product.IsBreakable = r.Value;
                            }
                        }
                    }
                }
            }
        }

        private void SetProductNum_Click(object sender, RoutedEventArgs e)
        {
            // The adjust way comes from the menu item's CommandParameter. Its title is put into
            // the prompt, and the typed number is applied to each product's current value by
            // AdjustHelper.Calc.
            var adjustWay = AdjustHelper.GetAdjustWay((e.OriginalSource as MenuItem).CommandParameter);
            double value = 0;
            if (InputDialog.ShowInputDialog(string.Format(lang.InputAdjustProductNumTitle, AdjustHelper.GetAdjustWayTitle(adjustWay)), ref value))
            {
                foreach (var item in SelectedWarehouseOrder)
                {
                    foreach (var product in item.DeclareProducts)
                    {
                        if (item.CanSubmit)
                        {
                            // The count is passed in as a nullable double, and the Calc result is
                            // read with .Value and truncated to int by the cast.
                            product.ProductNum = (int)AdjustHelper.Calc((double?)product.ProductNum, adjustWay, value).Value;
                        }
                    }
                }
            }
        }
        private void SetProductDeclareAmount_Click(object sender, RoutedEventArgs e)
        {
            var adjustWay = AdjustHelper.GetAdjustWay((e.OriginalSource as MenuItem).CommandParameter);
            double value = 0;
            if (InputDialog.ShowInputDialog(string.Format(lang.InputAdjustDeclarePriceTitle, AdjustHelper.GetAdjustWayTitle(adjustWay)), ref value))
            {
                foreach (var item in SelectedWarehouseOrder)
                {
                    foreach (var product in item.DeclareProducts)
                    {
                        if (item.CanSubmit)
                        {
                            // When Calc returns null, the declared amount is set to 0.
                            product.ProductDeclareAmount = AdjustHelper.Calc(product.ProductDeclareAmount, adjustWay, value, 2) ?? 0;
                        }
                    }
                }
            }
        }
        private void SetProductWeight_Click(object sender, RoutedEventArgs e)
        {
            var adjustWay = AdjustHelper.GetAdjustWay((e.OriginalSource as MenuItem).CommandParameter);
            double value = 0;
            if (InputDialog.ShowInputDialog(string.Format(lang.InputAdjustDeclareWeightTitle, AdjustHelper.GetAdjustWayTitle(adjustWay)), ref value))
            {
                foreach (var item in SelectedWarehouseOrder)
                {
                    foreach (var product in item.DeclareProducts)
                    {
                        if (item.CanSubmit)
                        {
                            // As with the declared amount, a null result from Calc stores 0 as the
                            // weight.
                            product.ProductWeight = AdjustHelper.Calc(product.ProductWeight, adjustWay, value, 2) ?? 0;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets the typed customs code on every declared product of submittable selected rows.
        /// </summary>
        private void SetHsCode_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                var value = string.Empty;
                if (InputDialog.ShowInputDialog("请输入海关编码", ref value))
                {
                    foreach (var item in SelectedWarehouseOrder)
                    {
                        if (item.CanSubmit)
                        {
                            foreach (var product in item.DeclareProducts)
                            {
                                product.HsCode = value;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Flips the menu check state by hand, then saves it through the view model before changing
        /// any data.
        /// </summary>
        private void IsPrintSku_Click(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).IsChecked = !(sender as MenuItem).IsChecked;
            this.ViewModels.SavePrintSku((sender as MenuItem).IsChecked.ToString());
            // Appending happens only when the option is turned on and something is selected.
            // Turning it off leaves descriptions that were already changed as they are.
            if (CheckIsSelected() && (sender as MenuItem).IsChecked)
            {
                foreach (var item in SelectedWarehouseOrder)
                {
                    foreach (var pd in item.DeclareProducts)
                    {
                        // The bracketed StoreCode is appended only when the description does not
                        // already contain it, so running this again does not append it twice. For
                        // example, "Cup" with StoreCode "A1" becomes "Cup(A1)", and a second run
                        // leaves it unchanged.
                        if (!String.IsNullOrEmpty(pd.StoreCode) && !pd.CategoryEnDesc.Contains(pd.StoreCode))
                        {
                            if (!String.IsNullOrWhiteSpace(pd.StoreCode))
                            {
                                pd.CategoryEnDesc = pd.CategoryEnDesc + "(" + pd.StoreCode + ")";
                            }
                            else
                            {
                                pd.CategoryEnDesc = pd.CategoryEnDesc;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// After confirmation, a selected row whose Phone is empty or shorter than 5 characters
        /// takes its Mobile value.
        /// </summary>
        private void SwallowPhone_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() && MessageBoxHelper.Confirm("确定将选中项中电话少于5位的收件人用手机填充?"))
            {
                foreach (var item in SelectedWarehouseOrder)
                {
                    if (string.IsNullOrEmpty(item.Receiver.Phone) || item.Receiver.Phone.Length < 5)
                    {
                        item.Receiver.Phone = item.Receiver.Mobile;
                    }
                }
            }
        }
        /// <summary>
        /// The reverse of SwallowPhone_Click: a short or empty Mobile is replaced by Phone.
        /// </summary>
        private void SwallowMobile_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() && MessageBoxHelper.Confirm("确定将选中项中手机少于5位的收件人用电话填充?"))
            {
                foreach (var item in SelectedWarehouseOrder)
                {
                    if (string.IsNullOrEmpty(item.Receiver.Mobile) || item.Receiver.Mobile.Length < 5)
                    {
                        item.Receiver.Mobile = item.Receiver.Phone;
                    }
                }
            }
        }
        /// <summary>
        /// Rewrites each selected receiver's Phone into comma-separated groups. A row with neither
        /// number usable shows a message and is skipped, while the loop continues to the next row.
        /// </summary>
        private void SwallowExpresMobile_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() && MessageBoxHelper.Confirm("确定将选中项自动填充快递类电话格式?"))
            {
                foreach (var item in SelectedWarehouseOrder)
                {
                    // The row is rejected when both numbers are blank, or when both are shorter
                    // than 5 characters, with null counted as length 0.
                    if (string.IsNullOrWhiteSpace(item.Receiver.Mobile) && string.IsNullOrWhiteSpace(item.Receiver.Phone) || ((item.Receiver.Phone ?? string.Empty).Length < 5 && (item.Receiver.Mobile ?? string.Empty).Length < 5))
                    {
                        MessageBoxHelper.ShowMessage("手机和电话长度无效,补充完整后操作!");
                    }
                    else
                    {
                        // Mobile is the source when Phone is empty while Mobile is present, or
                        // when Phone has fewer than 8 characters once commas are removed.
                        if ((string.IsNullOrEmpty(item.Receiver.Phone) && !string.IsNullOrWhiteSpace(item.Receiver.Mobile)) || item.Receiver.Phone.Replace(",", "").Length < 8)
                        {
                            if (item.Receiver.Mobile.Length >= 8)
                            {
                                // With 8 or more characters the groups are 3, 4 and the rest. For
                                // example, "12345678901" becomes "123,45678901" and then
                                // "123,4567,8901".
                                item.Receiver.Phone = item.Receiver.Mobile.Insert(3, ",").Insert(8, ",");
                            }
                            else
                            {
                                // With fewer than 8 characters the groups are 2, 3 and the rest.
                                // For example, "1234567" becomes "12,34567" and then "12,34,567".
                                item.Receiver.Phone = item.Receiver.Mobile.Insert(2, ",").Insert(5, ",");
                            }
                        }
                        else
                        {
                            if (item.Receiver.Phone.Replace(",", "").Length >= 8)
                            {
                                // Existing commas are removed before regrouping, so a number
                                // already formatted comes out in the same form rather than gaining
                                // extra commas.
                                item.Receiver.Phone = item.Receiver.Phone.Replace(",", "").Insert(3, ",").Insert(8, ",");
                            }
                            else
                            {
                                item.Receiver.Phone = item.Receiver.Phone.Replace(",", "").Insert(2, ",").Insert(5, ",");
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Toggles the merge-SKU check state and saves it to settings; Init reads it back from the
        /// same key.
        /// </summary>
        private void IsMergeSku_Click(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).IsChecked = !(sender as MenuItem).IsChecked;
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.MergeSku, (sender as MenuItem).IsChecked.ToString());
        }
        /// <summary>
        /// Toggles weight validation, keeps it in the view model's IsRemindWeight and writes it to
        /// the view model's config.
        /// </summary>
        private void IsValidationWeight_Click(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).IsChecked = !(sender as MenuItem).IsChecked;
            this.ViewModels.IsRemindWeight = (sender as MenuItem).IsChecked;
            this.ViewModels.WriteConfig(this.ViewModels.IsRemindWeight);
        }
        /// <summary>
        /// Opens the modal warehouse address dialog for all rows, owned by this control's window.
        /// </summary>
        private void WarehouseAddress_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new QuickWarehouseAddress(this.ViewModels.Datas?.ToArray());
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();
        }
        /// <summary>
        /// Lets the user pick which online logistics services are shown. The saved id list
        /// preselects the dialog's shown set, and an empty or missing file means all services are
        /// shown.
        /// </summary>
        private void HiddenLogistics_Click(object sender, RoutedEventArgs e)
        {
            var data = JSON.GTA.BLL.BasicDataBLL.OnlineLogistics;
            var sources = AppUtility.ReadFileForTxt(_fileName);
            var result = sources != null && sources.Length > 0 ? data.Where(m => sources.Contains(m.LogisticsServiceId)).ToList() : data.ToList();
            // The full list and the currently shown subset are passed as separate collections. A
            // null result means the dialog was cancelled and the file is left as it is.
            var datas = ShowHideConfig.ShowDialog("显示或隐藏线上物流仓库", new System.Collections.ObjectModel.ObservableCollection<OnlineLogisticsService>(data), new System.Collections.ObjectModel.ObservableCollection<OnlineLogisticsService>(result), Window.GetWindow(this), true);
            if (datas != null)
            {
                AppUtility.SaveFileForTxt(_fileName, datas.Select(m => m.LogisticsServiceId).ToArray());
            }
            // The view model reapplies the show list even after a cancel.
            this.ViewModels.SetShowOnlineLogisticsServices();
        }
        private void SetHiddenLogistics()
        {
            var array = JSON.GTA.BLL.BasicDataBLL.OnlineLogistics;
            WarehouseOrderFilterDialog dialog = new WarehouseOrderFilterDialog(array, true, this.ViewModels.IsTheOldCersion, this.ViewModels.LogisticsServiceOld?.ToList());
            var r = dialog.ShowDialog();
            if (r == true)
            {
                List<OnlineLogisticsService> services = dialog.SelectedItems.ToList();
                if (services.Count() > 0)
                {
                    SaveHiddenLogisticsService(services, array, services?.Select(t => t.LogisticsServiceId)?.ToList(), dialog.Relust);
                }
            }
        }
        private void SaveHiddenLogisticsService(List<OnlineLogisticsService> services, OnlineLogisticsService[] list, List<string> logisticsIds, bool isRelust)
        {
            if (services != null && services.Any())
            {
                foreach (var item in list)
                {
                    if (services.Contains(item))
                    {
                        services.Remove(item);
                    }
                    else
                    {
                        services.Add(item);
                    }
                }

                this.ViewModels.SaveWarehouseHidden(services.Select(s => s.LogisticsServiceId).ToList(), logisticsIds, isRelust);
            }
        }
        private void ResetEditor_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() && MessageBoxHelper.Confirm(string.Format(Confirms.EditorSelectFormat, this.SelectItemsCount)))
            {
                foreach (var item in SelectedWarehouseOrder)
                {
                    item.SubmitStatus = WarehouseSubmitStatus.NoSubmit;
                    item.CanSubmit = true;
                }
            }
        }
        private void RemoveSelect_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() && MessageBoxHelper.Confirm(string.Format(Confirms.RemoveSelectFormat, this.SelectItemsCount)))
            {
                this.ViewModels.Remove(SelectedWarehouseOrder);
            }
        }
        /// <summary>
        /// A held-down Return key sends repeated key events; marking the repeats handled stops them
        /// from reaching child controls, while the first press still goes through.
        /// </summary>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (e.IsRepeat)
                {
                    e.Handled = true;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        /// <summary>
        /// After confirmation, the view model removes the rows that are already submitted.
        /// </summary>
        private void RemoveSubmitted_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                this.ViewModels.RemoveForSubmited();
            }
        }
        /// <summary>
        /// Sends every row with CanSubmit true through SubmitEvent, whether or not it is selected.
        /// If Datas is null, the sequence passed is null.
        /// </summary>
        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            if (SubmitEvent != null)
                SubmitEvent?.Invoke(this.ViewModels.Datas?.Where(w => w.CanSubmit), e);
        }

        private void SetDefault_Click(object sender, RoutedEventArgs e)
        {
            // The view model's SetDefaultItem does the work; nothing in this control changes.
            this.ViewModels.SetDefaultItem();
        }
        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is copied to IsSelected on every row, and then the selection
            // count text is refreshed.
            if ((sender as CheckBox).IsChecked == true)
            {
                foreach (var item in this.ViewModels.Datas)
                {
                    item.IsSelected = true;
                }
            }
            else
            {
                foreach (var item in this.ViewModels.Datas)
                {
                    item.IsSelected = false;
                }
            }
            SelectedChanged();
            return;
        }

        private void Hint_Click(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl(new Uri("https://sell.aliexpress.com/zh/__pc/wqYgLBsHTf.htm"));
        }

        /// <summary>
        /// Toggles the merge-channel check state and saves it under MergeChannel, which Init reads
        /// back.
        /// </summary>
        private void IsMergeChannel_Click(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).IsChecked = !(sender as MenuItem).IsChecked;
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.MergeChannel, (sender as MenuItem).IsChecked.ToString());
        }

        /// <summary>
        /// Removes all whitespace, matched by the regex \s, from the Phone and Mobile of each
        /// selected receiver and skips values that are null or empty. For example, "123 456 7890"
        /// becomes "1234567890".
        /// </summary>
        private void EliminatePhone_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                foreach (var item in SelectedWarehouseOrder)
                {
                    if (!string.IsNullOrEmpty(item.Receiver.Phone))
                    {
                        item.Receiver.Phone = Regex.Replace(item.Receiver.Phone, @"\s", "");
                    }
                    if (!string.IsNullOrEmpty(item.Receiver.Mobile))
                    {
                        item.Receiver.Mobile = Regex.Replace(item.Receiver.Mobile, @"\s", "");
                    }
                }
            }
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Passes the event on to CustomMenuItem's shared close handler, the counterpart of
            // ContextMenu_Opened.
            CustomMenuItem.ContextMenu_Closed(sender, e);
        }
        /// <summary>
        /// 保险费修改的编辑按钮
        /// </summary>
        private void imgEditButton_Click(object sender, RoutedEventArgs e)
        {
            // Switches the row into edit mode. The button's Tag holds the insurance TextBox, which
            // gets the current amount, focus and full selection so that typing replaces it.
            GetCurrentItem(sender).IsEdit = true;
            var txt = (sender as Button).Tag as TextBox;
            txt.Text = GetCurrentItem(sender).Insurance.ToString();
            txt.Focus();
            txt.SelectAll();
        }
        /// <summary>
        /// 保险费修改的保存按钮
        /// </summary>
        private void imgSaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Here the sender is cast to ImageButton to reach the TextBox in its Tag, while
            // GetCurrentItem casts the same sender to Button.
            var txt = (sender as ImageButton).Tag as TextBox;
            double amount = 0;
            if (double.TryParse(txt.Text, out amount))
            {
                var pd = GetCurrentItem(sender);
                // The amount is checked against the row's chosen service name and the receiver's
                // country, with "USD" as the currency argument. An empty or whitespace message
                // means it passed; otherwise the message is shown and the row stays in edit mode.
                var msg = AliInsureConfiguration.IsInsureError(GetCurrentItem(sender).SelectWarehouseService.LogisticsServiceName, amount, pd.Receiver.Country, "USD");
                if (string.IsNullOrWhiteSpace(msg))
                {
                    pd.Insurance = amount;
                    pd.IsEdit = false;
                    // Runs after the new amount is stored, so the insure conversion works on the
                    // saved value.
                    pd.IsInsureConvert();
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage(msg);
                }
                return;
            }
            // Reached only when the text does not parse as a double.
            MessageBoxHelper.ShowMessage("请输入正确的价格！");
        }
        /// <summary>
        /// 保险费输入框的焦点丢失事件
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same check as the save button, but here the row comes from the TextBox's own Tag,
            // and on success the box is collapsed instead of IsEdit being cleared.
            var txt = sender as TextBox;
            double amount = 0;
            if (double.TryParse(txt.Text, out amount))
            {
                var pd = txt.Tag as WarehouseOrder;
                var msg = AliInsureConfiguration.IsInsureError(pd.SelectWarehouseService.LogisticsServiceName, amount, pd.Receiver.Country, "USD");
                if (string.IsNullOrWhiteSpace(msg))
                {
                    pd.Insurance = amount;
                    txt.Visibility = Visibility.Collapsed;
                    pd.IsInsureConvert();
                }
                else
                {
                    MessageBoxHelper.ShowMessage(msg);
                }
                return;
            }
            MessageBoxHelper.ShowMessage("请输入正确的价格！");
        }

        /// <summary>
        /// 隐藏或显示国内快递
        /// </summary>
        private void HiddenDomesticLogistics_Click(object sender, RoutedEventArgs e)
        {
            // Lets the user pick which domestic logistics entries are shown, matched by Name
            // instead of by id. A missing or empty file again means all entries are shown.
            var data = SMTOnlineServerDatas.EnsureInstance().WlbDomesticLogisticsDatas;
            var sources = AppUtility.ReadFileForTxt(_fileDomesticLogisticsName);
            var result = sources != null && sources.Length > 0 ? data.Where(m => sources.Contains(m.Name)).ToList() : data.ToList();
            var datas = ShowHideConfig.ShowDialog("显示或隐藏国内快递", new System.Collections.ObjectModel.ObservableCollection<WlbDomesticLogistics>(data), new System.Collections.ObjectModel.ObservableCollection<WlbDomesticLogistics>(result), Window.GetWindow(this));
            if (datas != null)
            {
                // Only when the dialog is not cancelled are the chosen names written to the file;
                // ContextMenu_Opened picks up the change the next time the menu opens.
                AppUtility.SaveFileForTxt(_fileDomesticLogisticsName, datas.Select(m => m.Name).ToArray());
            }
            this.ViewModels.SetShowOnlineDomesticLogistics();
        }
        //编辑收件人按钮
        private void EditorConsignee_Click(object sender, RoutedEventArgs e)
        {
            // Decryption runs only while the button still shows its initial caption, the row has
            // not been decrypted yet, and the receiver has an Oaid.
            var button = sender as Button;
            var data = GetCurrentItem(sender);
            if (button.Content.ToString() == "编辑收货人" && !data.IsEditorConsignee && !string.IsNullOrWhiteSpace(data.Receiver.Oaid))
            {
                this.ViewModels.IsWaiting = true;
                this.ViewModels.WaitMessage = "正在解密地址...";
                // GetOaidAdderess runs in the background with the shop, Oaid and trade order id,
                // and the lambda below handles the result.
                ThreadProxy.Execute(this.ViewModels.OrderBLL.GetOaidAdderess, data.CurrentShop, data.Receiver.Oaid, data.TradeOrderId, (ThreadProxyCallbackResult obj) =>
                {
                    // The wait state is cleared first, so an error does not leave the view model
                    // waiting.
                    this.ViewModels.IsWaiting = false;
                    this.ViewModels.WaitMessage = "";
                    if (obj.HasError)
                    {
                        MessageBoxHelper.ShowMessage("解密失败", obj.Error.Message, false);
                        return;
                    }
                    // Marked before the fields are filled, so further clicks skip decryption for
                    // this row.
                    data.IsEditorConsignee = true;
                    var result = obj.Result as AliOrderReceiveInfo;
                    data.Receiver.Name = result.ContactPerson;
                    // The detail address and the second address line are joined with a CRLF into
                    // one StreetAddress.
                    data.Receiver.StreetAddress = result.DetailAddress + "\r\n" + result.Address2;
                    // The mobile number is prefixed with the receiver's existing PhoneCountry and
                    // a space, then passed by ref with the phone number to getCallAndPhone, which
                    // may rewrite both before they are stored.
                    var phoneCountry = data.Receiver.PhoneCountry + " " + result.MobileNo?.Trim();
                    var phone = result.PhoneNumber;
                    QuickOnlineSubmitBLL.Current.getCallAndPhone(ref phone, ref phoneCountry);
                    data.Receiver.Mobile = phoneCountry;
                    data.Receiver.Phone = phone;
                    // Oaid is cleared once the decrypted fields are stored.
                    data.Receiver.Oaid = null;
                });
            }
        }
    }
}
