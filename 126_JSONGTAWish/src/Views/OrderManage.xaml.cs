/*
 * Shows one shop's orders in a filtered list and turns toolbar clicks, menu items and global
 * hotkeys into batch operations on the selected invoices. The constructor builds the per-shop
 * OrderBLL, which is both the binding DataContext and the `_bll` field. It subscribes to that
 * object's group, filter and refilter events, builds the dynamic third-party logistics buttons,
 * registers hotkeys and starts loading orders in the background. Most actions follow one pattern:
 * CheckIsSelectData gates on a non-empty selection, GetSelectData snapshots it, the user confirms,
 * and ThreadProxy.Execute runs a business method off the UI thread. The callback then clears the
 * waiting state and reports errors. Every list filter decision goes through `_bll.Filter`, and
 * search or filter changes end in a recount plus a list refresh marshalled to the UI thread.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Logistics;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.CustomControls;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.Print;
using JSON.GTA.Wish.ViewModels;
using JSON.Libraries.ExcelTemplate;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JSON.GTA.Wish.Views
{
    using Hyperlink = System.Windows.Documents.Hyperlink;
    using LogisticsInfo = JSON.GTA.Wish.ViewModels.LogisticsInfo;
    using OrderFilterConditions = JSON.GTA.Wish.Entity.OrderFilterConditions;
    using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;

    /// <summary>
    /// OrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderManage : Page
    {
        #region 成员与属性

        /// <summary>
        /// 重点推 BLL
        /// </summary>
        public ShopBLL ShopBLL { get; private set; }

        /// <summary>
        /// 订单业务逻辑处理类
        /// </summary>
        private OrderBLL _bll;

        /// <summary>
        /// 是否正在下载
        /// </summary>
        private bool _isDownloading;

        /// <summary>
        /// 是否正在下载
        /// </summary>
        public bool IsDownloading
        {
            // Read by the download handlers so only one download task is queued from this page at
            // a time. It is set to true right after a task is added and back to false in
            // task_TaskCompleted.
            get { return _isDownloading; }
            set
            {
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                }
            }
        }

        /// <summary>
        /// 用于动态创建第三方物流工具栏按钮时记录自定义按钮数量,以便清空动态添加的按钮
        /// </summary>
        private int _trirdLogisticsCount = -1;
        #endregion

        #region 构造函数

        /// <summary>
        /// 初始化
        /// </summary>
        public OrderManage(OnlineShop currentShop)
        {
            // Must run first: every named control used below (invoiceList, thirdLogistics,
            // toolList, selectSendOffAndFinish) only exists after the XAML is loaded.
            InitializeComponent();

            // The shop helper's data is needed before the page is shown. When SPDatas is still
            // null, BeginInitialize and EndInitialize are chained inline so initialization
            // finishes inside the constructor.
            ShopBLL = ShopBLL.CreateInstance(currentShop);
            if (ShopBLL.SPDatas == null)
            {
                ShopBLL.EndInitialize(ShopBLL.BeginInitialize());
            }
            // The same OrderBLL object serves as the binding source for the XAML and as the `_bll`
            // field that every handler in this page works through. It must be assigned before any
            // of the calls that follow, since they all dereference `_bll`.
            DataContext = _bll = OrderBLL.CreateInstance(currentShop);
            // Each change of the selected order group re-evaluates whether the "load shipped and
            // finished" panel is shown.
            _bll.SelectedDisplayGroupChanged += new EventHandler<OrderBLL.ChangedEventArgs<WishOrderGroup>>(_bll_SelectedDisplayGroupChanged);
            // Run once here so the panel matches the group that is selected when the page opens,
            // before any change event has fired.
            SetSendOffAndFinishControls();

            // The list view asks OwnerListView_Filter for every invoice, so visibility in the list
            // is decided entirely by `_bll.Filter`.
            invoiceList.OwnerListView.Filter += OwnerListView_Filter;

            // When the business object requests a refilter, the page recounts and refreshes the
            // list; Search and ResetSearch reuse the same handler.
            _bll.ReFilter += OrderBLL_ReFilter;

            // Starts the asynchronous order load; the list fills once EndInitialize receives the
            // invoices.
            initialize();

            // Fills `_bll.ExportSheet` with the Excel export entries, which relies on `_bll`
            // already being set.
            GetExcelTemplate();
            // Whenever the configured logistics buttons change, the toolbar is rebuilt; the
            // finalizer removes this subscription again.
            LogisticsConfig.Current.DisplayItemsChanged += LogisticsConfigCurrent_DisplayItemsChanged;
            // Builds the initial set of dynamic logistics buttons after the subscription is in
            // place.
            InitThirdPartyLogisticsToolButtons();

            // These subscriptions go to whatever OrderBLL.CreateInstance returns for the shop. A
            // filter selection change recounts and refreshes, and a filter definition change may
            // pick a filter when none is selected.
            OrderBLL.CreateInstance(currentShop).SelectedFilterChanged += SelectedFilterChanged;
            OrderBLL.CreateInstance(currentShop).FilterConditionsChanged += CustomFilterBLL_FilterConditionsChanged;
            toolList.AddKeyList();


            // Hotkeys are registered against the customer-orders tab. Each registration pairs a
            // sender object with a function name, and Current_KeyHookSpecialEvent later branches
            // on the type or value of that sender.
            KeyHookBLL.Current.Addkey(GTAWindowTab.wl_CustomerOrders, "Categoryleft", "订单状态向左", "Category+");
            KeyHookBLL.Current.Addkey(GTAWindowTab.wl_CustomerOrders, "CategoryRight", "订单状态向右", "Category-");
            // One hotkey per display group. The group object itself is the sender, so pressing the
            // key selects exactly that group.
            foreach (WishOrderGroup d in _bll.DisplayGroups)
            {
                KeyHookBLL.Current.Addkey(GTAWindowTab.wl_CustomerOrders, d, "切换订单状态->" + d.Title, "Category" + d.Key);

            }

            // Only saved custom filters get a hotkey; empty filter entries are skipped, and the
            // filter's Id is used as the function name.
            foreach (var d in _bll.Filters)
            {
                if (!d.IsEmpty)
                {
                    KeyHookBLL.Current.Addkey(GTAWindowTab.wl_CustomerOrders, d, "自定义快捷搜索->" + d.FileName, d.Id.ToString());
                }
            }
            // A single handler receives every hook event from KeyHookBLL and filters out those
            // belonging to other tabs.
            KeyHookBLL.Current.KeyHookSpecialEvent += Current_KeyHookSpecialEvent;
        }
        private void Current_KeyHookSpecialEvent(GTAKeyHookNode sender, KeyEventArgs e)
        {
            // KeyHookBLL.Current is shared across tabs, so events registered for any other tab
            // return immediately.
            if (sender.GTATab != GTAWindowTab.wl_CustomerOrders) { return; }

            // The branches are tried in a fixed order. Typed senders (marks, logistics items,
            // report templates, Excel templates, filters, groups) come first. Then come the two
            // string keys for stepping between groups, and last any text that parses as a local
            // order status.
            MarkItem mark = sender.Sender as MarkItem;
            if (mark != null)
            {
                // A mark counts as an exception mark when its function name begins with the
                // KeyName of exceptionMark (IndexOf returns 0).
                bool isException = sender.FunctionName.IndexOf(exceptionMark.KeyName) == 0;
                if (isException)
                    OnMark(mark, isException, MarkType.OrderException);
                else
                    OnMark(mark, isException, MarkType.Normal);
            }
            else if (sender.Sender is LogisticsConfigItem)
            {
                // A logistics config item runs the same operation as clicking its toolbar button.
                ThirdPartyLogistics(sender.Sender as LogisticsConfigItem);
            }
            else if (sender.Sender is ReportTemplate)
            {
                // Report templates print the selection, and Excel templates export it, through the
                // same methods the menu clicks use.
                PrintSelect(sender.Sender as ReportTemplate);

            }
            else if (sender.Sender is ExcelTemplateInfo)
            {
                ExportExcel(sender.Sender as ExcelTemplateInfo);
            }
            else if (sender.Sender is OrderFilterConditions)
            {
                // Filter and group senders are the very objects registered in the constructor, so
                // the hotkey selects that exact filter or group.
                _bll.SelectFilterItem = sender.Sender as OrderFilterConditions;
            }
            else if (sender.Sender is WishOrderGroup)
            {
                _bll.SelectedDisplayGroup = sender.Sender as WishOrderGroup;
            } 
            else if (sender.Sender.Equals("Categoryleft"))
            {
                // Steps one group to the left and wraps around at the start. With 5 groups, index
                // 3 becomes 2 and index 0 becomes 4.
                int groupcount = CollectionExt.IndexOf(_bll.DisplayGroups, _bll.SelectedDisplayGroup);
                if (groupcount == 0)
                { 
                    _bll.SelectedDisplayGroup = _bll.DisplayGroups[_bll.DisplayGroups.Length-1]; } 
                else
                {
                    _bll.SelectedDisplayGroup = _bll.DisplayGroups[groupcount-1]; ;
                }
            }
            else if (sender.Sender.Equals("CategoryRight"))
            { 
                // Steps one group to the right and wraps around at the end. With 5 groups, index 1
                // becomes 2 and index 4 becomes 0.
                int groupcount = CollectionExt.IndexOf(_bll.DisplayGroups, _bll.SelectedDisplayGroup);

                if (groupcount == (_bll.DisplayGroups.Length-1))
                {
                    _bll.SelectedDisplayGroup = _bll.DisplayGroups[0]; }
                else
                {
                    _bll.SelectedDisplayGroup = _bll.DisplayGroups[groupcount+1];
                }
            }
            else
            {
                // Any other sender whose text parses as a WishOrderLocalStatus name moves the
                // selected orders to that status. Text that does not parse does nothing.
                WishOrderLocalStatus c;
                if (Enum.TryParse(sender.Sender.ToString(), out c))
                {
                    SetLocalState(c);
                }
            }
        }
        /// <summary>
        /// Detaches this page's handler from the shared LogisticsConfig.Current when the page is
        /// finalized.
        /// </summary>
        ~OrderManage()
        {
            LogisticsConfig.Current.DisplayItemsChanged -= LogisticsConfigCurrent_DisplayItemsChanged;
        }

        /// <summary>
        /// 异步加载订单数据
        /// </summary>
        private void initialize()
        {
            // BeginInitialize runs on a worker thread, and the lambda runs with its result. On
            // error the message names the shop nickname and this page's Title, and EndInitialize
            // still receives null. Either way EndInitialize is called once.
            ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[]>(_bll.BeginInitialize, (result) =>
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(string.Format(Lang.InitializingFailedMessageFormat, _bll.CurrentShop.Nickname, Title, result.Error), null);
                    _bll.EndInitialize(null);
                    return;
                }
                _bll.EndInitialize((JSON.GTA.Wish.Entity.WishInvoice[])result.Result);
            });
        }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            int count = ShopBLL.SPDatas.Count;
        }
        #endregion

        #region 预览与更多搜索
        void _bll_SelectedDisplayGroupChanged(object sender, OrderBLL.ChangedEventArgs<WishOrderGroup> e)
        {
            SetSendOffAndFinishControls();
        }

        private void LoadSendOffAndFinish_Click(object sender, RoutedEventArgs e)
        {
            DateTimeSpan item = selectSendOffAndFinish.SelectedItem as DateTimeSpan;
            if (item != null)
            {
                // Only proceeds after the user confirms loading the chosen period. The prompt
                // warns that loading more shipped and finished orders uses more memory.
                if (MessageBoxHelper.Confirm(string.Format("确定加载的<B>{0}</B>，仅包括已发货和已完成(<Font Color='Red'>加载越多越占内存，导致电脑卡顿</Font>)？",item.Title)))
                {
                    // The waiting flag and message are set before the background load starts;
                    // LoadSendOffAndFinishOrderCallback clears both.
                    _bll.IsWaiting = true;
                    _bll.Message = Lang.LoadOrderWaitMessage;
                    ThreadProxy.Execute<DateTimeSpan>(_bll.LoadSendOffAndFinishOrder, item, LoadSendOffAndFinishOrderCallback );
                }
            }
        }
        private void LoadSendOffAndFinishOrderCallback(ThreadProxyCallbackResult obj)
        {
            // Clears the waiting state first, then recomputes the panel visibility, and only
            // afterwards reports any error.
            _bll.IsWaiting = false;
            _bll.Message = string.Empty;
            SetSendOffAndFinishControls();
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }
        private void SetSendOffAndFinishControls()
        {
            // The panel is shown only when the selected group is OnShipping or Delay and at least
            // one month span is available. In that case the first span is preselected and the
            // method returns early; every other case collapses it.
            if (_bll.SelectedDisplayGroup.LocalStatus == WishOrderLocalStatus.OnShipping || _bll.SelectedDisplayGroup.LocalStatus == WishOrderLocalStatus.Delay)
            {
                if (_bll.MonthItems.Count > 0)
                {
                    this.sendOffAndFinish.Visibility = System.Windows.Visibility.Visible;
                    if(selectSendOffAndFinish.SelectedIndex == -1)
                    {
                        selectSendOffAndFinish.SelectedIndex = 0;
                    }
                    selectSendOffAndFinish.SelectedItem = _bll.MonthItems.FirstOrDefault();
                    return;
                }
            }
            this.sendOffAndFinish.Visibility = System.Windows.Visibility.Collapsed;

        }
        private void ScanningGunInput_Click(object sender, RoutedEventArgs e)
        {
            string keywords = string.Empty;
            if (InputDialog.ShowInputDialog("扫描枪输入(将换行、空格、跳格自动替换成逗号)", true, ref keywords))
            {
                // Every separator becomes a comma, and "\r\n" is replaced before the single
                // characters so a Windows line break yields one comma rather than two. Example:
                // "A1\r\nB2 C3" becomes "A1,B2,C3".
                this.searchKeyword.Text = keywords.Replace("\r\n", ",").Replace('\r', ',').Replace('\n', ',').Replace('\t', ',').Replace(' ', ',');
            }
        }

        private void Search_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the search option re-runs the search with the current keyword.
            Search();
        }
        #endregion

        #region 第三方物流

        private void LogisticsConfigCurrent_DisplayItemsChanged(object sender, EventArgs e)
        {
            InitThirdPartyLogisticsToolButtons();
        }

        /// <summary>
        /// 初始化工具栏上第三方物流按钮
        /// </summary>
        private void InitThirdPartyLogisticsToolButtons()
        {
            // Skipped until the page is initialized, because thirdLogistics only holds its
            // XAML-defined items after that.
            if (this.IsInitialized)
            {
                // On the first run, the number of items declared in XAML is remembered. Everything
                // after that index counts as a dynamic button.
                if (_trirdLogisticsCount == -1)
                {
                    _trirdLogisticsCount = thirdLogistics.Items.Count;
                }
                // Removes previously added dynamic buttons. Example: 2 static items plus 3 added
                // buttons give 5; the loop removes index 2 three times, leaving the original 2
                // before the new set is added.
                while (thirdLogistics.Items.Count > _trirdLogisticsCount)
                {
                    //清空配置按钮钱添加的按钮
                    thirdLogistics.Items.RemoveAt(_trirdLogisticsCount);
                }
                // Appends one button per configured display item, in configuration order.
                foreach (LogisticsConfigItem item in LogisticsConfig.Current.DisplayItems)
                {
                    thirdLogistics.Items.Add(CreateLogisticsToolButton(item));
                }
            }
        }

        /// <summary>
        /// 根据物流配置创建物流按钮
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private ToolButton CreateLogisticsToolButton(LogisticsConfigItem item)
        {
            ToolButton btn = new ToolButton();
            // The config item is kept in Tag so ThirdPartyLogistics_Click can recover it from the
            // clicked button.
            btn.Tag = item;
            btn.Header = item.DisplayName;
            btn.IsNew = item.IsNew;
            try
            {
                // The icon is loaded only from an existing file path. Any failure while creating
                // the image is swallowed, leaving the button without an icon.
                if (!string.IsNullOrEmpty(item.Icon) && File.Exists(item.Icon))
                {
                    btn.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(item.Icon));
                }
            }
            catch
            {
            }
            // Child items become nested sub-buttons, built recursively by this same method.
            if (item.Children != null)
            {
                foreach (LogisticsConfigItem child in item.Children)
                {
                    btn.Items.Add(CreateLogisticsToolButton(child));
                }
            }
            // Only items with a real operation get a click handler. Items whose Event is Nothing
            // act purely as containers for their children.
            if (item.Event != LogisticsOperateEvents.Nothing)
            {
                btn.Click += ThirdPartyLogistics_Click;
            }
            return btn;
        }
        /// <summary>
        /// 执行第三方物流操作
        /// </summary>
        /// <param name="item"></param>
        private void ThirdPartyLogistics(LogisticsConfigItem item)
        {
            string value = "";
            LogisticsCompany company;
            // `item.Value` is accepted either as a plain LogisticsCompany name or in a
            // "Name-Suffix" form. In the second form the suffix comes back in `value`, which is
            // passed on when creating orders. If neither form parses, nothing happens.
            if (Enum.TryParse(item.Value, out company) || CompanyTryParseCDEKSystem(item.Value, out company, out value))
            {
                switch (item.Event)
                {
                    case LogisticsOperateEvents.CreateOrderByLogisticsInfo:
                        if (CheckIsSelectData())
                        {
                            // Creates the carrier-side orders in the background for the selected
                            // invoices, passing the company and the parsed suffix.
                            ThreadProxy.Execute<LogisticsCompany, JSON.GTA.Wish.Entity.WishInvoice[], string>(_bll.CreateOrdersForLogistics, company, GetSelectData(), value, DefaultCallback);
                        }
                        break;
                    case LogisticsOperateEvents.GetLogisticsInfo:
                        if (CheckIsSelectData())
                        {
                            ThreadProxy.Execute<LogisticsCompany, JSON.GTA.Wish.Entity.WishInvoice[]>(_bll.GetLogisticsInfo, company, GetSelectData(), DefaultCallback);
                        }
                        break;
                    case LogisticsOperateEvents.PrintLabels:
                        if (CheckIsSelectData())
                        {
                            // GetPrintLabelsForLogistics takes the array by ref and may replace
                            // it. A false return means none of the orders can be used with this
                            // carrier, so a message is shown and nothing is printed.
                            JSON.GTA.Wish.Entity.WishInvoice[] invoice = GetSelectData();

                            if (!_bll.GetPrintLabelsForLogistics(company, ref invoice))
                            {
                                MessageBoxHelper.ShowMessage(string.Format(Formats.NotUsableOrderForPrintLabels, DisplayHelper.GetDisplayName(company)));
                                return;
                            }
                            // After labels are produced, the user is offered to mark the printed
                            // orders.
                            SelectMarksForPrinted(invoice);
                        }
                        break;
                    case LogisticsOperateEvents.GetPrintLabels2:
                        // Needs a selection and a configured label type; with LabelType.None the
                        // event does nothing.
                        if (CheckIsSelectData() && item.Parameter != LabelType.None)
                        {
                            JSON.GTA.Wish.Entity.WishInvoice[] invoice = GetSelectData();
                            List<LogisticsPacket> packets = new List<LogisticsPacket>();
                            List<JSON.GTA.Wish.Entity.WishInvoice> invoices = new List<JSON.GTA.Wish.Entity.WishInvoice>();

                            foreach (JSON.GTA.Wish.Entity.WishInvoice p in invoice)
                            {
                                // Only invoices whose LogisticsCompany text equals the company's
                                // display name are turned into packets. Each packet joins its
                                // order IDs with commas and lists one PickingList per order line,
                                // with the material text left empty.
                                if (p.LogisticsCompany == DisplayHelper.GetDisplayName(company))
                                {
                                    packets.Add(new LogisticsPacket(
                                        p.PackageID, 
                                        string.Join(",", p.OrderList.Select(s => { return s.OrderID; })), 
                                        p.TrackingNumber, 
                                        p.PostAccountId, 
                                        AppContext.CurrentShop.Nickname, 
                                        p.OrderList.Select(s => new PickingList(
                                            s.SKU, 
                                            s.ProductID, 
                                            s.ProductImageUrl, 
                                            s.DeclareTradeNameCN, 
                                            s.DeclareTradeName, 
                                            s.Price, 
                                            s.DeclareWeight, 
                                            s.SkuDisplayText, 
                                            s.ProductName, 
                                            s.Quantity, 
                                            "", /*材质*/ 
                                            1, 
                                            s.ShipNote, 
                                             s.InventoryPositions)).ToArray()));
                                // The invoice list is kept free of duplicates; it later comes back
                                // as the callback's Tag.
                                if (!invoices.Contains(p))
                                {
                                    invoices.Add(p);
                                }
                                }
                                
                            }
                            if (packets.Any())
                            {

                                _bll.IsWaiting = true;
                                _bll.Message = "正在生成" + DisplayHelper.GetDisplayName(company) + "标签";
                                ILogistics5 logistics5 = JSON.GTA.LogisticsFactory.Factory.CreateLogistics5(company);
                                // Label generation runs in the background with the label type and
                                // packets. The trailing `invoices` argument is returned to
                                // GetLablesCallBack as `result.Tag`.
                                ThreadProxy.Execute<ILogistics5, LabelType, LogisticsPacket[], ShopType, bool>(JSON.GTA.LogisticsFactory.Factory.GetLables, logistics5, item.Parameter, packets.ToArray(), ShopType.Wish,
                                    GetLablesCallBack, invoices);
                            }
                            else
                            {

                                MessageBoxHelper.ShowMessage(string.Format(Formats.NotUsableOrderForPrintLabels, DisplayHelper.GetDisplayName(company)));
                            }
                        }
                        break;
                    default:
                        // Every other event goes to the carrier's ILogistics3 implementation when
                        // it has one. The logistics object is disposed by the using block either
                        // way.
                        using (ILogistics2 logistics = JSON.GTA.LogisticsFactory.Factory.CreateLogistics2(company, ""))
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

        private void GetLablesCallBack(ThreadProxyCallbackResult result)
        {
            // The waiting state is cleared before anything else, so it resets whether or not
            // generation failed.
            _bll.IsWaiting = false;
            _bll.Message = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                // The mark dialog is offered only when the label call returned true and the
                // invoice list came back as the Tag.
                if (result.Result as bool? == true)
                {
                    List<JSON.GTA.Wish.Entity.WishInvoice> invoice = result.Tag as List<JSON.GTA.Wish.Entity.WishInvoice>;
                    if (invoice != null)
                    {
                        SelectMarksForPrinted(invoice.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// 判断物流公司扩展格式
        /// </summary>
        /// <param name="value"></param>
        /// <param name="company"></param>
        /// <param name="cdekJoin"></param>
        /// <returns></returns>
        private bool CompanyTryParseCDEKSystem(string value, out LogisticsCompany company, out string cdekJoin)
        {
            // Splits on '-' and drops empty parts. Only a two-part value such as "Name-Suffix"
            // fills `cdekJoin` with the second part. The return value is always the enum parse of
            // the first part, so "Name" alone parses with an empty `cdekJoin`.
            var array = value.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            string cdekSystem = string.Empty;
            cdekJoin = string.Empty;
            if (array != null && array.Length == 2)
            {
                if (!string.IsNullOrWhiteSpace(array[0]))
                {
                    cdekJoin = array[1];
                    cdekSystem = array[0];
                }
            }
            return Enum.TryParse(array[0], out company);
        }

        private void ThirdPartyLogistics_Click(object sender, RoutedEventArgs e)
        {
            // Records the use of this function before acting.
            FunctionRecord.Current.Record(GtaFunctions.wl_ThirdPartyLogistics);
            // The clicked button is taken from `e.OriginalSource`; its Tag was set to its config
            // item in CreateLogisticsToolButton.
            LogisticsConfigItem item = (LogisticsConfigItem)((ToolButton)e.OriginalSource).Tag;
            ThirdPartyLogistics(item);
        }

        /// <summary>
        /// 第三方物流配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThirdPartyLogisticsConfig_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_ThirdPartyLogisticsConfig);
            // The manager edits copies of both lists, so nothing changes unless the dialog is
            // accepted.
            ThirdpartyLogisticsManager manager = new ThirdpartyLogisticsManager(
                new ObservableCollection<LogisticsConfigItem>(LogisticsConfig.Current.AllItems),
                new ObservableCollection<LogisticsConfigItem>(LogisticsConfig.Current.DisplayItems));
            if (manager.ShowDialog() == true)
            {
                if (manager.SelectLogistics != null)
                {
                    // Applying the chosen display items goes through
                    // LogisticsConfig.Current.SetDisplayItems.
                    LogisticsConfig.Current.SetDisplayItems(manager.SelectLogistics.ToArray());
                }
                // The full logistics list is saved only when
                // LinqExtension.IsEmptyAndGreaterThanZero returns true for it.
                if (LinqExtension.IsEmptyAndGreaterThanZero(manager.AllLogistics))
                {
                    LogisticsConfig.Current.SaveAllLogistics(manager.AllLogistics);
                }
            }
        }

        #endregion

        #region 事件处理器

        #region 3.2	订单下载
        private void HighDownload_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_HighDownload);
            // Ignored while an earlier download task from this page is still running.
            if (!IsDownloading)
            {
                DownloadOrder download = new DownloadOrder(true);
                if (download.ShowDialog() == true)
                {
                    // The advanced download passes the chosen shops with no date range, always
                    // requests these four online states, and sets the final flag to true.
                    var task = new GTATask(Lang.DownloadOrderTaskTitle, new Action<WishShop[], DateTime?, DateTime?, JSON.GTA.Wish.Entity.WishOrderOnlineState[], bool, GTATask>(_bll.HighDownloadOrder), true, true, download.Shops, null, null, new JSON.GTA.Wish.Entity.WishOrderOnlineState[] { JSON.GTA.Wish.Entity.WishOrderOnlineState.PendingFulfillment, JSON.GTA.Wish.Entity.WishOrderOnlineState.PendingApproval, JSON.GTA.Wish.Entity.WishOrderOnlineState.RequiresReview,JSON.GTA.Wish.Entity.WishOrderOnlineState.Shipped }, true);
                    TaskEngine.AddTask(task);
                    // The completion handler resets IsDownloading, which unlocks the download
                    // buttons again.
                    task.TaskCompleted += task_TaskCompleted;
                    IsDownloading = true;
                }
            }
        }

        private void DownloadAll_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_DownloadAll);
            if (!IsDownloading)
            {
                DownloadOrder download = new DownloadOrder(false);
                if (download.ShowDialog() == true)
                {
                    // A fresh one-element array holds the enum's default value. It is replaced by
                    // the four standard states only when "All" was chosen in the dialog.
                    var state = new JSON.GTA.Wish.Entity.WishOrderOnlineState[1];
                    if (download.OrderStatus == JSON.GTA.Wish.Entity.OrderDownloadStatus.All)
                    {
                        state = new JSON.GTA.Wish.Entity.WishOrderOnlineState[] { JSON.GTA.Wish.Entity.WishOrderOnlineState.PendingFulfillment, JSON.GTA.Wish.Entity.WishOrderOnlineState.PendingApproval, JSON.GTA.Wish.Entity.WishOrderOnlineState.RequiresReview,JSON.GTA.Wish.Entity.WishOrderOnlineState.Shipped };
                    }
                    // Same task as the advanced download, but with the dialog's date range and the
                    // final flag set to false.
                    var task = new GTATask(Lang.DownloadOrderTaskTitle, new Action<WishShop[], DateTime?, DateTime?, JSON.GTA.Wish.Entity.WishOrderOnlineState[], bool, GTATask>(_bll.HighDownloadOrder), true, true, download.Shops, download.StartDateTime, download.EndDateTime, state, false);
                    TaskEngine.AddTask(task);
                    task.TaskCompleted += task_TaskCompleted;
                    IsDownloading = true;
                }
            }
        }


        void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsDownloading = false;
        }

        private void DownloadSelected_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_DownloadSelected);
            if (CheckIsSelectData())
            {
                var invoices = GetSelectData();
                // ConfirmYesNoCancel yields true, false or null. Null means cancel and skips the
                // download; yes or no becomes the boolean passed to DownloadSelected.
                var isConver = MessageBoxHelper.ConfirmYesNoCancel(lang.IsConver, Window.GetWindow(this));
                if (isConver.HasValue)
                {
                    ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], bool>(_bll.DownloadSelected, invoices, Convert.ToBoolean(isConver), DefaultCallback);
                }
            }
        }
        #endregion

        #region 更新本地状态

        public bool CheckIsSelectData()
        {
            // The gate used by almost every batch action. It shows a message and returns false
            // when no order is selected.
            if (invoiceList.OwnerListView.SelectedItems.Count > 0)
            {
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.NotSelectedToOrder);
                return false;
            }
        }
        public JSON.GTA.Wish.Entity.WishInvoice[] GetSelectData()
        {
            // Returns a new array snapshot of the currently selected invoices, in selection order.
            return invoiceList.OwnerListView.SelectedItems.Cast<JSON.GTA.Wish.Entity.WishInvoice>().ToArray();
        }


        private void SubmitSendOut_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_SubmitSendOut);
            if (CheckIsSelectData() && MessageBoxHelper.Confirm(lang.ComfirmSelectOrdersSumbitSendOut))
            {
                // Submits the selected packages in the background after confirmation.
                ThreadProxy.Execute(_bll.SubmitPackages, GetSelectData(), DefaultCallback);
            }
        }
        private void ModifySendOut_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectData() && MessageBoxHelper.Confirm(lang.ComfirmSelectOrdersModifySendOut))
            {
                // Uses the same SubmitPackages call as SubmitSendOut, with a different
                // confirmation text.
                ThreadProxy.Execute(_bll.SubmitPackages, GetSelectData(), DefaultCallback);
            }
        }

        private void FillShipping_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_FillShipping);
            // Opens the logistics input dialog; no selection is needed.
            InputLogistics input = new InputLogistics();
            input.ShowDialog();
        }

        private void ImportPostLogisticsNumbers_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_ImportPostLogisticsNumbers);
            if (CheckIsSelectData())
            {
                JSON.GTA.ControlLibrary.ChinaPostSelectAccount account = new JSON.GTA.ControlLibrary.ChinaPostSelectAccount();
                account.Owner = Window.GetWindow(this);
                // The China Post account, number type and fill type chosen in the dialog drive
                // ImportPostLogisticsNumbers for the selected invoices.
                if (account.ShowDialog() == true)
                {
                    ThreadProxy.Execute<ChinaPostAccount, ChinaPostNumberType, ChinaPostNumberFillType, JSON.GTA.Wish.Entity.WishInvoice[]>(_bll.ImportPostLogisticsNumbers,
                        account.SelectedAccount, account.SelectedNumberType, account.SelectedFillType, GetSelectData(), DefaultCallback);
                }
            }
        }
        #endregion

        #region 生成标签
        private void PrintSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_PrintSelect);
            MenuItem menuItem = (MenuItem)e.OriginalSource;
            // The template comes from the menu item's CommandParameter; anything that is not a
            // ReportTemplate becomes null and is ignored by PrintSelect.
            ReportTemplate template = ((ICommandSource)e.OriginalSource).CommandParameter as ReportTemplate;
            PrintSelect(template);
        }

        private void PrintSelect(ReportTemplate template)
        {
            if (template != null)
            {
                // An empty template is a placeholder entry that opens a template manager instead
                // of printing.
                if (template.IsEmpty)
                {
                    // The placeholder named "更多模版下载" with Location "more" opens the online
                    // template browser. Any other placeholder opens the local "Orders" template
                    // manager. Both send preview requests to PrintTemplates_PrintPreview.
                    if (template.ReportName == "更多模版下载" && template.Location == "more")
                    {
                        PrintTemplateOnlineView viewer = new PrintTemplateOnlineView(ShopType.Wish);
                        viewer.PrintPreview += this.PrintTemplates_PrintPreview;
                        viewer.ShowDialog();
                    }
                    else
                    {
                        PrintTemplateView viewer = new PrintTemplateView(ShopType.Wish, "Orders");
                        viewer.Owner = Window.GetWindow(this);
                        viewer.PrintPreview += this.PrintTemplates_PrintPreview;
                        viewer.ShowDialog();
                    }
                }
                else if (CheckIsSelectData())
                {
                    // Printing sets the waiting state here. `_bll.SetMessage` receives progress
                    // text, and PrintCallback runs when printing finishes.
                    _bll.IsWaiting = true;
                    _bll.Message = lang.LoadPrintOrderData;
                    PrintHelper.Execute(GetSelectData(), template, _bll.CurrentShop, Window.GetWindow(this), _bll.SetMessage, PrintCallback);

                }
            }
        }
        #endregion

        #region 设置本地状态
        /// <summary>
        /// 移动订单状态
        /// </summary>
        /// <param name="localStatus">目标状态</param>
        private void SetLocalState(WishOrderLocalStatus localStatus)
        {
            // GetSelectData is called once for the count shown in the confirmation and again for
            // the actual update.
            if (CheckIsSelectData()
                && MessageBoxHelper.Confirm(string.Format(Confirms.MoveTheSelectedOrders,
                    GetSelectData().Length, DisplayHelper.GetDisplayName(localStatus))))
            {
                ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], WishOrderLocalStatus>(_bll.UpdateLocalStatus, GetSelectData(), localStatus, DefaultCallback);
            }
        }

        private void SetLocalState_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_SetLocalState);
            MenuItem menuItem = (MenuItem)e.OriginalSource;
            // The menu item's Header holds the target status value itself, so it is cast straight
            // back to WishOrderLocalStatus.
            WishOrderLocalStatus localStatus = (WishOrderLocalStatus)menuItem.Header;
            SetLocalState(localStatus);
        }
        #endregion

        #region 标记
        /// <summary>
        /// 异常订单标记
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExceptionOrderMarks_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_ExceptionOrderMarks);
            // Toolbar marking always passes false for isException. Only the hotkey path derives
            // that flag from the function name.
            OnMark(e.OriginalSource, false, MarkType.OrderException);
        }

        /// <summary>
        /// 订单标记
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NormalOrderMarks_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_NormalOrderMarks);
            OnMark(e.OriginalSource, false, MarkType.Normal);
        }

        /// <summary>
        /// 标记
        /// </summary>
        /// <param name="originalSource"></param>
        /// <param name="isException"></param>
        /// <param name="markType"></param>
        private void OnMark(object originalSource, bool isException, MarkType markType)
        {
            // The clicked element's Tag carries the MarkItem.
            MarkItem markItem = ((FrameworkElement)originalSource).Tag as MarkItem;
            OnMark(markItem, isException, markType);
        }

        private void OnMark(MarkItem mark, bool isException, MarkType markType)
        {
            // A Sort item opens the mark management view for this mark type instead of marking
            // orders.
            if (mark.Type == MarkItemType.Sort)
            {
                MarkView.ShowDialog(Window.GetWindow(this), markType);
            }
            else
            {
                if (CheckIsSelectData())
                {
                    // The markType after the callback comes back as `result.Tag`, which lets
                    // DefaultCallback show the exception-order notice.
                    ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], MarkItem, bool>(_bll.SetMarks, GetSelectData(), mark, isException, DefaultCallback, markType);
                }
            }
        }
        #endregion

        #region 打印模版

        private void PrintTemplates_PrintPreview(object sender, PrintPreviewEventArgs e)
        {
            // Previews from either template manager are rendered for the current shop, and the
            // viewer's callback is passed through.
            PreviewHelper.Execute(e.TemplateName, e.TemplateUri, _bll.CurrentShop, e.Callback);
        }

        private void PrintCallback()
        {
            _bll.IsWaiting = false;
            // Marks are offered for the orders selected at the moment printing finishes.
            SelectMarksForPrinted(GetSelectData());
        }
        private void SelectMarksForPrinted(JSON.GTA.Wish.Entity.WishInvoice[] invoice)
        {
            // An empty array skips the dialog entirely.
            if (invoice.Length > 0)
            {
                SelectMarks window = new SelectMarks(false);
                window.Owner = System.Windows.Window.GetWindow(this);
                if (window.ShowDialog() == true)
                {
                    // Shows waiting text while AddMark applies the marks chosen in the dialog to
                    // the given invoices.
                    _bll.IsWaiting = true;
                    _bll.Message = lang.WaitingUpdateMarkMessage;
                    ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], MemberMark[]>(_bll.AddMark, invoice, window.GetSelectedMarks(), MarksForPrintedCallBack);
                }
            }
        }

        private void MarksForPrintedCallBack(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                _bll.IsWaiting = false;
            }
        }
        #endregion

        #region 快速变更
        private void FastChangeShipping_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_FastChangeShipping);
            if (CheckIsSelectData())
            {
                // Asks before the local logistics information is used to update the online
                // shipping data.
                if (MessageBoxHelper.ConfirmYesNo(string.Format(lang.DetermineOperating, "“本地物流信息”", "“线上物流信息”")))
                {
                    ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[]>(_bll.FastChangeShipping, GetSelectData(), DefaultCallback);
                }
            }
        }

        private void FastChangeAddress_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_FastChangeAddress);
            if (CheckIsSelectData())
            {
                // Asks before the local shipping address is used to update the online address.
                if (MessageBoxHelper.ConfirmYesNo(string.Format(lang.DetermineOperating, "“本地线上发货地址”", "“线上发货地址”")))
                {
                    ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[]>(_bll.FastChangeAddress, GetSelectData(), DefaultCallback);
                }
            }
        }
        #endregion

        private void GenerateRemark_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_GenerateRemark);
            if (CheckIsSelectData())
            {
                GenerateRemark remarkFormat = new GenerateRemark();
                remarkFormat.Owner = Window.GetWindow(this);
                if (remarkFormat.ShowDialog() == true)
                {
                    // Each selected invoice's LocalRemark is rebuilt from the chosen format. The
                    // invoices are the objects held by the list, so the change is visible at once.
                    foreach (JSON.GTA.Wish.Entity.WishInvoice invoice in GetSelectData())
                    {
                        invoice.LocalRemark = remarkFormat.RemarkFormat(invoice);
                    }
                }
                // Saves the invoices with the field label "备注" through UpdateInvoices.
                ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], string>(_bll.UpdateInvoices, GetSelectData(), "备注", DefaultCallback);
            }
        }

        private void UsedLogistics_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_UsedLogistics);
            SelectShippingType window = new SelectShippingType(_bll.CurrentShop);
            if (window.ShowDialog() == true)
            {
                // Adds every shipping service selected in the dialog to the shop's shipping
                // details.
                _bll.AddShippingDetails(window.ShippingList.SelectedItems.Cast<JSON.GTA.Wish.Entity.WishShippingService>().ToList());
            }
        }

        private void ExportExcel_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_ExportExcel);
            // Here the template comes from the sender's CommandParameter rather than the original
            // source.
            ExcelTemplateInfo excelTemplate = ((ICommandSource)sender).CommandParameter as ExcelTemplateInfo;
            ExportExcel(excelTemplate);

        }
        private void ExportExcel(ExcelTemplateInfo execlTemplate)
        {

            // A template without a file opens the .xls template manager for the shop's
            // ExcelTemplates folder. Afterwards OrderExcelTemplate.Current.Init reloads the
            // template list.
            if (string.IsNullOrWhiteSpace(execlTemplate.TemplateFile))
            {
                string templatePath = Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates");
                new ExprotExcelTemplateView(ShopType.Wish, templatePath, "*.xls") { Owner = Window.GetWindow(this) }.ShowDialog();
                OrderExcelTemplate.Current.Init();
            }
            else if (CheckIsSelectData())
            {
                try
                {
                    // The column choice is remembered in a file beside the template, e.g.
                    // "Orders.xls" gives "Orders.config".
                    string filterPath = Path.ChangeExtension(execlTemplate.TemplateFile, ".config");
                    TemplateInfo template = ExcelTemplate.GetTemplateColumns(execlTemplate);
                    SelectExportColumns selectExport = new SelectExportColumns(template.ExcelColumns, filterPath) { Owner = Window.GetWindow(this) };
                    if (selectExport.ShowDialog() == true)
                    {
                        //导出文件，并打开
                        template.SelectedColumns = selectExport.SelectedColumns;
                        SaveFileDialog fs = new SaveFileDialog();
                        fs.CheckPathExists = true;
                        // The save dialog proposes the template's own file name and extension.
                        fs.FileName = Path.GetFileName(execlTemplate.TemplateFile);
                        fs.DefaultExt = Path.GetExtension(execlTemplate.TemplateFile);
                        fs.Filter = string.Format("{0}|*.{0}", fs.DefaultExt);
                        if (fs.ShowDialog() == true)
                        {
                            // The export itself runs in the background; its errors arrive through
                            // DefaultCallback rather than this catch block.
                            ThreadProxy.Execute<TemplateInfo, string, IEnumerable<JSON.GTA.Wish.Entity.WishInvoice>>(_bll.Export, template, fs.FileName, GetSelectData(), DefaultCallback);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures while reading the template columns or showing the dialogs.
                    MessageBoxHelper.ShowMessage(ex.Message);
                }


            }
        }

        private void ExportExcel2_Click(object sender, RoutedEventArgs e)
        {
            ExcelTemplateInfo execlTemplate = ((ICommandSource)sender).CommandParameter as ExcelTemplateInfo;
             // The action is chosen by the button's Header text. The three fixed names match the
             // entries appended in GetExcelTemplate; any other header is a template name.
             var excelType = ((ToolButton)sender).Header.ToString();
            // The "导出(旧版)" entry does nothing in this handler.
            if (excelType == "导出(旧版)") return;
            string templatePath = Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates");
            // "模版设置" opens the .xml template manager on the current sheet layout. If it closes
            // with SaveAndExport and orders are selected, they are exported. The list of entries
            // is reloaded in every case.
            if (excelType == "模版设置" && execlTemplate.TemplateFile != null)
            {
                var bll = new OrderExportBLL();
                ExportSheet[] sheets = bll.GetSheets(); 
                string path = Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates");
                ExprotExcelTemplateView excel = new ExprotExcelTemplateView(ShopType.Wish, path, "*.xml",sheets)
                { Owner = Window.GetWindow(this) };
                excel.ShowDialog();
                if (CheckIsSelectData() && excel.btSelect == "SaveAndExport")
                {
                    ExportTemplate(sheets, "");
                }
                GetExcelTemplate();
                return;
            }
            else if (excelType == "更多Excel")
            {
                // "更多Excel" lets the user define a new layout. On SaveAndExport with a selection,
                // the orders are exported under the entered name and ExcelUtility.SetTemplate is
                // called with `<name>.xml` in the templates folder.
                var bll = new OrderExportBLL();
                ExportSheet[] sheet = bll.GetSheets(); 
                ExportExcelDialog excel = new ExportExcelDialog(ShopType.Wish, sheet,
                null, templatePath, null, true, false, false);
                excel.ShowDialog();
                GetExcelTemplate();
                if (CheckIsSelectData() && excel.btSelect == "SaveAndExport")
                {
                    string outPath = System.IO.Path.Combine(templatePath, excel.addName + ".xml");
                    ExportTemplate(sheet, excel.addName);
                    ExcelUtility.SetTemplate(sheet, outPath);
                }
            }
            else
            {
                // Templates without a file name, or whose file name contains ".xls", take the
                // older ExportExcel path.
                if (execlTemplate.TemplateFile == null || execlTemplate.TemplateFile.Contains(".xls"))
                {
                    ExportExcel(execlTemplate);
                }
                else if (CheckIsSelectData())
                {
                    // Otherwise the header is treated as an .xml template name.
                    // ExcelUtility.SetTemplate is called with the sheets and that path before
                    // exporting.
                    var bll = new OrderExportBLL();
                    ExportSheet[] sheets = bll.GetSheets(); 
                    string outPath = System.IO.Path.Combine(templatePath, excelType + ".xml");
                    ExcelUtility.SetTemplate(sheets, outPath);
                    ExportTemplate(sheets, excelType);
                }
            }
        }

        public void GetExcelTemplate()
        {
            // Only .xml files directly in the shop's ExcelTemplates folder are listed; subfolders
            // are ignored.
            var dir = new System.IO.DirectoryInfo(System.IO.Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates"));
            var exceltmp = dir.GetFiles("*.xml", System.IO.SearchOption.TopDirectoryOnly);

            // The collection is replaced, not cleared, each time this runs.
            _bll.ExportSheet = new System.Collections.ObjectModel.ObservableCollection<ExcelTemplateInfo>();
            foreach (var item in exceltmp)
            {
                // Each file becomes an entry named without its extension, e.g. "Daily.xml" becomes
                // "Daily".
                _bll.ExportSheet.Add(new ExcelTemplateInfo(item.Name.Replace(".xml", ""), 1));
            }
            // The three fixed entries always come last, in this order, after the file-based ones.
            _bll.ExportSheet.Add(new ExcelTemplateInfo("更多Excel", 1));
            _bll.ExportSheet.Add(new ExcelTemplateInfo("模版设置", 1));
            _bll.ExportSheet.Add(new ExcelTemplateInfo("导出(旧版)", 1));
        }

        public void ExportTemplate(ExportSheet[] sheets, string name)
        {
            string filePath;
            // `name` is the proposed file name; nothing happens when the save dialog is cancelled.
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out filePath, name))
            {
                // The selection is captured before the background work starts, so later selection
                // changes do not affect this export.
                var invoices = GetSelectData();
                _bll.IsWaiting = true;
                _bll.Message = "正在导出Excel……";
                ThreadProxy.Execute<ExportSheet[], string, JSON.GTA.Wish.Entity.WishInvoice[]>(new OrderExportBLL().Export, sheets, filePath, invoices,
                    (result) =>
                    {
                        // The completion lambda clears the waiting flag and then reports either
                        // the full error text or success.
                        _bll.IsWaiting = false;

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



        private void MergerAll_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_MergerAll);
            // Three choices: ignore already merged orders, merge fully, or cancel. Cancel is both
            // the escape result and the only choice that stops the merge.
            string result = MessageBoxHelper.ShowDialogWindow(Lang.ConfirmTitle
                , Confirms.IsIgnoreAlreadyMerged, new string[] { Keywords.IgnroeMergedButton, Keywords.FullMergerButten, Keywords.CancelButton }
            , Keywords.IgnroeMergedButton, Keywords.CancelButton);
            if (result != Keywords.CancelButton)
            {
                // Merges every invoice in the list view's Items, not just the selected ones. The
                // flag is true only for the "ignore merged" button.
                var invoices = invoiceList.OwnerListView.Items.Cast<JSON.GTA.Wish.Entity.WishInvoice>().ToArray();
                ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], bool>(_bll.MergerInvoice, invoices, result == Keywords.IgnroeMergedButton, DefaultCallback);
            }
        }

        private void MergerSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_MergerSelect);
            if (CheckIsSelectData())
            {
                // Merging the selection always passes false, so already merged orders are not
                // skipped.
                ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], bool>(_bll.MergerInvoice, GetSelectData(), false, DefaultCallback);
            }
        }

        private void SplitSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_SplitSelect);
            if (CheckIsSelectData())
            {
                // Splits the selected invoices in the background.
                ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], JSON.GTA.Wish.Entity.WishInvoice[]>(_bll.SplitInvoice, GetSelectData(), DefaultCallback);
            }
        }

        private void DeleteSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_DeleteSelect);
            // Deletion needs a selection and an explicit yes.
            if (CheckIsSelectData() && MessageBoxHelper.ConfirmYesNo(lang.DetermineDeleteOrder, Window.GetWindow(this)))
            {
                ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[]>(_bll.DeleteWishInvoice, GetSelectData(), DefaultCallback);
            }
        }

        private void InputSelectedLogistics_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_InputSelectedLogistics);
            if (CheckIsSelectData())
            {
                // Opens the batch editor prefilled with the selected invoices.
                BatchInputLogistics batch = new BatchInputLogistics(GetSelectData());
                batch.Owner = Window.GetWindow(this);
                batch.ShowDialog();
            }
        }

        private void ExeclImportLogistics_Click(object sender, RoutedEventArgs e)
        {
            // Any exception inside this block, including a workbook that cannot be read as HSSF,
            // shows the single "format not supported" message.
            try
            {
                FunctionRecord.Current.Record(GtaFunctions.wl_ExeclImportLogistics);

                OpenFileDialog oFile = new OpenFileDialog();
                oFile.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
                oFile.FilterIndex = 1;
                if (oFile.ShowDialog() == true)
                {
                    HSSFWorkbook workbook = ExcelHelper.ReadTemplateWorkbook(oFile.FileName);
                    // The table built from the first sheet is disposed once both dialogs have
                    // closed.
                    using (var table = GenerateDataFromExcel(workbook))
                    {
                        ImprotPackageTrackingNumber import = new ImprotPackageTrackingNumber(table);
                        import.Owner = Window.GetWindow(this);
                        if (import.ShowDialog() == true)
                        {
                            // Rows the import dialog produces open in the batch logistics editor,
                            // owned by the same window.
                            new BatchInputLogistics(import.Result) { Owner = import.Owner }.ShowDialog();
                        }
                    }
                }
            }
            catch
            {
                MessageBoxHelper.ShowMessage("暂不支持当前Execl格式，请使用简单Execl格式");
            }

        }

        private DataTable GenerateDataFromExcel(HSSFWorkbook workbook)
        {
            DataTable table = new DataTable("importTable");
            // Row 0 of the first sheet supplies the column names; every column is stored as a
            // string.
            var sheet = workbook.GetSheetAt(0);
            var HeaderRow = sheet.GetRow(0);
            for (int i = 0; i < HeaderRow.Cells.Count; i++)
            {
                var colum = GetCellValue(HeaderRow.GetCell(i));//读取表头值

                var tmpColum = colum;
                int j = 0;
                // Repeated header names get a counter, so three "单号" headers become "单号", "单号(1)"
                // and "单号(2)".
                while (table.Columns.Contains(tmpColum))
                {
                    j++;
                    tmpColum = string.Format("{0}({1})", colum, j);
                }
                table.Columns.Add(new DataColumn(tmpColum, typeof(System.String)));
            }

            // Data starts at row 1. Null rows are skipped, and rows with no cells add nothing.
            for (int i = 1; i < sheet.PhysicalNumberOfRows; i++)
            {
                var XSSFRow = sheet.GetRow(i);
                if (XSSFRow != null)
                {
                    // Copies no more cells than there are columns. Example: a row whose
                    // LastCellNum is 5 under 3 headers copies cells 0 to 2.
                    var j = Math.Min(XSSFRow.LastCellNum, table.Columns.Count);
                    if (j > 0)
                    {
                        var dataow = table.NewRow();
                        for (int t = 0; t < j; t++)
                        {
                            dataow[t] = GetCellValue(XSSFRow.GetCell(t));
                        }
                        table.Rows.Add(dataow);
                    }
                }
            }
            return table;
        }

        private string GetCellValue(NPOI.SS.UserModel.ICell cell)
        {
            if (cell != null)
            {
                try
                {
                    // Boolean, numeric and string cells are converted. Every other type, a null
                    // cell, or a read that throws yields an empty string. Numeric cells use
                    // double's default text, so a tracking number stored as a number comes back as
                    // its numeric value.
                    switch (cell.CellType)
                    {
                        case NPOI.SS.UserModel.CellType.Boolean:
                            return cell.BooleanCellValue.ToString();
                        case NPOI.SS.UserModel.CellType.Numeric:
                            return cell.NumericCellValue.ToString();
                        case NPOI.SS.UserModel.CellType.String:
                            return cell.StringCellValue;
                    }
                }
                catch { }
            }
            return string.Empty;
        }

        private void BatchInputLogistics_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_BatchInputLogistics);
            // The cast picks the constructor that takes a list of LogisticsInfo, opening an empty
            // batch editor not tied to the selection.
            BatchInputLogistics batch = new BatchInputLogistics((IList<LogisticsInfo>)null);
            batch.Owner = Window.GetWindow(this);
            batch.ShowDialog();
        }

        private void CustomInfo_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_CustomInfo);
            if (CheckIsSelectData())
            {
                // Opens the declaration editor for the selected invoices.
                BatchUpdateDeclare window = new BatchUpdateDeclare(GetSelectData());
                window.ShowDialog();
            }
        }

        private void LookMessage_Click(object sender, RoutedEventArgs e)
        {
            WishTicket ticketWindow = new WishTicket();
            ticketWindow.ShowDialog();
        }

        private void AddFilter_Click(object sender, RoutedEventArgs e)
        {
            // A null argument opens the manager for a new filter; the edit link passes the
            // existing filter instead.
            OrderFilterManager manager = new OrderFilterManager(null);
            manager.ShowDialog();
        }

        private void EditorFilter_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            // The hyperlink's Tag carries the filter to edit; other Tag values do nothing.
            OrderFilterConditions filter = link.Tag as OrderFilterConditions;
            if (filter != null)
            {
                OrderFilterManager manager = new OrderFilterManager(filter);
                manager.ShowDialog();
            }

        }

        private void CustomFilterBLL_FilterConditionsChanged(object sender, FilterConditionsChangedEventArgs e)
        {
            // Only acts when no filter is selected. It picks the filter whose Id matches the
            // change and falls back to OrderFilterConditions.Empty, so SelectFilterItem is never
            // left null.
            if (_bll.SelectFilterItem == null)
            {
                _bll.SelectFilterItem = OrderBLL.CreateInstance(AppContext.CurrentShop).Filters.FirstOrDefault(i => i.Id == e.Id);
                if (_bll.SelectFilterItem == null)
                {
                    _bll.SelectFilterItem = OrderFilterConditions.Empty;
                }
            }
        }

        private void SelectedFilterChanged(object sender, EventArgs e)
        {
            // A new filter selection recounts the groups and refreshes the list, the same work as
            // OrderBLL_ReFilter.
            _bll.ReCount();
            ReFreshOrderList();
        }

        private void ScanSubmit_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_ScanSubmit);
            // Opens the scan-and-submit dialog; no selection is needed.
            SubmitOrders sub = new SubmitOrders();
            sub.ShowDialog();
        }

        private void Ship_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_Ship);
            if (CheckIsSelectData())
            {
                var invoices = GetSelectData();
                List<JSON.GTA.Wish.Entity.WishInvoice> iasStorage = new List<JSON.GTA.Wish.Entity.WishInvoice>();
                List<JSON.GTA.Wish.Entity.WishInvoice> noStorage = new List<JSON.GTA.Wish.Entity.WishInvoice>();
                foreach (JSON.GTA.Wish.Entity.WishInvoice item in invoices)
                {
                    // Invoices carrying a mark whose SeqId is 104 go into iasStorage, the rest
                    // into noStorage.
                    if (item.Marks != null && item.Marks.FirstOrDefault(m => m.SeqId == 104) != null)
                    {
                        iasStorage.Add(item);
                    }
                    else
                    {
                        noStorage.Add(item);
                    }
                }
                bool? result = null;
                // When some selected orders are in iasStorage, the dialog decides the scope. Yes
                // delivers all selected orders; No delivers only noStorage. Example: 5 selected
                // with 2 marked gives 5 or 3 orders. Closing the dialog leaves result null and
                // nothing runs.
                if (iasStorage.Count() > 0)
                {
                    StorageConfirm confim = new StorageConfirm("当前选中订单包含已出库(扣库存)订单,是否需要重新扣库存？", true);
                    confim.Owner = Window.GetWindow(this);
                    if (confim.ShowDialog() == true)
                    {
                        result = confim.isYesOrNo;
                    }
                    if (result == true)
                    {
                        //库存重新扣库存
                        _bll.IsWaiting = true;
                        ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], OperateResult>(_bll.Delivery, invoices, DeliveryCallback);
                    }
                    else if (result == false && noStorage.Count > 0)
                    {
                        //没有出库的
                        _bll.IsWaiting = true;
                        ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], OperateResult>(_bll.Delivery, noStorage.ToArray(), DeliveryCallback);
                    }
                }
                else
                {
                    // With no marked orders, one confirmation covers all selected orders.
                    StorageConfirm confim = new StorageConfirm(string.Format("确定将选中的 {0} 个订单出库（扣库存）？", invoices.Length), false);
                    confim.Owner = Window.GetWindow(this);
                    if (confim.ShowDialog() == true)
                    {
                        result = confim.isYesOrNo;
                    }
                    if (result == true)
                    {
                        _bll.IsWaiting = true;
                        ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], OperateResult>(_bll.Delivery, invoices, DeliveryCallback);
                    }
                }
            }
        }

        private void DeliveryCallback(ThreadProxyCallbackResult obj)
        {
            _bll.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            OperateResult result = obj.Result as OperateResult;
            // Zero failures reports full success. Otherwise both counts are shown, and the
            // per-package details are left in marks and package error messages.
            if (result.Fail == 0)
            {
                MessageBoxHelper.ShowMessage("选中项已全部出库（扣库存）成功。");
            }
            else
            {
                MessageBoxHelper.ShowMessage(string.Format("批量出库（扣库存）操作中 {0} 个包裹成功，{1} 个包裹失败，详情请看订单标记与包裹错误消息", result.Success, result.Fail));
            }
        }

        private void Forecast_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_Forecast);
            if (CheckIsSelectData())
            {
                var invoices = GetSelectData();
                if (invoices.Count() > 0)
                {
                    // The prompt tells the user that duplicate forecasts and items without a
                    // merchant code are filtered out automatically.
                    if (MessageBoxHelper.ConfirmYesNo("确定将选中订单预报采购(预报采购重复和没有商家编码将自动过滤)？"))
                    {
                        _bll.IsWaiting = true;
                        ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], OperateResult>(_bll.ForecastDelivery, invoices, ForecastDeliveryCallback);
                    }
                }
            }
        }

        private void ForecastDeliveryCallback(ThreadProxyCallbackResult obj)
        {
            _bll.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            OperateResult result = obj.Result as OperateResult;
            // Same reporting scheme as DeliveryCallback, for the purchase forecast.
            if (result.Fail == 0)
            {
                MessageBoxHelper.ShowMessage("选中项已全部预报出库成功。");
            }
            else
            {
                MessageBoxHelper.ShowMessage(string.Format("批量预报出库操作中 {0} 个包裹成功，{1} 个包裹失败，详情请看订单标记与包裹错误消息", result.Success, result.Fail));
            }
        }

        private void OpenForecast_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_OpenForecast);
            // Both windows open without any order selection.
            JSON.GTA.ControlLibrary.InventoryWarning win = new JSON.GTA.ControlLibrary.InventoryWarning() { Owner = Window.GetWindow(this) };
            win.ShowDialog();
        }

        private void OpenInertory_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.wl_OpenInertory);
            JSON.GTA.ControlLibrary.PurchaseNote win = new JSON.GTA.ControlLibrary.PurchaseNote() { Owner = Window.GetWindow(this) };
            win.ShowDialog();
        }

        private void LookNotifiy_Click(object sender, RoutedEventArgs e)
        {
            WishNotifyLook win = new WishNotifyLook() { Owner = Window.GetWindow(this) };
            win.ShowDialog();
        }

        private void TheConsignorCountries_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectData())
            {
                var countrys = WishCountryInfo.EnsureInstance().Datas;
                // A single mapping field lets the user pick a sender country by its English name.
                var maps = UserInterfaceFactory.Common.Mapping<string, string>("发货人国家批量修改", new string[] { "发件人国家" }, countrys.Select(p => p.CountryEnName).ToArray(), true);
                if (maps != null)
                {
                    foreach (var item in GetSelectData())
                    {
                        // The chosen English name is mapped back to its country code and stored on
                        // each selected invoice's TemporaryCountry.
                        item.TemporaryCountry = countrys.FirstOrDefault(o => o.CountryEnName == maps.Values.FirstOrDefault()).CountryCode;
                    }
                    // The changes are then saved with the field label "发货人国家".
                    ThreadProxy.Execute<JSON.GTA.Wish.Entity.WishInvoice[], string>(_bll.UpdateInvoices, GetSelectData(), "发货人国家", DefaultCallback);
                }
            }
        }
        /// <summary>
        /// 来自线程的回调
        /// </summary>
        /// <param name="result"></param>
        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            // Errors show their message. A successful exception-mark operation, recognized by the
            // MarkType returned as the Tag, shows a notice pointing to the exception-order group.
            // Other successes show nothing.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else if (result.Tag as MarkType?  == MarkType.OrderException)
            {
                string YesButton = "确定";
                string cancelButton = "取消"; 
                  MessageBoxHelper.ShowDialogWindow("提示", "标记成功，请到”异常订单“进行查看！", SettingKeys.Wish_PrintConfig,
                       new string[] { YesButton, cancelButton }, YesButton, cancelButton, false);
            }
        }
        #endregion
        #region 重新筛选

        private void OwnerListView_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
        {
            // Each invoice is tested against the current Wish shop; the list shows only invoices
            // for which `_bll.Filter` returns true.
            e.Accepted = _bll.Filter((JSON.GTA.Wish.Entity.WishInvoice)e.Item, _bll.CurrentWishShop);
        }

        private void OrderBLL_ReFilter(object sender, EventArgs e)
        {
            // Recounting comes before the refresh so group totals and visible rows come from the
            // same filter state.
            _bll.ReCount();
            ReFreshOrderList();
        }
        private void ReFreshOrderList()
        {
            // Refresh touches the list view, so calls from worker threads re-enter this method
            // through Dispatcher.Invoke, which waits until the UI thread has run it.
            if (Application.Current.IsUIThread())
            {
                invoiceList.OwnerListView.Refresh();
            }
            else
            {
                Dispatcher.Invoke(new Action(ReFreshOrderList));
            }
        }

        /// <summary>
        /// 处理回车键搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Search_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            DatePicker dp = sender as DatePicker;
            // Enter always searches. Clearing a TextBox or DatePicker also searches, so emptying a
            // box restores the results without pressing Enter.
            if (e.Key == Key.Return || (tb != null && tb.Text == "") || (dp != null && dp.Text == ""))
            {
                Search();
            }
        }

        private void Search()
        {
            // The keyword is trimmed and applied, then the same recount and refresh as a refilter
            // request runs.
            _bll.SearchOption.Search(searchKeyword.Text.Trim());
            OrderBLL_ReFilter(this, EventArgs.Empty);
        }
        private void RefreshOrderList()
        {
            // Refreshes the list view directly, without the thread check done in ReFreshOrderList.
            this.invoiceList.OwnerListView.Refresh();
        }
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            _bll.SearchOption.Search(searchKeyword.Text.Trim());
            OrderBLL_ReFilter(this, EventArgs.Empty);
        }
        private void ResetSearch_Click(object sender, RoutedEventArgs e)
        {
            // Reset selects the first search option, clears the keyword and both dates, applies an
            // empty search and refreshes the list.
            _bll.SearchOption = _bll.SearchOptionList[0];
            this.searchKeyword.Text = null;
            this.searchBeginTime.SelectedDateTime = null;
            this.searchEndTime.SelectedDateTime = null;
            _bll.SearchOption.Search("");
            OrderBLL_ReFilter(this, EventArgs.Empty);
        }
        #endregion
    }
}
