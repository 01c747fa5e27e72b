/*
 * Runs the eBay order management page for one shop, binding its controls to the view model's
 * OrderBLL and turning toolbar clicks and hotkeys into order operations. The constructor builds
 * the view model, loads export templates, builds the third-party logistics buttons, starts loading
 * orders in the background and registers hotkeys. Most handlers follow one path: CheckIsSelectItem
 * guards the action, GetSelectItems collects the selected invoices, and ThreadProxy.Execute runs
 * an OrderBLL method off the UI thread. A callback then clears OrderBLL.IsWaiting where it was set
 * and reports errors. Category, filter and search changes recount and re-filter the list through
 * ReFreshOrderList, which moves itself onto the UI thread when needed. Label printing and template
 * printing can end in SelectMarksForPrinted, which offers to mark the printed invoices.
 */
namespace JSON.GTA.Ebay.Views
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.BLL;
    using JSON.GTA.ComponentModel;
    using JSON.GTA.Controls;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using JSON.GTA.Ebay;
    using JSON.GTA.Ebay.BLL;
    using JSON.GTA.Ebay.Entity;
    using JSON.GTA.Ebay.Print;
    using JSON.GTA.Ebay.ViewModel;
    using JSON.GTA.Excel;
    using JSON.GTA.Logistics;
    using JSON.GTA.LogisticsFactory;
    using JSON.GTA.Utilities;
    using HtmlAgilityPack;
    using JSON.Libraries.ExcelTemplate;
    using Microsoft.Win32;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Web;
    using AppContext = JSON.GTA.AppContext;
    using Category = JSON.GTA.Ebay.BLL.OrderBLL.Category;
    using Formats = JSON.GTA.Ebay.BLL.Formats;
    using Hyperlink = System.Windows.Documents.Hyperlink;
    using Lang = JSON.GTA.Ebay.BLL.Lang;
    using lang = JSON.GTA.Ebay.lang;

    public partial class OrderManage : Page
    {
        /// <summary>
        /// Created in the constructor; its OrderBLL is the page's DataContext and the target of
        /// nearly every operation below.
        /// </summary>
        private readonly OrderManagerViewModel _viewModel;
        /// <summary>
        /// Per-shop PayPal data; its email list is loaded by InitializePaypal and its validated
        /// accounts are read by DownLoadPaypal_Click.
        /// </summary>
        private readonly PayPalBLL _paypalBll;
        /// <summary>
        /// -1 means not yet recorded. The first build of the logistics buttons stores how many
        /// items thirdLogistics declared statically, so later rebuilds remove only the dynamic
        /// ones. With 3 static items and 2 added the count is 5, and a rebuild removes at index 3
        /// twice before re-adding.
        /// </summary>
        private int _trirdLogisticsCount = -1;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="currentShop"></param>
        public OrderManage(OnlineShop currentShop)
        {
            // Must run first: every later step touches named controls such as toolList and
            // thirdLogistics, or reads IsInitialized.
            InitializeComponent();
            // The instance is tied to the shop passed in, as is the view model below.
            _paypalBll = PayPalBLL.CreateInstance(currentShop);
            // 1. 初始化ViewModel
            this._viewModel = new OrderManagerViewModel(currentShop);
            // Subscribed before any filter is assigned, so the first filter selection already
            // recounts and refreshes the list.
            this._viewModel.OrderBLL.SelectedFilterChanged += OrderBLL_SelectedFilterChanged;
            var bll = this._viewModel.OrderBLL;
            //加载自定义导出模板
            bll.WornExportSheet = new ObservableCollection<ExcelTemplateInfo>(GTA.BLL.ExcelTemplate.GetByShop(currentShop));
            // Bindings resolve against OrderBLL itself, not against the view model that wraps it.
            this.DataContext = bll;
            GetExcelTemplate();
            // Category changes re-enable toolbar buttons and refresh the list through
            // SelectedCategoryChanged.
            bll.SelectedCategoryChanged += OrderBLL_SelectedCategoryChanged;

            //添加搜索项目
            CustomFilterBLL.CreateInstances().FilterConditionsChanged += CustomFilterBLL_FilterConditionsChanged;
            // 2. 初始化界面
            SelectedCategoryChanged();
            // Runs before initialize, which starts the background order load.
            InitializePaypal();
            // 3. 开始初始化
            initialize();
            // Rebuilds the dynamic logistics buttons whenever the shared configuration changes its
            // displayed items; the finalizer detaches this handler.
            LogisticsConfig.Current.DisplayItemsChanged += LogisticsConfigCurrent_DisplayItemsChanged;
            // First build; it also records the static item count in _trirdLogisticsCount.
            InitThirdPartyLogisticsToolButtons();
            // 绑定快捷键
            KeyHookBLL.Current.AddKeyList(GTAWindowTab.EbayOrder, toolList.Tools, pDescribe: "", pKeyName: "");
            // The plain strings "Categoryleft" and "CategoryRight" become the sender objects that
            // the hotkey handler compares with Equals to step through categories.
            KeyHookBLL.Current.Addkey(GTAWindowTab.EbayOrder, "Categoryleft", "订单状态向左", @"Category+");
            KeyHookBLL.Current.Addkey(GTAWindowTab.EbayOrder, "CategoryRight", "订单状态向右", @"Category-");
            // Each category is registered with the category object as sender, so the handler can
            // assign it straight to SelectedCategory.
            foreach (Category item in _viewModel.OrderBLL.Categories)
            {
                KeyHookBLL.Current.Addkey(GTAWindowTab.EbayOrder, item, @"切换订单状态->" + item.Title, @"Category" + item.CategoryName.ToString());
            }
            // Only non-empty filters get a hotkey, keyed by the filter Id.
            foreach (OrderFilterConditions item in _viewModel.OrderBLL.FilterBLL.Filters)
            {
                if (!item.IsEmpty)
                {
                    KeyHookBLL.Current.Addkey(GTAWindowTab.EbayOrder, item, "自定义快捷搜索->" + item.FileName, item.Id.ToString());
                }
            }
            // One handler receives every hotkey registered above and dispatches on the type of the
            // sender object.
            KeyHookBLL.Current.KeyHookSpecialEvent += new KeyHookBLL.KeyHookEventHandler(Current_KeyHookSpecialEvent);
        }
        /// <summary>
        /// 自定义搜索变更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomFilterBLL_FilterConditionsChanged(object sender, FilterConditionsChangedEventArgs e)
        {
            // Acts only when no filter is selected; an existing selection is left alone. If the
            // changed Id is not found, it falls back to OrderFilterConditions.Empty so
            // SelectFilterItem is non-null afterwards.
            if (_viewModel.OrderBLL.SelectFilterItem == null)
            {
                _viewModel.OrderBLL.SelectFilterItem = CustomFilterBLL.CreateInstances().Filters.FirstOrDefault(i => i.Id == e.Id);
                if (_viewModel.OrderBLL.SelectFilterItem == null)
                {
                    _viewModel.OrderBLL.SelectFilterItem = OrderFilterConditions.Empty;
                }
            }
        }

        /// <summary>
        /// 快捷键事件处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Current_KeyHookSpecialEvent(GTAKeyHookNode sender, KeyEventArgs e)
        {
            // The hotkey service is shared between tabs, so events for other tabs are ignored.
            if (sender.GTATab != GTAWindowTab.EbayOrder)
            {
                return;
            }
            if (sender.Sender is MarkItem)
            {
                // A mark hotkey counts as an exception mark when its function name starts with
                // exceptionMark's key name, that is when IndexOf returns 0.
                bool isException = sender.FunctionName.IndexOf(exceptionMark.KeyName) == 0;
                if (isException)
                {
                    OnMark(sender.Sender as MarkItem, isException, MarkType.OrderException);
                }
                else
                {
                    OnMark(sender.Sender as MarkItem, isException, MarkType.OrderNormal);
                }
            }
            else if (sender.Sender is LogisticsConfigItem)
            {
                // Hotkeys for logistics items take the same path as the dynamic toolbar buttons.
                ThirdPartyLogistics(sender.Sender as LogisticsConfigItem);
            }
            else if (sender.Sender is ReportTemplate)
            {
                PrintMethod(sender.Sender as ReportTemplate);
            }
            else if (sender.Sender is ExcelTemplateInfo)
            {
                ExportExcel(sender.Sender as ExcelTemplateInfo);
            }
            else if (sender.Sender is OrderFilterConditions)
            {
                // Assigning the filter raises SelectedFilterChanged, which recounts and refreshes.
                _viewModel.OrderBLL.SelectFilterItem = sender.Sender as OrderFilterConditions;
            }
            else if (sender.Sender is Category)
            {
                _viewModel.OrderBLL.SelectedCategory = sender.Sender as Category;
            }
            else if (sender.Sender.Equals("Categoryleft"))
            {
                // Steps left with wrap-around. With 4 categories and the first selected, index 0
                // moves the selection to index 3.
                int index = _viewModel.OrderBLL.Categories.IndexOf(_viewModel.OrderBLL.SelectedCategory);
                if (index == 0)
                {
                    _viewModel.OrderBLL.SelectedCategory = _viewModel.OrderBLL.Categories[_viewModel.OrderBLL.Categories.Length - 1];
                }
                else
                {
                    _viewModel.OrderBLL.SelectedCategory = _viewModel.OrderBLL.Categories[index - 1];
                }
            }
            else if (sender.Sender.Equals("CategoryRight"))
            {
                // Steps right with wrap-around. With 4 categories, index 3 moves the selection to
                // index 0.
                int index = _viewModel.OrderBLL.Categories.IndexOf(_viewModel.OrderBLL.SelectedCategory);
                if (index == _viewModel.OrderBLL.Categories.Length - 1)
                {
                    _viewModel.OrderBLL.SelectedCategory = _viewModel.OrderBLL.Categories[0];
                }
                else
                {
                    _viewModel.OrderBLL.SelectedCategory = _viewModel.OrderBLL.Categories[index + 1];
                }
            }
        }

        private void OrderBLL_SelectedFilterChanged(object sender, EventArgs e)
        {
            // Counts are recomputed before the view is re-filtered, so both reflect the new
            // filter.
            _viewModel.OrderBLL.ReCount();
            ReFreshOrderList();
        }




        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OrderBLL_SelectedCategoryChanged(Object sender, ChangedEventArgs<OrderBLL.Category> e)
        {
            SelectedCategoryChanged();
        }

        ~OrderManage()
        {
            // Detaches from the process-wide LogisticsConfig.Current event that the constructor
            // subscribed to.
            LogisticsConfig.Current.DisplayItemsChanged -= LogisticsConfigCurrent_DisplayItemsChanged;
        }

        // 订单分类变化了
        void SelectedCategoryChanged()
        {
            // 根据不同状态显示不同的菜单，走流程的步骤始终按菜单的顺序来排列的
            foreach (ToolButton item in toolList.Tools)
            {
                // A tool with a null Tag is always enabled. Otherwise its Tag text must contain
                // the current category name as a substring. A Tag of "New,Paid" enables the tool
                // for category Paid and disables it for Shipped.
                if (item.Tag == null || item.Tag.ToString().IndexOf(_viewModel.OrderBLL.SelectedCategory.CategoryName.ToString()) != -1)
                {
                    item.IsEnabled = true;
                }
                else
                {
                    item.IsEnabled = false;
                }
            }

            // invoiceList_Filter consults OrderBLL.Filter, which depends on the selected category,
            // so the view must be re-filtered.
            ReFreshOrderList();
        }

        void LogisticsConfigCurrent_DisplayItemsChanged(object sender, EventArgs e)
        {
            InitThirdPartyLogisticsToolButtons();
        }

        void InitThirdPartyLogisticsToolButtons()
        {
            // Does nothing until the page is initialized, so the static item count is never
            // captured from an incomplete control.
            if (IsInitialized)
            {
                if (_trirdLogisticsCount == -1)
                {
                    _trirdLogisticsCount = thirdLogistics.Items.Count;
                }
                // Trims the menu back to its static items before re-adding the dynamic ones, so
                // repeated rebuilds do not duplicate buttons.
                while (thirdLogistics.Items.Count > _trirdLogisticsCount)
                {
                    thirdLogistics.Items.RemoveAt(_trirdLogisticsCount);
                }
                // One button per displayed configuration item, in configuration order.
                foreach (var item in LogisticsConfig.Current.DisplayItems)
                {
                    thirdLogistics.Items.Add(CreateLogisticsToolButton(item));
                }
            }
        }

        /// <summary>
        /// Builds a button tree that mirrors the configuration item tree, storing each item in Tag
        /// so the click handler can recover it.
        /// </summary>
        ToolButton CreateLogisticsToolButton(LogisticsConfigItem item)
        {
            ToolButton toolButton = new ToolButton();
            toolButton.Tag = item;
            toolButton.Header = item.DisplayName;
            toolButton.IsNew = item.IsNew;
            // An icon that exists but cannot be loaded is ignored; the button is still created,
            // without an icon.
            try
            {
                if (!string.IsNullOrEmpty(item.Icon) && System.IO.File.Exists(item.Icon))
                {
                    toolButton.Icon = new BitmapImage(new Uri(item.Icon));
                }
            }
            catch
            {
                // ignore
            }
            // Child items become nested buttons through recursion, at any depth.
            if (item.Children != null)
            {
                foreach (var child in item.Children)
                {
                    toolButton.Items.Add(CreateLogisticsToolButton(child));
                }
            }
            // Only items with an event get a click handler; items without one act only as menu
            // containers.
            if (item.Event != LogisticsOperateEvents.None)
            {
                toolButton.Click += new RoutedEventHandler(ThirdPartyLogistics_Click);
            }
            return toolButton;
        }

        /// <summary>
        /// Resolves item.Value to a logistics company, then runs the operation chosen by
        /// item.Event. When neither parse succeeds, nothing happens.
        /// </summary>
        void ThirdPartyLogistics(LogisticsConfigItem item)
        {
            LogisticsCompany company;
            var cdekJoin = "";
            // Value is tried first as a plain enum name; only if that fails is it split on '-'
            // into a company name and a join part.
            if (Enum.TryParse(item.Value, out company) || this.CompanyTryParseCDEKSystem(item.Value, out company, out cdekJoin))
            {
                switch (item.Event)
                {
                    case LogisticsOperateEvents.CreateOrders:   // 创建订单
                        // The join part from a split value is passed to
                        // OrderBLL.CreateOrdersForLogistics; it is empty when Value parsed
                        // directly.
                        if (CheckIsSelectItem())
                        {
                            // 需要执行创建订单的工作
                            ThreadProxy.Execute<LogisticsCompany, EbayInvoice[], string>(_viewModel.OrderBLL.CreateOrdersForLogistics, company, GetSelectItems(), cdekJoin, DefaultCallback);
                        }
                        break;
                    case LogisticsOperateEvents.GetLogisticsInfo:  // 查询物流信息
                        if (CheckIsSelectItem())
                        {
                            ThreadProxy.Execute<LogisticsCompany, EbayInvoice[]>(_viewModel.OrderBLL.GetLogisticsInfo, company, GetSelectItems(), DefaultCallback);
                        }
                        break;
                    // Runs on the UI thread. The array is passed by ref, so OrderBLL can replace
                    // it with the invoices it actually handled. True offers marks for those
                    // invoices, null reports that no order was usable, and false shows nothing.
                    case LogisticsOperateEvents.GetLablesEntity:   // 打印面单
                        if (CheckIsSelectItem())
                        {
                            EbayInvoice[] invoices = GetSelectItems();
                            bool? result = _viewModel.OrderBLL.GetPrintLabelsForLogistics(company, ref invoices);
                            if (result == true)
                            {
                                SelectMarksForPrinted(invoices);
                            }
                            else if (result == null)
                            {
                                MessageBoxHelper.ShowMessage(string.Format(Formats.NotUsableOrderForPrintLabels, company.GetDisplayName()));
                            }
                        }
                        break;
                    // Only runs when the item carries a label type other than None.
                    case LogisticsOperateEvents.GetLabels:  // 打印面单(支持交运)
                        if (CheckIsSelectItem())
                        {
                            if (item.Parameter != LabelType.None)
                            {
                                var invoices = GetSelectItems();
                                List<LogisticsPacket> packets = new List<LogisticsPacket>();
                                List<EbayInvoice> checkedInvoice = new List<EbayInvoice>();
                                // Collects a packet for every package whose LogisticsCompany
                                // string equals the company's display name. checkedInvoice keeps
                                // each contributing invoice once, for marking after the labels
                                // succeed.
                                foreach (var invoice in invoices)
                                {
                                    foreach (var package in invoice.ContainPackage)
                                    {
                                        if (package.LogisticsCompany == company.GetDisplayName())
                                        {
                                            // A packet carries the package id, the owning
                                            // invoice's order IDs joined with commas, tracking,
                                            // account, shop nickname and a picking line per
                                            // product. A product with LotSize above 1 gets the
                                            // unit text "包"; otherwise the unit text is empty.
                                            packets.Add(new LogisticsPacket(
                                                package.PackageId.ToString(),
                                                string.Join(",", package.OwnerInvoice.ContainOrders.Select(s => s.OrderID)),
                                                package.TrackingNumber,
                                                package.AccountID,
                                                AppContext.CurrentShop.Nickname,
                                                package.PackageProduct
                                                    .Select(s => new PickingList(
                                                        s.EbayItem?.SKU,
                                                        s.EbayItem?.ItemID.ToString(),
                                                        s.EbayItem?.PictureURL,
                                                        s.EbayItem?.CategoryNameCN,
                                                        s.EbayItem?.CategoryName,
                                                        s.EbayItem?.BuyItNowPrice,
                                                        s.EbayItem?.DeclaredWeight,
                                                        s.EbayItem?.SkuDisplayText,
                                                        s.EbayItem?.Title,
                                                        s.Quantity,
                                                        s.EbayItem?.LotSize > 1 ? "包" : string.Empty,
                                                        s.EbayItem?.LotSize,
                                                        s.EbayItem?.Specification,
                                                        s.EbayItem?.InventoryPositions
                                                        ))
                                                    .ToArray()));
                                            if (!checkedInvoice.Contains(invoice))
                                            {
                                                checkedInvoice.Add(invoice);
                                            }
                                        }
                                    }
                                }
                                if (packets.Any())
                                {
                                    // The wait state is set before the background call and cleared
                                    // in GetLablesCallBack on both success and error.
                                    _viewModel.OrderBLL.IsWaiting = true;
                                    _viewModel.OrderBLL.Message = "正在生成" + company.GetDisplayName() + "标签";
                                    var service = LogisticsFactory.Factory.CreateLogistics5(company);
                                    // checkedInvoice travels as the Tag of the call and comes back
                                    // in GetLablesCallBack.
                                    ThreadProxy.Execute<ILogistics5, LabelType, LogisticsPacket[], ShopType, bool>(LogisticsFactory.Factory.GetLables, service, item.Parameter, packets.ToArray(), ShopType.Ali, GetLablesCallBack, checkedInvoice);
                                }
                                else
                                {
                                    MessageBoxHelper.ShowMessage(
                                        string.Format(Formats.NotUsableOrderForPrintLabels, company.GetDisplayName()));
                                }
                            }
                        }
                        break;
                    default:
                        // Any other event goes to a logistics service created for the company. It
                        // is forwarded only if the service implements ILogistics3, and the service
                        // is disposed when done.
                        using (var logistics = LogisticsFactory.Factory.CreateLogistics2(company, ""))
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

        void GetLablesCallBack(ThreadProxyCallbackResult result)
        {
            // Wait state and message are cleared before the result is inspected, so an error does
            // not leave the page busy.
            _viewModel.OrderBLL.IsWaiting = false;
            _viewModel.OrderBLL.Message = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                // Only a boolean result that is exactly true leads to marking. The invoices come
                // from the Tag set when the call was queued, not from the current selection.
                if (result.Result is bool)
                {
                    if ((bool?)result.Result == true)
                    {
                        var invoices = result.Tag as List<EbayInvoice>;
                        if (invoices != null)
                        {
                            SelectMarksForPrinted(invoices.ToArray());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits value on '-' and drops empty parts. "Name-X" gives cdekJoin "X" and tries to
        /// parse "Name". A value with one part or three parts leaves cdekJoin empty but still tries
        /// the first part. Null or empty input returns false.
        /// </summary>
        bool CompanyTryParseCDEKSystem(string value, out LogisticsCompany company, out string cdekJoin)
        {
            var joins = (value ?? string.Empty).Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

            cdekJoin = string.Empty;
            var com = string.Empty;
            if (joins != null && joins.Length == 2 && !string.IsNullOrWhiteSpace(joins[0]))
            {
                cdekJoin = joins[1];
                com = joins[0];
            }

            // company is always assigned before the parse, as an out parameter requires, and stays
            // default when the parse fails.
            company = default(LogisticsCompany);
            return joins.Length > 0 && Enum.TryParse(joins[0], out company);

        }

        void ThirdPartyLogistics_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.对Ebay订单进行操作);
            // OriginalSource is the exact button clicked, which can be a nested child button, so
            // its own configuration item is used.
            var item = (LogisticsConfigItem)((ToolButton)e.OriginalSource).Tag;
            ThirdPartyLogistics(item);
        }

        void ThirdPartyLogisticsConfig_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Ebay订单物流设置);
            // The dialog works on copies of both lists; the shared configuration changes only when
            // the user confirms.
            var win = new ThirdpartyLogisticsManager(new ObservableCollection<LogisticsConfigItem>(LogisticsConfig.Current.AllItems),
                new ObservableCollection<LogisticsConfigItem>(LogisticsConfig.Current.DisplayItems));
            if (win.ShowDialog() == true)
            {
                if (win.SelectLogistics != null)
                {
                    LogisticsConfig.Current.SetDisplayItems(win.SelectLogistics.ToArray());
                }
                // All items are saved only when IsEmptyAndGreaterThanZero returns true for the
                // edited list.
                if (win.AllLogistics.IsEmptyAndGreaterThanZero())
                {
                    LogisticsConfig.Current.SaveAllLogistics(win.AllLogistics);
                }
            }
        }

        void InitializePaypal()
        {
            _paypalBll.GetAllPaypalEmail();

        }

        void invoiceList_Filter(object sneder, FilterEventArgs e)
        {
            // Filter callback of the list's collection view; each item is shown only when
            // OrderBLL.Filter accepts it.
            e.Accepted = _viewModel.OrderBLL.Filter(e.Item);
        }

        void ReFreshOrderList()
        {
            // Background callbacks can reach this method, so off the UI thread it re-invokes
            // itself synchronously through the Dispatcher.
            if (Application.Current.IsUIThread())
            {
                this.invoiceList.Refresh();
            }
            else
            {
                this.Dispatcher.Invoke(new Action(ReFreshOrderList));
            }
        }

        void Search_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter triggers the search; other keys only edit the text.
            if (e.Key == Key.Return)
            {
                Search();
            }
        }
        void searchOrderState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Search();
        }
        void searchBeginOrderDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            Search();
        }
        void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }
        /// <summary>
        /// Clears the keyword search, the selected custom filter and every selected column-header
        /// filter item, then recounts and refreshes once at the end.
        /// </summary>
        void ResetSearch_Click(object sender, RoutedEventArgs e)
        {
            //输入关键词
            _viewModel.OrderBLL.SearchValue.Reset();
            _viewModel.OrderBLL.SelectFilterItem = OrderFilterConditions.Empty;
            foreach (var item in this.listView.gridView.Columns)
            {
                MultiFonctionGridViewColumn temp = item as MultiFonctionGridViewColumn;
                if (temp != null && temp.FilterItems != null)
                {
                    foreach (var item1 in temp.FilterItems)
                    {
                        if (item1.IsSelected)
                        {
                            item1.IsSelected = false;
                        }
                    }
                }
            }
            _viewModel.OrderBLL.ReCount();
            ReFreshOrderList();
        }

        void Search()
        {
            // Recounts and refreshes only when SearchValue.Search() returns true.
            if (_viewModel.OrderBLL.SearchValue.Search())
            {
                _viewModel.OrderBLL.ReCount();
                ReFreshOrderList();
            }
        }

        void search_textChanged(object sender, TextChangedEventArgs e)
        {
            var text = ((TextBox)sender).Text;
            // Clearing the box searches at once so the full list returns; typing non-empty text
            // waits for Enter or the search button.
            if (string.IsNullOrEmpty(text))
            {
                Search();
            }
        }

        /// <summary>
        /// 默认的回调函数
        /// </summary>
        /// <param name="result"></param>
        void DefaultCallback(ThreadProxyCallbackResult result)
        {
            // Shared callback for background operations; errors are shown by message.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                // On success a follow-up dialog appears only when the call's Tag is
                // MarkType.OrderException. A missing Tag turns into an empty string here, so other
                // callers show nothing. The dialog's remembered choice is stored under
                // SettingKeys.PackageExceptionShow.
                if ((result.Tag as MarkType?).ToString().Equals("OrderException"))
                {
                    string confirm = "确定";
                    string cancel = "取消";
                    MessageBoxHelper.ShowDialogWindow("提示", "标记成功，请到”异常订单“进行查看！", SettingKeys.PackageExceptionShow, new string[] { confirm, cancel }, defaultButton: confirm, cancelButton: cancel, defaultCheck: false);
                }
            }
        }

        // 下载订单
        void Download_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Ebay订单下载);
            var force = false;

            var donwload = new DownloadOrder();
            donwload.Owner = Window.GetWindow(this);
            // The dialog is built first but shown only when no download is running; otherwise the
            // user is told one is in progress.
            if (!_viewModel.IsDownloading)
            {
                if (donwload.ShowDialog() == true)
                {
                    // A range download passes no order IDs and never forces overwriting.
                    _viewModel.Download(donwload.StartTime, donwload.EndTime, donwload.Status, null, force, donwload.ModStartTime, donwload.ModEndTime);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
            }
        }

        private void initialize()
        {
            // BeginInitialize loads invoices in the background. EndInitialize is called on both
            // paths, with null after a failure message, so the BLL always leaves its initializing
            // state.
            ThreadProxy.Execute<EbayInvoice[]>(_viewModel.OrderBLL.BeginInitialize, result =>
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(string.Format(Lang.InitializingFailedMessageFormat, _viewModel.OrderBLL.CurrentShop.Nickname, this.Title, result.Error));
                    _viewModel.OrderBLL.EndInitialize(null);
                }
                else
                {
                    _viewModel.OrderBLL.EndInitialize(result.Result as EbayInvoice[]);
                }
            });
        }

        void ExceptionOrderMarks_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.对Ebay订单进行异常标记);
            // Toolbar marks always pass false for isException; only the hotkey path can pass true.
            OnMark(e.OriginalSource, false, MarkType.OrderException);
        }

        void NormalOrderMarks_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.对Ebay订单进行标记);
            OnMark(e.OriginalSource, false, MarkType.OrderNormal);
        }

        void OnMark(object originalSource, bool isException, MarkType markType)
        {
            // The source's Tag supplies the mark. A Customisation mark opens the mark editor
            // instead of applying anything.
            var markItem = ((FrameworkElement)originalSource).Tag as MarkItem;
            if (markItem.Type == MarkItemType.Customisation)
            {
                MarkView.ShowDialog(Window.GetWindow(this), markType);
            }
            else
            {
                if (CheckIsSelectItem())
                {
                    var invoices = this.GetSelectItems();
                    // markType is the call's Tag, which DefaultCallback reads to decide on the
                    // exception-mark dialog.
                    ThreadProxy.Execute<EbayInvoice[], MarkItem, bool>(_viewModel.OrderBLL.SetMark, invoices, markItem, isException, DefaultCallback, markType);
                }
            }
        }

        void SetLocalState_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.对Ebay订单进行了其它操作);
            if (CheckIsSelectItem())
            {
                EbayOrderLoaclStatusCode parameter;
                // The button's CommandParameter string must name an EbayOrderLoaclStatusCode
                // value; any other value throws ArgumentException.
                if (Enum.TryParse(((ICommandSource)e.OriginalSource).CommandParameter as string, out parameter))
                {
                    var statuDispName = parameter.GetDisplayName();
                    // Moving orders to the state of the category already shown is refused with a
                    // message, and no confirmation is asked.
                    if (parameter == _viewModel.OrderBLL.SelectedCategory.LocalState)
                    {
                        MessageBoxHelper.ShowMessage(string.Format(lang.OrderLocalStatusNotNeedChange, statuDispName));
                    }
                    else
                    {
                        if (MessageBoxHelper.Confirm(string.Format(Confirms.MoveTheSelectedOrders, GetSelectCount(), statuDispName)))
                        {
                            var items = GetSelectItems();
                            ThreadProxy.Execute<EbayInvoice[], EbayOrderLoaclStatusCode, bool>(_viewModel.OrderBLL.SetLoaclStatus, items, parameter, true, DefaultCallback);
                        }
                    }
                }
                else
                {
                    throw new ArgumentException("CommandParameter");
                }
            }
        }

        /// <summary>
        /// 合并全部订单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MergerAll_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.合并Ebay订单);
            // Yes or No sets whether already merged orders are ignored; Cancel returns null and
            // nothing runs.
            bool? ignoreMerged = MessageBoxHelper.ConfirmYesNoCancel(Lang.WhetherToIgnoreMergedOrders);
            if (ignoreMerged.HasValue)
            {
                ThreadProxy.Execute<bool>(_viewModel.OrderBLL.MergeAll, ignoreMerged.Value, DefaultCallback);
            }
        }

        /// <summary>
        /// 合并选中订单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MergerSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.合并选中的Ebay订单);
            if (CheckIsSelectItem())
            {
                var invoice = GetSelectItems();
                ThreadProxy.Execute<EbayInvoice[]>(_viewModel.OrderBLL.MergeSelect, invoice, DefaultCallback);
            }
        }

        /// <summary>
        /// 获取选中数
        /// </summary>
        public int GetSelectCount()
        {
            // Count of the selected rows in the list view that owns invoiceList.
            return invoiceList.OwnerListView.SelectedItems.Count;
        }

        /// <summary>
        /// 获取选中项
        /// </summary>
        /// <returns></returns>
        public EbayInvoice[] GetSelectItems()
        {
            // Selected rows as EbayInvoice objects, in the form every operation here passes to
            // OrderBLL.
            return invoiceList.OwnerListView.GetSelectedItems<EbayInvoice>();
        }

        /// <summary>
        /// Guard for the selection-based actions: with nothing selected it shows a message and
        /// returns false, so callers just skip their work.
        /// </summary>
        public bool CheckIsSelectItem()
        {
            if (invoiceList.OwnerListView.SelectedItems.Count > 0)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(Lang.NotSelectedToOrder);
            return false;
        }

        /// <summary>
        /// 拆分选中订单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SplitSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.拆分选中的Ebay订单);
            if (CheckIsSelectItem())
            {
                var invoice = GetSelectItems();
                ThreadProxy.Execute<EbayInvoice[]>(_viewModel.OrderBLL.Spit, invoice, DefaultCallback);
            }
        }

        /// <summary>
        /// 打印选中订单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PrintSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.打印Ebay订单);
            var tool = (ToolButton)e.OriginalSource;
            // The ReportTemplate comes from the button's CommandParameter; a missing template
            // makes PrintMethod do nothing.
            var param = ((ICommandSource)e.OriginalSource).CommandParameter as ReportTemplate;
            PrintMethod(param);
        }

        private void PrintMethod(ReportTemplate template)
        {
            if (template != null)
            {
                // Empty templates are menu placeholders. The one named "更多模版下载" with Location
                // "more" opens online templates; any other opens the local template manager. Both
                // forward previews to PrintTemplates_PrintPreview.
                if (template.IsEmpty)
                {
                    if (template.ReportName == "更多模版下载" && template.Location == "more")
                    {
                        PrintTemplateOnlineView view = new PrintTemplateOnlineView(ShopType.Ebay);
                        view.PrintPreview += PrintTemplates_PrintPreview;
                        view.ShowDialog();
                        return;
                    }
                    else
                    {
                        var view = new PrintTemplateView(ShopType.Ebay, "Orders")
                        {
                            Owner = Window.GetWindow(this),
                        };
                        view.PrintPreview += PrintTemplates_PrintPreview;
                        view.ShowDialog();
                        return;
                    }
                }
                else
                {
                    if (CheckIsSelectItem())
                    {
                        // Real templates print the selection; OrderBLL.SetMessage reports progress
                        // and PrintCallback runs at the end.
                        _viewModel.OrderBLL.IsWaiting = true;
                        _viewModel.OrderBLL.Message = string.Empty;
                        PrintHelper.Execute(GetSelectItems(), template, _viewModel.OrderBLL.CurrentShop, Window.GetWindow(this), _viewModel.OrderBLL.SetMessage, PrintCallback);
                    }
                }
            }
        }

        void PrintTemplates_PrintPreview(object sender, PrintPreviewEventArgs e)
        {
            // Previews go through PreviewHelper for the current shop, handing it the event's own
            // callback.
            PreviewHelper.Execute(e.TemplateName, e.TemplateUri, _viewModel.OrderBLL.CurrentShop, e.Callback);
        }

        void PrintCallback()
        {
            _viewModel.OrderBLL.IsWaiting = false;
            // Marks are offered for the selection as it stands when the callback runs.
            SelectMarksForPrinted(GetSelectItems());
        }

        void ExportExcel(ExcelTemplateInfo execlTemplate)
        {
            if (CheckIsSelectItem())
            {
                try
                {
                    // The column choice file sits beside the template with a .config extension, so
                    // "dir/orders.xls" uses "dir/orders.config".
                    var configFile = Path.ChangeExtension(execlTemplate.TemplateFile, @".config");

                    TemplateInfo templateInfo = GTA.BLL.ExcelTemplate.GetTemplateColumns(execlTemplate);
                    SelectExportColumns selectView = new SelectExportColumns(templateInfo.ExcelColumns, configFile)
                    {
                        Owner = Window.GetWindow(this)
                    };
                    if (selectView.ShowDialog() == true)
                    {
                        templateInfo.SelectedColumns = selectView.SelectedColumns;
                        SaveFileDialog dlg = new SaveFileDialog();
                        dlg.CheckPathExists = true;
                        dlg.FileName = System.IO.Path.GetFileName(execlTemplate.TemplateFile);
                        dlg.DefaultExt = System.IO.Path.GetExtension(execlTemplate.TemplateFile);
                        dlg.Filter = string.Format("{0}|*.{0}", dlg.DefaultExt);
                        // The export runs in the background with the columns chosen in the dialog;
                        // its errors go to DefaultCallback.
                        if (dlg.ShowDialog() == true)
                        {
                            ThreadProxy.Execute<TemplateInfo, string, IEnumerable<EbayInvoice>>(_viewModel.OrderBLL.Export, templateInfo, dlg.FileName, GetSelectItems(), DefaultCallback);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }

        void ExportExcel_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.导出订单Excel);
            // The template comes from the sender's CommandParameter, not from OriginalSource.
            var param = ((ICommandSource)sender).CommandParameter as ExcelTemplateInfo;
            ExportExcel(param);
        }

        void ExportExcel2_Click(object sender, RoutedEventArgs e)
        {
            var param = ((ICommandSource)sender).CommandParameter as ExcelTemplateInfo;
            // The action depends on the header text. The three fixed entries appended by
            // GetExcelTemplate are recognised here, and any other header is a template name.
            var header = (sender as ToolButton).Header.ToString();
            // The legacy entry does nothing in this handler.
            if (header == "导出(旧版)")
            {
                return;
            }

            string path = Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates");

            if (header == "模版设置" && param.TemplateFile != null)
            {
                ExportSheet[] sheets = new OrderExportBLL().GetSheets();
                string sPath = Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates");
                var dialog = new ExprotExcelTemplateView(ShopType.Ebay, sPath, "*.xml", sheets, isAdd: true) { Owner = Window.GetWindow(this) };
                dialog.ShowDialog();
                // The selection is checked first, so its message can appear whichever button
                // closed the dialog.
                if (this.CheckIsSelectItem() && dialog.btSelect == "SaveAndExport")
                {

                    this.ExportTemplate(sheets, "");
                }
                // The template folder may have changed in the dialog, so the menu is rebuilt.
                GetExcelTemplate();
                return;
            }
            else if (header == "更多Excel")
            {
                ExportSheet[] sheets = new OrderExportBLL().GetSheets();
                var dialog = new ExportExcelDialog(ShopType.Ebay, sheets: sheets, fileName: null, filter: path, template: null, onlyAdd: true, onlyDefined: false, enableDialogDefiniedPath: false);
                dialog.ShowDialog();
                // Rebuilt before exporting, so a template added in the dialog shows up in the
                // menu.
                GetExcelTemplate();
                if (this.CheckIsSelectItem() && dialog.btSelect == "SaveAndExport")
                {

                    this.ExportTemplate(sheets, dialog.addName);
                    // The new template is addressed as "<addName>.xml" in the shop's
                    // ExcelTemplates folder.
                    string templatePath = Path.Combine(path, dialog.addName + ".xml");
                    ExcelUtility.SetTemplate(sheets, templatePath);

                }
                return;
            }
            else if (param.TemplateFile == null || param.TemplateFile.Contains(".xls"))
            {
                ExportExcel(param);
            }
            else if (this.CheckIsSelectItem())
            {
                // Otherwise the header names an XML template "<header>.xml", used with fresh
                // sheets before exporting the selection.
                ExportSheet[] sheets = new OrderExportBLL().GetSheets();
                string templatePath = Path.Combine(path, header + ".xml");
                ExcelUtility.SetTemplate(sheets, templatePath);
                this.ExportTemplate(sheets, header);

            }
        }

        /// <summary>
        /// 遍历自定义Execl
        /// </summary>
        public void GetExcelTemplate()
        {
            // Lists only the top level of the shop's ExcelTemplates folder; DirectoryInfo.GetFiles
            // throws if that folder does not exist.
            DirectoryInfo TheFolder = new DirectoryInfo(Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates"));
            var fileInfos = TheFolder.GetFiles("*.xml", SearchOption.TopDirectoryOnly);
            // A new collection is assigned each time, so bindings pick up the rebuilt list.
            this._viewModel.OrderBLL.ExportSheet = new ObservableCollection<ExcelTemplateInfo>();
            foreach (var file in fileInfos)
            {
                // The menu name is the file name with ".xml" removed, so "Daily.xml" becomes
                // "Daily".
                this._viewModel.OrderBLL.ExportSheet.Add(new ExcelTemplateInfo(file.Name.Replace(".xml", ""), 1));
            }
            // The three fixed entries always come after the templates, in this order;
            // ExportExcel2_Click matches them by header text.
            this._viewModel.OrderBLL.ExportSheet.Add(new ExcelTemplateInfo("更多Excel", 1));
            this._viewModel.OrderBLL.ExportSheet.Add(new ExcelTemplateInfo("模版设置", 1));
            this._viewModel.OrderBLL.ExportSheet.Add(new ExcelTemplateInfo("导出(旧版)", 1));
        }

        /// <summary>
        /// 使用模板导出数据
        /// </summary>
        public void ExportTemplate(ExportSheet[] sheets, string name)
        {
            string exceFile;
            // Cancelling the save dialog ends the method without exporting; name is the suggested
            // file name, and .xlsx is the first filter.
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out exceFile, name))
            {
                var items = this.GetSelectItems();

                this._viewModel.OrderBLL.IsWaiting = true;
                this._viewModel.OrderBLL.Message = "正在导出Excel……";

                // A new OrderExportBLL writes the sheets for the selected invoices in the
                // background. The callback clears the wait state and shows either the full
                // exception text or a success message.
                ThreadProxy.Execute<ExportSheet[], string, EbayInvoice[]>(new OrderExportBLL().Export, sheets, exceFile, items, (result) =>
                {
                    this._viewModel.OrderBLL.IsWaiting = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.ToString());
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("导出成功。");
                    }
                });
            }
        }

        private void SelectMarksForPrinted(EbayInvoice[] invoice)
        {

            // An empty array shows no dialog. Otherwise the chosen marks are added in the
            // background and MarksForPrintedCallBack clears the wait state.
            if (invoice.Length > 0)
            {
                var flag = new SelectMarks() { Owner = Window.GetWindow(this) };
                if (flag.ShowDialog() == true)
                {
                    _viewModel.OrderBLL.IsWaiting = true;
                    _viewModel.OrderBLL.Message = lang.WaitingUpdateMarkMessage;
                    ThreadProxy.Execute<EbayInvoice[], MemberMark[]>(_viewModel.OrderBLL.AddMark, invoice, flag.GetSelectedMarks(), MarksForPrintedCallBack);
                }
            }
        }

        void MarksForPrintedCallBack(ThreadProxyCallbackResult result)
        {
            this._viewModel.OrderBLL.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        private void DeleteSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.删除Ebay订单);
            if (CheckIsSelectItem())
            {
                // Deletion needs a confirmation that states how many orders are selected.
                if (MessageBoxHelper.Confirm(string.Format(Confirms.DeleteSelectedOrdersFormat, this.GetSelectCount())))
                {
                    var invoices = GetSelectItems();
                    ThreadProxy.Execute<EbayInvoice[]>(_viewModel.OrderBLL.DeleteInvoice, invoices, DefaultCallback);
                }
            }
        }

        /// <summary>
        /// Turns a cell into text: booleans, numbers and strings are converted. Blank, formula and
        /// error cells, null cells and read failures all give an empty string. A numeric 12 becomes
        /// "12" and 1.5 becomes "1.5".
        /// </summary>
        private string GetCellValue(ICell cell)
        {
            if (cell != null)
            {
                try
                {
                    switch (cell.CellType)
                    {

                        case CellType.Boolean:
                            return cell.BooleanCellValue.ToString();
                        case CellType.Numeric:
                            return cell.NumericCellValue.ToString();
                        case CellType.String:
                            return cell.StringCellValue;

                    }
                }
                catch
                {
                    //ignore
                }
            }
            return string.Empty;
        }

        private void SelectShipping_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.与平台同步物流方式);
            var win = new SelectShippingType() { Owner = Window.GetWindow(this) };
            if (win.ShowDialog() == true)
            {
                // The shipping types chosen in the dialog are added in the background.
                ThreadProxy.Execute<List<EbayShippingDetails>>(_viewModel.OrderBLL.AddEbayShippingDetails, win.ShippingTypeList, DefaultCallback);
            }
        }

        private void SubmitSendOut_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.与平台同步包裹信息);
            // Confirmation is asked only when something is selected, because && stops at the
            // selection check.
            if (CheckIsSelectItem() && MessageBoxHelper.Confirm(lang.ComfirmSelectOrdersSumbitSendOut))
            {
                var selectItems = GetSelectItems();
                ThreadProxy.Execute<EbayInvoice[]>(_viewModel.OrderBLL.SubmitEbayShippingType, selectItems, DefaultCallback);
            }
        }

        private void FillShipping_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.填写发货信息);
            var win = new InputLogistics() { Owner = Window.GetWindow(this) };
            // The dialog is shown modally, and nothing further happens here after it closes.
            win.ShowDialog();
        }

        private void DownloadSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Ebay订单下载);
            var force = false;

            if (CheckIsSelectItem())
            {

                if (!_viewModel.IsDownloading)
                {
                    // Collects every order ID inside the selected invoices; invoices with null
                    // ContainOrders add nothing.
                    IList<string> downloadIds = new List<string>();
                    foreach (EbayInvoice invoice in this.GetSelectItems())
                    {
                        if (invoice.ContainOrders != null)
                        {
                            foreach (EbayOrder order in invoice.ContainOrders)
                            {
                                downloadIds.Add(order.OrderID);
                            }
                        }

                    }
                    // Answering Yes sets force, asking the download to overwrite existing local
                    // data.
                    if (MessageBoxHelper.ConfirmYesNo(lang.WindowPrompt, lang.IsCover, Window.GetWindow(this)))
                    {
                        force = true;
                    }
                    // Downloads by ID with status All and no date ranges.
                    _viewModel.Download(null, null, new EbayOrderStatusCodeType[] { EbayOrderStatusCodeType.All }, downloadIds.ToArray(), force, null, null);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(lang.OrderDownloadingMessage);
                }

            }
        }

        private void ImportPostLogisticsNumbers_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.填充中国邮政物流单判断号);
            if (CheckIsSelectItem())
            {
                var selectAccount = new ChinaPostSelectAccount() { Owner = Window.GetWindow(this) };
                if (selectAccount.ShowDialog() == true)
                {
                    // The account, number type and fill type chosen in the dialog are passed with
                    // the selection to the view model in the background.
                    ThreadProxy.Execute<ChinaPostAccount, ChinaPostNumberType, ChinaPostNumberFillType, EbayInvoice[]>(_viewModel.ImportPostLogisticsNumbers, selectAccount.SelectedAccount, selectAccount.SelectedNumberType, selectAccount.SelectedFillType, GetSelectItems(), DefaultCallback);
                }
            }
        }

        private void ClearTracking_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.清除选中包裹上的物流单号);
            if (CheckIsSelectItem() && MessageBoxHelper.Confirm(string.Format(lang.ConfirmSelectClearTracking, GetSelectCount())))
            {
                try
                {
                    // Tracking numbers are cleared in memory first, then one background update is
                    // queued per package. 2 invoices with 3 packages each give 6 calls, each
                    // reporting its own errors through DefaultCallback.
                    foreach (var item in GetSelectItems())
                    {
                        foreach (var package in item.ContainPackage)
                        {
                            package.TrackingNumber = string.Empty;
                            ThreadProxy.Execute<EbayInvoice, EbayPackage>(_viewModel.OrderBLL.UpdatePackage, item, package, DefaultCallback);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }

            }
        }

        private void MarksSendOut_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.与平台同步订单标记信息);
            // Uses the same confirmation text as SubmitSendOut_Click before submitting marks.
            if (CheckIsSelectItem() && MessageBoxHelper.Confirm(lang.ComfirmSelectOrdersSumbitSendOut))
            {
                var selectItems = GetSelectItems();
                ThreadProxy.Execute<EbayInvoice[]>(_viewModel.OrderBLL.SubmitEbayMarkesSend, selectItems, DefaultCallback);
            }
        }

        void Paypal_Click(Object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Paypal邮箱账号设置);
            var win = new PaypalAccountManager();
            win.ShowDialog();
        }

        void DownLoadPaypal_Click(Object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.下载所选订单的英文地址);
            if (CheckIsSelectItem())
            {
                List<PaypalEmailInfo> infos = new List<PaypalEmailInfo>();
                // Only accounts with IsValidation set are used. With none, the user is told and
                // the account manager opens instead.
                var paypals = _paypalBll.Datas.Where(d => d.IsValidation).ToArray();
                if (paypals.Length > 0)
                {
                    _viewModel.DownloadPaypalAddress(GetSelectItems(), paypals);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(lang.PayPalNoDefaultValidation);
                    var win = new PaypalAccountManager();
                    win.ShowDialog();
                }
            }
        }

        void EmployPayPal_Click(Object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.以Paypal的地址为准);
            if (CheckIsSelectItem())
            {
                // Sets the address source of the selected invoices to PayPal in the background.
                ThreadProxy.Execute<EbayInvoice[], AddressOwnerCode>(_viewModel.OrderBLL.UpdateAddresss, GetSelectItems(), AddressOwnerCode.PayPal, DefaultCallback);
            }
        }

        void EmployeBay_Click(Object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.以Ebay的地址为准);
            if (CheckIsSelectItem())
            {
                // Sets the address source back to eBay through the same OrderBLL.UpdateAddresss
                // method.
                ThreadProxy.Execute<EbayInvoice[], AddressOwnerCode>(_viewModel.OrderBLL.UpdateAddresss, GetSelectItems(), AddressOwnerCode.eBay, DefaultCallback);
            }
        }

        void ScanningGunInput_Click(object sender, RoutedEventArgs e)
        {
            var input = string.Empty;
            // CRLF pairs are replaced first so each becomes one comma, not two. "A\r\nB C" becomes
            // "A,B,C". Only the keyword is set; no search is started here.
            if (InputDialog.ShowInputDialog("扫描枪输入(将换行、空格、跳格自动替换成逗号)", true, ref input))
            {
                //输入关键词
                _viewModel.OrderBLL.SearchValue.Keyword = input.Replace("\r\n", ",")
                    .Replace('\r', ',')
                    .Replace('\n', ',')
                    .Replace('\t', ',')
                    .Replace(' ', ',');
            }
        }

        void Ship_Click(Object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.出库);
            if (CheckIsSelectItem())
            {
                var invoices = this.GetSelectItems();
                List<EbayInvoice> hasStorage = new List<EbayInvoice>();
                List<EbayInvoice> noStorage = new List<EbayInvoice>();
                foreach (var item in invoices)
                {
                    // Invoices carrying a mark with SeqId 104 go to hasStorage; the dialog text
                    // below asks whether to deduct stock again for them.
                    if (item.Marks != null && item.Marks.FirstOrDefault(m => m.SeqId == 104) != null)
                    {
                        hasStorage.Add(item);
                    }
                    else
                    {
                        noStorage.Add(item);
                    }
                }
                bool? isYesOrNo = null;
                if (hasStorage.Count() > 0)
                {
                    StorageConfirm win = new StorageConfirm("当前选中订单包含已出库(扣库存)订单,是否需要重新扣库存？", true);
                    win.Owner = Window.GetWindow(this);
                    if (win.ShowDialog() == true)
                    {
                        isYesOrNo = win.isYesOrNo;
                    }
                    // Yes ships every selected invoice, No ships only those without that mark, and
                    // closing the dialog leaves isYesOrNo null so nothing happens. With 5 selected
                    // and 2 marked, Yes ships 5 and No ships 3.
                    if (isYesOrNo == true)
                    {
                        _viewModel.OrderBLL.IsWaiting = true;
                        ThreadProxy.Execute<EbayInvoice[], OperateResult>(_viewModel.OrderBLL.Delivery, invoices, OutDeliveryCallback);
                    }
                    else if (isYesOrNo == false)
                    {
                        if (noStorage.Count > 0)
                        {
                            _viewModel.OrderBLL.IsWaiting = true;
                            ThreadProxy.Execute<EbayInvoice[], OperateResult>(_viewModel.OrderBLL.Delivery, noStorage.ToArray(), OutDeliveryCallback);
                        }
                    }
                }
                else
                {
                    // Without marked invoices, one confirmation states the selected count before
                    // shipping all of them.
                    StorageConfirm win = new StorageConfirm($"确定将选中的 {invoices.Length} 个订单出库（扣库存）？", false);
                    win.Owner = Window.GetWindow(this);
                    if (win.ShowDialog() == true)
                    {
                        isYesOrNo = win.isYesOrNo;
                    }
                    if (isYesOrNo == true)
                    {
                        _viewModel.OrderBLL.IsWaiting = true;
                        ThreadProxy.Execute<EbayInvoice[], OperateResult>(_viewModel.OrderBLL.Delivery, invoices, OutDeliveryCallback);
                    }
                }
            }
        }

        void OutDeliveryCallback(ThreadProxyCallbackResult obj)
        {
            // Clears the wait state set before each Delivery call, whether or not it failed.
            _viewModel.OrderBLL.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                var result = obj.Result as OperateResult;
                // OperateResult counts packages. Zero failures shows the all-success message;
                // otherwise both counts are reported.
                if (result.Fail == 0)
                {
                    MessageBoxHelper.ShowMessage("选中项已全部出库（扣库存）成功。");
                }
                else
                {
                    MessageBoxHelper.ShowMessage($"批量出库（扣库存）操作中 {result.Success} 个包裹成功，{result.Fail} 个包裹失败，详情请看订单标记与包裹错误消息");
                }
            }
        }

        void Forecast_Click(Object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.预报采购);
            if (CheckIsSelectItem())
            {
                var invoices = this.GetSelectItems();
                // Asks for confirmation; the message says duplicates and products without a
                // merchant code are filtered out.
                if (invoices.Length > 0 && MessageBoxHelper.ConfirmYesNo("确定将选中的订单预报采购(预报采购重复和没有商家编码产品将自动过滤)？"))
                {
                    _viewModel.OrderBLL.IsWaiting = true;
                    ThreadProxy.Execute<EbayInvoice[], OperateResult>(_viewModel.OrderBLL.Forecast, invoices, ForecastCallback);
                }
            }
        }

        void ForecastCallback(ThreadProxyCallbackResult obj)
        {
            _viewModel.OrderBLL.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                var result = obj.Result as OperateResult;
                // Same reporting as delivery: full success, or success and failure counts per
                // package.
                if (result.Fail == 0)
                {
                    MessageBoxHelper.ShowMessage("选中项已全部预报采购成功。");
                }
                else
                {
                    MessageBoxHelper.ShowMessage($"批量预报采购操作中 {result.Success} 个包裹成功，{result.Fail} 个包裹失败，详情请看订单标记与包裹错误消息");
                }
            }
        }

        void ExeclImportLogistics_Click(Object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.批量填充订单的物流信息);
            // Any exception in this flow, including inside the two dialogs, is reported as an
            // unsupported Excel format.
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
                dlg.FilterIndex = 1;
                bool? isOpen = dlg.ShowDialog();
                if (isOpen == true)
                {
                    HSSFWorkbook workbook = ExcelHelper.ReadTemplateWorkbook(dlg.FileName);
                    // The table lives only while the two dialogs are open and is disposed after
                    // them.
                    using (DataTable originalDataTable = GenerateDataFromExcel(workbook))
                    {
                        ImprotPackageTrackingNumber upload = new ImprotPackageTrackingNumber(_viewModel.OrderBLL, originalDataTable) { Owner = Window.GetWindow(this) };
                        isOpen = upload.ShowDialog();
                        if (isOpen == true)
                        {
                            // The rows confirmed in the first dialog go to the batch logistics
                            // dialog, which shares the first dialog's owner.
                            BatchInputLogistics import = new BatchInputLogistics(_viewModel.OrderBLL, upload.Result) { Owner = upload.Owner };
                            import.ShowDialog();
                        }
                    }
                }
            }
            catch
            {
                MessageBoxHelper.ShowMessage("暂不支持当前Execl格式，请使用简单Execl格式");
            }
        }

        /// <summary>
        /// Reads the first sheet into a string table. Row 0 gives column names and later rows give
        /// data.
        /// </summary>
        private DataTable GenerateDataFromExcel(HSSFWorkbook workbook)
        {

            DataTable dt1 = new DataTable("importTable");

            var sheet = workbook.GetSheetAt(0);
            var headerRow = sheet.GetRow(0);
            for (int i = 0; i < headerRow.Cells.Count; i++)
            {
                var header = GetCellValue(headerRow.GetCell(i));
                var newColName = header;
                var repeatNum = 0;
                // Repeated headers get numbered suffixes, so three "Tracking" headers become
                // "Tracking", "Tracking(1)" and "Tracking(2)".
                while (dt1.Columns.Contains(newColName))
                {
                    repeatNum++;
                    newColName = string.Format("{0}({1})", header, repeatNum);
                }
                dt1.Columns.Add(new DataColumn(newColName, typeof(string)));
            }
            // Missing rows are skipped, as are rows whose LastCellNum is not positive; an empty
            // row's LastCellNum is -1.
            for (int i = 1; i < sheet.PhysicalNumberOfRows; i++)
            {
                var row = sheet.GetRow(i);
                if (row != null)
                {
                    // LastCellNum is one past the last cell index, so it acts as a count; it is
                    // capped at the column count. With 5 headers, a row ending at 7 reads 5 cells,
                    // and one ending at 3 reads 3 and leaves the rest null.
                    var cellLast = Math.Min(row.LastCellNum, dt1.Columns.Count);
                    if (cellLast > 0)
                    {
                        DataRow newRow = dt1.NewRow();
                        for (int j = 0; j < cellLast; j++)
                        {
                            newRow[j] = GetCellValue(row.GetCell(j));
                        }
                        dt1.Rows.Add(newRow);
                    }
                }
            }
            return dt1;
        }

        /// <summary>
        /// 预报采购库存不足
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OpenForecast_Click(Object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.预报采购库存不足);
            // Opens the purchase-forecast low-stock window modally, owned by this page's window.
            InventoryWarning window = new InventoryWarning();
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
        }

        /// <summary>
        /// 打开全部物流进仓库存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OpenInertory_Click(Object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.打开全部物流进仓库存);
            // Opens the purchase note window modally, owned by this page's window.
            PurchaseNote window = new PurchaseNote();
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
        }

        private void AddFilter_Click(object sender, RoutedEventArgs e)
        {
            // A null argument opens the filter manager for a new filter.
            OrderFilterManager orderFilterManager = new OrderFilterManager(null);
            orderFilterManager.ShowDialog();
        }
        private void EditorFilter_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's Tag holds the filter to edit; anything else is ignored.
            var flag = ((Hyperlink)sender).Tag as OrderFilterConditions;
            if (flag != null)
            {
                OrderFilterManager orderFilterManager = new OrderFilterManager(flag);
                orderFilterManager.ShowDialog();
            }

        }


        void GetSelectItemsDeclare_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.申报英文品名);
            if (CheckIsSelectItem())
            {
                // The view model takes the selected invoices for the declaration step.
                _viewModel.SetDeclare(this.GetSelectItems());
            }
        }
    }
}
