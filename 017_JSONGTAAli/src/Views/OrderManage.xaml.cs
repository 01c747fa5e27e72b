/*
 * Connects an order-management view model to the page's order list, detail pane and toolbars, and
 * turns toolbar clicks, hotkeys and config changes into view-model calls or background jobs.
 * Outside design mode, the constructor creates the view model and subscribes to events from it,
 * the list, the detail pane, two logistics configs and the custom filter store. It then builds the
 * configurable logistics buttons and registers hotkeys for categories and saved filters. Logistics
 * actions check the selection first, then run through ThreadProxy.Execute with a callback. The SMT
 * flow chains a lookup, an optional dialog and a submit, and carries the parsed company in a field
 * between those steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.CustomControls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Caching;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Ali.API;
using JSON.GTA.Utilities;
using NPOI.SS.UserModel;
using JSON.Libraries.ExcelTemplate;
using JSON.GTA.Ali;
using JSON.GTA.CaptureData;
using JSON.Trackers.Entity;
using Newtonsoft.Json;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using Key = System.Windows.Input.Key;
using TextBox = System.Windows.Controls.TextBox;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.Translators;
using LogisticsCompanyHelper = JSON.GTA.Logistics.LogisticsHelper;
using OrderList = JSON.GTA.Ali.CustomControls.MsOrderList;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderManage : Page
    {
        /// <summary>
        /// Also serves as DataContext; it is created only outside design mode, so in the designer
        /// it stays null and no event wiring exists.
        /// </summary>
        private readonly OrderManageViewModel _viewModel;
        private OnlineShop _currentShop;
        /// <summary>
        /// 和物流公司无关的物流数量
        /// </summary>
        private int _smtTridLogisticsCount = -1;
        /// <summary>
        /// 和第三方无关的物流数量
        /// </summary>
        private int _logisticsCount = -1;
        /// <summary>
        /// 常用物流按钮的数量
        /// </summary>
        private int smtThridLogisticsToolCount;
        /// <summary>
        /// 当前选择的和订单无关的第三方物流公司
        /// </summary>
        private LogisticsCompany _smtThridCompany;

        /// <summary>
        /// 是否第一次运行
        /// </summary>
        private bool isFrist = true;

        private List<string> IsConfig;

        private MemberAliLogisticsWay _lastLogistics;
        /// <summary>
        /// 订单归档
        /// </summary>
        private bool taskOrderArchive;
        /// <summary>
        /// 是否正在打印
        /// </summary>
        private bool IsPrinting;
        /// <summary>
        /// 打印临时文件
        /// </summary>
        private string printFilePath = string.Empty;

        /// <summary>
        /// Fields for named elements of the page markup; the constructor reads them only after
        /// InitializeComponent.
        /// </summary>
        internal OrderManage Root;
        internal Grid mainGrid;
        internal ToolButtonList leftTools;
        internal ToolButton toolBtnDown;
        internal ToolButton toolHighSpeed;
        internal ToolButton toolBtnSplit;
        internal ToolButton smtThridLogisticsTool;
        internal ToolButton moreOffLineLogistics;
        internal ToolButton toolLogistics;
        internal ToolButton thirdLogistics;
        internal ToolButton toolBtnLogistics;
        internal ToolButton toolbtnPrint;
        internal ToolButton toolBtnSubmitSenOut;
        internal ToolButton forecastTool;
        internal ToolButtonList rightTools;
        internal ToolButton toolBtnMsg;
        internal ToolButton markException;
        internal ToolButton markNormal;
        internal ToolButton trackLogistics;
        internal JSON.GTA.Controls.DateTimePicker searchBeginOrderDate;
        internal JSON.GTA.Controls.DateTimePicker searchEndOrderDate;
        internal ShortcutKeyButton btnResetSearch;
        internal StackPanel sendOffAndFinish;
        internal TextBlock sendOffAndFinishDisplay;
        internal System.Windows.Controls.ComboBox selectSendOffAndFinish;
        internal System.Windows.Controls.Button loadSendOffAndFinish;
        internal System.Windows.Controls.ComboBox customFilter;
        internal TextBlock listViewDisplay;
        internal OrderList listView;
        internal GridSplitter gridSplitter;
        internal OrderInfoControl orderInfo;

        public OrderManage(OnlineShop currentShop)
        {
            // Must come first, because every subscription below dereferences listView, orderInfo
            // and the toolbars.
            InitializeComponent();
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                //当前绑定的
                DataContext = _viewModel = new OrderManageViewModel(currentShop, collection =>
                {
                    return ConfirmOrders.HandOrderConfirm(collection, this);
                }, SetSelectedItems);
                _viewModel.SendMessage += SendMessage;
                _viewModel.OutInventoryEnvent += OutInventoryDeal;
                _viewModel.DownloadFinishEvent += ConfirmExpiredOrder;
                //保存当前直
                _currentShop = currentShop;
                //切换视图状态
                _viewModel.SelectedCategoryChanged += _viewModel_SelectedCategoryChanged;
                // Called once directly so the view matches the initial category before any change
                // event fires.
                SelectedCategoryChanged();
                _viewModel.SelectedFilterChanged += _viewModel_SelectedFilterChanged;
                _viewModel.ShowQuickLogisticsMessageEvent += ShowQuickLogisticsMessage;
                //模版绑定
                GetExcelTemplate();
                //列表的事件
                listView.OnBatchClick += ListView_OnBatchClick;
                // A property refresh in the detail pane reuses the list's batch handler instead of
                // a separate one.
                orderInfo.RefreshProductProperty += ListView_OnBatchClick;
                orderInfo.Recall += InsertOrders_Click;
                listView.SetLocalStateEvent += SetLocalState_Click;
                listView.GenerateRemarkEvent += GenerateRemark_Click;
                listView.PreferenceLogistics += SelectedLogistics_Click;
                listView.PreferenceNotAllot += SelectedLogisticsForNull_Click;
                listView.ClearPreference += ClearPreference_Click;
                listView.RecreatePackageCodeRemove += RecreatePackageCodeRemove_Click;
                orderInfo.RefreshOrderList += OrderInfo_RefreshOrderList;

                LogisticsConfig.Current.DisplayItemsChanged += LogisticsConfigCurrent_DisplayItemsChanged;
                // Builds the third-party buttons now; later rebuilds come through the
                // DisplayItemsChanged subscription above.
                InitThirdPartyLogisticsToolButtons();

                // Taken before InitSmtThridLogisticsToolButtons inserts anything, so it counts
                // only markup items.
                smtThridLogisticsToolCount = this.smtThridLogisticsTool.Items.Count;
                SmtThridLogisticsConfig.Current.CommonItemsChanged += Current_CommonItemsChanged;
                InitSmtThridLogisticsToolButtons();
                //自定义搜索初始化
                CustomFilterBLL.CreateInstances().FilterConditionsChanged += CustomFilterBLL_FilterConditionsChanged;

                leftTools.AddKeyList();
                rightTools.AddKeyList();

                //初始化键盘
                KeyHookBLL.Current.Addkey(GTAWindowTab.Order, "Categoryleft", "订单状态向左", "Category+");
                KeyHookBLL.Current.Addkey(GTAWindowTab.Order, "CategoryRight", "订单状态向右", "Category-");
                foreach (var cate in _viewModel.Categories)
                {
                    // Each category object is its own hotkey sender, so pressing the key sets
                    // SelectedCategory to that object directly.
                    KeyHookBLL.Current.Addkey(GTAWindowTab.Order, cate, "切换订单状态->" + cate.Title, "Category" + cate.CategoryName);
                }
                foreach (var item in this._viewModel.FilterBLL.OldGetFilterDatas())
                {
                    // Empty filters get no hotkey.
                    if (!item.IsEmpty)
                    {
                        KeyHookBLL.Current.Addkey(GTAWindowTab.Order, item, "自定义快捷搜索->" + item.FileName, item.Id.ToString());
                    }
                }
                KeyHookBLL.Current.KeyHookSpecialEvent += this.Current_KeyHookSpecialEvent;

                // On the Ding API the high-speed button is hidden.
                if (AppContext.ApiVersion == ApiVersion.Ding)
                {
                    this.toolHighSpeed.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 没有配物流的太快物流的弹框
        /// </summary>
        /// <param name="orders"></param>
        private void ShowQuickLogisticsMessage(List<AliOrder> orders)
        {
            // Off the UI thread, the method re-enters itself through Dispatcher.Invoke, which
            // blocks the caller until the dialog closes.
            if (Application.Current.IsUIThread())
            {
                // Only orders with a non-blank PreferredMessage are shown. A null list makes
                // noSetOrder null, so nothing opens.
                var noSetOrder = orders?.Where(m => !string.IsNullOrWhiteSpace(m.PreferredMessage));
                if (noSetOrder != null && noSetOrder.Count() > 0)
                {
                    // The modal dialog reports its choice through SelectedLogisticsedEvent, which
                    // goes straight to OrderBLL.SelectedLogistics.
                    AutoQuickLogistics quick = new AutoQuickLogistics(noSetOrder.ToArray());
                    quick.SelectedLogisticsedEvent += _viewModel.OrderBLL.SelectedLogistics;
                    quick.ShowDialog();
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action<List<AliOrder>>(ShowQuickLogisticsMessage), orders);
            }
        }

        /// <summary>
        /// 键盘事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Current_KeyHookSpecialEvent(GTAKeyHookNode sender, KeyEventArgs e)
        {
            // Hotkeys are shared across tabs, so nodes registered for other tabs are ignored here.
            if (sender.GTATab != GTAWindowTab.Order)
            {
                return;
            }
            if (sender.Sender is MarkItem)
            {
                // A value-type mark is applied directly. Other marks are wrapped in a
                // FrameworkElement whose Tag is the mark, so OnMark can read them like a clicked
                // element. Exception or normal is chosen by whether FunctionName starts with
                // markException's KeyName.
                var mark = sender.Sender as MarkItem;
                if (mark.Type == MarkItemType.Value)
                {
                    OnMark(mark.Value);
                }
                else
                {
                    var element = new FrameworkElement();
                    element.Tag = mark;
                    if (sender.FunctionName.IndexOf(this.markException.KeyName) == 0)
                    {
                        OnMark(element, true, MarkType.Exception);
                    }
                    else
                    {
                        OnMark(element, false, MarkType.Normal);
                    }
                }
            }
            else if (sender.Sender is LogisticsConfigItem)
            {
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
                _viewModel.SelectFilterItem = sender.Sender as OrderFilterConditions;
            }
            else if (sender.Sender is OrderManageViewModel.Category)
            {
                _viewModel.SelectedCategory = sender.Sender as OrderManageViewModel.Category;
            }
            else if (sender.Sender.Equals("Categoryleft"))
            {
                // Moves left with wrap-around: with 5 categories and index 0 selected, the last
                // one (index 4) becomes selected; otherwise index - 1.
                int index = _viewModel.Categories.IndexOf(_viewModel.SelectedCategory);
                if (index == 0)
                {
                    _viewModel.SelectedCategory = _viewModel.Categories[_viewModel.Categories.Length - 1];
                }
                else
                {
                    _viewModel.SelectedCategory = _viewModel.Categories[index - 1];
                }
            }
            else if (sender.Sender.Equals("CategoryRight"))
            {
                // Moves right with wrap-around: the last index goes to 0; any other index goes to
                // index + 1.
                int index = _viewModel.Categories.IndexOf(_viewModel.SelectedCategory);
                if (index == _viewModel.Categories.Length - 1)
                {
                    _viewModel.SelectedCategory = _viewModel.Categories[0];
                }
                else
                {
                    _viewModel.SelectedCategory = _viewModel.Categories[index + 1];
                }
            }
        }

        /// <summary>
        /// 清除优选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearPreference_Click(object sender, RoutedEventArgs e)
        {
            // Usage is recorded before the checks, so clicks that fail validation are counted too.
            FunctionRecord.Current.Record(GtaFunctions.AliOrderManage_ClearPreference);
            // Needs a selection and no archived orders. The && stops at the first failed check, so
            // the second check runs only when something is selected.
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                // ClearProferredChannelInfo runs in the background on NotArchiveOrder, and
                // DefaultCallback handles the result.
                ThreadProxy.Execute(_viewModel.ClearProferredChannelInfo, NotArchiveOrder, DefaultCallback);
            }
        }

        /// <summary>
        /// The detail pane asks for a list reload after changing orders.
        /// </summary>
        void OrderInfo_RefreshOrderList(object sender, EventArgs e)
        {
            RefreshCollection();
        }

        /// <summary>
        /// The common-logistics config changed, so the generated buttons are rebuilt.
        /// </summary>
        void Current_CommonItemsChanged(object sender, EventArgs e)
        {
            InitSmtThridLogisticsToolButtons();
        }

        /// <summary>
        /// Archive cutoff from the shop setting: the first day of the current month shifted back 3,
        /// 6 or 12 months. In month 2, Month3 gives the first day of month 11 of the previous year.
        /// Not, and any other value, give null. The setting is cast to AliShopSetting, so another
        /// setting type throws.
        /// </summary>
        private DateTime? SelectDateTime
        {
            get
            {
                var dateTime = DateTime.Now;
                switch (((AliShopSetting)AppContext.CurrentShop.Setting).SelectedArchiveTime)
                {
                    case SeparateOrderTime.Not:
                        return null;
                    case SeparateOrderTime.Month3:
                        return new DateTime(dateTime.Year, dateTime.Month, 1).AddMonths(-3);
                    case SeparateOrderTime.Month6:
                        return new DateTime(dateTime.Year, dateTime.Month, 1).AddMonths(-6);
                    case SeparateOrderTime.Year1:
                        return new DateTime(dateTime.Year, dateTime.Month, 1).AddMonths(-12);
                }
                return null;
            }
        }

        /// <summary>
        /// 自定义筛选Change
        /// </summary>
        private void CustomFilterBLL_FilterConditionsChanged(object sender, FilterConditionsChangedEventArgs e)
        {
            // Acts only when nothing is selected. It picks the saved filter whose Id matches the
            // changed one and falls back to OrderFilterConditions.Empty, so SelectFilterItem never
            // stays null.
            if (_viewModel.SelectFilterItem == null)
            {
                _viewModel.SelectFilterItem = CustomFilterBLL.CreateInstances().OldGetFilterDatas().FirstOrDefault(i => i.Id == e.FilterId);
                if (_viewModel.SelectFilterItem == null)
                {
                    _viewModel.SelectFilterItem = OrderFilterConditions.Empty;
                }
            }
        }
        /// <summary>
        /// 自定义查询改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _viewModel_SelectedFilterChanged(object sender, EventArgs e)
        {
            // Counts are recomputed before the reload so the totals match the new filter.
            _viewModel.ReCount();
            RefreshCollection();
        }

        #region 常用物流按钮初始化

        private void InitSmtThridLogisticsToolButtons()
        {
            // Does nothing until the page is initialized.
            if (IsInitialized)
            {
                bool flag;
                if (_smtTridLogisticsCount == -1)
                {
                    _smtTridLogisticsCount = this.smtThridLogisticsTool.Items.Count;
                }
                else
                {
                    // Only ToolButtons tagged with SmtThridLogisticsConfigItem are removed, so
                    // markup items survive. They are gathered first because removing from Items
                    // while enumerating it would throw.
                    var removes = new List<ToolButton>();
                    foreach (var item in this.smtThridLogisticsTool.Items)
                    {
                        flag = item is ToolButton;
                        if (flag)
                        {
                            var menueItem = (ToolButton)item;
                            if (menueItem.Tag is SmtThridLogisticsConfigItem)
                            {
                                removes.Add(menueItem);
                            }
                        }
                    }
                    foreach (var item in removes)
                    {
                        this.smtThridLogisticsTool.Items.Remove(item);
                    }
                }
                //Toolbutton

                if (SmtThridLogisticsConfig.Current.CommonItems != null && SmtThridLogisticsConfig.Current.CommonItems.Count > 0)
                {
                    // Adds the current common items back in config order.
                    foreach (var item in SmtThridLogisticsConfig.Current.CommonItems)
                    {
                        SmtThridLogisticsToolAdd(item);
                    }
                }
            }
        }

        /// <summary>
        /// 添加常用物流按钮
        /// </summary>
        /// <param name="item"></param>
        private void SmtThridLogisticsToolAdd(SmtThridLogisticsConfigItem item)
        {
            // Each button is inserted at the current index of moreOffLineLogistics, which pushes
            // that button right. For common items A then B, the result is A, B, more, so config
            // order is kept and the "more" button stays after them.
            var index = this.smtThridLogisticsTool.Items.IndexOf(moreOffLineLogistics);
            this.smtThridLogisticsTool.Items.Insert(index, CreateSmtThridLogisticsToolButton(item));
        }

        /// <summary>
        /// 创建常用物流按钮
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private ToolButton CreateSmtThridLogisticsToolButton(SmtThridLogisticsConfigItem item)
        {
            var menu = new ToolButton
            {
                Tag = item,
                Header = item.DisplayName,
                IsNew = item.IsNew
            };
            menu.Click += SmtThirdPartyLogistics_Click;
            // The KeyName built from the item's Value identifies this button for hotkey binding.
            menu.KeyName = "WarehouseOrder" + item.Value;
            return menu;
        }

        private void MoreOffLine_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliOrderManage_MoreOffLineLogistics);
            // The dialog gets copies of the non-common and common lists as ObservableCollections,
            // and its returned selection is handed to SetDisplayItems.
            var items = SmtThridShowHideConfig.ShowDialog("常用物流配置", new ObservableCollection<SmtThridLogisticsConfigItem>(SmtThridLogisticsConfig.Current.NoCommonItems), new ObservableCollection<SmtThridLogisticsConfigItem>(SmtThridLogisticsConfig.Current.CommonItems), Window.GetWindow(this));
            SmtThridLogisticsConfig.Current.SetDisplayItems(items);
        }

        void SmtThirdPartyLogistics_Click(object sender, RoutedEventArgs e)
        {
            // Relies on OriginalSource being the generated ToolButton whose Tag is a
            // SmtThridLogisticsConfigItem.
            var smtlogisItem = (SmtThridLogisticsConfigItem)((ToolButton)e.OriginalSource).Tag;
            SmtThirdPartyLogistics(smtlogisItem.Value);
        }


        private void SmtThirdPartyLogistics(string value)
        {
            // CompanyTryParse runs only when orders are selected, and it stores the parsed company
            // in _smtThridCompany for the callback.
            if (CheckIsSelectOrders() && CompanyTryParse(value, out _smtThridCompany))
            {
                // The background call gets the selected orders, a null List<AliOrder> and false;
                // its result goes to GetSmtLogisticsInfoAndSubmitThridCallback.
                ThreadProxy.Execute(_viewModel.GetLogisticsInfoForOnlie, GetSelectedItems(), default(List<AliOrder>), false, GetSmtLogisticsInfoAndSubmitThridCallback);
            }
        }

        private void GetSmtLogisticsInfoAndSubmitThridCallback(ThreadProxyCallbackResult result)
        {
            // On error, the message is shown and no submit happens.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            var infos = (IList<OnlineLogisticsInfoViewModel.DataInfo>)result.Result;
            // The selection is read again here rather than carried from the click, so it reflects
            // the list at callback time.
            var orders = GetSelectedItems();
            // The info dialog opens only when the lookup returned entries; either way the submit
            // below still runs.
            if (infos.Count > 0)
            {
                var window = new OnlineLogisticsInfo(_viewModel.CurrentShop, infos, orders) { Owner = Window.GetWindow(this) };
                window.ShowDialog();
                //窗口关闭后提交第三方运单
            }
            // Only orders with SmtIsUpdateSuccess set are submitted, together with the company
            // parsed at click time.
            ThreadProxy.Execute(_viewModel.CreateOrdersForSmt, _smtThridCompany, orders.Where(t => t.SmtIsUpdateSuccess).ToArray(), DefaultCallback);
        }



        #endregion

        #region 第三方物流按钮初始化

        private void LogisticsConfigCurrent_DisplayItemsChanged(object sender, EventArgs e)
        {
            InitThirdPartyLogisticsToolButtons();
        }



        /// <summary>
        /// 第三方物流的创建
        /// </summary>
        private void InitThirdPartyLogisticsToolButtons()
        {
            // The first call records the markup item count. Each rebuild then trims back to it:
            // with 3 static and 5 generated items, RemoveAt(3) runs five times and leaves 3, then
            // the current DisplayItems are appended.
            if (IsInitialized)
            {
                if (_logisticsCount == -1)
                {
                    _logisticsCount = thirdLogistics.Items.Count;
                }
                while (thirdLogistics.Items.Count > _logisticsCount)
                {
                    thirdLogistics.Items.RemoveAt(_logisticsCount);
                }
                foreach (var item in LogisticsConfig.Current.DisplayItems)
                {
                    thirdLogistics.Items.Add(CreateLogisticsToolButton(item));
                }
            }
        }

        /// <summary>
        /// Builds one button per config item. Items with children become submenus built
        /// recursively, and only leaves get a hotkey KeyName.
        /// </summary>
        private ToolButton CreateLogisticsToolButton(LogisticsConfigItem item)
        {
            ToolButton menu = new ToolButton();
            menu.Tag = item;
            menu.Header = item.DisplayName;
            menu.IsNew = item.IsNew;
            // Any failure while loading the icon is swallowed, and the button is kept without an
            // icon.
            try
            {
                if (!string.IsNullOrEmpty(item.Icon) && File.Exists(item.Icon))
                {
                    menu.Icon = new BitmapImage(new Uri(item.Icon));
                }
            }
            catch
            {
            }

            if (item.Children != null && item.Children.Count > 0)
            {
                foreach (var child in item.Children)
                {
                    menu.Items.Add(CreateLogisticsToolButton(child));
                }
            }
            else
            {
                // FourInOne leaves leave Parameter out of KeyName, so FourInOne items with the
                // same Event and Value share one key.
                if (item.Parameter != LabelType.FourInOne)
                {
                    menu.KeyName = "LogisticsConfigItem" + item.Event + item.Value + item.Parameter;
                }
                else
                {
                    menu.KeyName = "LogisticsConfigItem" + item.Event + item.Value;
                }
            }
            // Items whose Event is None get no click handler; parents of this kind only open their
            // submenu.
            if (item.Event != LogisticsOperateEvents.None)
            {
                menu.Click += ThirdPartyLogistics_Click;
            }
            return menu;
        }
        void ThirdPartyLogistics_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliOrderManage_ThirdPartyLogistics);
            // The Tag of the clicked ToolButton is the LogisticsConfigItem attached in
            // CreateLogisticsToolButton.
            var itemm = (LogisticsConfigItem)((ToolButton)e.OriginalSource).Tag;
            ThirdPartyLogistics(itemm);
        }

        #endregion
    }
}
