/*
 * Code-behind for a list of one invoice's packages, where rows can be edited inline and actions
 * can run on selected rows. The host supplies OrderBLL and Invoice, and the control stays disabled
 * until Invoice holds a DHInvoice. Each edit handler reads the row's DHPackage from the sender's
 * Tag, compares the new value with the current one, and only on a change starts an OrderBLL setter
 * through ThreadProxy.Execute. A Tag array with the package id and field name rides along so
 * UpdatedCallback can report which field failed. Toolbar actions check the selection count first,
 * then confirm, then call OrderBLL.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.ControlLibrary;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.DHGate.Views;
using JSON.GTA.Utilities;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Logistics;
using System.Linq;

namespace JSON.GTA.DHGate.CustomControls
{
    /// <summary>
    /// PackageList.xaml 的交互逻辑
    /// </summary>
    public partial class PackageList
    {
        public PackageList()
        {
            InitializeComponent();
            // Enabled later only by OnInvoiceChanged, so edits cannot fire before an invoice
            // exists.
            IsEnabled = false;
        }

        /// <summary>
        /// Every save and toolbar action runs through this object; only RecreatePackageCode checks
        /// it for null first.
        /// </summary>
        public OrderBLL OrderBLL
        {
            get { return (OrderBLL)GetValue(OrderBLLProperty); }
            set { SetValue(OrderBLLProperty, value); }
        }

        public DHInvoice Invoice
        {
            get { return (DHInvoice)GetValue(InvoiceProperty); }
            set { SetValue(InvoiceProperty, value); }
        }

        public static readonly DependencyProperty OrderBLLProperty =
            DependencyProperty.Register("OrderBLL",
                                        typeof(OrderBLL),
                                        typeof(PackageList),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty InvoiceProperty =
            DependencyProperty.Register("Invoice",
                                        typeof(DHInvoice),
                                        typeof(PackageList),
                                        new PropertyMetadata(null, OnInvoiceChanged));

        /// <summary>
        /// The type test means that setting null or any other type disables the control again.
        /// </summary>
        private static void OnInvoiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PackageList)d).IsEnabled = e.NewValue is DHInvoice;
        }

        #region 全选

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so both false and an indeterminate null clear the selection.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        #endregion

        #region 编辑备注

        private void LocalRemark_LostFocus(object sender, RoutedEventArgs e)
        {
            var txt = (TextBox)sender;
            var val = txt.Text.Trim();
            var package = (DHPackage)txt.Tag;
            // Trimmed text is compared with StringUtility.CompareIgnoreSpace, and only a non-zero
            // result triggers a save.
            if (StringUtility.CompareIgnoreSpace(package.LocalRemark, val) != 0)
            {
                // The object array becomes the callback result's Tag; UpdatedCallback reads index
                // 0 as the package id and index 1 as the field name, so this order must be kept.
                ThreadProxy.Execute(OrderBLL.SetPackageLocalRemark,
                    Invoice,
                    package,
                    val,
                    UpdatedCallback,
                    new object[] { package.PackageId, Keywords.LocalRemark });
            }
        }

        /// <summary>
        /// 编辑重量
        /// </summary>
        private void GrossWeight_LostFocus(object sender, RoutedEventArgs e)
        {
            var txt = (TextBox)sender;
            double? val;
            var package = (DHPackage)txt.Tag;

            // An empty box maps to null, so clearing the field saves a cleared weight.
            if (string.IsNullOrEmpty(txt.Text)) val = null;
            else
            {
                try
                {
                    // A parse failure such as "abc" is reported with the same per-field message as
                    // a failed save, and nothing is sent.
                    val = double.Parse(txt.Text);
                }
                catch (Exception ex)
                {
                    ShowUpdateFailMessage(package.PackageId, Keywords.GrossWeight, ex.Message);
                    return;
                }
            }

            // This is a lifted nullable comparison: null against null counts as unchanged, while
            // null against 1.5 counts as a change.
            if (val != package.GrossWeight)
            {
                ThreadProxy.Execute(OrderBLL.SetPackageGrossWeight,
                    Invoice,
                    package,
                    val,
                    UpdatedCallback,
                    new object[] { package.PackageId, Keywords.GrossWeight });
            }
        }

        /// <summary>
        /// 编辑备注
        /// </summary>
        private void ShippingRemark_LostFocus(object sender, RoutedEventArgs e)
        {
            var txt = (TextBox)sender;
            var package = (DHPackage)txt.Tag;
            var val = txt.Text.Trim();
            if (StringUtility.CompareIgnoreSpace(package.ShippingRemark, val) != 0)
            {
                ThreadProxy.Execute(OrderBLL.SetPackageShippingRemark,
                    Invoice,
                    package,
                    val,
                    UpdatedCallback,
                    new object[] { package.PackageId, Keywords.ShippingRemark });
            }
        }

        /// <summary>
        /// 编辑运输方式
        /// </summary>
        private void ShippingType_LostFocus(object sender, RoutedEventArgs e)
        {
            var cb = (System.Windows.Controls.ComboBox)sender;
            // The combo box's Text is used, so both a typed value and a selected item are compared
            // and saved.
            var val = cb.Text.Trim();
            var package = (DHPackage)cb.Tag;
            if (StringUtility.CompareIgnoreSpace(package.ShippingType, val) != 0)
            {
                ThreadProxy.Execute(OrderBLL.SetPackageShippingType,
                    Invoice,
                    package,
                    val,
                    UpdatedCallback,
                    new object[] { package.PackageId, Keywords.ShippingType });
            }
        }

        /// <summary>
        /// 编辑物流单号
        /// </summary>
        private void TrackingNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            var txt = (TextBox)sender;
            var val = txt.Text.Trim();
            var package = (DHPackage)txt.Tag;
            if (StringUtility.CompareIgnoreSpace(package.TrackingNumber, val) != 0)
            {
                ThreadProxy.Execute(OrderBLL.SetPackageTrackingNumber,
                    Invoice,
                    package,
                    val,
                    UpdatedCallback,
                    new object[] { package.PackageId, Keywords.TrackingNumber });
            }
        }

        private void UpdatedCallback(ThreadProxyCallbackResult result)
        {
            // Successful saves produce no UI; only errors are surfaced.
            if (result.HasError)
            {
                var arr = (object[])result.Tag;
                ShowUpdateFailMessage((long)arr[0], (string)arr[1], result.Error.Message);
            }
        }

        private static void ShowUpdateFailMessage(long packageId, string fieldName, string errorMessage)
        {
            // The format string receives the package id, field name and error text, in that order.
            MessageBoxHelper.ShowDialogMessage(string.Format(BLL.Formats.UpdatedPackageFailedField,
                                                             packageId,
                                                             fieldName,
                                                             errorMessage));
        }

        #endregion

        #region 拆分

        private void SplitPackage_Click(object sender, RoutedEventArgs e)
        {
            var link = (Hyperlink)sender;
            // The clicked hyperlink's Tag holds the row's package, and the dialog is modal and
            // owned by the window hosting this control.
            var viewer = new SplitPackage(OrderBLL, Invoice, (DHPackage)link.Tag)
            {
                Owner = Window.GetWindow(this)
            };
            viewer.ShowDialog();
        }

        #endregion

        #region 录入物流信息

        private void InputLogistics_Click(object sender, RoutedEventArgs e)
        {
            var link = (Hyperlink)sender;
            // Unlike splitting, this dialog receives only the package, not OrderBLL or the
            // invoice.
            var viewer = new InputLogistics((DHPackage)link.Tag) { Owner = Window.GetWindow(this) };
            viewer.ShowDialog();
        }

        #endregion

        #region 合并包裹

        private void MergerPackage_Click(object sender, RoutedEventArgs e)
        {
            // At least two packages must be selected; the confirmation appears only after that
            // check passes, thanks to short-circuit evaluation.
            if (CheckIsSelected(2) && MessageBoxHelper.Confirm(Confirms.MergerSelectedPackages))
            {
                ThreadProxy.Execute(OrderBLL.MergerPackage,
                    listView.SelectedItems.OfType<DHPackage>().ToArray(),
                    DefaultCallback);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        #endregion

        /// <summary>
        /// When fewer than minValue rows are selected, shows a message naming minValue and returns
        /// false, so callers simply stop.
        /// </summary>
        private bool CheckIsSelected(int minValue = 1)
        {
            if (listView.SelectedItems.Count >= minValue)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(string.Format(BLL.Formats.LeastSelectNItems, minValue));
            return false;
        }

        #region 交付

        private void Delivery_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected(1) && MessageBoxHelper.Confirm(Confirms.DeliverySelect))
            {
                try
                {
                    // Runs on the calling UI thread rather than through ThreadProxy, so failures
                    // surface here as exceptions and are shown directly.
                    OrderBLL.Delivery(listView.GetSelectedItems<DHPackage>());
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }

        #endregion

        #region 复制

        private void CopyPackageId_Click(object sender, RoutedEventArgs e)
        {
            // Selected package ids are joined one per line, and the success message appears only
            // when ClipboardUtility.SetText returns true.
            if (CheckIsSelected(1) &&
                ClipboardUtility.SetText(string.Join(Environment.NewLine,
                                                     from p in listView.GetSelectedItems<DHPackage>() select p.PackageId)))
            {
                MessageBoxHelper.ShowMessage(Lang.CopySucceed);
            }
        }

        private void CopyTrackingNumber_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected(1) &&
                ClipboardUtility.SetText(string.Join(Environment.NewLine,
                                                     from p in listView.GetSelectedItems<DHPackage>()
                                                     select p.TrackingNumber)))
            {
                MessageBoxHelper.ShowMessage(Lang.CopySucceed);
            }
        }
        #endregion

        #region 重新生成包裹号
        private void RecreatePackageCode_Click(object sender, RoutedEventArgs e)
        {
            // This action needs the host to have supplied OrderBLL; otherwise the user gets a
            // message and nothing runs.
            if (OrderBLL == null)
            {
                MessageBoxHelper.ShowMessage("当前操作仅支持在订单管理中操作！");
                return;
            }
            if (CheckIsSelected(1))
            {
                var packages = listView.GetSelectedItems<DHPackage>();
                // The confirmation text includes the number of selected packages and a highlighted
                // warning.
                if (MessageBoxHelper.Confirm(string.Format(
                    "确定重建选中 {0} 个包裹的包裹号（<font color='Red'>提交第三方物流公司的数据将无法关联</font>）？",
                    packages.Length)))
                {
                    OrderBLL.RecreatePackageCode(Invoice, packages, false);
                }
            }
        }

        #endregion
    }
}
