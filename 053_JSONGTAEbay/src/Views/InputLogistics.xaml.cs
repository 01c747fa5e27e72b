/*
 * A dialog for entering a package's logistics data, either as a one-off edit of an existing
 * EbayPackage or as repeated new entries. The bool constructor sets up the buttons for the mode,
 * and InitializeData binds a LogisticsInfo as the DataContext. The save handlers call
 * SaveLogistics on that record, and when it returns true they either close the dialog or reset it
 * for the next entry. InsertLogistics_Click adds shipping types picked in SelectShippingType
 * through the order BLL.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// InputLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class InputLogistics : BaseWindow
    {
        private LogisticsInfo _logisticsInfo;
        private readonly OrderBLL _orderBll;

        public InputLogistics()
            : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputLogistics" /> class.
        /// </summary>
        public InputLogistics(bool isEdit)
        {
            // The BLL is bound to the current shop and shared by every LogisticsInfo this window
            // creates and by the shipping-type insert.
            _orderBll = OrderBLL.CreateInstance(JSON.GTA.AppContext.CurrentShop);
            InitializeComponent();

            if (isEdit)
            {
                // In edit mode one save closes the dialog, Esc cancels and Enter saves; the
                // package code is shown read-only.
                saveAndContinue.Visibility = Visibility.Collapsed;
                cancel.Visibility = Visibility.Visible;
                cancel.IsCancel = true;
                save.IsDefault = true;
            }
            else
            {
                saveAndContinue.Visibility = Visibility.Visible;
                cancel.Visibility = Visibility.Collapsed;
                // Entry mode binds a blank record at once; edit mode leaves _logisticsInfo null
                // until the EbayPackage constructor calls InitializeData.
                InitializeData(false);
                saveAndContinue.IsDefault = true;
            }
            packageCode.IsReadOnly = isEdit;
            packageCode.Focus();
        }

        private void InitializeData(bool isEdit, EbayPackage package = null)
        {
            if (isEdit)
            {
                _logisticsInfo = new LogisticsInfo(_orderBll, package);
                DataContext = _logisticsInfo;
            }
            else
            {
                // Unless AutoClear is set, the previous record is kept and only PackageId is
                // emptied, so its other values carry over to the next package.
                if (_logisticsInfo == null || _logisticsInfo.AutoClear)
                {
                    _logisticsInfo = new LogisticsInfo(_orderBll, false);
                    DataContext = _logisticsInfo;
                }
                else
                {
                    _logisticsInfo.PackageId = "";
                }
            }
        }

        public InputLogistics(EbayPackage package) : this(true)
        {
            InitializeComponent();
            InitializeData(true, package);
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox) sender).SelectAll();
        }

        private void packageCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Handling Enter here moves to the next field instead of letting the key reach
                // saveAndContinue, the default button in entry mode.
                e.Handled = true;
                packageCode.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (_logisticsInfo.SaveLogistics())
                DialogResult = true;
        }

        private void SaveAndContinue_Click(object sender, RoutedEventArgs e)
        {
            // When SaveLogistics returns false, the entered values stay on screen.
            if (_logisticsInfo.SaveLogistics())
            {
                InitializeData(false);
                packageCode.Focus();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void InsertLogistics_Click(object sender, RoutedEventArgs e)
        {
            var win = new SelectShippingType() {Owner = GetWindow(this)};
            var isSave = win.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true sends the chosen types;
            // closing the picker any other way does nothing.
            if (isSave != null && isSave.Value)
                ThreadProxy.Execute(_orderBll.AddEbayShippingDetails, win.ShippingTypeList, DefaultCallback);
        }

        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            // Success needs no UI update; only an error is shown.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
    }
}
