/*
 * Shows a warehouse order's delivery choices: online logistics services filtered by a saved
 * visibility list and a search text, domestic logistics companies, an insurance amount with edit
 * and validation, and a domestic tracking number. The LogisticsCollection view resource is
 * refreshed whenever SearchText or the service visibility list changes, and its filter rereads the
 * saved list for each item. Setting Order clears SearchText and recomputes the insurance row
 * height. Channel refresh runs through ThreadProxy and swaps in a new LogisticsServices collection
 * in its callback, and picking a service is passed to the host through SelectLogisticsEventArgs.
 */
namespace JSON.GTA.Ali.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using JSON.GTA.Ali.BLL;
    using JSON.GTA.Entity;
    using JSON.GTA.Entity.Warehouse;
    using JSON.GTA.ControlLibrary;
    using System.Windows.Documents;
    using System.Linq;
    using System.Collections.Generic;
    using JSON.GTA.BLL;
    using JSON.GTA.Utilities;

    public partial class OnlineDeliverDetails : UserControl
    {
        /// <summary>
        /// Text file of LogisticsServiceIds chosen for display. A null or empty read means every
        /// service is shown.
        /// </summary>
        private string _fileName;
        /// <summary>
        /// Text file of domestic logistics names chosen for display, read and rewritten by
        /// HiddenDomesticLogistics_Click.
        /// </summary>
        private string _fileDomesticLogisticsName;
        public OnlineDeliverDetails()
        {
            InitializeComponent();
            // Both paths sit in the AliExpress platform settings directory, with the file path
            // taken from the logisticinvisionConfig configuration entry.
            _fileName = System.IO.Path.Combine(JSON.GTA.Entity.OnlineShop.GetPlatformSettingPath(JSON.GTA.API.Contract.ShopType.AliExpress), Common.Setting.AppSetting.GetFilePath(JSON.GTA.Caching.OnlineDomainConfigurationCache.logisticinvisionConfig, Common.Setting.AppSetting.ParseKeyValues(JSON.GTA.Caching.OnlineDomainConfigurationCache.logisticinvisionConfig)));
            _fileDomesticLogisticsName= System.IO.Path.Combine(JSON.GTA.Entity.OnlineShop.GetPlatformSettingPath(JSON.GTA.API.Contract.ShopType.AliExpress), Common.Setting.AppSetting.GetFilePath(JSON.GTA.Caching.OnlineDomainConfigurationCache.logisticinvisionConfig, Common.Setting.AppSetting.ParseKeyValues(JSON.GTA.Caching.OnlineDomainConfigurationCache.logisticinvisionConfig)));

        }

        #region =>属性与依赖属性

        /// <summary>
        /// 已匹配的物流服务
        /// </summary>
        public ObservableCollection<OnlineLogisticsService> LogisticsServices
        {
            get { return (ObservableCollection<OnlineLogisticsService>)this.GetValue(LogisticsServicesProperty); }
            set { this.SetValue(LogisticsServicesProperty, value); }
        }

        public static readonly DependencyProperty LogisticsServicesProperty = DependencyProperty.Register("LogisticsServices", typeof(ObservableCollection<OnlineLogisticsService>), typeof(OnlineDeliverDetails), new PropertyMetadata(null));

        /// <summary>
        /// 核查的订单
        /// </summary>
        public JSON.GTA.Entity.Warehouse.WarehouseOrder Order
        {
            get { return (JSON.GTA.Entity.Warehouse.WarehouseOrder)this.GetValue(OrderProperty); }
            set { this.SetValue(OrderProperty, value); }
        }

        /// <summary>
        /// Default null. OrderValueChanged forwards each change to OrderChanged.
        /// </summary>
        public static readonly DependencyProperty OrderProperty = DependencyProperty.Register("Order", typeof(JSON.GTA.Entity.Warehouse.WarehouseOrder), typeof(OnlineDeliverDetails), new PropertyMetadata(null, OrderValueChanged));
        private static void OrderValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OnlineDeliverDetails).OrderChanged(e.NewValue, e.OldValue);
        }

        private void OrderChanged(object newValue, object oldValue)
        {
            // WPF already calls back only when the value changes. Clearing SearchText from null or
            // from any text re-runs the filter for the new order.
            if (oldValue != newValue)
            {
                this.SearchText = string.Empty;
                //设置是否显示保险项
                SetIsShowInsure();
            }
        }

        /// <summary>
        /// 阿里系统的国内物流公司
        /// </summary>
        public ReadOnlyCollection<JSON.GTA.Entity.Warehouse.WlbDomesticLogistics> WlbDomesticLogisticses
        {
            get { return (ReadOnlyCollection < JSON.GTA.Entity.Warehouse.WlbDomesticLogistics >) this.GetValue(WlbDomesticLogisticsesProperty); }
            set { this.SetValue(WlbDomesticLogisticsesProperty, value); }
        }

        /// <summary>
        /// Replaced as a whole by HiddenDomesticLogistics_Click after the visibility dialog.
        /// </summary>
        public static readonly DependencyProperty WlbDomesticLogisticsesProperty = DependencyProperty.Register("WlbDomesticLogisticses", typeof(ReadOnlyCollection<JSON.GTA.Entity.Warehouse.WlbDomesticLogistics>), typeof(OnlineDeliverDetails), new PropertyMetadata(null));


        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SearchText.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText", typeof(string), typeof(OnlineDeliverDetails), new PropertyMetadata(null, SearchTextChanged));

        private static void SearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OnlineDeliverDetails).SearchChanged(e.NewValue, e.OldValue);
        }

        /// <summary>
        /// Ignores both values and just re-runs the view's Filter handler. The ?. calls skip the
        /// refresh when the resource isn't a CollectionViewSource or has no view yet.
        /// </summary>
        private void SearchChanged(object newValue, object oldValue)
        {
            var collection = this.FindResource("LogisticsCollection") as CollectionViewSource;
            collection?.View?.Refresh();
        }
        #endregion



        #region =>通知事件
        /// <summary>
        /// Raised by SelectLogistics_Click with the clicked element as sender and the original
        /// routed arguments.
        /// </summary>
        public event EventHandler SelectLogisticsEventArgs;

        #endregion

        #region =>事件

        private void SelectLogistics_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectLogisticsEventArgs != null)
            {
                this.SelectLogisticsEventArgs(sender, e);
            }
        }

        public bool IsWaiting
        {
            get { return (bool)GetValue(IsWaitingProperty); }
            set { SetValue(IsWaitingProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsWaiting.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsWaitingProperty =
            DependencyProperty.Register("IsWaiting", typeof(bool), typeof(OnlineDeliverDetails), new PropertyMetadata(false));

        /// <summary>
        /// Does nothing without an Order. Otherwise it shows the progress bar and passes the shop,
        /// the trade order id and the ChildId of every declared product to
        /// RefreshOnlineLogisticsService through ThreadProxy, with ProductSaveCallback receiving
        /// the outcome.
        /// </summary>
        private void RefreshChannel_Click(object sender, RoutedEventArgs e)
        {
            if (this.Order != null)
            {
                progressBar.IsShow = true;
                ThreadProxy.Execute(LogisticsBLL.EnsureInstance().RefreshOnlineLogisticsService, this.Order.CurrentShop, this.Order.TradeOrderId, this.Order.DeclareProducts.Select(i => i.ChildId).ToArray(), this.ProductSaveCallback);
            }
        }

        private void ProductSaveCallback(ThreadProxyCallbackResult result)
        {
            try
            {
                // Hidden first so it clears on error, success and failure alike.
                progressBar.IsShow = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message); return;
                }
                // Result must be a bool; any other type throws here and the catch shows that
                // message. On true, a new collection is built from BasicDataBLL.OnlineLogistics
                // and replaces the bound one, so the filter runs again on the fresh items.
                if ((bool)result.Result)
                {
                    this.LogisticsServices = new ObservableCollection<OnlineLogisticsService>(BasicDataBLL.OnlineLogistics);
                    MessageBoxHelper.ShowMessage("渠道更新成功!");
                }
                else
                {
                    MessageBoxHelper.ShowMessage("渠道更新失败,请重试!");
                }

            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void OpenDetail_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed AliExpress seller page through WebUtility.
            WebUtility.OpenUrl("https://sale.aliexpress.com/seller/undelivered.htm?spm=a2d11.8140122.0.0.ASmQ2J");
        }

        /// <summary>
        /// Decides for each item whether a service appears; items with IsEmpty always pass. Example
        /// with saved list {A, B} and SearchText "EMS": id A shown as "EMS Standard" passes, id A
        /// shown as "Post" fails, and id C fails regardless. With no saved list only the search
        /// test applies, and with neither, everything passes.
        /// </summary>
        private void CbxLogisticsListCollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            #region =>已选中物流过滤
            // The file is read once per item on every refresh, so ids saved by Hyperlink_Click
            // take effect on the next Refresh.
            var visionTypes = AppUtility.ReadFileForTxt(_fileName);

            if (visionTypes == null || visionTypes.Length <= 0)
            {
                #region =>已选中为空
                var server = (OnlineLogisticsService)e.Item;
                if (!string.IsNullOrWhiteSpace(this.SearchText))
                {
                    //去除空对象
                    if (server.IsEmpty)
                    {
                        e.Accepted = true;
                        return;
                    }

                    // A case-sensitive, culture-sensitive substring test on the service's ToString
                    // text.
                    if (server.ToString().IndexOf(this.SearchText) > -1)
                    {
                        e.Accepted = true;
                        return;
                    }
                    e.Accepted = false;
                    return;
                }
                e.Accepted = true;
                #endregion
                return;
            }
            var serverConfig = (OnlineLogisticsService)e.Item;
            if (serverConfig.IsEmpty)
            {
                e.Accepted = true;
                return;
            }
            // Exact match of LogisticsServiceId against the saved ids.
            if (visionTypes.Contains(serverConfig.LogisticsServiceId))
            {
                if (!string.IsNullOrWhiteSpace(this.SearchText))
                {
                    if (serverConfig.ToString().IndexOf(this.SearchText) > -1)
                    {
                        e.Accepted = true;
                        return;
                    }
                    e.Accepted = false;
                    return;
                }
                e.Accepted = true;
                return;
            }
            e.Accepted = false;
            #endregion
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The Tag carries the full service collection. The dialog gets it plus a preselection:
            // everything when nothing is saved, or only the services whose ids are saved.
            var logistics = ((Hyperlink)e.Source).Tag as ObservableCollection<OnlineLogisticsService>;
            if (logistics != null)
            {
                var visionTypes = AppUtility.ReadFileForTxt(_fileName);

                List<OnlineLogisticsService> currentLogisticss = visionTypes == null || visionTypes.Length <= 0 ? logistics.ToList() : logistics.Where(m => visionTypes.Contains(m.LogisticsServiceId)).ToList();
                var result = ShowHideConfig.ShowDialog<OnlineLogisticsService>("显示或隐藏线上物流仓库", logistics, new ObservableCollection<OnlineLogisticsService>(currentLogisticss), Window.GetWindow(this), true);

                // Only a non-null dialog result overwrites the saved ids. The view is refreshed
                // either way.
                if (result != null)
                {
                    AppUtility.SaveFileForTxt(this._fileName, result.Select(m => m.LogisticsServiceId).ToArray());
                }
                var collection = this.FindResource("LogisticsCollection") as CollectionViewSource;
                collection?.View?.Refresh();

            }
            else
            {
                MessageBoxHelper.ShowMessage("没有数据!");
            }
        }

        private void Hint_Click(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl(new Uri("https://sell.aliexpress.com/zh/__pc/wqYgLBsHTf.htm"));
        }

        private void warehouseCarrierService_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //设置是否显示保险项
            this.SetIsShowInsure();
        }

        private void SetIsShowInsure()
        {
            // The row is 30 high only when an Order exists and allows insurance. A null Order
            // hides it just like a false flag.
            if (this.Order?.IsCanInsure ?? false)
            {//显示投标项
                this.rowInsure.Height = new GridLength(30);
            }
            else
            {//隐藏投标项
                this.rowInsure.Height = new GridLength(0);
            }
        }

        private void imgEditButton_Click(object sender, RoutedEventArgs e)
        {
            // Needs a non-null Order. The current amount is copied in and fully selected so typing
            // replaces it.
            Order.IsEdit = true;
            this.insurance.Text = this.Order.Insurance.ToString();
            this.insurance.Focus();
            this.insurance.SelectAll();
        }

        /// <summary>
        /// Saves the typed amount only if it parses as a double and IsInsureError returns an empty
        /// or whitespace message for the selected service, receiver country and USD. Then edit mode
        /// ends and IsInsureConvert runs. A rejected amount shows the error and keeps edit mode.
        /// </summary>
        private void imgSaveButton_Click(object sender, RoutedEventArgs e)
        {
            double insuranceValue = 0;
            if ((double.TryParse(this.insurance.Text, out insuranceValue)))
            {
                var threadOrder = this.Order;
                //验证保险
                var error = AliInsureConfiguration.IsInsureError(threadOrder.SelectWarehouseService.LogisticsServiceName, insuranceValue, threadOrder.Receiver.Country, "USD");
                if (string.IsNullOrWhiteSpace(error))
                {
                    threadOrder.Insurance = insuranceValue;
                    threadOrder.IsEdit = false;
                    threadOrder.IsInsureConvert();
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage(error);
                }
                this.insurance.Focus();
            }
            else
            {
                MessageBoxHelper.ShowMessage("请输入正确的价格！");
            }
        }
        /// <summary>
        /// Runs the same parse and validation as the save button, reading this.insurance. On
        /// success it collapses the sender, stores the amount and calls IsInsureConvert without
        /// clearing IsEdit. A rule error here is silent, but an unparsable entry shows a message.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {

            double insuranceValue = 0;
            if ((double.TryParse(this.insurance.Text, out insuranceValue)))
            {
                TextBox tb = sender as TextBox;
                var threadOrder = this.Order;
                // 验证保险的逻辑
                var error = AliInsureConfiguration.IsInsureError(threadOrder.SelectWarehouseService.LogisticsServiceName, insuranceValue, threadOrder.Receiver.Country, "USD");
                if (string.IsNullOrWhiteSpace(error))
                {
                    tb.Visibility = Visibility.Collapsed;
                    threadOrder.Insurance = insuranceValue;
                    threadOrder.IsInsureConvert();

                }

            }
            else
            {
                MessageBoxHelper.ShowMessage("请输入正确的价格！");
            }
        }
        private void HiddenDomesticLogistics_Click(object sender, RoutedEventArgs e)
        {
            // Domestic companies come from the SMTOnlineServerDatas instance and are matched to
            // the saved list by Name.
            var infos = SMTOnlineServerDatas.EnsureInstance().WlbDomesticLogisticsDatas;
            var visionTypes = AppUtility.ReadFileForTxt(_fileDomesticLogisticsName);

            List<WlbDomesticLogistics> currentLogisticss = visionTypes == null || visionTypes.Length <= 0 ? infos.ToList() : infos.Where(m => visionTypes.Contains(m.Name)).ToList();
            var result = ShowHideConfig.ShowDialog<WlbDomesticLogistics>("显示或隐藏国内快递", new ObservableCollection<WlbDomesticLogistics>(infos), new ObservableCollection<WlbDomesticLogistics>(currentLogisticss), Window.GetWindow(this),false);

            if (result != null)
            {
                AppUtility.SaveFileForTxt(this._fileDomesticLogisticsName, result.Select(m => m.Name).ToArray());
            }
            // Reloaded from GetLogisticsDatas(false) whatever the dialog returned, replacing the
            // bound collection.
            WlbDomesticLogisticses = new ReadOnlyCollection<WlbDomesticLogistics>(SMTOnlineServerDatas.EnsureInstance().GetLogisticsDatas(false));
        }

        /// <summary>
        /// Copies each text change straight into the DomesticTrackingNo of the order bound as
        /// DataContext. Nothing is written while DataContext is null.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.DataContext != null)
            {
                (tb.DataContext as JSON.GTA.Entity.Warehouse.WarehouseOrder).DomesticTrackingNo = tb.Text;

            }
        }
        #endregion
    }
}
