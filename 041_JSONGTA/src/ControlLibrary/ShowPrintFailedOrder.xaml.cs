/*
 * Window that lists print-failed order details and lets the user copy all of their tracking
 * numbers to the clipboard as one comma-separated string.
 */
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ShowPrintFailedOrder.xaml 的交互逻辑
    /// </summary>
    public partial class ShowPrintFailedOrder : BaseWindow
    {
        List<PrintFailedOrderDetail> PrintFailedOrders { get; set; }
        public ShowPrintFailedOrder(List<PrintFailedOrderDetail> printFaileds)
        {
            InitializeComponent();
            PrintFailedOrders = printFaileds;
            listView.ItemsSource = printFaileds;
        }

        private void CopyTrack_Click(object sender,RoutedEventArgs e)
        {
            // Joins in list order, e.g. numbers A1 and B2 give 'A1,B2'; an empty list copies an
            // empty string.
            ClipboardUtility.SetText(string.Join(",", PrintFailedOrders.Select(s => s.TrackNumber)));
            MessageBoxHelper.ShowMessage("复制成功");
        }
    }
}
