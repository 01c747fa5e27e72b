/*
 * A WPF window for entering logistics data for packages, run either as a repeating scan form or as
 * an editor for one existing packet. The constructor picks the mode. InitializeData then creates
 * or reuses the ScanningEditorLogistics model and binds it as DataContext. Outside edit mode it
 * also applies LogisticsSetting, which enables fields, sets tab order per scanning order and
 * writes the settings to disk. A tracking-number event on the model starts a lookup through
 * ThreadProxy, and GetPackagesCallback resolves zero, one or several matches. Save-and-continue
 * saves, optionally prints, and resets the form through InitializeData(false), either directly or
 * from PrintCallback.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using Order = JSON.GTA.Ali.BLL.Order;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Print;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// InputLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class InputLogistics : BaseWindow
    {
        /// <summary>
        /// Model bound as DataContext for the whole form; InitializeData either replaces it or
        /// keeps it and clears only PackageCode.
        /// </summary>
        ScanningEditorLogistics _currentInfo;
        /// <summary>
        /// 当前UI线程上下文
        /// </summary>
        SynchronizationContext _currentSynchronizationContext;
        /// <summary>
        /// OrderBLL
        /// </summary>
        Order _orderBLL;

        LogisticsBLL _logisticsBLL;
        /// <summary>
        /// 报表
        /// </summary>
        public List<ReportTemplate> ReportTemplates { get; private set; }

        /// <summary>
        /// 是否展开更多信息
        /// </summary>
        private bool isShowMore;

        /// <summary>
        ///  是否展开更多信息
        /// </summary>
        private bool isShowSetting;

        /// <summary>
        /// 是否需要保存设置
        /// </summary>
        private bool isSaveSetting = true;

        /// <summary>
        /// 当前物流方式ID
        /// </summary>
        private int _currentLogisticsID;

        /// <summary>
        /// InputLogistics 构造
        /// </summary>
        public InputLogistics()
            : this(false)
        {

        }

        /// <summary>
        ///  InputLogistics 构造
        /// </summary>
        /// <param name="isEdit"></param>
        private InputLogistics(bool isEdit)
        {
            _currentSynchronizationContext = SynchronizationContext.Current;
            _orderBLL = Order.EnsureInstance(AppContext.CurrentShop);
            _logisticsBLL = LogisticsBLL.EnsureInstance();
            this.InitializeComponent();
            // isShowMore starts false, so the extra freight and post-account fields open
            // collapsed.
            IsShowMoreInfo(isShowMore);
            // Edit mode shows only Save and Cancel, with Cancel on Esc and Save on Enter, and
            // hides the scan input options.
            if (isEdit)
            {
                saveAndContinue.Visibility = System.Windows.Visibility.Collapsed;
                cancel.Visibility = System.Windows.Visibility.Visible;
                inputOptions.Visibility = System.Windows.Visibility.Collapsed;
                cancel.IsCancel = true;
                save.IsDefault = true;
            }
            else
            {
                // The scan-mode pickers are filled here: scanning orders from the enum values,
                // non-empty report templates and installed printers.
                cmbScanningOrder.ItemsSource = Enum.GetValues(typeof(Entity.ScanningOrder));
                // This filtered list is searched again by ReportName when printing after
                // save-and-continue.
                this.ReportTemplates = JSON.GTA.BLL.ReportTemplatesBLL.EnsureInstance(ShopType.Ali, "Orders").ReportTemplates.Where(r => !r.IsEmpty).ToList();

                cmbReportTemplates.ItemsSource = ReportTemplates;
                cmbPrinterName.ItemsSource = PrinterSettings.InstalledPrinters;
                IsShowMoreSetting(isShowSetting);
                saveAndContinue.Visibility = System.Windows.Visibility.Visible;
                cancel.Visibility = System.Windows.Visibility.Collapsed;
                saveAndContinue.IsDefault = true;
                // In scan mode the model is built here; edit mode builds it in the public
                // constructor once this chain has finished.
                InitializeData(false); 
            }
            // In edit mode the package code shown is the edited packet's and cannot be typed over.
            packageCode.IsReadOnly = isEdit;
        }

        /// <param name="packetInfo">编辑的运单信息</param>
        public InputLogistics(OrderPacketInfo packetInfo) :
            this(true)
        {
            // Runs after the private constructor, so all controls and BLL instances already exist.
            InitializeData(true, packetInfo);
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="isEdit">是否编辑模式</param>
        /// <param name="packetInfo">编辑的包裹</param>
        void InitializeData(bool isEdit, OrderPacketInfo packetInfo = null)
        {
            // The edit branch returns early, so it neither subscribes InputTrackingNumber nor
            // calls LogisticsSetting from here.
            if (isEdit)
            {
                _currentInfo = new ScanningEditorLogistics(_orderBLL, packetInfo);
                this.DataContext = _currentInfo;
                // With isSaveSetting false, any later LogisticsSetting call from the option
                // handlers never writes the settings file in edit mode.
                isSaveSetting = false;

                // Forcing ManuallyEnter affects only this model's settings, because edit mode
                // never saves them.
                _currentInfo.Setting.ScanningOrderType = Entity.ScanningOrder.ManuallyEnter;
                return;
            }
            else
            {
                // A model is kept, and only PackageCode cleared, when one exists and auto-clear is
                // unchecked, so the other fields carry over to the next package. A checked or null
                // IsChecked, or the first call, creates a fresh model.
                if (_currentInfo != null && cbxAutoClear.IsChecked == false)
                    _currentInfo.PackageCode = "";
                else
                    _currentInfo = new ScanningEditorLogistics(_orderBLL);
                this.DataContext = _currentInfo;
            }
            // The model raises InputTrackingNumber when a tracking number is entered, which starts
            // the package lookup below.
            _currentInfo.InputTrackingNumber += new EventHandler(_currentInfo_InputTrackingNumber);
            // Sets field states and tab order for the current scanning order and saves the
            // settings while isSaveSetting is true.
            LogisticsSetting(_currentInfo.Setting);
        }

        /// <summary>
        /// Marks the model Loading, then runs its LoadData through ThreadProxy with
        /// GetPackagesCallback as the continuation.
        /// </summary>
        void _currentInfo_InputTrackingNumber(object sender, EventArgs e)
        {
            _currentInfo.DataLoadState = LoadState.Loading;
            ThreadProxy.Execute(_currentInfo.LoadData, this.GetPackagesCallback);
        }

        /// <summary>
        /// 根据运单编号查询包裹信息回调
        /// </summary>
        /// <param name="result">回调数据</param>
        public void GetPackagesCallback(ThreadProxyCallbackResult result)
        {
            // A failed lookup puts the exception message on the model and sets Error state.
            if (result.HasError)
            {
                _currentInfo.ErrorMessage = result.Error.Message;
                _currentInfo.DataLoadState = LoadState.Error;
                return;
            }

            var results = result.Result as OrderPacketInfo[];
            // A null cast result, including a result that is not an OrderPacketInfo array, is
            // handled the same as no matches.
            if (results == null || results.Length == 0)
            {
                _currentInfo.ErrorMessage = Lang.GetPackageErrorMessage;
                _currentInfo.DataLoadState = LoadState.Error;
                return;
            }
            // Exactly one match is loaded straight into the model with no prompt.
            if (results.Length == 1)
            {
                _currentInfo.GetProductDataByTracking(results[0]);
                return;
            }

            // With several matches, one entry per packet is collected, so an order with two
            // matching packets is listed twice.
            var filterList = new List<AliOrder>();
            foreach (var packet in results)
            {
                filterList.Add(packet.ShipOrder);
            }
            if (filterList.Count() > 0)
            {
                //打开窗口显示
                SelectViewOrder selectViewOrder = new SelectViewOrder();
                // Owned by the hosting window so the picker dialog stays over it.
                selectViewOrder.Owner = Window.GetWindow(this);
                selectViewOrder.Items = filterList;
                if (selectViewOrder.ShowDialog() == true)
                {
                    foreach (var result1 in results)
                    {
                        // Walks the returned packets in order and loads the first one found in the
                        // chosen order's packet list. For example, with P1 in order A and P2 in
                        // order B, choosing B skips P1 and loads B's copy of P2. If none match,
                        // nothing is loaded.
                        OrderPacketInfo selectedOrderPacketInfo = selectViewOrder.order.OrderPacketInfoList.FirstOrDefault(g => g.PackageCode == result1.PackageCode);
                        if (selectedOrderPacketInfo != null)
                        {
                            _currentInfo.GetProductDataByTracking(selectedOrderPacketInfo);
                            break;
                        }
                    }
                }
                else
                {
                    //取消
                    _currentInfo.IsWaiting = false;
                    // Cancelling the picker clears the waiting flag and resets the form for the
                    // next scan.
                    InitializeData(false);
                }
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Edit-mode save closes the dialog with true only when SaveSingle succeeds; a failed
            // save leaves the window open.
            if (_currentInfo.SaveSingle())
            {
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// 保存继续话单
        /// </summary>
        private void SaveAndContinue_Click(object sender, RoutedEventArgs e)
        {
            if (_currentInfo.SaveSingle())
            {
                // Printing starts only after a successful save. Without it the form resets at
                // once.
                if (_currentInfo.Setting.IsPrint)
                {
                    this._currentInfo.IsWaiting = true;
                    this._currentInfo.WaitMessage = lang.WaitLoadPrintDatasMessage;
                    // Without a chosen report name no print is started, and a message asks for a
                    // template.
                    if (_currentInfo.Setting.ReportName != null)
                    {
                        // The template is matched by ReportName against the list loaded in the
                        // constructor.
                        var reportTemplate = ReportTemplates.FirstOrDefault(r => r.ReportName == _currentInfo.Setting.ReportName);
                        // Prints only the just-saved shipping order on the chosen printer;
                        // PrintCallback then resets the form.
                        Print.Print.Execute(new AliOrder[] { _currentInfo.Data.ShipOrder }, reportTemplate, _currentInfo.Data.ShipOrder.CurrentShop, _currentInfo.Setting.PrinterName, Window.GetWindow(this), this.PrintCallback);
                    }
                    else
                        MessageBoxHelper.ShowMessage("请选择要打印的模版");
                }
                else
                {
                    // Not printing, so the form resets immediately for the next package.
                    InitializeData(false);
                }
            }
        }

        /// <summary>
        /// 打印回调
        /// </summary>
        void PrintCallback()
        {
            // Runs after printing: clears the wait overlay and prepares the next package,
            // following the same auto-clear rule as InitializeData.
            this._currentInfo.IsWaiting = false;
            InitializeData(false);
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the edit dialog with false.
            this.DialogResult = false;
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {

            // The selected logistics ID is stored now and written back in RefreshCallback after
            // the online list is fetched.
            _currentLogisticsID = _currentInfo.LogisticsID;
            // The logistics picker stays disabled and the refresh indicator spins until
            // RefreshCallback runs.
            logisticses.IsEnabled = false;
            refresh.IsRefreshing = true;
            ThreadProxy.Execute(_logisticsBLL.GetOnlineLogistics, AppContext.CurrentShop, this.RefreshCallback);
        }

        internal void RefreshCallback(ThreadProxyCallbackResult result)
        {
            // Errors are only shown. The picker is re-enabled and the saved ID restored whether or
            // not the fetch failed.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            refresh.IsRefreshing = false;
            logisticses.IsEnabled = true;
            _currentInfo.LogisticsID = _currentLogisticsID;
        }

        /// <summary>
        /// 包裹编码
        /// </summary>
        private void packageCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the package code moves focus to the next control in the tab order
            // LogisticsSetting set, and is marked handled so the key goes no further.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                packageCode.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }


        /// <summary>
        /// textbox获取焦点全选
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        /// <summary>
        /// 设置更多信息显示或者隐藏
        /// </summary>
        /// <param name="isCheck">是否显示更多信息</param>
        private void IsShowMoreInfo(bool isCheck)
        {
            // Shows or collapses all ten freight and post-account labels and inputs together.
            if (isCheck)
            {
                freight.Visibility = System.Windows.Visibility.Visible;
                txtFreight.Visibility = System.Windows.Visibility.Visible;
                txtPostAccountAddress.Visibility = System.Windows.Visibility.Visible;
                PostAccountAddress.Visibility = System.Windows.Visibility.Visible;
                txtPostAccountId.Visibility = System.Windows.Visibility.Visible;
                PostAccountId.Visibility = System.Windows.Visibility.Visible;
                txtPostAccountName.Visibility = System.Windows.Visibility.Visible;
                PostAccountName.Visibility = System.Windows.Visibility.Visible;
                txtReturnPostOffice.Visibility = System.Windows.Visibility.Visible;
                ReturnPostOffice.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                freight.Visibility = System.Windows.Visibility.Collapsed;
                txtFreight.Visibility = System.Windows.Visibility.Collapsed;
                txtPostAccountAddress.Visibility = System.Windows.Visibility.Collapsed;
                PostAccountAddress.Visibility = System.Windows.Visibility.Collapsed;
                txtPostAccountId.Visibility = System.Windows.Visibility.Collapsed;
                PostAccountId.Visibility = System.Windows.Visibility.Collapsed;
                txtPostAccountName.Visibility = System.Windows.Visibility.Collapsed;
                PostAccountName.Visibility = System.Windows.Visibility.Collapsed;
                txtReturnPostOffice.Visibility = System.Windows.Visibility.Collapsed;
                ReturnPostOffice.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 显示更多信息或者隐藏
        /// </summary>
        private void ShowAndHidden_Click(object sender, RoutedEventArgs e)
        {
            // Flips the flag, relabels the clicked button, then reapplies visibility.
            if (isShowMore)
            {
                isShowMore = false;
                (e.Source as Button).Content = "更多";
            }
            else
            {
                isShowMore = true;
                (e.Source as Button).Content = "隐藏";
            }
            IsShowMoreInfo(isShowMore);
        }

        /// <summary>
        /// 物流高级设置
        /// </summary>
        private void LogisticsSetting(LogisticsEditorSettings setting)
        {
            // With a null setting no control changes are made, but the settings may still be saved
            // below.
            if (setting != null)
            {
                // Everything is re-enabled and IsOnlyTracking cleared first, so switching scan
                // modes leaves no field disabled by the previous mode.
                this.packageCode.IsEnabled = true;
                this.trackingNumber.IsEnabled = true;
                txtWeight.IsEnabled = true;
                _currentInfo.IsOnlyTracking = false;
                tackingWebsite.IsEnabled = true;
                // Any scanning order other than manual entry disables the descriptive fields,
                // leaving only scan fields active.
                if (setting.ScanningOrderType != Entity.ScanningOrder.ManuallyEnter)
                {
                    logisticses.IsEnabled = false;
                    txtMemo.IsEnabled = false;
                    txtFreight.IsEnabled = false;
                    txtPostAccountId.IsEnabled = false;
                    txtPostAccountName.IsEnabled = false;
                    txtPostAccountAddress.IsEnabled = false;
                    txtReturnPostOffice.IsEnabled = false;
                    tackingWebsite.IsEnabled = false;


                    switch (setting.ScanningOrderType)
                    {
                        // Package code then weight, with the tracking number disabled.
                        case Entity.ScanningOrder.packAndWeigth:
                            this.packageCode.Focus();
                            this.packageCode.TabIndex = 0;
                            this.txtWeight.TabIndex = 1;
                            this.trackingNumber.IsEnabled = false;
                            break;
                        // Package code then tracking number, with weight disabled.
                        case Entity.ScanningOrder.packAndTrack:
                            this.packageCode.Focus();
                            this.packageCode.TabIndex = 0;
                            this.trackingNumber.TabIndex = 1;
                            this.txtWeight.IsEnabled = false;
                            break;
                        // All three scan fields in order: package code, tracking number, weight.
                        case Entity.ScanningOrder.packAndTrackAndWeigth:
                            this.packageCode.Focus();
                            this.packageCode.TabIndex = 0;
                            this.trackingNumber.TabIndex = 1;
                            this.txtWeight.TabIndex = 2;
                            break;
                        // Tracking number then weight. The package code is disabled and the model
                        // is told to work from the tracking number only.
                        case Entity.ScanningOrder.TrackingNumber:
                            this.trackingNumber.Focus();
                            this.trackingNumber.TabIndex = 0;
                            this.txtWeight.TabIndex = 1;
                            this.packageCode.IsEnabled = false;
                            _currentInfo.IsOnlyTracking = true;
                            break;
                        // Tracking number alone: weight and package code are disabled, and
                        // IsOnlyTracking is set.
                        case Entity.ScanningOrder.OnlyTracking:
                            this.trackingNumber.Focus();
                            this.trackingNumber.TabIndex = 0;
                            this.txtWeight.IsEnabled = false;
                            this.packageCode.IsEnabled = false;
                            _currentInfo.IsOnlyTracking = true;
                            break;
                        // Any other value keeps the all-enabled state set above.
                        default: break;
                    }
                }
                else
                {
                    // Manual entry re-enables the descriptive fields; the tracking website field
                    // is already enabled from the reset above.
                    logisticses.IsEnabled = true;
                    txtMemo.IsEnabled = true;
                    txtFreight.IsEnabled = true;
                    txtPostAccountId.IsEnabled = true;
                    txtPostAccountName.IsEnabled = true;
                    txtPostAccountAddress.IsEnabled = true;
                    txtReturnPostOffice.IsEnabled = true;
                }
                // A default logistics service is applied only when enabled and its ID is positive;
                // an ID of 0 leaves the current selection.
                if (setting.IsEnableDefaultLogistics && setting.LogisticsServiceId > 0)
                {
                    _currentInfo.LogisticsID = setting.LogisticsServiceId;
                }
            }
            // False only after edit mode has run InitializeData, so scan-mode changes are
            // persisted on every call.
            if (isSaveSetting)
            {
                this.SaveSetting(_currentInfo.Setting);
            }
        }

        /// <summary>
        /// 运单号按键
        /// </summary>
        private void trackingNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In these two modes another field follows the tracking number, so Enter moves focus
            // on.
            if ((_currentInfo.Setting.ScanningOrderType == Entity.ScanningOrder.packAndTrackAndWeigth) ||
                (_currentInfo.Setting.ScanningOrderType == Entity.ScanningOrder.TrackingNumber))
            {
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    trackingNumber.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
            // In tracking-only mode Enter keeps focus and selects the text, so the next scan
            // replaces it.
            if (_currentInfo.Setting.ScanningOrderType == Entity.ScanningOrder.OnlyTracking)
            {
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    trackingNumber.Focus();
                    trackingNumber.SelectAll();
                }
            }
        }


        /// <summary>
        /// 物流选项显示或者隐藏操作
        /// </summary>
        private void SettingShowOrHiddle_Click(object sender, RoutedEventArgs e)
        {

            if (isShowSetting)
            {
                isShowSetting = false;
                (e.Source as Button).Content = "更多";
            }
            else
            {
                isShowSetting = true;
                (e.Source as Button).Content = "隐藏";
            }
            IsShowMoreSetting(isShowSetting);
        }

        /// <summary>
        /// 物流选项显示或者隐藏
        /// </summary>
        /// <param name="isShowSetting">是否显示物流更多信息</param>
        private void IsShowMoreSetting(bool isShowSetting)
        {
            // Shows or collapses the print template, logistics service and printer pickers with
            // their labels.
            if (isShowSetting)
            {
                grPrintLable.Visibility = System.Windows.Visibility.Visible;
                cmbReportTemplates.Visibility = System.Windows.Visibility.Visible;

                grLogistics.Visibility = System.Windows.Visibility.Visible;
                cmbLogisticsService.Visibility = System.Windows.Visibility.Visible;

                printerName.Visibility = System.Windows.Visibility.Visible;
                cmbPrinterName.Visibility = System.Windows.Visibility.Visible;

            }
            else
            {
                grPrintLable.Visibility = System.Windows.Visibility.Collapsed;
                cmbReportTemplates.Visibility = System.Windows.Visibility.Collapsed;

                grLogistics.Visibility = System.Windows.Visibility.Collapsed;
                cmbLogisticsService.Visibility = System.Windows.Visibility.Collapsed;

                printerName.Visibility = System.Windows.Visibility.Collapsed;
                cmbPrinterName.Visibility = System.Windows.Visibility.Collapsed;

            }
        }

        /// <summary>
        /// 保存物流高级设置
        /// </summary>
        private void SaveSetting(LogisticsEditorSettings setting)
        {
            // Serialises the settings to the path the model supplies, the same file each new model
            // is expected to read back.
            SerializeHelper.Serialize(setting, _currentInfo.filePath);
        }

        /// <summary>
        /// 物流选项修改
        /// </summary>
        private void EditorSetting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guards against this event firing before InitializeData has created the model.
            if (_currentInfo != null)
            {
                this.LogisticsSetting(_currentInfo.Setting);
            }
        }

        /// <summary>
        /// 物流选项修改
        /// </summary>
        private void EditorSetting_Click(object sender, RoutedEventArgs e)
        {
            // Reapplies field states after a settings checkbox changes; unlike the selection
            // handler, this assumes the model exists.
            this.LogisticsSetting(_currentInfo.Setting);
        }

        /// <summary>
        /// 物流扫描顺序修改
        /// </summary>
        private void EditorScanningSetting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new scanning order reapplies field states, then resets the form so the new focus
            // order applies to the next package.
            this.LogisticsSetting(_currentInfo.Setting);
            InitializeData(false);
        }

        /// <summary>
        /// 键盘事件
        /// </summary>
        private void BaseWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // A key pressed while focus is outside a text box sends focus to the first scan field
            // for the mode: tracking number in the two tracking modes, package code otherwise.
            if (!(Keyboard.FocusedElement as FrameworkElement is TextBox))
            {
                if ((_currentInfo.Setting.ScanningOrderType == Entity.ScanningOrder.OnlyTracking) ||
                    (_currentInfo.Setting.ScanningOrderType == Entity.ScanningOrder.TrackingNumber))
                {
                    this.trackingNumber.Focus();
                }
                else
                {
                    this.packageCode.Focus();
                }
            }

        }
    }
}
