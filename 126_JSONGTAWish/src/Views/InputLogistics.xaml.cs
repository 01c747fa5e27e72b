/*
 * Code-behind for a dialog that records logistics data for a Wish invoice: package id, tracking
 * number, weight and post-account details, with an optional label print. The constructor fills the
 * combo boxes and binds a ScanningSubmit view model that holds the invoice and a Setting object.
 * Saving first calls the view model's SaveSingle. UpdateInvoice then writes the values through
 * OrderBLL, and after a completed save a fresh view model with no invoice replaces the old one so
 * the next scan starts empty. StyleIsEnabled sets which fields are editable, and the tab order,
 * from Setting.ScanningOrderType, and writes Setting to XML on every call.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.Print;
using JSON.GTA.Wish.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// InputLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class InputLogistics : BaseWindow
    {
        /// <summary>
        /// Created for AppContext.CurrentShop in the constructor; used both to add shipping
        /// services and to write invoice updates.
        /// </summary>
        OrderBLL _orderBLL;

        /// <summary>
        /// 获取当前对话框可用的报表集合
        /// </summary>
        public List<ReportTemplate> ReportTemplates { get; private set; }
        /// <summary>
        /// Also the window's DataContext, and replaced after each completed save, so handlers must
        /// read it through this field rather than keeping an earlier reference.
        /// </summary>
        ScanningSubmit _viewModel;
        /// <summary>
        /// Both visibility flags start false, so the option panel and the post-account panel are
        /// collapsed when the window opens.
        /// </summary>
        bool isShowInputOption;
        bool isShowLogisticsInfo;

        public InputLogistics() : this(null)
        {
            InitializeComponent();
        }

        public InputLogistics(WishInvoice invoice)
        {
            InitializeComponent();
            cmbScanningOrder.ItemsSource = Enum.GetValues(typeof(ScanningOrder));
            // Only templates whose IsEmpty is false are offered. SaveAndContinue_Click looks up
            // Setting.ReportName in this same list, so a saved name that is missing here yields a
            // null template.
            ReportTemplates = JSON.GTA.BLL.ReportTemplatesBLL.EnsureInstance(JSON.GTA.API.Contract.ShopType.Wish, "Orders").ReportTemplates.Where(r => !r.IsEmpty).ToList();
            this.cmbReportTemplates.ItemsSource = ReportTemplates;
            this.cmbPrinterName.ItemsSource = System.Drawing.Printing.PrinterSettings.InstalledPrinters;
            this.cmbLogisticsService.ItemsSource = ShippingTypeBLL.Instance.ShowDatas;
            // The invoice may be null; the parameterless constructor passes null.
            DataContext = this._viewModel = new ScanningSubmit(invoice, false);
            _orderBLL = OrderBLL.CreateInstance(AppContext.CurrentShop);
            // Both flags are still false at this point, so these two calls collapse both panels.
            this.StyleInputOption();
            this.StyleLogisticsInfo();
            // Making this button the default lets Enter trigger Save and Continue, except where a
            // PreviewKeyDown handler marks Return as handled.
            saveAndContinue.IsDefault = true;
        }

        /// <summary>
        /// 刷新物流方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshShippingTypeList_Click(object sender, RoutedEventArgs e)
        {
            // Only a dialog result of true adds anything; the selected rows are cast to
            // WishShippingService and handed to AddShippingDetails as a list.
            var sst = new SelectShippingType(_orderBLL.CurrentShop);
            bool? dialogRes = sst.ShowDialog();
            if (dialogRes == true)
            {
                this._orderBLL.AddShippingDetails(sst.ShippingList.SelectedItems.Cast<WishShippingService>().ToList());
            }
        }

        /// <summary>
        /// The Return key's effect depends on the scanning order. In modes where another field
        /// follows, focus moves on. In OnlyTracking, focus stays and the text is selected so the
        /// next scan overwrites it. In other modes the key is left unhandled here.
        /// </summary>
        private void trackingNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_viewModel.Setting.ScanningOrderType == Entity.ScanningOrder.packAndTrackAndWeigth || _viewModel.Setting.ScanningOrderType == Entity.ScanningOrder.TrackingNumber)
            {
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    trackingNumber.MoveFocus(new System.Windows.Input.TraversalRequest(FocusNavigationDirection.Next));
                }
            }
            else if (_viewModel.Setting.ScanningOrderType == Entity.ScanningOrder.OnlyTracking)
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
        /// 确定的时候选择输入框内的所有内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Selecting all on focus makes a scanned or typed value replace the previous content
            // instead of being appended to it.
            textBox.SelectAll();
        }

        /// <summary>
        /// 保存并继续
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveAndContinue_Click(object sender, RoutedEventArgs e)
        {
            // Everything below depends on SaveSingle; when it returns false the view model, the
            // invoice and the field states are left as they are.
            if (_viewModel.SaveSingle())
            {
                if (_viewModel.Setting.IsPrint)
                {
                    // Printing needs a template name. The message is shown and the view model is
                    // kept, so the user can pick a template and save again.
                    if (string.IsNullOrWhiteSpace(_viewModel.Setting.ReportName))
                    {
                        MessageBoxHelper.ShowMessage("请选择打印模板");
                    }
                    else
                    {
                        // The waiting state is cleared either when the update fails or in
                        // PrintCallback once printing finishes.
                        _viewModel.IsWaiting = true;
                        _viewModel.WaitMessage = "加载打印数据.....";
                        if (_viewModel.Setting.ReportName != null)
                        {
                            // The invoice is written first and printed only if that write
                            // succeeds, using the invoice object that UpdateInvoice has just
                            // filled.
                            if (UpdateInvoice(_viewModel.Invoice))
                            {
                                // A name with no match gives null, which is passed on to
                                // Print.Execute as the template.
                                var currentReportTemp = ReportTemplates.FirstOrDefault(r => r.ReportName == _viewModel.Setting.ReportName);
                                // The view model is not reset here but in PrintCallback, so the
                                // current invoice stays on screen until printing reports
                                // completion.
                                Print.Print.Execute(new WishInvoice[] { _viewModel.Invoice }, currentReportTemp,
                                    AppContext.CurrentShop, _viewModel.Setting.PrinterName, Window.GetWindow(this), PrintCallback);
                            }
                            else
                            {
                                _viewModel.IsWaiting = false;
                            }
                        }
                    }
                }
                else
                {
                    // Without printing, the update result is ignored and the form is reset either
                    // way; with no invoice it is simply reset.
                    if (_viewModel.Invoice != null)
                    {
                        UpdateInvoice(_viewModel.Invoice);
                    }
                    this.DataContext = _viewModel = new ScanningSubmit(null, false);
                }

                // This runs against whichever view model is current at this moment: the fresh one
                // after a non-print save, or the old one while printing is pending. It also saves
                // the settings again.
                StyleIsEnabled();
            }
        }

        /// <summary>
        /// 打印完成回调
        /// </summary>
        private void PrintCallback()
        {
            // Resets the form for the next invoice once printing is done.
            _viewModel.IsWaiting = false;
            this.DataContext = _viewModel = new ScanningSubmit(null, false);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Unlike Save and Continue, this never prints and resets only when the update
            // succeeds, so after a failure the entered values stay for correction.
            if (_viewModel.SaveSingle() && _viewModel.Invoice != null)
            {
                if (UpdateInvoice(_viewModel.Invoice))
                {
                    this.DataContext = _viewModel = new ScanningSubmit(null, false);
                }
            }
        }

        /// <summary>
        /// The four post-account values are assigned directly onto the invoice object, so they
        /// remain on it even if the BLL update then returns false; the method returns the BLL's
        /// result.
        /// </summary>
        public bool UpdateInvoice(WishInvoice invoice)
        {
            //覆盖的时候注意字段名和参数顺序
            invoice.PostAccountId = _viewModel.PostAccountId;
            invoice.PostAccountName = _viewModel.PostAccountName;
            invoice.PostAccountAddress = _viewModel.PostAccountAddress;
            invoice.ReturnPostOffice = _viewModel.ReturnPostOffice;

            // A missing gross weight is sent as 0 and a present one is converted to double, for
            // example 1.25 becomes 1.25; the positional order must match OrderBLL.UpdateInvoice.
            return this._orderBLL.UpdateInvoice(invoice, _viewModel.LocalRemark, _viewModel.TrackingNumber, _viewModel.ShippingRemark,
                _viewModel.GrossWeight.HasValue ? (double)_viewModel.GrossWeight.Value : 0, _viewModel.Shipping, _viewModel.ShippingType, true);
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving the current invoice; the settings have already been written by
            // earlier StyleIsEnabled calls.
            this.Close();
        }

        /// <summary>
        /// Return always moves focus to the next control in the tab order that StyleIsEnabled set
        /// for the current mode; for example, in packAndWeigth it goes from package id (0) to
        /// weight (1).
        /// </summary>
        public void packageId_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                packageId.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// 获取焦点选中文字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_GotFocus(object sender, RoutedEvent e)
        {
            TextBox textBox = sender as TextBox;
            textBox.SelectAll();
        }

        private void cmbScanningOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the scanning order reapplies the field states and also persists the new
            // choice through SaveSetting.
            this.StyleIsEnabled();
        }

        private void Setting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StyleIsEnabled();

            // StyleIsEnabled runs first, so the setting is saved before this check. The view
            // model's shipping type is overwritten only when default logistics is enabled and the
            // two values differ.
            if (_viewModel.ShippingType != _viewModel.Setting.LogisticsService && _viewModel.Setting.IsEnableDefaultLogistics)
            {
                _viewModel.ShippingType = _viewModel.Setting.LogisticsService;
            }
        }

        private void CheckBoxTemplates_Click(object sender, RoutedEventArgs e)
        {
            StyleIsEnabled();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            StyleIsEnabled();
            // When checked with a non-blank default service, that service is used. Otherwise the
            // invoice's own ShippingProvider is restored if an invoice exists; with no invoice,
            // ShippingType is left unchanged.
            if (((CheckBox)sender).IsChecked == true && !string.IsNullOrWhiteSpace(_viewModel.Setting.LogisticsService))
            {
                _viewModel.ShippingType = _viewModel.Setting.LogisticsService;
            }
            else if (_viewModel.Invoice != null)
            {
                _viewModel.ShippingType = _viewModel.Invoice.ShippingProvider;
            }
        }

        private void btnShowOrHiddleSetting_Click(object sender, RoutedEventArgs e)
        {
            // Flips the flag; StyleInputOption then shows or hides the whole option group
            // together.
            if (this.isShowInputOption) this.isShowInputOption = false;
            else this.isShowInputOption = true;
            StyleInputOption();
        }

        private void ShowAndHidden_Click(object sender, RoutedEventArgs e)
        {
            // Flips the flag; StyleLogisticsInfo then shows or hides every post-account label and
            // text box.
            if (this.isShowLogisticsInfo) this.isShowLogisticsInfo = false;
            else this.isShowLogisticsInfo = true;
            StyleLogisticsInfo();
        }

        private void SaveSetting()
        {
            // Writes the whole Setting object to the view model's filePath as XML. It is called at
            // the end of every StyleIsEnabled, so each mode change, checkbox click and save
            // persists the settings.
            SerializeHelper.Serialize(_viewModel.Setting, _viewModel.filePath, SerializeType.Xml);
        }

        #region 样式修改
        /// <summary>
        /// 样式修改
        /// </summary>
        public void StyleInputOption()
        {
            // The template, logistics-service and printer selectors share one flag, so they are
            // always shown or collapsed as a group.
            if (isShowInputOption)
            {
                this.grPrintLable.Visibility = Visibility.Visible;
                this.cmbReportTemplates.Visibility = Visibility.Visible;
                this.grLogistics.Visibility = Visibility.Visible;
                this.cmbLogisticsService.Visibility = Visibility.Visible; ;
                this.printerName.Visibility = Visibility.Visible; ;
                this.cmbPrinterName.Visibility = Visibility.Visible;
            }
            else
            {
                this.grPrintLable.Visibility = Visibility.Collapsed;
                this.cmbReportTemplates.Visibility = Visibility.Collapsed;
                this.grLogistics.Visibility = Visibility.Collapsed;
                this.cmbLogisticsService.Visibility = Visibility.Collapsed;
                this.printerName.Visibility = Visibility.Collapsed;
                this.cmbPrinterName.Visibility = Visibility.Collapsed;
            }
        }

        public void StyleLogisticsInfo()
        {
            // Labels and their text boxes are switched in pairs, so no label is left visible
            // without its input.
            if (isShowLogisticsInfo)
            {
                this.PostAccountId.Visibility = Visibility.Visible;
                this.txtPostAccountId.Visibility = Visibility.Visible;
                this.PostAccountName.Visibility = Visibility.Visible;
                this.txtPostAccountName.Visibility = Visibility.Visible;
                this.PostAccountAddress.Visibility = Visibility.Visible;
                this.txtPostAccountAddress.Visibility = Visibility.Visible;
                this.ReturnPostOffice.Visibility = Visibility.Visible;
                this.txtReturnPostOffice.Visibility = Visibility.Visible;
            }
            else
            {
                this.PostAccountId.Visibility = Visibility.Collapsed;
                this.txtPostAccountId.Visibility = Visibility.Collapsed;
                this.PostAccountName.Visibility = Visibility.Collapsed;
                this.txtPostAccountName.Visibility = Visibility.Collapsed;
                this.PostAccountAddress.Visibility = Visibility.Collapsed;
                this.txtPostAccountAddress.Visibility = Visibility.Collapsed;
                this.ReturnPostOffice.Visibility = Visibility.Collapsed;
                this.txtReturnPostOffice.Visibility = Visibility.Collapsed;
            }
        }
        #endregion 样式修改

        public void StyleIsEnabled()
        {
            // When Setting is null, no field state is changed, but SaveSetting below still runs.
            if (_viewModel.Setting != null)
            {
                // The three scan fields start enabled. Every mode other than ManuallyEnter then
                // locks the manual-entry fields and disables the scan fields its mode does not
                // use.
                this.packageId.IsEnabled = true;
                this.trackingNumber.IsEnabled = true;
                this.weight.IsEnabled = true;
                if (_viewModel.Setting.ScanningOrderType != Entity.ScanningOrder.ManuallyEnter)
                {
                    this.logisticsRemark.IsEnabled = false;
                    this.logisticses.IsEnabled = false;
                    this.Shipping.IsEnabled = false;
                    this.LocalRemark.IsEnabled = false;
                    this.txtPostAccountId.IsEnabled = false;
                    this.txtPostAccountName.IsEnabled = false;
                    this.txtPostAccountAddress.IsEnabled = false;
                    this.txtReturnPostOffice.IsEnabled = false;
                    this.BtSetLogistice.IsEnabled = false;

                    // Each case sets the editable scan fields, the initial focus and the tab
                    // order. A mode not listed keeps all three scan fields enabled, and
                    // OnlyTracking sets no tab indexes.
                    switch (_viewModel.Setting.ScanningOrderType)
                    {
                        case Entity.ScanningOrder.OnlyTracking:
                            this.trackingNumber.IsEnabled = true;
                            this.weight.IsEnabled = false;
                            this.packageId.IsEnabled = false;
                            this.trackingNumber.Focus();
                            break;

                        case Entity.ScanningOrder.TrackingNumber:
                            this.packageId.IsEnabled = false;
                            this.trackingNumber.IsEnabled = true;
                            this.weight.IsEnabled = true;
                            this.trackingNumber.Focus();

                            // These indexes define the path taken by the Return handlers'
                            // MoveFocus(Next): in this mode, tracking number → weight → Save and
                            // Continue.
                            this.trackingNumber.TabIndex = 0;
                            this.weight.TabIndex = 1;
                            this.saveAndContinue.TabIndex = 2;
                            break;

                        case Entity.ScanningOrder.packAndWeigth:
                            this.packageId.IsEnabled = true;
                            this.trackingNumber.IsEnabled = false;
                            this.weight.IsEnabled = true;
                            this.packageId.Focus();

                            this.packageId.TabIndex = 0;
                            this.weight.TabIndex = 1;
                            this.saveAndContinue.TabIndex = 2;
                            break;

                        case Entity.ScanningOrder.packAndTrack:
                            this.packageId.IsEnabled = true;
                            this.trackingNumber.IsEnabled = true;
                            this.weight.IsEnabled = false;
                            this.packageId.Focus();

                            this.packageId.TabIndex = 0;
                            this.trackingNumber.TabIndex = 1;
                            this.saveAndContinue.TabIndex = 2;
                            break;

                        case Entity.ScanningOrder.packAndTrackAndWeigth:
                            this.packageId.IsEnabled = true;
                            this.trackingNumber.IsEnabled = true;
                            this.weight.IsEnabled = true;
                            this.packageId.Focus();

                            this.packageId.TabIndex = 0;
                            this.trackingNumber.TabIndex = 1;
                            this.weight.TabIndex = 2;
                            this.saveAndContinue.TabIndex = 3;
                            break;
                    }
                }
                else
                {
                    // In ManuallyEnter mode every field and the logistics button are editable,
                    // focus starts on package id, and tabbing goes package id, tracking number,
                    // weight, then Save and Continue.
                    this.logisticsRemark.IsEnabled = true;
                    this.logisticses.IsEnabled = true;
                    this.Shipping.IsEnabled = true;
                    this.LocalRemark.IsEnabled = true;
                    this.txtPostAccountId.IsEnabled = true;
                    this.txtPostAccountName.IsEnabled = true;
                    this.txtPostAccountAddress.IsEnabled = true;
                    this.txtReturnPostOffice.IsEnabled = true;
                    this.BtSetLogistice.IsEnabled = true;

                    this.packageId.Focus();
                    this.packageId.TabIndex = 0;
                    this.trackingNumber.TabIndex = 1;
                    this.weight.TabIndex = 2;
                    this.saveAndContinue.TabIndex = 3;
                }
            }
            // Runs even when Setting is null, so every call, including those made after a save,
            // writes the settings file.
            SaveSetting();
        }
    }
}
