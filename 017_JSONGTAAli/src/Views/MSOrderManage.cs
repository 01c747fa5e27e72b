using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using JSON.GTA.Ali.BLL;
using Category = JSON.GTA.Ali.BLL.Category;
using JSON.GTA.Ali.CustomControls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.ComponentModel;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.ClientEngine;
using ConvertExt = JSON.GTA.ConvertExt;
using GTAKeyHookNode = JSON.GTA.ControlLibrary.GTAKeyHookNode;
using GTAWindowTab = JSON.GTA.ControlLibrary.GTAWindowTab;
using KeyHookBLL = JSON.GTA.ControlLibrary.KeyHookBLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MSOrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class MSOrderManage : System.Windows.Controls.Page
    {
        private readonly JSON.GTA.Ali.BLL.MSOrderBLL _msOrderBLL;
        private JSON.GTA.Ali.BLL.QuickOnlineSubmitBLL _quickOnlineSubmitBLL;

        private int _smtTridLogisticsCount = -1;
        private int _logisticsCount = -1;

        private int smtThridLogisticsToolCount;
        /// <summary>
        /// 通过配置文件记录商品类型的检索
        /// </summary>
        private static string selectProducsTypeConfig;

        private bool hasLoadData;

        private JSON.GTA.Logistics.LogisticsCompany _smtThridCompany;
        private bool taskOrderArchive;
        private System.Collections.Generic.List<string> IsConfig;
        private JSON.GTA.API.Contract.MemberAliLogisticsWay _lastLogistics;
        public bool OrderSortIsAsc = true;

        public MSOrderManage(OnlineShop shop)
        {
            // This field is static, so the settings path of the most recently constructed page
            // applies to every instance.
            selectProducsTypeConfig = System.IO.Path.Combine(shop.PlatformSettingPath, "SelectProducsTypeConfig.txt");
            InitializeComponent();
            GetLogisticsTracking();
            // In SMT mode the BLL is bound to the given shop. Otherwise it is created without one.
            if (JSON.GTA.BLL.GTASetting.Current.AliShopModelValue == AliShopModelType.Single)
            {
                _msOrderBLL = MSOrderBLL.CreateInstance(shop, ShowOrderAddressError);
            }
            else
            {
                _msOrderBLL = MSOrderBLL.CreateInstance(null, ShowOrderAddressError);
            }
            _msOrderBLL.FailureDetails += OrderFailureDialog;
            DataContext = _msOrderBLL;
            setOrderStateShowType();
            _quickOnlineSubmitBLL = QuickOnlineSubmitBLL.Current;

            GetExcelTemplate();

            _msOrderBLL.LoadingDataFinish += _msOrderBLL_LoadingDataFinish;
            _msOrderBLL.DownloadFinishEvent += _msOrderBLL_DownloadFinishEvent;
            _msOrderBLL.OutInventoryEnvent += OutInventoryDeal;
            _msOrderBLL.SelectedCategoryChanged += _msOrderBLL_SelectedCategoryChanged;
            SelectedCategoryChanged();
            _msOrderBLL.SelectedFilterChanged += _msOrderBLL_SelectedFilterChanged;

            _msOrderBLL.ShowQuickLogisticsMessageEvent += ShowQuickLogisticsMessage;

            listView.OnBatchClick += ListView_OnBatchClick;
            listView.SetLocalStateEvent += SetLocalState_Click;
            listView.GenerateRemarkEvent += GenLocalRemark_Click;
            listView.PreferenceLogistics += SelectedLogistics_Click;
            listView.PreferenceNotAllot += SelectedLogisticsForNull_Click;
            listView.ClearPreference += ClearPreference_Click;
            listView.RecreatePackageCodeRemove += RecreatePackageCodeRemove_Click;
            listView.SetterLogistics += ListView_SetterLogistics;

            msOrderInfo.RefreshProductProperty += ListView_OnBatchClick;
            msOrderInfo.RefreshOrderList += MsOrderInfo_RefreshOrderList;
            LogisticsConfig.Current.DisplayItemsChanged += LogisticsConfigCurrent_DisplayItemsChanged;
            InitThirdPartyLogisticsToolButtons();
            SmtThridLogisticsConfig.Current.CommonItemsChanged += Current_CommonItemsChanged;
            smtThridLogisticsToolCount = smtThridLogisticsTool.Items.Count;
            InitSmtThridLogisticsToolButtons();
            leftTools.AddKeyList();
            rightTools.AddKeyList();

            // Wraps through the status tabs with keys. Per-category shortcuts are registered with
            // the name "Category" plus the category name.
            KeyHookBLL.Current.Addkey(GTAWindowTab.MsOrder, "Categoryleft", "订单状态向左", "Category+");
            KeyHookBLL.Current.Addkey(GTAWindowTab.MsOrder, "CategoryRight", "订单状态向右", "Category-");
            foreach (var c in _msOrderBLL.Categories)
            {
                KeyHookBLL.Current.Addkey(GTAWindowTab.MsOrder, c, "切换订单状态->" + c.Title, "Category" + c.CategoryName);
            }

            // The key hook event is shared by all tabs, so the handler filters out other tabs
            // itself.
            KeyHookBLL.Current.KeyHookSpecialEvent += Current_KeyHookSpecialEvent;


            if (File.Exists(OrderRemarkCustomBLL.DownloadUrl))
            {
                BatchExportLocalNote.Visibility = Visibility;
            }
            Loaded += MSOrderManage_Loaded;
        }
        /// <summary>
        /// 显示订单地址弹框
        /// </summary>
        /// <returns></returns>
        public bool ShowOrderAddressError(List<AliOrder> orders)
        {
            // The BLL calls this from worker threads, and a dialog must be created on the UI
            // thread. Invoke blocks the caller until the dialog closes and then unboxes its bool
            // answer.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<List<AliOrder>, bool>(orderAddressDialog), orders);
        }
        /// <summary>
        /// 订单地址弹框
        /// </summary>
        /// <param name="orders"></param>
        /// <returns></returns>
        public bool orderAddressDialog(List<AliOrder> orders)
        {
            OrderAddressErrorDialog orderAddress = new OrderAddressErrorDialog(orders);
            var isDialogCancel = orderAddress.ShowDialog();
            // A dialog closed without setting DialogResult gives null, which counts as false here.
            return isDialogCancel.HasValue && isDialogCancel.Value;
        }


        void MSOrderManage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires every time the page is shown again. initialize() runs only once per
            // instance, but the auto-sync check below runs on every load.
            if (!hasLoadData)
            {
                initialize();
                hasLoadData = true;
            }
            SyncOrder();
        }
        /// <summary>
        /// 设置自动同步订单的值
        /// </summary>
        void SyncOrder()
        {
            var function = new Action((() =>
            {
                if (AllStaticSetting.AliShopsSyncDateTime.ContainsKey(_msOrderBLL.Shops[0].ShopId))
                {
                    // Skips the sync if the first shop was synced less than an hour ago. For
                    // example, synced at 10:20: opening the page at 11:00 returns here, while
                    // opening it at 11:25 carries on. Only Shops[0] is checked, even when several
                    // shops are synced.
                    if (AllStaticSetting.AliShopsSyncDateTime[_msOrderBLL.Shops[0].ShopId].AddHours(1) > DateTime.Now)
                    {
                        return;
                    }
                }

                if (_msOrderBLL.ShopSetting.IsSyncOrder)
                {
                    var setting = _msOrderBLL.ShopSetting.DownloadOrderSetting;
                    var shops = new List<OnlineShop>();
                    if (setting.ShopIds.IsEmptyAndGreaterThanZero())
                    {
                        // Only configured ids that still appear in _msOrderBLL.Shops are kept.
                        // Unknown ids are dropped without notice.
                        foreach (int shopId in setting.ShopIds)
                        {
                            var shop = _msOrderBLL.Shops.FirstOrDefault(s => s.ShopId == shopId);
                            if (shop != null)
                            {
                                shops.Add(shop);
                            }
                        }
                    }
                    if (shops.IsEmptyAndGreaterThanZero())
                    {
                        //订单旺旺消息数
                        _msOrderBLL.DownloadShopOrder(shops.ToArray(), setting.StartCreateDate,
                            setting.EndCreateDate, new[] { AliOrderState.PLACE_ORDER_SUCCESS, AliOrderState.WAIT_SELLER_SEND_GOODS }, setting.IsSyncMsgCount, true, setting.IsInventory, setting.IsOrderRemark, true);
                    }
                    else
                    {
                        // Reached when sync is on but none of the configured shops matched,
                        // including when the id list itself is empty.
                        JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("自动同步失败,同步的店铺为空,请前往店铺设置去设置!");
                    }
                }
            }));
            // The whole check and download run off the UI thread, so the page stays responsive
            // while orders download.
            ThreadProxy.Execute(function);
        }
        static void GetLogisticsTracking()
        {
            var logisticsTrackingBLL = new JSON.GTA.Entity.LogisticsTracking.LogisticsTrackingBll();
            logisticsTrackingBLL.DatasConvert("LogisticsTrackStatus.json");
            logisticsTrackingBLL.DatasConvert("LogisticsTrackStatusRule.json");
        }


        void ListView_SetterLogistics(object sender, RoutedEventArgs e)
        {
            // The clicked menu item must carry a LogisticsManager in its Tag. Any other Tag shows
            // the "no channel selected" message.
            if (((System.Windows.Controls.MenuItem)e.OriginalSource).Tag is JSON.GTA.API.Contract.Entity.LogisticsManager)
            {
                var item = (JSON.GTA.API.Contract.Entity.LogisticsManager)((System.Windows.Controls.MenuItem)e.OriginalSource).Tag;
                // Both checks must pass. Only the non-archived selection is handed to the
                // background job.
                if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
                {
                    GTA.Utilities.ThreadProxy.Execute<AliOrder[], JSON.GTA.API.Contract.Entity.LogisticsManager>(_msOrderBLL.SetChannelInfo, NotArchiveOrder, item, DefaultCallback);
                }
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("没有选择渠道，请选择一个渠道！");
            }
        }
        /// <summary>
        /// 读取商品类型配置信息
        /// </summary>
        private void ReadProdectTypeConfig()
        {
            if (File.Exists(selectProducsTypeConfig))
            {
                var content = File.ReadAllLines(selectProducsTypeConfig);
                // The file must hold exactly two lines: the product type number, then the combo
                // box index. Any other line count is ignored. A non-numeric line makes int.Parse
                // throw.
                if (content != null && content.Length == 2)
                {
                    _msOrderBLL.SearchValue.SelectProductType = (AliOrderProductType)int.Parse(content[0]).ToEmun(AliOrderProductType.ALL);
                    cmbSelectProducsType.SelectedIndex = int.Parse(content[1]);
                }
            }
        }

        private void Current_KeyHookSpecialEvent(GTAKeyHookNode sender, System.Windows.Input.KeyEventArgs e)
        {
            if (sender.GTATab != GTAWindowTab.MsOrder)
            {
                return;
            }
            if (sender.Sender is JSON.GTA.API.Contract.MarkItem)
            {
                var mark = (JSON.GTA.API.Contract.MarkItem)sender.Sender;
                if (mark.Type == JSON.GTA.API.Contract.MarkItemType.Value)
                {
                    OnMark(mark.Value);
                }
                else
                {
                    System.Windows.FrameworkElement fw = new System.Windows.FrameworkElement();
                    fw.Tag = mark;
                    // IndexOf == 0 means the function name begins with the exception mark's key
                    // name.
                    bool isException = sender.FunctionName.IndexOf(markException.KeyName) == 0;
                    if (isException)
                    {
                        OnMark(fw, isException, JSON.GTA.API.Contract.MarkType.Exception);
                    }
                    else
                    {
                        OnMark(fw, isException, JSON.GTA.API.Contract.MarkType.Normal);
                    }
                }
            }
            else if (sender.Sender is JSON.GTA.Logistics.LogisticsConfigItem)
            {
                LogisticsForThirdParty(sender.Sender as JSON.GTA.Logistics.LogisticsConfigItem);
            }
            else if (sender.Sender is JSON.GTA.BLL.ReportTemplate)
            {
                PrintOrder(sender.Sender as JSON.GTA.BLL.ReportTemplate);
            }
            else if (sender.Sender is JSON.GTA.Entity.ExcelTemplateInfo)
            {
                ExportOrder(sender.Sender as JSON.GTA.Entity.ExcelTemplateInfo);
            }
            else if (sender.Sender is JSON.GTA.Entity.Filter.OrderFilterModel)
            {
                _msOrderBLL.SelectFilterItem = sender.Sender as JSON.GTA.Ali.Entity.Filter.OrderFilter;
            }
            else if (sender.Sender is Category)
            {
                _msOrderBLL.SelectedCategory = sender.Sender as Category;
            }
            else if (sender.Sender.Equals("Categoryleft"))
            {
                // Moving left from the first category wraps to the last. With 5 categories, index
                // 0 goes to 4 and index 3 goes to 2.
                int Index = this._msOrderBLL.Categories.IndexOf(this._msOrderBLL.SelectedCategory);
                if (Index == 0)
                {
                    this._msOrderBLL.SelectedCategory = this._msOrderBLL.Categories[(this._msOrderBLL.Categories.Length - 1)];
                }
                else
                {
                    this._msOrderBLL.SelectedCategory = this._msOrderBLL.Categories[(Index - 1)];
                }
            }
            else if (sender.Sender.Equals("CategoryRight"))
            {
                int Index = this._msOrderBLL.Categories.IndexOf(this._msOrderBLL.SelectedCategory);
                // Moving right from the last category wraps to the first. With 5 categories, index
                // 4 goes to 0.
                if (Index == this._msOrderBLL.Categories.Length - 1)
                {
                    this._msOrderBLL.SelectedCategory = this._msOrderBLL.Categories[0];
                }
                else
                {
                    this._msOrderBLL.SelectedCategory = this._msOrderBLL.Categories[(Index + 1)];
                }
            }


        }
        /// <summary>
        /// 清除优先发货方式
        /// </summary>
        void ClearPreference_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ClearSendOpinion, null);
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                GTA.Utilities.ThreadProxy.Execute<AliOrder[]>(_msOrderBLL.ClearProferredChannelInfo, NotArchiveOrder);
            }
        }
        private void MsOrderInfo_RefreshOrderList(object sender, EventArgs e)
        {
            RefreshCollection();
        }
        /// <summary>
        /// 到货下载完成
        /// </summary>
        private void _msOrderBLL_DownloadFinishEvent()
        {
            ConfirmExpiredOrder(_msOrderBLL.ShopSetting, false);
        }

        /// <summary>
        /// 界面加载完成
        /// </summary>
        void _msOrderBLL_LoadingDataFinish(object sender, System.EventArgs e)
        {
            var setting = _msOrderBLL.ShopSetting;
            ConfirmExpiredOrder(setting, true);
            // Archiving, migration and moving are started as three separate background jobs.
            // Nothing orders them against each other.
            ThreadProxy.Execute(() =>
            {
                OrderArchive(SelectDateTime(setting.SelectedArchiveTime), _msOrderBLL.Shops);
            });
            ThreadProxy.Execute(() =>
            {
                OrderArchiveBLL.Current.Migration();
            });
            ThreadProxy.Execute(() =>
            {
                OrderArchiveBLL.Current.OrderMove();
            });

        }
        /// <summary>
        /// 根据选择的归档时间得出归档时间
        /// </summary>
        /// <param name="timeSet"></param>
        /// <returns></returns>
        public DateTime? SelectDateTime(SeparateOrderTime timeSet)
        {
            // None and SixTest fall back to six months, the same as Six. For example, One gives
            // the same time one calendar month earlier. Any unlisted value yields null.
            switch (timeSet)
            {
                case SeparateOrderTime.Day10:
                    return DateTime.Now.AddDays(-10);
                case SeparateOrderTime.Month1:
                    return DateTime.Now.AddMonths(-1);
                case SeparateOrderTime.Month3:
                    return DateTime.Now.AddMonths(-3);
                case SeparateOrderTime.Month6:
                case SeparateOrderTime.Not:
                case SeparateOrderTime.All:
                    return DateTime.Now.AddMonths(-6);
                case SeparateOrderTime.Year1:
                    return DateTime.Now.AddMonths(-12);
                case SeparateOrderTime.Year2:
                    return DateTime.Now.AddYears(-2);
                case SeparateOrderTime.Year5:
                    return DateTime.Now.AddYears(-5);
                default:
                    return null;
            }
        }


        /// <summary>
        /// 加载最近[{0}]个月的订单
        /// </summary>
        void LoadMoreOrder(JSON.GTA.Entity.DateTimeSpan monthItem, DateTime? endTime = null)
        {
            // Loads shipped and finished orders as a queued task. Completion updates the controls
            // and recounts the categories.
            var task = new GTATask("加载已发货和已完成订单", new Action<JSON.GTA.Entity.DateTimeSpan, DateTime?, GTATask>(_msOrderBLL.LoadSendOffAndFinishOrderAll), true, false, monthItem, endTime);
            TaskEngine.AddTask(task);
            task.TaskCompleted += LoadSendOff_TaskCompleted;

        }
        /// <summary>
        /// 加载发货的订单
        /// </summary>
        void LoadSendOff_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SetSendOffAndFinishControls();
            _msOrderBLL.ReCount();
        }
        /// <summary>
        /// 修改了常用的物流
        /// </summary>
        void Current_CommonItemsChanged(object sender, EventArgs e)
        {
            InitSmtThridLogisticsToolButtons();
        }
        /// <summary>
        /// 到货预警
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="isLoadData"></param>
        private void ConfirmExpiredOrder(AliShopSetting setting, bool isLoadData = false)
        {
            // In SMT mode only the first shop is checked. Otherwise the shops chosen in the store
            // list are used.
            List<JSON.GTA.Entity.OnlineShop> shops = new List<JSON.GTA.Entity.OnlineShop>();
            if (JSON.GTA.BLL.GTASetting.Current.AliShopModelValue == JSON.GTA.BLL.AliShopModelType.Single)
            {
                shops.Add(_msOrderBLL.Shops[0]);
            }
            else
            {
                shops = GetChoiceShop();
            }
            var isWarnning = false;
            var warnningFate = 0;
            if (setting != null)
            {
                isWarnning = setting.IsWarnning;
                warnningFate = setting.WarnningFate;
            }
            // A non-blank saved warning model overrides the shop's own settings. A WarnningFate
            // that is not a number becomes 0.
            var warnningModelText = SettingBLL.CreateInstance().GetSetting(JSON.GTA.Entity.SettingKeys.WarnningModelKey);
            if (!string.IsNullOrWhiteSpace(warnningModelText))
            {
                JObject warnningModel = JObject.Parse(warnningModelText);
                isWarnning = warnningModel.Value<bool>("IsWarnning");
                warnningFate = ConvertExt.ToInt32(warnningModel.Value<string>("WarnningFate")).GetValueOrDefault();
            }
            // No shops, or warning switched off, means nothing is queried.
            if (isWarnning && shops != null && shops.Any())
            {
                GTA.Utilities.ThreadProxy.Execute<List<JSON.GTA.Entity.OnlineShop>, int, List<AliOrder>>(GetOrderListInfos, shops?.ToList(), warnningFate, OrderListDefaultCallback);
            }
        }
        /// <summary>
        /// 已选择关键词的店铺
        /// </summary>
        public List<JSON.GTA.Entity.OnlineShop> GetChoiceShop()
        {

            var shops = new List<JSON.GTA.Entity.OnlineShop>();
            var displayShops = AppContext.AssociatedShops.Where(t => t.ShopType == ShopType.Ali && t.IsDisplay && t.Authrized)?.ToList();

            // When the selection file exists, only listed ids that match a displayed, authorised
            // AliExpress shop are returned. An unreadable file therefore yields an empty list.
            // Without the file, every displayed shop is used.
            if (File.Exists(AppUtility.GetSettingFileName(Key)))
            {
                var keys = Reader();
                if (keys != null && keys.Any())
                {
                    foreach (var item in keys)
                    {
                        // Each line of the file is read as one shop id.
                        var carry = displayShops.FirstOrDefault(i => i.ShopId == ConvertExt.ToInt32(item));

                        if (carry != null)
                        {
                            shops.Add(carry);
                        }
                    }
                }
                return shops;
            }
            else
            {
                foreach (var item in displayShops)
                {
                    shops.Add(item);
                }
                return shops;
            }

        }
        /// <summary>
        /// 读取从缓存中选择的关键词
        /// </summary>
        /// <returns></returns>
        public string[] Reader()
        {
            try
            {
                // Any read failure returns null, which the caller treats the same as an empty
                // selection.
                return File.ReadAllLines(AppUtility.GetSettingFileName(Key));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// key
        /// </summary>
        private string Key = "StoreListSelectShop";


        /// <summary>
        /// 获取到货提示数据
        /// </summary>
        /// <returns></returns>
        private List<AliOrder> GetOrderListInfos(List<JSON.GTA.Entity.OnlineShop> shops, int warnningFate)
        {
            var allOrders = new List<AliOrder>();
            var unConfirmwaitDeliveryOrders = new List<AliOrder>();
            var allOnlineLogisticsInfos = new List<OnlineLogisticsInfo>();
            foreach (var shop in shops)
            {
                // A shop whose order query throws is skipped completely, including its logistics
                // info.
                try
                {
                    // unConfirmwaitDeliveryOrders is passed by ref so unconfirmed orders
                    // accumulate across all shops.
                    var orders = _msOrderBLL.GetOrders3(shop, ref unConfirmwaitDeliveryOrders, warnningFate);
                    if (orders.Any())
                        allOrders.AddRange(orders);
                }
                catch (Exception ex)
                { continue; }
                var infos = _msOrderBLL.GetLogisticsInfo(shop);
                if (infos.IsEmptyAndGreaterThanZero())
                {
                    allOnlineLogisticsInfos.AddRange(infos);
                }
            }
            _msOrderBLL.AllWaitDeliveryOrders = unConfirmwaitDeliveryOrders;
            // Both counters hold the total number of warned orders across all shops, not per shop.
            _msOrderBLL.OneDelivery = allOrders.Count;
            _msOrderBLL.ClockSize = _msOrderBLL.OneDelivery;
            return allOrders;
        }

        private void OrderListDefaultCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            // On failure only the error text is shown and no order window opens.
            if (obj.HasError)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            var setting = AppContext.CurrentShop.Setting as AliShopSetting;
            if (setting != null)
            {
                if (setting.IsWarnning)
                {
                    return;
                }
            }

            var data = obj.Result as List<AliOrder>;
            if (data.Any())
            {
                _msOrderBLL.GetOrderDetails(data?.ToArray());

                // Opened with Show, not ShowDialog, so the page stays usable while the list is
                // open.
                JSON.GTA.Ali.Views.ConfirmUnfilledOrders orderInfo = new JSON.GTA.Ali.Views.ConfirmUnfilledOrders(data?.ToArray(), true);
                orderInfo.Show();
            }
        }
        /// <summary>
        /// 这个订单是否有有效的
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private bool ConfirmOrder(AliOrder t)
        {
            // An order counts only when both its online state and its local state are accepted.
            return ConfirmOnlineState(t.OrderState) && ConfirmLocalState(t.LocalState);
        }
        /// <summary>
        /// 判断订单的线上状态是否是有效的
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private bool ConfirmOnlineState(AliOrderState state)
        {
            // Only these two online states are treated as valid. Every other state returns false.
            return state == AliOrderState.PLACE_ORDER_SUCCESS || state == AliOrderState.WAIT_SELLER_SEND_GOODS;
        }
    }
}
