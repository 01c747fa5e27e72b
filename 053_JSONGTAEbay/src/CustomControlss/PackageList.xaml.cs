/*
 * Manages the packages of one invoice. The user can edit a package's local shipping remark, split
 * or merge packages, enter or upload logistics data, and copy tracking numbers or package IDs of
 * the selected rows. Edits go to the OrderBLL set in the OrderBLL property through
 * ThreadProxy.Execute, with a callback that reports any error in a message box. Split, merge,
 * logistics entry and upload are allowed only while the invoice's LocalStatus is WaitSend, so
 * Invoice and OrderBLL must be set before those handlers run.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.Views;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// PackageList.xaml 的交互逻辑
    /// </summary>
    public partial class PackageList : UserControl
    {
        public PackageList()
        {
            InitializeComponent();
            // Starts disabled; OnInvoiceChanged turns the control on once an EbayInvoice is
            // assigned.
            IsEnabled = false;
        }

        public static readonly DependencyProperty OrderBLLProperty =
            DependencyProperty.Register("OrderBLL", typeof(OrderBLL), typeof(PackageList), new PropertyMetadata(null));

        public static readonly DependencyProperty InvoiceProperty =
            DependencyProperty.Register("Invoice", typeof(EbayInvoice), typeof(PackageList), new PropertyMetadata(null, OnInvoiceChanged));

        private static void OnInvoiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PackageList).IsEnabled = e.NewValue is EbayInvoice;
        }

        public OrderBLL OrderBLL
        {
            get { return (OrderBLL)GetValue(OrderBLLProperty); }
            set { SetValue(OrderBLLProperty, value); }
        }

        public EbayInvoice Invoice
        {
            get { return (EbayInvoice)GetValue(InvoiceProperty); }
            set { SetValue(InvoiceProperty, value); }
        }

        private void UpdateCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                // Tag is the object[] passed by LocalRemark_LostFocus: element 0 is the package ID
                // and element 1 the field name. A successful update shows nothing.
                object[] data = (object[])result.Tag;
                ShowUpdateFailMessage((string)data[0], (string)data[1], result.Error.Message);
            }
        }

        private static void ShowUpdateFailMessage(string packageID, string fileName, string errer)
        {
            MessageBoxHelper.ShowDialogMessage(string.Format(Formats.UpdatedPackageFailedField, packageID, fileName, errer));
        }

        private void LocalRemark_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            //SetPackageShippingLoaclRemark
            TextBox tb = (TextBox)sender;
            // The trimmed text is compared with the stored remark through CompareIgnoreSpace, and
            // an update is sent only when they differ, so leaving the box unchanged makes no call.
            string value = tb.Text.Trim();
            EbayPackage package = (EbayPackage)tb.Tag;
            if (package.LocalShippingRemark.CompareIgnoreSpace(value) != 0)
            {
                // The tag pairs the package ID with Keywords.LocalRemark so that UpdateCallback
                // can name the package and the field in a failure message.
                ThreadProxy.Execute<EbayInvoice, EbayPackage, string>(OrderBLL.SetPackageShippingLoaclRemark, Invoice, package, value, UpdateCallback, new object[] { package.PackageId, Keywords.LocalRemark });
            }
        }

        private void SplitPackage_Click(object sender, RoutedEventArgs e)
        {
            if (Invoice.LocalStatus == EbayOrderLoaclStatusCode.WaitSend)
            {
                Hyperlink link = (Hyperlink)sender;
                // The split dialog is modal and owned by the hosting window. It gets the same
                // OrderBLL and invoice, plus the package taken from the link's Tag.
                SpiltPackage spiltPackage = new SpiltPackage(OrderBLL, Invoice, (EbayPackage)link.Tag) { Owner = Window.GetWindow(this) };
                spiltPackage.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage(Errors.CheckedOperationStatus);
            }
        }

        private void MergerPackage_Click(object sender, RoutedEventArgs e)
        {
            if (Invoice.LocalStatus == EbayOrderLoaclStatusCode.WaitSend)
            {
                // Merging needs at least two selected packages and a confirmation. For example,
                // with one row selected, CheckIsSelect(2) shows LeastSelectNItems formatted with 2
                // and nothing is merged.
                if (CheckIsSelect(2) && MessageBoxHelper.Confirm(Confirms.MergerSelectedPackages))
                {
                    // The selected packages are put into a new array before the call, so later
                    // changes to the selection do not alter what is passed.
                    ThreadProxy.Execute(OrderBLL.MeregPackage, Invoice, listView.SelectedItems.OfType<EbayPackage>().ToArray(), DefaultCallback);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(Errors.CheckedOperationStatus);
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        private bool CheckIsSelect(int minValue = 1)
        {
            // Returns whether at least minValue rows are selected, and shows that minimum in a
            // message when they are not.
            if (listView.SelectedItems.Count >= minValue)
            {
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(string.Format(Formats.LeastSelectNItems, minValue));
                return false;
            }
        }

        private void FillLogistics_Click(object sender, RoutedEventArgs e)
        {
            if (Invoice.LocalStatus == EbayOrderLoaclStatusCode.WaitSend)
            {
                EbayPackage package = (EbayPackage)((Hyperlink)sender).Tag;
                new JSON.GTA.Ebay.Views.InputLogistics(package) { Owner = Window.GetWindow(this) }.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage(Errors.CheckedOperationStatus);
            }
        }

        private void UploadLogistics_Click(object sender, RoutedEventArgs e)
        {
            if (Invoice.LocalStatus == EbayOrderLoaclStatusCode.WaitSend)
            {
                if (CheckIsSelect(1) && MessageBoxHelper.Confirm(lang.ComfirmSelectPackageSumbitSendOut))
                {
                    // All selected packages are submitted in one call after the user confirms.
                    ThreadProxy.Execute(OrderBLL.SubmitPackageEbayShippingType, listView.SelectedItems.OfType<EbayPackage>().ToArray(), DefaultCallback);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(Errors.CheckedOperationStatus);
            }
        }

        private void CopyTrackingNumber_Click(object sender, RoutedEventArgs e)
        {
            // Copy actions need no status check. The values from all selected rows are joined, one
            // per line.
            if (CheckIsSelect(1))
            {
                if (ClipboardUtility.SetText(string.Join(Environment.NewLine, listView.SelectedItems.OfType<EbayPackage>().ToArray().Select(p => p.TrackingNumber))))
                {
                    MessageBoxHelper.ShowMessage(Lang.CopySucceed);
                }
            }
        }

        private void CopyPackageId_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect(1))
            {
                if (ClipboardUtility.SetText(string.Join(Environment.NewLine, listView.SelectedItems.OfType<EbayPackage>().ToArray().Select(p => p.PackageId))))
                {
                    MessageBoxHelper.ShowMessage(Lang.CopySucceed);
                }
            }
        }
    }
}
