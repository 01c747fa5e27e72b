/*
 * A WPF dialog that records logistics details (package code, tracking number, weight, carrier and
 * postal fields) for an order package. It runs in one of two modes: editing an existing package,
 * or entering packages one after another by scanning. The view model MSScanningEditorLogistics is
 * the DataContext. When it raises InputTrackingNumber, a lookup runs through ThreadProxy, and
 * GetPackagesCallback either loads the single match or asks the user to pick an order.
 * LogisticsSetting applies the chosen scanning order to focus, tab order and which fields are
 * enabled, then writes the settings to JSON unless editing. Save-and-continue saves, optionally
 * prints, then resets through InitializeData(false).
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Interaction logic for MSInputLogistics.xaml
    /// </summary>
    public partial class MSInputLogistics : BaseWindow
    {
        /// <summary>
        /// The view model bound as DataContext. InitializeData either replaces it or reuses it, and
        /// almost every handler below reads it without a null check.
        /// </summary>
        private MSScanningEditorLogistics _currentInfo;//当前界面对象        
        private MSOrderBLL _msOrderBLL;
        private LogisticsBLL _logisticsBLL;
        private SynchronizationContext _currentSynchronizationContext;
        /// <summary>
        /// 报告模板列表
        /// </summary>
        public List<ReportTemplate> ReportTemplates { get; private set; }

        /// <summary>
        /// Starts false, so the constructor's IsShowMoreInfo call collapses the freight and postal
        /// fields until ShowAndHidden_Click flips it.
        /// </summary>
        private bool isShowMore;
        private bool isShowSetting;//是否显示更多设置
        /// <summary>
        /// Holds the selected logistics ID during an online refresh so RefreshCallback can assign
        /// it back afterwards.
        /// </summary>
        private int _currentLogisticsID;
        public MSInputLogistics(MSOrderBLL msOrderBLL)
            : this(false, msOrderBLL)
        {

        }

        /// <summary>
        /// Stays true for scan entry; the edit branch of InitializeData sets it false so
        /// LogisticsSetting does not persist the ManuallyEnter type forced for editing.
        /// </summary>
        private bool isSaveSetting = true;
        /// <summary>
        /// InitializeComponent must run before any control is touched. In edit mode, data loading
        /// is left to the public edit constructor, which calls InitializeData(true) after this body
        /// returns.
        /// </summary>
        private MSInputLogistics(bool isEdit, MSOrderBLL msOrderBLL)
        {

            _currentSynchronizationContext = SynchronizationContext.Current;//使用当前的UI视图上下文，用于处理线程调用
            _msOrderBLL = msOrderBLL;
            _logisticsBLL = LogisticsBLL.EnsureInstance();
            InitializeComponent();
            IsShowMoreInfo(isShowMore);
            // Edit mode hides save-and-continue and the scanning options, binds Esc to Cancel and
            // binds Enter to Save.
            if (isEdit)//修改物流信息
            {
                saveAndContinue.Visibility = Visibility.Collapsed;
                cancel.Visibility = Visibility.Visible;
                inputOptions.Visibility = Visibility.Collapsed;
                cancel.IsCancel = true;
                save.IsDefault = true;
            }
            else
            {
                //初始化编辑器配置信息
                cmbScanningOrder.ItemsSource = Enum.GetValues(typeof(ScanningOrder));
                //初始化模板
                ReportTemplates = ReportTemplatesBLL.EnsureInstance(ShopType.Ali, "Orders").ReportTemplates.Where(r => !r.IsEmpty).ToList();
                // ReportTemplates is only filled in scan mode and holds only non-empty templates;
                // SaveAndContinue_Click later looks a template up in it by ReportName.
                cmbReportTemplates.ItemsSource = ReportTemplates;
                // Fills the printer combo with the names of the printers installed on this
                // machine.
                cmbPrinterName.ItemsSource = PrinterSettings.InstalledPrinters;
                IsShowMoreSetting(isShowSetting);

                saveAndContinue.Visibility = Visibility.Visible;
                cancel.Visibility = Visibility.Collapsed;
                // In scan mode Enter triggers save-and-continue rather than Save.
                saveAndContinue.IsDefault = true;
                // Builds the first view model and applies the stored editor settings.
                InitializeData(false);
            }
            // An existing package keeps its package code; only new entries can type one.
            packageCode.IsReadOnly = isEdit;
        }

        /// <summary>
        /// 打开已存在的包裹
        /// </summary>
        public MSInputLogistics(OrderPacketInfo packetInfo, MSOrderBLL msOrderBLL)
            : this(true, msOrderBLL)
        {
            // Runs after the private constructor, so all controls and _msOrderBLL already exist.
            InitializeData(true, packetInfo);
        }

        /// <summary>
        /// Creates or resets the view model. In scan mode it also wires the lookup event and
        /// re-applies the editor settings each time it is called.
        /// </summary>
        private void InitializeData(bool isEdit, OrderPacketInfo packetInfo = null)
        {
            if (isEdit)
            {
                // Editing builds the view model from the given packet. The lookup event is not
                // wired and LogisticsSetting is not called here.
                _currentInfo = new MSScanningEditorLogistics(packetInfo, _msOrderBLL, false);
                DataContext = _currentInfo;
                isSaveSetting = false;
                // Editing always uses manual entry; isSaveSetting was cleared just above, so this
                // type is not written to the settings file.
                _currentInfo.Setting.ScanningOrderType = Entity.ScanningOrder.ManuallyEnter;
            }
            else
            {
                // IsChecked is a bool?, so only an explicit false reuses the view model. Reuse
                // clears just the package code and keeps carrier and other fields for the next
                // package. A null or true value, or no view model yet, creates a fresh one.
                if (_currentInfo != null && cbxAutoClear.IsChecked == false)
                {
                    _currentInfo.PackageCode = "";
                }
                else
                {
                    _currentInfo = new MSScanningEditorLogistics(_msOrderBLL, false);
                    DataContext = _currentInfo;
                }
                // Removing before adding keeps exactly one subscription when the same view model
                // is reused; removing a handler that isn't attached does nothing.
                _currentInfo.InputTrackingNumber -= new EventHandler(_currentInfo_InputTrackingNumber);
                _currentInfo.InputTrackingNumber += new EventHandler(_currentInfo_InputTrackingNumber);
                //保存/载入配置信息
                LogisticsSetting(_currentInfo.Setting);

            }
        }

        /// <summary>
        /// Marks the view model as loading and hands LoadData to ThreadProxy, with
        /// GetPackagesCallback receiving the outcome.
        /// </summary>
        void _currentInfo_InputTrackingNumber(object sender, EventArgs e)
        {
            _currentInfo.DataLoadState = Ali.ViewModels.LoadState.Loading;
            ThreadProxy.Execute(() =>
            {
                return _currentInfo.LoadData();
            }, GetPackagesCallback);
        }




        /// <summary>
        /// 查询包裹的回调函数
        /// </summary>
        /// <param name="result"></param>
        public void GetPackagesCallback(ThreadProxyCallbackResult result)
        {
            // Four outcomes: an error, no packages, exactly one package, or several packages that
            // need a choice from the user.
            if (result.HasError)
            {
                _currentInfo.ErrorMessage = result.Error.Message;
                _currentInfo.DataLoadState = Ali.ViewModels.LoadState.Error;
                return;
            }
            // The as cast yields null for any result that is not an OrderPacketInfo array, and
            // that falls into the "no package" error below.
            OrderPacketInfo[] packages = result.Result as OrderPacketInfo[];
            if (packages == null || packages.Length == 0)
            {
                _currentInfo.ErrorMessage = Lang.GetPackageErrorMessage;
                _currentInfo.DataLoadState = Ali.ViewModels.LoadState.Error;
                return;
            }
            // A single match is loaded straight away, without asking the user.
            if (packages.Length == 1)
            {
                _currentInfo.GetProductDataByTracking(packages[0]);
                return;
            }
            // Several matches, for example the same tracking number on two orders: each package's
            // ShipOrder is listed so the user can choose one.
            List<AliOrder> packageOrderList = new List<AliOrder>();
            foreach (var pk in packages)
            {
                packageOrderList.Add(pk.ShipOrder);
            }
            if (packageOrderList.Count() > 0)
            {
                SelectViewOrder selectViewOrder = new SelectViewOrder();
                selectViewOrder.Owner = Window.GetWindow(this);
                selectViewOrder.Items = packageOrderList;
                // After confirmation, the chosen order's packet list is searched for the first
                // found package whose PackageCode matches, and only that one is loaded.
                if (selectViewOrder.ShowDialog() == true)
                {
                    foreach (OrderPacketInfo package in packages)//选择订单
                    {
                        var selectPack = selectViewOrder.order.OrderPacketInfoList.FirstOrDefault(p => p.PackageCode == package.PackageCode);
                        if (selectPack != null)
                        {
                            _currentInfo.GetProductDataByTracking(selectPack);
                            break;
                        }
                    }
                }
                else
                {
                    // A cancelled choice clears the wait state and resets the form for the next
                    // scan.
                    _currentInfo.IsWaiting = false;
                    InitializeData(false);
                }
            }

        }

        /// <summary>
        /// 保存包裹信息
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The dialog closes with true only when SaveSingle reports success; on failure the
            // window stays open for correction.
            if (_currentInfo.SaveSingle())
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// 保存并继续按钮
        /// </summary>
        private void SaveAndContinue_Click(object sender, RoutedEventArgs e)
        {
            // Nothing further happens unless the save succeeds. After that, the form either prints
            // and then resets, or resets at once.
            if (_currentInfo.SaveSingle())
            {
                if (_currentInfo.Setting.IsPrint)
                {
                    _currentInfo.IsWaiting = true;
                    _currentInfo.WaitMessage = JSON.GTA.Ali.lang.WaitLoadPrintDatasMessage;
                    // Without a selected report name, only a message is shown, and the form is not
                    // reset for the next package.
                    if (_currentInfo.Setting.ReportName != null)
                    {
                        // FirstOrDefault gives null when no loaded template has this name, and
                        // that value is passed on to the print call.
                        ReportTemplate report = ReportTemplates.FirstOrDefault(r => r.ReportName == _currentInfo.Setting.ReportName);//报表模板
                        // Prints just the current package's order to the chosen printer.
                        // PrintCallback does the reset afterwards, and the return skips the
                        // message below.
                        Print.Print.Execute(new AliOrder[] { _currentInfo.Data.ShipOrder }, report, _currentInfo.Data.ShipOrder.CurrentShop, _currentInfo.Setting.PrinterName, Window.GetWindow(this), PrintCallback);
                        return;
                    }
                    MessageBoxHelper.ShowMessage("请选择要打印的模版");//消息框：请选择要打印的模板
                }
                else
                {
                    // With printing off, the form resets straight away for the next package.
                    InitializeData(false);
                }
            }
        }

        /// <summary>
        /// Called after printing; it clears the wait overlay and starts a fresh entry.
        /// </summary>
        private void PrintCallback()
        {
            _currentInfo.IsWaiting = false;
            InitializeData(false);
        }
        /// <summary>
        /// 取消按钮
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal dialog with a false result.
            DialogResult = false;
        }

        /// <summary>
        /// 刷新物流公司
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // The logistics combo is disabled and the refresh indicator shown while the shop's
            // online logistics list is fetched in the background.
            _currentLogisticsID = _currentInfo.LogisticsID;
            logisticses.IsEnabled = false;
            refresh.IsRefreshing = true;
            ThreadProxy.Execute(_logisticsBLL.GetOnlineLogistics, AppContext.CurrentShop, RefreshCallback);
        }
        /// <summary>
        /// 刷新物流公司信息
        /// </summary>
        /// <param name="result"></param>
        internal void RefreshCallback(ThreadProxyCallbackResult result)
        {
            // An error is only reported; the controls are still re-enabled and the earlier
            // logistics ID is still assigned back.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            refresh.IsRefreshing = false;
            logisticses.IsEnabled = true;
            _currentInfo.LogisticsID = _currentLogisticsID;
        }
        #region 辅助/快捷方法

        /// <summary>
        /// 当前包裹代码控件的键盘按下事件,现在主要处理PDA功能
        /// </summary>
        private void packageCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {


            // Enter from a scanner moves focus to the next field in the tab order that
            // LogisticsSetting set up. Handled stops the key going further, so it does not reach
            // the default button.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                packageCode.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }

        }



        /// <summary>
        /// Selecting all on focus lets the next scan or typing replace the old value.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }
        /// <summary>
        /// Shows or collapses the freight, post-account ID/name/address and return-office
        /// label-and-field pairs together.
        /// </summary>
        private void IsShowMoreInfo(bool isCheck)
        {
            if (isCheck)
            {
                freight.Visibility = Visibility.Visible;
                txtFreight.Visibility = Visibility.Visible;
                txtPostAccountAddress.Visibility = Visibility.Visible;
                PostAccountAddress.Visibility = Visibility.Visible;
                txtPostAccountId.Visibility = Visibility.Visible;
                PostAccountId.Visibility = Visibility.Visible;
                txtPostAccountName.Visibility = Visibility.Visible;
                PostAccountName.Visibility = Visibility.Visible;
                txtReturnPostOffice.Visibility = Visibility.Visible;
                ReturnPostOffice.Visibility = Visibility.Visible;
            }
            else
            {
                freight.Visibility = Visibility.Collapsed;
                txtFreight.Visibility = Visibility.Collapsed;
                txtPostAccountAddress.Visibility = Visibility.Collapsed;
                PostAccountAddress.Visibility = Visibility.Collapsed;
                txtPostAccountId.Visibility = Visibility.Collapsed;
                PostAccountId.Visibility = Visibility.Collapsed;
                txtPostAccountName.Visibility = Visibility.Collapsed;
                PostAccountName.Visibility = Visibility.Collapsed;
                txtReturnPostOffice.Visibility = Visibility.Collapsed;
                ReturnPostOffice.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Flips isShowMore and swaps the button caption between its two texts so it names the next
        /// action.
        /// </summary>
        private void ShowAndHidden_Click(object sender, RoutedEventArgs e)
        {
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

        //根据编辑器配置信息编辑界面
        private void LogisticsSetting(LogisticsEditorSettings setting)
        {
            // A null setting skips all control changes, but the save step at the end still runs.
            if (setting != null)
            {
                #region 用于修改界面可用性的代码块
                // Everything is first reset to enabled, so switching away from a restrictive mode
                // does not leave fields disabled.
                packageCode.IsEnabled = true;
                trackingNumber.IsEnabled = true;
                txtWeight.IsEnabled = true;
                _currentInfo.IsOnlyTracking = false;
                tackingWebsite.IsEnabled = true;
                // Any scanning mode locks the manually typed fields, so scanned input only reaches
                // the fields that mode uses.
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
                    // Each mode picks the starting field and the order of fields. For example,
                    // packAndTrack focuses the package code (tab 0), then the tracking number (tab
                    // 1), and disables weight.
                    switch (setting.ScanningOrderType)
                    {
                        case Entity.ScanningOrder.packAndWeigth:
                            packageCode.Focus();
                            packageCode.TabIndex = 0;
                            txtWeight.TabIndex = 1;
                            trackingNumber.IsEnabled = false;
                            break;
                        case Entity.ScanningOrder.packAndTrack:
                            packageCode.Focus();
                            packageCode.TabIndex = 0;
                            trackingNumber.TabIndex = 1;
                            txtWeight.IsEnabled = false;
                            break;
                        case Entity.ScanningOrder.packAndTrackAndWeigth:
                            packageCode.Focus();
                            packageCode.TabIndex = 0;
                            trackingNumber.TabIndex = 1;
                            txtWeight.TabIndex = 2;
                            break;
                        // Both tracking-based modes disable the package code and set
                        // IsOnlyTracking. TrackingNumber still goes on to weight; OnlyTracking
                        // disables weight.
                        case Entity.ScanningOrder.TrackingNumber:
                            trackingNumber.Focus();
                            trackingNumber.TabIndex = 0;
                            txtWeight.TabIndex = 1;
                            packageCode.IsEnabled = false;
                            _currentInfo.IsOnlyTracking = true;
                            break;
                        case Entity.ScanningOrder.OnlyTracking:
                            trackingNumber.Focus();
                            trackingNumber.TabIndex = 0;
                            txtWeight.IsEnabled = false;
                            packageCode.IsEnabled = false;
                            _currentInfo.IsOnlyTracking = true;
                            break;
                    }
                }
                else
                {
                    // Manual entry re-enables the fields a scanning mode locked. The tracking
                    // website field was already re-enabled above.
                    logisticses.IsEnabled = true;
                    txtMemo.IsEnabled = true;
                    txtFreight.IsEnabled = true;
                    txtPostAccountId.IsEnabled = true;
                    txtPostAccountName.IsEnabled = true;
                    txtPostAccountAddress.IsEnabled = true;
                    txtReturnPostOffice.IsEnabled = true;
                }
                #endregion
                // The default carrier is applied only when it is enabled and the service ID is
                // positive; an ID of 0 leaves the current carrier unchanged.
                if (setting.IsEnableDefaultLogistics && setting.LogisticsServiceId > 0)
                {
                    _currentInfo.LogisticsID = setting.LogisticsServiceId;
                }
            }
            // This writes _currentInfo.Setting, not the parameter, and it runs on every settings
            // change made in scan mode.
            if (isSaveSetting)
            {
                SaveSetting(_currentInfo.Setting);//非手工下 保存编辑器配置信息
            }
        }
        /// <summary>
        /// In modes where weight follows the tracking number, Enter moves on to the next field.
        /// OnlyTracking keeps focus and selects the text so the next scan overwrites it. Other
        /// modes leave Enter unhandled.
        /// </summary>
        private void trackingNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_currentInfo.Setting.ScanningOrderType == Entity.ScanningOrder.packAndTrackAndWeigth || _currentInfo.Setting.ScanningOrderType == Entity.ScanningOrder.TrackingNumber)
            {
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    trackingNumber.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
            else if (_currentInfo.Setting.ScanningOrderType == Entity.ScanningOrder.OnlyTracking)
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
        /// 设置相关的按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingShowOrHiddle_Click(object sender, RoutedEventArgs e)
        {

            // Flips isShowSetting and swaps the button caption, the same way ShowAndHidden_Click
            // does for the extra fields.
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
        /// 是否显示更多界面
        /// </summary>
        /// <param name="isShowSetting"></param>
        private void IsShowMoreSetting(bool isShowSetting)
        {
            // Shows or collapses the print-template, default-logistics and printer rows as one
            // group.
            if (isShowSetting)
            {
                grPrintLable.Visibility = Visibility.Visible;
                cmbReportTemplates.Visibility = Visibility.Visible;
                grLogistics.Visibility = Visibility.Visible;
                cmbLogisticsService.Visibility = Visibility.Visible;
                printerName.Visibility = Visibility.Visible;
                cmbPrinterName.Visibility = Visibility.Visible;
            }
            else
            {
                grPrintLable.Visibility = Visibility.Collapsed;
                cmbReportTemplates.Visibility = Visibility.Collapsed;
                grLogistics.Visibility = Visibility.Collapsed;
                cmbLogisticsService.Visibility = Visibility.Collapsed;
                printerName.Visibility = Visibility.Collapsed;
                cmbPrinterName.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 保存设置项目
        /// </summary>
        /// <param name="setting"></param>
        private void SaveSetting(LogisticsEditorSettings setting)
        {
            // Serializes the settings as JSON to the view model's filePath, replacing the stored
            // editor configuration.
            SerializeHelper.Serialize(setting, _currentInfo.filePath, Utilities.SerializeType.Json);
        }
        private void EditorSetting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guards against a selection change arriving before InitializeData has created the
            // view model.
            if (_currentInfo != null)
            {
                LogisticsSetting(_currentInfo.Setting);
            }
        }

        private void EditorSetting_Click(object sender, RoutedEventArgs e)
        {
            LogisticsSetting(_currentInfo.Setting);
        }
        /// <summary>
        /// Changing the scanning order applies the settings and then starts a fresh entry.
        /// InitializeData(false) applies and saves the settings a second time.
        /// </summary>
        private void EditorScanningSetting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LogisticsSetting(_currentInfo.Setting);
            InitializeData(false);
        }

        /// <summary>
        /// 给当前文本控件一个键盘事件，用于输入已生效
        /// </summary>
        private void BaseWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // When focus is outside any TextBox, a key press moves focus back to the mode's entry
            // field so scanner input is not lost.
            if (Keyboard.FocusedElement as FrameworkElement is System.Windows.Controls.TextBox)
            {

            }
            else
            {
                // The tracking-based modes disable the package code field, so focus goes to the
                // tracking number instead.
                if (_currentInfo.Setting.ScanningOrderType == Entity.ScanningOrder.TrackingNumber
                    || _currentInfo.Setting.ScanningOrderType == Entity.ScanningOrder.OnlyTracking)
                {
                    trackingNumber.Focus();
                }
                else
                {
                    packageCode.Focus();
                }
            }

        }
        #endregion

        private void txtWeight_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Selecting all whenever weight text is present means the next reading replaces the
            // value instead of being appended to it.
            TextBox txt = (TextBox)sender;
            if (!string.IsNullOrWhiteSpace(txt.Text))
            {
                txt.SelectAll();
            }
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Logistics dialog modally over this window; its result is not used here.
            Logistics logistics = new Logistics() { Owner = Window.GetWindow(this) };
            logistics.ShowDialog();
        }

        /// <summary>
        /// 查询的文本
        /// </summary>
        private string searchText;
        /// <summary>
        /// searchText is shared by all three filters, so the search box typed in most recently
        /// decides what every list shows. Refresh makes the view run its Filter again.
        /// </summary>
        private void cmbLogisticsService_SearchEvent(object sender, TextChangedEventArgs e)
        {
            var control = sender as TextBox;
            searchText = control.Text;
            //更新过滤
            (FindResource("AliLogisticsWaysCollection") as CollectionViewSource)?.View?.Refresh();

        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            filter(e);
        }

        /// <summary>
        /// Case-insensitive match on MoreDisplayName or DisplayName, with a null name counting as
        /// no match. For example, "ems" accepts a way whose DisplayName contains "EMS". An empty or
        /// blank search shows every item.
        /// </summary>
        private void filter(FilterEventArgs e)
        {
            var data = e.Item as MemberAliLogisticsWay;
            if (string.IsNullOrWhiteSpace(searchText))
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = ((data.MoreDisplayName?.ToUpper()?.Contains(searchText.ToUpper()) ?? false) || (data.DisplayName?.ToUpper()?.Contains(searchText.ToUpper()) ?? false));
            }
        }

        private void cmbLogisticsService_BottomHyperLink(object sender, RoutedEventArgs e)
        {
            // Opens the Logistics dialog with no owner; a true result is not acted on.
            Logistics logistics = new Logistics();
            if (logistics.ShowDialog() == true)
            {

            }
        }

        /// <summary>
        /// Same as cmbLogisticsService_SearchEvent, but refreshes the second logistics-ways
        /// collection.
        /// </summary>
        private void cmbLogisticsService2_SearchEvent(object sender, TextChangedEventArgs e)
        {
            var control = sender as TextBox;
            searchText = control.Text;
            //更新过滤
            (FindResource("AliLogisticsWaysCollection2") as CollectionViewSource)?.View?.Refresh();
        }

        private void cmbLogisticsService2_BottomHyperLink(object sender, RoutedEventArgs e)
        {
            Logistics logistics = new Logistics();
            if (logistics.ShowDialog() == true)
            {

            }
        }

        /// <summary>
        /// Uses the same filter as the first collection, so both lists match in the same way.
        /// </summary>
        private void CollectionViewSource2_Filter(object sender, FilterEventArgs e)
        {
            filter(e);
        }

        /// <summary>
        /// Unlike filter, this match on CourierName is case-sensitive and does not check for a null
        /// name.
        /// </summary>
        private void LogisticsCarriersCollection_Filter(object sender, FilterEventArgs e)
        {
            var data = e.Item as JSON.GTA.Entity.AliWarehouse.LogisticsCarrierModel;
            if (string.IsNullOrWhiteSpace(searchText))
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = (data.CourierName.Contains(searchText));
            }
        }

        /// <summary>
        /// Stores the carrier search text and refreshes only the carriers view.
        /// </summary>
        private void logisticsCarrier_SearchEvent(object sender, TextChangedEventArgs e)
        {
            var control = sender as TextBox;
            searchText = control.Text;
            //更新过滤
            (FindResource("LogisticsCarriersCollection") as CollectionViewSource)?.View?.Refresh();
        }

    }


}
