/*
 * Runs the order-management page's commands: changing an order's local processing state, adding
 * and removing marks, merging and splitting orders, printing through report templates, and
 * exporting to Excel templates. Most handlers check that orders are selected and not archived, set
 * the BLL's IsWaiting flag and WaitMessage, and hand the work to ThreadProxy.Execute together with
 * a callback. The callback clears IsWaiting and shows any error. Mark workers return an object
 * array whose second element is the processed orders, and UpdateMarksCallback uses it to restore
 * the list view's selection. The IsAdd property is shared between the OnMark worker lambda and
 * UpdateMarksCallback, which reads it to decide whether to show the exception-mark tip.
 */
namespace JSON.GTA.Ali.Views {
    using lang = JSON.GTA.Ali.lang;
    using AppContext = JSON.GTA.AppContext;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using System.Linq.Expressions;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Ali.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Utilities;
    using JSON.GTA.API.Contract;
    using JSON.GTA.Ali.Print;
    using JSON.GTA.BLL;
    using JSON.GTA.Entity;
    using JSON.GTA.API;
    using JSON.GTA.Ali.API;
    using Microsoft.Win32;
    using JSON.GTA.CaptureData;
    public partial class MSOrderManage : Page {

        /// <summary>
        /// Reads the target state from the command source's CommandParameter as an
        /// AliOrderLocalState name. A parameter that does not parse throws ArgumentException
        /// instead of being ignored. Picking the state the selected category already has only shows
        /// a message.
        /// </summary>
        private void SetLocalState_Click(object sender, System.Windows.RoutedEventArgs e) {
            if ((this.CheckIsSelectOrders() && this.CheckOrderIsNotArchive())) {
                JSON.GTA.Ali.Entity.AliOrderLocalState state;
                // Enum.TryParse matches member names case-sensitively and also accepts numeric
                // text, so a parameter like "2" parses to the member with that value.
                if (System.Enum.TryParse(((System.Windows.Input.ICommandSource)(e.OriginalSource)).CommandParameter as string, out state)) {
                    string displayName;
                    displayName = JSON.GTA.DisplayHelper.GetDisplayName(state);
                    // The comparison is against the selected category's LocalState, not against
                    // each order's own state.
                    if ((state != this._msOrderBLL.SelectedCategory.LocalState)) {
                        // Each listed state records its own usage entry. A state with no case
                        // records nothing, but the change still goes ahead.
                        switch (state) {
                            case JSON.GTA.Ali.Entity.AliOrderLocalState.WaitSend:
                                FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderToBeProcessed));
                                break;
                            case JSON.GTA.Ali.Entity.AliOrderLocalState.Picking:
                                FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderInPrepare));
                                break;
                            case JSON.GTA.Ali.Entity.AliOrderLocalState.PackDelivery:
                                FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderInPackage));
                                break;
                            case JSON.GTA.Ali.Entity.AliOrderLocalState.Finish:
                                FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderTreated));
                                break;
                            case JSON.GTA.Ali.Entity.AliOrderLocalState.WaitingToCancel:
                                FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderToCancel));
                                break;
                        }
                        JSON.GTA.Ali.Entity.AliOrder[] orders;
                        // This array is used only for the count in the confirmation text. The
                        // worker gets a separate read of NotArchiveOrder, passed as its first
                        // argument.
                        orders = this.NotArchiveOrder;
                        // For example, with 3 non-archived selected orders, the format receives 3
                        // and the state's display name.
                        if (JSON.GTA.ControlLibrary.MessageBoxHelper.Confirm(string.Format(lang.ConfirmChangeOrderLocalStateFromat, orders.Length, displayName))) {
                            this._msOrderBLL.IsWaiting = true;
                            // Execute passes the arguments after the lambda in order:
                            // NotArchiveOrder, true, state. After setting the state, the worker
                            // calls RemoveAllMark with isException true and returns [result,
                            // orders]. Tag is null, so UpdateMarksCallback never shows the
                            // exception tip here.
                            JSON.GTA.Utilities.ThreadProxy.Execute(
                                    ((JSON.GTA.Ali.Entity.AliOrder[] _items, bool _isException, JSON.GTA.Ali.Entity.AliOrderLocalState _localState) => {
                                        this._msOrderBLL.SetLocalState(_items, _localState);
                                        return new object[] {
                                                this._msOrderBLL.RemoveAllMark(_items, _isException),
                                                _items};
                                    }), 
                                    this.NotArchiveOrder, 
                                    true, 
                                    state, 
                                    this.UpdateMarksCallback, 
                                    null);
                        }
                    }
                    else {
                        // The message names the state that was already current.
                        JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(string.Format(lang.OrderLocalStatusNotNeedChange, displayName));
                    }
                }
                else {
                    // Raised only when the selection checks pass and the parameter is missing or
                    // not a state name.
                    throw new System.ArgumentException("CommandParameter");
                }
            }
        }

        /// <summary>
        /// Passes isException true and MarkType.OrderException. UpdateMarksCallback needs that
        /// MarkType before it will show the tip.
        /// </summary>
        private void MarkOrderForException_Click(object sender, System.Windows.RoutedEventArgs e) {
            FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderMarkAbnormalOrder));
            this.OnMark(e.OriginalSource, true, JSON.GTA.API.Contract.MarkType.OrderException);
        }
        
        /// <summary>
        /// Passes isException false and MarkType.OrderNormal, so no tip follows a normal-mark
        /// change.
        /// </summary>
        private void MarkOrderForNormal_Click(object sender, System.Windows.RoutedEventArgs e) {
            FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderClearNormalOrder));
            this.OnMark(e.OriginalSource, false, JSON.GTA.API.Contract.MarkType.OrderNormal);
        }
        /// <summary>
        /// Written by the OnMark worker and read by UpdateMarksCallback. It is reset to false at
        /// the start of each OnMark call, so an earlier add cannot trigger the tip.
        /// </summary>
        public bool IsAdd { get; set; }
        /// <summary>
        /// The clicked element's Tag supplies the MarkItem. An Edit item opens the mark editor for
        /// markType and leaves the orders unchanged. Any other item runs in the background: Mark
        /// adds its parent's MemberMark, Cancel removes it, and CancelAll passes isException to
        /// RemoveAllMark.
        /// </summary>
        private void OnMark(object originalSource, bool isException, JSON.GTA.API.Contract.MarkType markType) {
            JSON.GTA.API.Contract.MarkItem mark;
            mark = ((System.Windows.FrameworkElement)(originalSource)).Tag as JSON.GTA.API.Contract.MarkItem;
            IsAdd = false;
            if ((mark.Type == JSON.GTA.API.Contract.MarkItemType.Edit)) {
                MarkView.ShowDialog(System.Windows.Window.GetWindow(this), markType);
            }
            else {
                if ((this.CheckIsSelectOrders() && this.CheckOrderIsNotArchive())) {
                    this._msOrderBLL.IsWaiting = true;
                    this._msOrderBLL.WaitMessage = lang.WaitingUpdateMarkMessage;
                    // The arguments after the lambda map to _items, _mark and _isException.
                    // markType goes last.
                    JSON.GTA.Utilities.ThreadProxy.Execute(
                            ((JSON.GTA.Ali.Entity.AliOrder[] _items, JSON.GTA.API.Contract.MarkItem _mark, bool _isException) => {
                                if ((_mark.Type == JSON.GTA.API.Contract.MarkItemType.Mark)) {
                                    // IsAdd is set before AddMark runs, so it is already true when
                                    // the callback reads it.
                                    IsAdd = true;
                                    return new object[] {
                                            this._msOrderBLL.AddMark(_items, new JSON.GTA.API.Contract.MemberMark[] {
                                                    _mark.Parent.Value}),
                                            _items};
                                }
                                if ((_mark.Type == JSON.GTA.API.Contract.MarkItemType.Cancel)) {
                                    return new object[] {
                                            this._msOrderBLL.RemoveMark(_items, _mark.Parent.Value),
                                            _items};
                                }
                                if ((_mark.Type == JSON.GTA.API.Contract.MarkItemType.CancelAll)) {
                                    return new object[] {
                                            this._msOrderBLL.RemoveAllMark(_items, _isException),
                                            _items};
                                }
                                // An unrecognised item type changes nothing, but it still returns
                                // the orders so the callback restores the selection.
                                return new object[] {
                                        false,
                                        _items};
                            }), 
                            this.NotArchiveOrder, 
                            mark, 
                            isException, 
                            this.UpdateMarksCallback, 
                            markType);
                }
            }
        }
        
        /// <summary>
        /// Runs ModifyMark with the given MemberMark on the non-archived selected orders. The
        /// result array has the same shape the other mark workers return. Tag is null, so no tip is
        /// shown.
        /// </summary>
        private void OnMark(JSON.GTA.API.Contract.MemberMark mark) {
            if ((this.CheckIsSelectOrders() && this.CheckOrderIsNotArchive())) {
                this._msOrderBLL.IsWaiting = true;
                this._msOrderBLL.WaitMessage = lang.WaitingUpdateMarkMessage;
                JSON.GTA.Utilities.ThreadProxy.Execute(((JSON.GTA.Ali.Entity.AliOrder[] _items, JSON.GTA.API.Contract.MemberMark _mark) => {
                            return new object[] {
                                    this._msOrderBLL.ModifyMark(_items, _mark),
                                    _items};
                        }), this.NotArchiveOrder, mark, this.UpdateMarksCallback, null);
            }
        }
        
        /// <summary>
        /// Expects result.Result to be an object array holding the processed orders at index 1. On
        /// error, only the message is shown and the selection is left as it is.
        /// </summary>
        private void UpdateMarksCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult result) {
            this._msOrderBLL.IsWaiting = false;
            if (result.HasError) {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else {
                // The tip dialog appears only after a successful add of an exception mark: Tag
                // carries the MarkType passed to ThreadProxy.Execute, and IsAdd is set by the
                // worker only for MarkItemType.Mark. A null Tag formats as an empty string and so
                // never matches.
                if ((result.Tag as JSON.GTA.API.Contract.MarkType?).ToString().Equals("OrderException") && IsAdd) {
                    // The two labels are passed both as the button array and as separate
                    // arguments, together with SettingKeys.MarkOrderExceptionTip.
                    var Title = "确定";
                    var Caption = "取消";
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowDialogWindow("提示", "标记成功，请到”异常订单“进行查看！", JSON.GTA.Entity.SettingKeys.MarkOrderExceptionTip, new string[] {
                                    Title, Caption}, 
                                    Title, Caption);
                }
                object[] items;
                items = ((object[])(result.Result));
                // Only index 1 is read. The BLL's boolean result at index 0 is not consulted here.
                this.listView.SelectedItems = (items[1] as JSON.GTA.Ali.Entity.AliOrder[]);
            }
        }

        /// <summary>
        /// Records the usage entry, then delegates to MergerAll, which handles the downloading
        /// check and the confirmation dialog.
        /// </summary>
        private void MergerForAll_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderMergerForAll));
            this.MergerAll();
        }
        
        private void SplitOrders_Click(object sender, RoutedEventArgs e)
        {
            // Here the sender is the array of orders to split out, not a control; the cast fails
            // for any other sender.
            var aliOrders = ((JSON.GTA.Ali.Entity.AliOrder[])(sender));
            FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderMergerForAll));
            // Splitting every child would empty the merged order, so the counts must differ. For
            // example, with 3 children, selecting 2 splits them and selecting 3 shows the refusal
            // message.
            if ((aliOrders.Count() != this._msOrderBLL.SelectedItem.ChildOrders.Count()))
            {
                this._msOrderBLL.IsWaiting = true;
                this._msOrderBLL.WaitMessage = "正在拆出选择的订单....";
                // SplitOrder receives the chosen orders and the merged parent. DefaultCallback
                // then refreshes the list.
                JSON.GTA.Utilities.ThreadProxy.Execute(this._msOrderBLL.SplitOrder, aliOrders,this._msOrderBLL.SelectedItem, this.DefaultCallback);
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("不能将所有的合并订单里的订单拆出.");
            }
        }


        /// <summary>
        /// Merges across all loaded orders and does nothing except show a message while a download
        /// is in progress.
        /// </summary>
        private void MergerAll()
        {
            if ((!this._msOrderBLL.IsDownloading))
            {
                // The worker enumerates this copy of the collection instead of the live Datas
                // collection. The order objects themselves are the same instances.
                var datas = new ObservableCollection<AliOrder>(_msOrderBLL.Datas.ToArray<JSON.GTA.Ali.Entity.AliOrder>());
                // Only orders in the Picking state decide whether the hint dialog is told that an
                // EU-destination order is involved. The null check covers WhereForThread returning
                // null.
                Ali.Entity.AliOrder[] waitingOrders = datas.WhereForThread((s) => s.LocalState == JSON.GTA.Ali.Entity.AliOrderLocalState.Picking);
                var mergerHint = new OrderMergerHint(waitingOrders != null && waitingOrders.Contains((s) => AppContext.EUCountryCode.Contains(s.CountryCode)));
                // Only a true result continues. IsAllMerge and SelectMergeType come from the
                // user's choices in the dialog.
                if (mergerHint.ShowDialog() == true)
                {
                    this._msOrderBLL.IsWaiting = true;
                    this._msOrderBLL.WaitMessage = Lang.AuotMergerOrderWaitMessage;
                    JSON.GTA.Utilities.ThreadProxy.Execute(this._msOrderBLL.MergerAll, datas, mergerHint.IsAllMerge, mergerHint.SelectMergeType, this.DefaultCallback);
                }
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(Lang.OrderDownloadingMessage);
            }
        }

        /// <summary>
        /// Clears the wait state and refreshes the collection before looking at the error. The list
        /// is therefore reloaded whether the work succeeded or failed.
        /// </summary>
        private void DefaultCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult obj) {
            this._msOrderBLL.IsWaiting = false;
            this._msOrderBLL.WaitMessage = string.Empty;
            this.RefreshCollection();
            if (obj.HasError) {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        /// <summary>
        /// Merges only the selected non-archived orders. The EU check for the hint dialog looks at
        /// those orders alone.
        /// </summary>
        private void MergerOrder_Click(object sender, RoutedEventArgs e) {
            FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderMergerSelect));
            if (this._msOrderBLL.IsDownloading) {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(JSON.GTA.Lang.OrderDownloadingMessage);
            }
            else {
                if ((this.CheckIsSelectOrders() && this.CheckOrderIsNotArchive())) {
                    var mergerHint = new OrderMergerHint(this.NotArchiveOrder.Contains((s) => AppContext.EUCountryCode.Contains(s.CountryCode)));
                    if (mergerHint.ShowDialog() == true) {
                        this._msOrderBLL.IsWaiting = true;
                        this._msOrderBLL.WaitMessage = JSON.GTA.Lang.MergerSelectedOrdersWaitMessage;
                        JSON.GTA.Utilities.ThreadProxy.Execute(this._msOrderBLL.MergerSelect, this.NotArchiveOrder, mergerHint.IsAllMerge, mergerHint.SelectMergeType, this.DefaultCallback);
                    }
                }
            }
        }
        
        /// <summary>
        /// Runs only when every selected non-archived order has MergeFlag set. For example, two
        /// merged orders plus one plain order shows the message and splits nothing.
        /// </summary>
        private void SplitOrder_Click(object sender, System.Windows.RoutedEventArgs e) {
            FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderSplitSelect));
            if (this._msOrderBLL.IsDownloading) {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(JSON.GTA.Lang.OrderDownloadingMessage);
            }
            else {
                if ((this.CheckIsSelectOrders() && this.CheckOrderIsNotArchive())) {
                    JSON.GTA.Ali.Entity.AliOrder[] orders;
                    orders = this.NotArchiveOrder;
                    if ((orders.FirstOrDefault((item) => !item.MergeFlag) == null)) {
                        if (JSON.GTA.ControlLibrary.MessageBoxHelper.Confirm(JSON.GTA.ControlLibrary.Confirms.SplitSelectOrder)) {
                            this._msOrderBLL.IsWaiting = true;
                            this._msOrderBLL.WaitMessage = JSON.GTA.Lang.SplitSelectedOrdersWaitMessage;
                            JSON.GTA.Utilities.ThreadProxy.Execute(this._msOrderBLL.SplitSelect, orders, this.DefaultCallback);
                        }
                    }
                    else {
                        JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(lang.SplitOrderOnlyAccordingToMergeOrderMessage);
                    }
                }
            }
        }

        /// <summary>
        /// A null template does nothing. An IsEmpty template is a menu entry rather than a real
        /// layout, and it opens a template dialog. Any other template prints the selected orders.
        /// </summary>
        private void PrintOrder(ReportTemplate template)
        {
            if (template != null)
            {
                if (template.IsEmpty)
                {
                    // Both the literal report name and Location "more" must match before the
                    // online template view opens.
                    if (template.ReportName == "更多模版下载" && template.Location == "more")
                    {
                        // Both views hook PrintPreview, so previews render with orders from this
                        // page.
                        PrintTemplateOnlineView printTemplate = new PrintTemplateOnlineView(ShopType.Ali);
                        printTemplate.PrintPreview += this.PrintTemplates_PrintPreview;
                        printTemplate.ShowDialog();
                    }
                    else
                    {
                        var printTemplate = new PrintTemplateView(ShopType.Ali, PrintNavigatorModule.Orders)
                        {
                            Owner = Window.GetWindow(this)
                        };
                        printTemplate.PrintPreview += this.PrintTemplates_PrintPreview;
                        printTemplate.ShowDialog();
                    }
                }
                else
                {
                    if (this.CheckIsSelectOrders())
                    {
                        // IsPrint can return null, and that stops printing before any wait state
                        // is set.
                        var orders = this.IsPrint(this.GetSelectedItems());
                        if (orders == null) return;
                        this._msOrderBLL.IsWaiting = true;
                        this._msOrderBLL.WaitMessage = lang.WaitLoadPrintDatasMessage;
                        // When IsEmptyAndGreaterThanZero is false for the filtered orders, a
                        // message is shown and nothing is printed.
                        if (!orders.IsEmptyAndGreaterThanZero())
                        {
                            JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                            return;
                        }
                        // Every order is printed with the shop of the first order.
                        var shop = orders.FirstOrDefault().CurrentShop;
                        // SetMessage reports progress while printing, and PrintCallback runs when
                        // printing finishes.
                        PrintHelper.Execute(orders, template, shop, Window.GetWindow(this), this._msOrderBLL.SetMessage, this.PrintCallback);
                    }
                }
            }
        }
        
        private void PrintOrder_Click(object sender, System.Windows.RoutedEventArgs e) {
            FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderPrintOrders));
            // A source whose CommandParameter is not a ReportTemplate yields null, and PrintOrder
            // then does nothing.
            var reportTemplate = ((System.Windows.Input.ICommandSource)(sender)).CommandParameter as ReportTemplate;
            this.PrintOrder(reportTemplate);
        
        }

        /// <summary>
        /// The preview uses at most the first 10 loaded orders, whether or not they are selected.
        /// With no orders, the handler tries to hide the progress bar on a PrintTemplateView. If
        /// the sender is some other view, the cast yields null, the call throws, and the catch runs
        /// e.Callback instead.
        /// </summary>
        private void PrintTemplates_PrintPreview(object sender, PrintPreviewEventArgs e)
        {
            if (this._msOrderBLL.Datas.Count > 0)
            {
                PreviewHelper.Execute(e.TemplateName, e.TemplateUri, this._msOrderBLL.Datas.Take(10).ToList(), e.Callback);
            }
            else
            {
                try
                {
                    (sender as PrintTemplateView).SetIsShowProgressBar(false);
                }
                catch (Exception ee)
                {
                    e.Callback();
                }
                // This message is shown in both of the no-order cases.
                MessageBoxHelper.ShowMessage("没有订单可预览");
            }
        }

        /// <summary>
        /// Clears IsWaiting. If the current shop's AutoPrintMarkForm setting is on, it offers to
        /// mark the orders that are selected when the callback runs. The setting must be an
        /// AliShopSetting, or the cast throws.
        /// </summary>
        private void PrintCallback() {
            this._msOrderBLL.IsWaiting = false;
            if (((JSON.GTA.Ali.Entity.AliShopSetting)(AppContext.CurrentShop.Setting)).AutoPrintMarkForm) {
                this.SeslectMarksForPrinted(this.GetSelectedItems());
            }
        }

        /// <summary>
        /// An empty array does nothing. The SelectMarks dialog receives the current shop and any
        /// print-failure details, which default to null. The marks the user picks are added in the
        /// background, and UpdateMarksCallback reselects the orders; its Tag is null, so no tip is
        /// shown.
        /// </summary>
        private void SeslectMarksForPrinted(Ali.Entity.AliOrder[] orders, List<PrintFailedOrderDetail> printFaileds = null) {
            if ((orders.Length > 0)) {
                var selectMark = new SelectMarks(AppContext.CurrentShop, true, true, printFaileds);
                selectMark.Owner = Window.GetWindow(this);
                if (selectMark.ShowDialog() == true) {
                    this._msOrderBLL.IsWaiting = true;
                    this._msOrderBLL.WaitMessage = lang.WaitingUpdateMarkMessage;
                    JSON.GTA.Utilities.ThreadProxy.Execute(
                            ((JSON.GTA.Ali.Entity.AliOrder[] items, JSON.GTA.API.Contract.MemberMark[] marks) => {
                                return new object[] {
                                        this._msOrderBLL.AddMark(items, marks),
                                        items};
                            }), orders, selectMark.GetSelectedMarks(), this.UpdateMarksCallback, null);
                }
            }
        }

        /// <summary>
        /// A blank TemplateFile opens the .xls template manager for the shop's MSExcelTemplates
        /// folder, then reloads the templates through InitMs. Otherwise the selected orders are
        /// exported. A ".custom" file beside the template chooses ExportExcel; without one, the
        /// user picks columns first and ExportDatas is used.
        /// </summary>
        private void ExportOrder(ExcelTemplateInfo execlTemplate)
        {
            if (string.IsNullOrWhiteSpace(execlTemplate.TemplateFile)) {
                var tempPath = System.IO.Path.Combine(AppContext.CurrentShop.PlatformPath, "MSExcelTemplates");
                new JSON.GTA.ControlLibrary.ExprotExcelTemplateView(ShopType.Ali, tempPath, "*.xls") { Owner = Window.GetWindow(this) }.ShowDialog();
                OrderExcelTemplateBLL.Current.InitMs();
            }
            else {
                if (this.CheckIsSelectOrders()) {
                    // For example, the template "C:\t\a.xls" is checked against "C:\t\a.custom".
                    if (System.IO.File.Exists(System.IO.Path.ChangeExtension(execlTemplate.TemplateFile, ".custom"))) {
                        try {
                            SaveFileDialog dialog = new SaveFileDialog();
                            dialog.CheckPathExists = true;
                            dialog.FileName = System.IO.Path.GetFileName(execlTemplate.TemplateFile);
                            dialog.DefaultExt = System.IO.Path.GetExtension(execlTemplate.TemplateFile);
                            // The save dialog's filter is built from the template's own extension,
                            // so the output keeps the template's file type.
                            dialog.Filter = string.Format("{0}|*.{0}", dialog.DefaultExt);
                            if (dialog.ShowDialog() == true) {
                                var selectItems = this.GetSelectedItems();
                                this._msOrderBLL.ExportExcel(execlTemplate.TemplateFile, selectItems, dialog.FileName);
                            }
                        }
                        catch (Exception ex) {
                            // Only this branch catches exceptions. Failures in the
                            // column-selection branch propagate to the caller.
                            JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(ex.Message);
                        }
                    }
                    else {
                        // The ".config" path beside the template, for example "a.config" for
                        // "a.xls", is handed to the column picker.
                        var configPath = System.IO.Path.ChangeExtension(execlTemplate.TemplateFile, ".config");
                        var dataSource = JSON.GTA.BLL.ExcelTemplate.GetTemplateColumns(execlTemplate);
                        JSON.GTA.ControlLibrary.SelectExportColumns select = new JSON.GTA.ControlLibrary.SelectExportColumns(dataSource.ExcelColumns, configPath);
                        select.Owner = Window.GetWindow(this);
                        if (select.ShowDialog() == true) {
                            // The chosen columns are stored on dataSource before export, so
                            // ExportDatas writes only those columns.
                            dataSource.SelectedColumns = select.SelectedColumns;
                            SaveFileDialog dialog = new SaveFileDialog();
                            dialog.CheckPathExists = true;
                            dialog.FileName = System.IO.Path.GetFileName(execlTemplate.TemplateFile);
                            dialog.DefaultExt = System.IO.Path.GetExtension(execlTemplate.TemplateFile);
                            dialog.Filter = string.Format("{0}|*.{0}", dialog.DefaultExt);
                            if (dialog.ShowDialog() == true) {
                                this._msOrderBLL.ExportDatas(dataSource, dialog.FileName, this.GetSelectedItems());
                            }
                        }
                    }
                }
            }
        }
          
        /// <summary>
        /// Dispatches on the button's Header text rather than on the template. The old-export
        /// header returns at once. Management, custom export and old import each have their own
        /// branch. Null or .xls templates go to ExportOrder, and any other header is taken as the
        /// name of an .xml template in MSExcelTemplates.
        /// </summary>
        private void ExportExcel2_Click(object sender, RoutedEventArgs e)
        {
            var execlTemplate = ((System.Windows.Input.ICommandSource)(sender)).CommandParameter as ExcelTemplateInfo;
            var header = ((ToolButton)sender).Header.ToString();
            if (header.Equals("导出(旧版)"))
            {
                return;
            }

            var dir = System.IO.Path.Combine(AppContext.CurrentShop.PlatformPath, "MSExcelTemplates");
            // This branch also needs a non-null TemplateFile. Without one, the header falls
            // through to the later checks.
            if (header == "模板管理" && execlTemplate.TemplateFile != null)
            {

                var exportSheet = new OrderExportBLL().GetSheets();
                JSON.GTA.ControlLibrary.ExprotExcelTemplateView view = new JSON.GTA.ControlLibrary.ExprotExcelTemplateView(ShopType.Ali, dir, "*.xml", exportSheet, true, true);
                view.Owner = Window.GetWindow(this);
                view.ShowDialog();
                // Exports only when orders are selected and the dialog was closed with
                // SaveAndExport. IsConfig is replaced with the single value from the view.
                // GetExcelTemplate runs afterwards in either case.
                if (this.CheckIsSelectOrders() && view.btSelect == "SaveAndExport")
                {
                    this.IsConfig = new List<string>();
                    this.IsConfig.Add(view.isCoale);
                    ExportTemplate(exportSheet, "", false);
                }
                GetExcelTemplate();
                return;
            }
            else if (header == "自定义导出")
            {
                var exportSheet = new OrderExportBLL().GetSheets();
                JSON.GTA.ControlLibrary.Excel.ExcelManage excelManage = new JSON.GTA.ControlLibrary.Excel.ExcelManage(ShopType.Ali, exportSheet, null, dir, false);
                excelManage.ShowDialog();
                // Here the template list is reloaded before exporting, whereas the management
                // branch reloads it afterwards.
                GetExcelTemplate();
                if (this.CheckIsSelectOrders() && excelManage.btSelect == "SaveAndExport")
                {
                    // For example, addName "A" gives "<dir>\A.xml", which is passed to SetTemplate
                    // with the sheets after the export.
                    var fileName = System.IO.Path.Combine(dir, excelManage.addName+ ".xml");
                    this.IsConfig = new List<string>();
                    this.IsConfig.Add(excelManage.isCoale);
                    ExportTemplate(exportSheet, excelManage.addName, true);
                    JSON.GTA.Excel.ExcelUtility.SetTemplate(exportSheet, fileName);
                }
                return;
            }
            else if (header == "导入订单【旧】店铺Excel模板")
            {
                this.ImportExcelOld();
                return;
            }

                // A null file, or any file containing ".xls" (".xlsx" included), takes the
                // ExportOrder path.
                if (execlTemplate.TemplateFile == null || execlTemplate.TemplateFile.Contains(".xls"))
            {
                ExportOrder(execlTemplate);
                return;
            }

             if (this.CheckIsSelectOrders())
            {
                var sheets = new OrderExportBLL().GetSheets();
                // For example, the header "Daily" gives "<dir>\Daily.xml". GetIsConfig and
                // SetTemplate are both called with that path before exporting.
                string newtmpPath = System.IO.Path.Combine(dir, header + ".xml");
                GetIsConfig(newtmpPath);
                JSON.GTA.Excel.ExcelUtility.SetTemplate(sheets, newtmpPath);
                // The third argument is true when any sheet's ExcelManageDatas satisfies
                // IsEmptyAndGreaterThanZero.
                ExportTemplate(sheets, header, sheets.FirstOrDefault(i => i.ExcelManageDatas.IsEmptyAndGreaterThanZero()) != null);
            }
        }
        
        /// <summary>
        /// Records usage, then passes the command's ExcelTemplateInfo straight to ExportOrder.
        /// </summary>
        private void ExportOrder_Click(object sender, System.Windows.RoutedEventArgs e) {
            FunctionRecord.Current.Record((JSON.GTA.Entity.GtaFunctions.OrderExportExcel));
            var execlTemplate = ((System.Windows.Input.ICommandSource)(sender)).CommandParameter as ExcelTemplateInfo;
            this.ExportOrder(execlTemplate);
        }
    }
}
