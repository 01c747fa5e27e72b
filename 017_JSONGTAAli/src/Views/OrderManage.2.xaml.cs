/*
 * Code-behind for the order management page that turns toolbar and menu actions into view model
 * calls: third-party logistics operations, enabling tools by category, searching and filtering the
 * order list, printing, Excel export and submitting shipment notices. Most actions first call
 * CheckIsSelectOrders and then read the selected orders from listView. Long work goes through
 * ThreadProxy.Execute with _viewModel.IsWaiting set beforehand and cleared in a callback. Label
 * download and printing can end in SeslectMarksForPrinted, which asks for marks and adds them in
 * the background. XML-template exports share the IsConfig list, which each caller fills before
 * ExportTemplate reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using System.Data;
using System.ComponentModel;

using NPOI.SS.UserModel;
using NPOI.HSSF.Util;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using JSON.GTA.DAL;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ComponentModel;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Excel;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Ali.Print;
using JSON.GTA.Logistics;
using System.Xml;
using JSON.GTA.LogisticsFactory;
using System.Windows.Documents;
using HtmlAgilityPack;
using JSON.GTA.API.Contract;
using JSON.GTA.Controls;
using JSON.DataTableConverter;
using JSON.Libraries.ExcelTemplate;
using Formats = JSON.GTA.Ali.BLL.Formats;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderManage : Page
    {
        /// <summary>
        /// Handles one logistics config item by its Event, but only when item.Value names a
        /// LogisticsCompany. It first tries a plain enum parse, then a "Name-Suffix" form whose
        /// suffix becomes cdekJoin. Because of the short-circuit, cdekJoin stays empty whenever the
        /// plain parse succeeds.
        /// </summary>
        private void ThirdPartyLogistics(LogisticsConfigItem item)
        {
            if (item == null) return;
            LogisticsCompany lc;
            string cdekJoin = "";
            if (CompanyTryParse(item.Value, out lc) || CompanyTryParseCDEKSystem(item.Value, out lc, out cdekJoin))
            {
                switch (item.Event)
                {
                    case LogisticsOperateEvents.CreateOrders:

                        // Order creation needs a selection and no archived orders among it. It
                        // sends NotArchiveOrder, not the raw selection, together with cdekJoin to
                        // the background call.
                        if (this.CheckIsSelectOrders() && CheckOrderIsNotArchive())
                        {
                            ThreadProxy.Execute<LogisticsCompany, AliOrder[], string>(_viewModel.CreateOrdersForLogistics, lc, this.NotArchiveOrder, cdekJoin, DefaultCallback);
                        }
                        break;
                    case LogisticsOperateEvents.GetLogisticsInfo:

                        if (this.CheckIsSelectOrders())
                        {
                            ThreadProxy.Execute<LogisticsCompany, AliOrder[]>(_viewModel.GetLogisticsInfo, lc, GetSelectedItems(), DefaultCallback);
                        }
                        break;

                    case LogisticsOperateEvents.GetPrintLabels:
                        if (CheckIsSelectOrders())
                        {
                            AliOrder[] items = GetSelectedItems();
                            // The array is passed by ref, so the view model may replace it, and
                            // marks are offered for whatever it hands back. A true result offers
                            // marks, null means no order was usable for this company, and false
                            // does nothing.
                            bool? printResult = _viewModel.GetPrintLabelsForLogistics(lc, ref items);
                            if (printResult == true)
                            {
                                SeslectMarksForPrinted(items);
                            }
                            else if (printResult == null)
                            {
                                MessageBoxHelper.ShowMessage(string.Format(Formats.NotUsableOrderForPrintLabels, DisplayHelper.GetDisplayName(lc)));
                            }
                        }
                        break;
                    case LogisticsOperateEvents.DownloadLabels:
                        // Downloading needs a selection and a label type other than None;
                        // otherwise the case does nothing.
                        if (CheckIsSelectOrders() && item.Parameter != LabelType.None)
                        {
                            var items = GetSelectedItems();
                            List<LogisticsPacket> packs = new List<LogisticsPacket>();
                            List<AliOrder> availOrders = new List<AliOrder>();
                            // Only packets whose ThirdpartyLogistics text equals the company's
                            // display name are collected. Product fields are null-propagated, so a
                            // packet line without a Product still yields a PickingList with null
                            // details. An order with several matching packets is added to
                            // availOrders once.
                            foreach (var o in items)
                            {
                                foreach (var p in o.OrderPacketInfoList)
                                {
                                    if (p.ThirdpartyLogistics == DisplayHelper.GetDisplayName(lc))
                                    {
                                        packs.Add(new LogisticsPacket(p.PackageCode, p.ShipOrder.OrderID + "", p.TrackingNumber, p.PostAccountId, o.CurrentShop.Nickname,
                                            p.PacketOrderProductList.Select(s => new PickingList(s.StoreCode, s.ProductID.ToString(), s.Product?.ProductAbsoluteImagePath, s.Product?.CHDeclareName, s.Product?.ENDeclareName, s.Product?.ProductUnitPrice,
                                            s.Product?.DeclaredWeight, s.Product?.SkuDisplayText, s.Product?.ProductName, s.Quantity, s.Product?.ShowProductUnit, s.Product?.LotNum, s.Product?.Remark)).ToArray())
                                            { });
                                        if (!availOrders.Contains(o))
                                            availOrders.Add(o);
                                    }
                                }
                            }

                            // When no packet matches, a message is shown and no background work
                            // starts.
                            if (packs.Any())
                            {
                                _viewModel.IsWaiting = true;
                                _viewModel.WaitMessage = string.Format("正在生成{0}标签", DisplayHelper.GetDisplayName(lc));
                                var logistis = LogisticsFactory.Factory.CreateLogistics5(lc);
                                // availOrders travels as the call's tag so GetLablesCallBack can
                                // read it back and offer marks for exactly the orders that
                                // contributed packets.
                                ThreadProxy.Execute<ILogistics5, LabelType, LogisticsPacket[], ShopType, bool>(Factory.GetLables, logistis, item.Parameter, packs.ToArray(), ShopType.Ali, GetLablesCallBack, availOrders);
                            }
                            else
                                MessageBoxHelper.ShowMessage(string.Format(Formats.NotUsableOrderForPrintLabels, DisplayHelper.GetDisplayName(lc)));
                        }
                        break;

                    default:
                        // Any other event creates a logistics object with an empty second argument
                        // and disposes it at the end of the block. Only objects that also
                        // implement ILogistics3 run the event; for the rest nothing happens.
                        using (ILogistics2 logistics = LogisticsFactory.Factory.CreateLogistics2(lc, ""))
                        {
                            if (logistics is ILogistics3)
                            {
                                ((ILogistics3)logistics).ExecOtherOperate(item.Event);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Completion of the label download. It always clears the wait state first, shows the error
        /// message on failure, and offers marks for the tagged orders only when the result is a
        /// boxed true.
        /// </summary>
        private void GetLablesCallBack(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                if (result.Result is bool && (result.Result as bool?) == true)
                {
                    var availOrders = result.Tag as List<AliOrder>;
                    SeslectMarksForPrinted(availOrders?.ToArray());
                }
            }
        }

        private void ThirdPartyLogisticsConfig_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(GtaFunctions.订单第三方物流显示隐藏);
            // The dialog works on copies of the all-items and displayed-items lists. A null result
            // means it was cancelled, and the displayed set is left unchanged.
            var selectedItem = ShowHideConfig.ShowDialog<LogisticsConfigItem>("显示或隐藏第三方物流", new ObservableCollection<LogisticsConfigItem>(LogisticsConfig.Current.AllItems), new ObservableCollection<LogisticsConfigItem>(LogisticsConfig.Current.DisplayItems), Window.GetWindow(this));
            if (selectedItem != null)
            {
                LogisticsConfig.Current.SetDisplayItems(selectedItem.ToArray());
            }
        }


        private bool CompanyTryParse(string value, out LogisticsCompany company)
        {
            return Enum.TryParse(value, out company);
        }

        /// <summary>
        /// Splits on '-' and drops empty pieces. cdekJoin is set only when exactly two pieces
        /// remain, but the company is parsed from the first piece either way. Example: "A-B" gives
        /// pieces ["A","B"], cdekJoin "B" and parses "A"; "A" alone gives an empty cdekJoin and
        /// parses "A".
        /// </summary>
        private bool CompanyTryParseCDEKSystem(string value, out LogisticsCompany company, out string cdekJoin)
        {
            string[] tmps = value.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            cdekJoin = string.Empty;
            if (tmps != null && tmps.Length == 2 && !string.IsNullOrWhiteSpace(tmps[0]))
            {
                cdekJoin = tmps[1];
            }
            return Enum.TryParse(tmps[0], out company);
        }



        private void SetSelectedItems(AliOrder[] datas)
        {
            this.listView.SelectedItems = datas;
        }

        private void _viewModel_SelectedCategoryChanged(object sender, ChangedEventArgs<OrderManageViewModel.Category> e)
        {
            SelectedCategoryChanged();
        }


        /// <summary>
        /// Enables the left tools that fit the selected category, then refreshes the tool items,
        /// the send-off and finish controls, and the list. Nothing happens when no category is
        /// selected.
        /// </summary>
        private void SelectedCategoryChanged()
        {
            if (Application.Current.IsUIThread())
            {
                if (_viewModel.SelectedCategory != null)
                {
                    foreach(FrameworkElement tb in leftTools.Tools)
                    {
                        // The match is a substring test on the Tag text, and a null Tag always
                        // enables the tool. Example: Tag "A,B" enables the tool for category "A"
                        // and for category "B".
                        if(tb.Tag==null||tb.Tag.ToString().IndexOf(_viewModel.SelectedCategory.CategoryName.ToString())!=-1)
                        {
                            tb.IsEnabled = true;
                        }
                        else
                        {
                            tb.IsEnabled = false;
                        }     
                    }
                    leftTools.RefreshItems();

                    this.SetSendOffAndFinishControls();
                    this.RefreshCollection();
                }
            }
            else
            {
                // Invoke is synchronous and marshals the same method to the UI thread, where the
                // IsUIThread check then passes.
                Application.Current.Dispatcher.Invoke(new Action(SelectedCategoryChanged), null);
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(GtaFunctions.订单点击搜索);
            Search();
        }

        /// <summary>
        /// Runs only when SearchValue.Search() reports true. ReCount returns the ids found locally.
        /// For an order-id search in a shop whose setting has IsSearchOnlineOrder, the ids missing
        /// locally are fetched before the list is refreshed.
        /// </summary>
        private void Search()
        {
            if (_viewModel.SearchValue.Search())
            {
                var orderIds = _viewModel.ReCount();
                if (_viewModel.SearchValue.SelectedOption is OrderManageViewModel.SearchInfo.OrderIdSearchOption)
                {
                    OrderManageViewModel.SearchInfo.OrderIdSearchOption opt = (OrderManageViewModel.SearchInfo.OrderIdSearchOption)_viewModel.SearchValue.SelectedOption;
                    if (opt.OrderIds != null && opt.OrderIds.Length > 0 && ((AliShopSetting)_viewModel.CurrentShop.Setting).IsSearchOnlineOrder)
                    {
                        // Example: searched ids {1,2,3} and ReCount returns {2}, so only {1,3} are
                        // fetched; when all are found, nothing is fetched.
                        var needGetOrders = opt.OrderIds.Where(orderId => !orderIds.Contains(orderId)).ToArray();
                        if(needGetOrders.Length>0)
                        _viewModel.GetOrdersForLocalOrOnline(needGetOrders);
                    }
                }
                this.RefreshCollection();
            }
        }

        private void RefreshCollection()
        {
            // Refresh is skipped until the page is initialized, since search and category events
            // can fire earlier.
            if (this.IsInitialized)
            {
                this.listView.Refresh();
            }
        }

        private void listView_Filter(object sneder, JSON.GTA.Controls.FilterEventArgs e)
        {
            // Each list item is shown or hidden by the view model's Filter, so every search and
            // filter state is applied there on refresh.
            e.Accepted = _viewModel.Filter(e.Item);
        }

        private void ResetSearch_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(GtaFunctions.订单重置搜索);
            ResetSearch();
        }

        /// <summary>
        /// Clears the search values, the filter condition and every selected filter item on
        /// MultiFonctionGridViewColumn columns, then refreshes so all orders are shown again.
        /// </summary>
        private void ResetSearch()
        {
            _viewModel.SearchValue.Reset();
            _viewModel.SelectFilterItem = OrderFilterConditions.Empty;
            foreach (var o in listView.gridView.Columns)        //清空筛选项
            {
                if (o is MultiFonctionGridViewColumn)
                {
                    if (((MultiFonctionGridViewColumn)o).FilterItems != null)
                    {
                        foreach (var o2 in ((MultiFonctionGridViewColumn)o).FilterItems)
                        {
                            if (o2.IsSelected)
                            {
                                o2.IsSelected = false;
                            }
                        }
                    }

                }
            }
            this.RefreshCollection();
        }

        private void Search_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                JSON.GTA.FunctionRecord.Current.Record(GtaFunctions.订单回车搜索);
                Search();
            }
        }

        private void Search_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Search();
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only an emptied box triggers a search, so clearing the text restores the list
            // without pressing Enter; other typing waits for Enter.
            if (string.IsNullOrEmpty(((TextBox)sender).Text))
            {
                Search();
            }
        }




        private AliOrder[] GetSelectedItems()
        {
            return listView.SelectedItems;
        }

        /// <summary>
        /// Callers stop when this returns false; the warning message has already been shown here.
        /// </summary>
        private bool CheckIsSelectOrders()
        {
            if (this.listView.IsSelected)
            {
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return false;
            }
        }


        private void Commom_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // All commands bound to this handler can always execute.
            e.CanExecute = true;
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(GtaFunctions.订单打印);

            ReportTemplate template = ((ICommandSource)sender).CommandParameter as ReportTemplate;
            PrintMethod(template);
        }

        /// <summary>
        /// A null template is ignored. An empty template opens a template window instead of
        /// printing: the "more" entry opens the online template list, and any other empty entry
        /// opens the local Orders template editor, both with preview hooked. A real template prints
        /// the selected orders, and PrintCallback runs afterwards.
        /// </summary>
        private void PrintMethod(ReportTemplate template)
        {
            if (template != null)
            {
                if (template.IsEmpty)
                {
                    if (template.ReportName == "更多模版下载" && template.Location == "more")
                    {
                        PrintTemplateOnlineView win = new PrintTemplateOnlineView(ShopType.Ali);
                        win.PrintPreview += PrintTemplates_PrintPreview;
                        win.ShowDialog();
                        return;
                    }
                    else
                    {
                        PrintTemplateView win = new PrintTemplateView(JSON.GTA.API.Contract.ShopType.Ali, "Orders");
                        win.Owner = Window.GetWindow(this);
                        win.PrintPreview += PrintTemplates_PrintPreview;
                        win.ShowDialog();

                        return;
                    }
                }
                else
                {
                    if (CheckIsSelectOrders())
                    {
                        this._viewModel.IsWaiting = true;
                        this._viewModel.WaitMessage = lang.WaitLoadPrintDatasMessage;
                        PrintHelper.Execute(GetSelectedItems(), template, this._viewModel.CurrentShop, Window.GetWindow(this), _viewModel.SetMessage, PrintCallback);
                    }
                }
            }
        }

        private void PrintTemplates_PrintPreview(object sender, PrintPreviewEventArgs e)
        {
            if (_viewModel.OrderBLL.Items.Count() > 0)
            {
                // Previews use at most the first 10 loaded orders so that rendering stays short.
                JSON.GTA.Ali.Print.PreviewHelper.Execute(e.TemplateName, e.TemplateUri, _viewModel.OrderBLL.Items.Take(10).ToList(), e.Callback);
            }
            else
            {
                // When there are no orders, the progress bar is hidden. If sender is not a
                // PrintTemplateView, the null cast throws, and the callback is invoked instead.
                // The message is shown in both cases.
                try
                {
                    (sender as PrintTemplateView).SetIsShowProgressBar(false);
                }
                catch(Exception)
                {
                    e.Callback();
                }
                MessageBoxHelper.ShowMessage("没有订单可预览");
            }
        }

        /// <summary>
        /// Clears the wait state. If the shop's AutoPrintMarkForm setting is on, it offers marks
        /// for the still-selected orders.
        /// </summary>
        private void PrintCallback()
        {
            _viewModel.IsWaiting = false;
            if (((AliShopSetting)_viewModel.CurrentShop.Setting).AutoPrintMarkForm)
            {
                SeslectMarksForPrinted(GetSelectedItems());
            }
        }

        /// <summary>
        /// Does nothing for an empty array. If the mark dialog is confirmed, marks are added in the
        /// background, and the lambda returns both the success flag and the orders so
        /// UpdateMarksCallback gets both.
        /// </summary>
        private void SeslectMarksForPrinted(AliOrder[] orders)
        {
            if (orders.Length > 0)
            {
                SelectMarks win = new SelectMarks(_viewModel.CurrentShop, false, true);
                win.Owner = Window.GetWindow(this);
                if ((win.ShowDialog() ?? false))
                {
                    _viewModel.IsWaiting = true;
                    _viewModel.WaitMessage = lang.WaitingUpdateMarkMessage;
                    ThreadProxy.Execute<AliOrder[], MemberMark[], object[]>((items, marks) =>
                    {
                        bool result = _viewModel.OrderBLL.AddMark(items, marks);
                        return new object[] { result, items };
                    }, orders, win.GetSelectedMarks(), UpdateMarksCallback);

                }
            }
        }

        private void ExportExcel_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(GtaFunctions.订单导出Excel);

            ExcelTemplateInfo execlTemplate = ((ICommandSource)sender).CommandParameter as ExcelTemplateInfo;
            ExportExcel(execlTemplate);
        }


        /// <summary>
        /// A blank TemplateFile opens the .xls template manager on the shop's ExcelTemplates folder
        /// and then reloads the template list; no export happens. A real template needs a selection
        /// and exports in one of two ways, chosen by whether a ".custom" file sits beside it.
        /// </summary>
        private void ExportExcel(ExcelTemplateInfo execlTemplate)
        {
            if (string.IsNullOrWhiteSpace(execlTemplate.TemplateFile))
            {
                string folder = Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates");

                ExprotExcelTemplateView win = new ExprotExcelTemplateView(ShopType.Ali, folder, "*.xls")
                {
                    Owner = Window.GetWindow(this)
                };
                win.ShowDialog();
                JSON.GTA.Ali.BLL.OrderExcelTemplateBLL.Current.Init();
                return;
            }

            if (CheckIsSelectOrders())
            {

                // Example: template "a.xls" checks for "a.custom". When it exists, the template is
                // filled directly by OrderBLL and any exception is shown as a message.
                if (File.Exists(Path.ChangeExtension(execlTemplate.TemplateFile, ".custom")))
                {
                    try
                    {
                        Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                        sfd.CheckPathExists = true; sfd.FileName = Path.GetFileName(execlTemplate.TemplateFile);
                        sfd.DefaultExt = Path.GetExtension(execlTemplate.TemplateFile);
                        sfd.Filter = string.Format("{0}|*.{0}", sfd.DefaultExt);
                        if (sfd.ShowDialog() == true)
                        {
                            var items = GetSelectedItems();
                            _viewModel.OrderBLL.ExportExcel(execlTemplate.TemplateFile, items, sfd.FileName);
                        }
                    }
                    catch (Exception exp)
                    {
                        MessageBoxHelper.ShowMessage(exp.Message);
                    }
                }
                else
                {
                    // Without a ".custom" file, the user picks columns, with the choice kept in a
                    // ".config" file beside the template. A file name is then chosen, and the view
                    // model writes only the picked columns.
                    string configFile = Path.ChangeExtension(execlTemplate.TemplateFile, ".config");
                    var tpl = JSON.GTA.BLL.ExcelTemplate.GetTemplateColumns(execlTemplate);
                    SelectExportColumns win = new SelectExportColumns(tpl.ExcelColumns, configFile);
                    win.Owner = Window.GetWindow(this);
                    if (win.ShowDialog() == true)
                    {
                        tpl.SelectedColumns = win.SelectedColumns;
                        Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                        sfd.CheckPathExists = true; sfd.FileName = Path.GetFileName(execlTemplate.TemplateFile);
                        sfd.DefaultExt = Path.GetExtension(execlTemplate.TemplateFile);
                        sfd.Filter = string.Format("{0}|*.{0}", sfd.DefaultExt);
                        if (sfd.ShowDialog() == true)
                        {
                            _viewModel.ExportDatas(tpl, sfd.FileName, GetSelectedItems());
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Acts on the menu header text, which must match the fixed entries added by
        /// GetExcelTemplate. "导出(旧版)" does nothing here, "模版设置" edits XML templates, "更多Excel"
        /// creates one, and any other header is an .xls template or the name of an XML template
        /// file.
        /// </summary>
        private void ExportExcel2_Click(object sender, RoutedEventArgs e)
        {
            ExcelTemplateInfo execlTemplate = ((ICommandSource)sender).CommandParameter as ExcelTemplateInfo;
            var MenuHeaderString = ((ToolButton)sender).Header.ToString();
            if (MenuHeaderString == "导出(旧版)")        //导出旧版
            {
                return;
            }

            string folder = Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates");
            if (MenuHeaderString == "模版设置" && execlTemplate.TemplateFile != null)
            {
                var items2 = new JSON.GTA.Ali.BLL.OrderExportBLL().GetSheets();
                string folder2 = Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates");
                var win2 = new ExprotExcelTemplateView(ShopType.Ali, folder2, "*.xml", items2);
                win2.Owner = Window.GetWindow(this);
                win2.ShowDialog();
                // CheckIsSelectOrders runs before the button test, so with no selection the
                // warning appears even when the user did not choose SaveAndExport.
                if (CheckIsSelectOrders() && win2.btSelect == "SaveAndExport")
                {
                    // IsConfig is filled from the dialog's isCoale before ExportTemplate reads it.
                    IsConfig = new List<string>();
                    IsConfig.Add(win2.isCoale);
                    this.ExportTemplate(items2, "");
                }
                GetExcelTemplate();
                return;
            }

            else if (MenuHeaderString == "更多Excel")
            {
                var items2 = new JSON.GTA.Ali.BLL.OrderExportBLL().GetSheets();
                var win2 = new ExportExcelDialog(ShopType.Ali, items2, null, folder);
                win2.ShowDialog();
                // The list is rebuilt before exporting, so a newly saved template shows in the
                // menu even if the export is skipped.
                GetExcelTemplate();
                if (CheckIsSelectOrders() && win2.btSelect == "SaveAndExport")
                {
                    // The sheets are written to <addName>.xml in the templates folder after the
                    // export is started.
                    var path = Path.Combine(folder, win2.addName + @".xml");
                    IsConfig = new List<string>();
                    IsConfig.Add(win2.isCoale);
                    ExportTemplate(items2, win2.addName);
                    ExcelUtility.SetTemplate(items2, path);
                }
            }
            else
            {
                // A null TemplateFile goes to ExportExcel's template-manager branch, and .xls
                // templates use the older export there.
                if (execlTemplate.TemplateFile == null || execlTemplate.TemplateFile.Contains(".xls"))
                {
                    ExportExcel(execlTemplate);
                }
                else
                {
                    if (CheckIsSelectOrders())
                    {
                        var items2 = new JSON.GTA.Ali.BLL.OrderExportBLL().GetSheets();
                        // Example: header "Daily" loads ExcelTemplates/Daily.xml. Its IsCoale
                        // attribute sets IsConfig, and its layout is applied to the sheets before
                        // exporting.
                        string path = Path.Combine(folder, MenuHeaderString + @".xml");
                        GetIsConfig(path);
                        ExcelUtility.SetTemplate(items2, path);
                        ExportTemplate(items2, MenuHeaderString);
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds the export menu: one entry per top-level .xml file with ".xml" removed (for
        /// example, "Daily.xml" becomes "Daily"), followed by the three fixed entries that
        /// ExportExcel2_Click recognizes by header.
        /// </summary>
        public void GetExcelTemplate()
        {

            DirectoryInfo dir = new DirectoryInfo(Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates"));
            FileInfo[] tpls = dir.GetFiles("*.xml", SearchOption.TopDirectoryOnly);
            _viewModel.ExportSheet = new ObservableCollection<ExcelTemplateInfo>();
            foreach (FileInfo fi in tpls)
            {
                _viewModel.ExportSheet.Add(new ExcelTemplateInfo(fi.Name.Replace(".xml", ""), 1));

            }
            _viewModel.ExportSheet.Add(new ExcelTemplateInfo("更多Excel", 1));
            _viewModel.ExportSheet.Add(new ExcelTemplateInfo("模版设置", 1));
            _viewModel.ExportSheet.Add(new ExcelTemplateInfo("导出(旧版)", 1));
        }


        /// <summary>
        /// Exports the selected orders to the file the user picks, xlsx or xls, with name as the
        /// suggested file name. The work runs in the background with the current IsConfig, so
        /// IsConfig must be set first; the lambda clears the wait state and reports success or the
        /// full error.
        /// </summary>
        public void ExportTemplate( ExportSheet[] sheets, string name)
        {
            string fileName;
            if((MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out fileName,name)))
            {
                var items = GetSelectedItems();
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在导出Excel……";
                ThreadProxy.Execute<ExportSheet[], string, AliOrder[], string[]>(new JSON.GTA.Ali.BLL.OrderExportBLL().Export, sheets, fileName, items,IsConfig.ToArray(), r =>
                {
                    _viewModel.IsWaiting = false;
                    if (r.HasError)
                    {
                        MessageBoxHelper.ShowMessage(r.Error.ToString());
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("导出成功。");
                    }
                });
            }
        }

        /// <summary>
        /// Replaces IsConfig with a fresh list and loads the template without an XmlResolver, so
        /// external resources are not fetched. The IsCoale value is added only when it is not
        /// blank, which leaves IsConfig empty otherwise.
        /// </summary>
        private void GetIsConfig(string name)
        {
            IsConfig = new List<string>();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(name);
            // Reads the document's second child node, which is the root element when the file
            // starts with an XML declaration.
            string IsCoaleItem = xmlDoc.ChildNodes[1].GetAttributeValue("IsCoale");
            if (!string.IsNullOrWhiteSpace(IsCoaleItem))
                IsConfig.Add(IsCoaleItem);
        }



        private void SubmitSendOut_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(GtaFunctions.订单批量提交速卖通);
            if (CheckIsSelectOrders())
            {
                var items = GetSelectedItems();
                // The confirmation states how many orders will be submitted; declining sends
                // nothing.
                if (MessageBoxHelper.ConfirmYesNo(string.Format("是否将选中的 <b>{0}</b> 个订单提交到速卖通（填写发货通知） ", items.Length)))
                {
                    this._viewModel.SubmitSendOut(items);
                }
            }
        }

        private void SubmitSendOutAndMeesage_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(GtaFunctions.订单批量提交速卖通并留言);
            if (CheckIsSelectOrders())
            {
                var items = GetSelectedItems();
                if (MessageBoxHelper.ConfirmYesNo(string.Format("是否将选中的 <b>{0}</b> 个订单提交到速卖通（填写发货通知并发布留言）", items.Length)))
                {
                    // The same submission as above, with the flag set to also post a message to
                    // each order.
                    this._viewModel.SubmitSendOut(items, true);
                }
            }
        }
        private void MutiFuncSubmitSmt_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(GtaFunctions.订单通用功能设置出库);
            if (CheckIsSelectOrders())
            {
                var items = GetSelectedItems();
                // Opens a non-modal stock-out window for the selection and the page's
                // _currentShop, so the page stays usable while it is open.
                var win = new JSON.GTA.Ali.Views.OutInventory(_currentShop, items);
                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                win.Show();
            }
        }
    }
}
