/*
 * Tracks shipping for a set of eBay invoices in a window whose list is backed by a
 * TrackLogisticsViewModel built from those invoices. Toolbar handlers act on the list's current
 * selection: refreshing tracking results, copying chosen fields to the clipboard, or building
 * email tasks from each packet's invoice and latest tracking event. The view model's
 * SelectedCategory drives listView_Filter, which decides which rows show. Most actions first call
 * CheckIsSelelcted and stop if nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ebay.Views {
    public partial class TrackLogistics : BaseWindow {

        #region Fields

        /// <summary>
        /// Shared by every handler; it stays null in design mode because the constructor skips
        /// creating it there.
        /// </summary>
        TrackLogisticsViewModel _viewModel;

        #endregion

        #region Constructors

        public TrackLogistics(IEnumerable<EbayInvoice> invoice) {
            InitializeComponent();

            // The designer cannot supply real invoices, so the view model and DataContext are only
            // set at run time.
            if (!DesignerProperties.GetIsInDesignMode(this))
                this.DataContext = this._viewModel = new TrackLogisticsViewModel(invoice);
        }

        #endregion

        #region Methods

        bool CheckIsSelelcted() {
            if (this.listView.SelectedItem == null) {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// OfType drops any selected entry that is not a Data row, so the array can be shorter than
        /// SelectedItems.
        /// </summary>
        TrackLogisticsViewModel.Data[] GetSelectedItems() {
            return this.listView.SelectedItems.OfType<TrackLogisticsViewModel.Data>().ToArray();
        }

        #endregion


        #region Event

        private void Refresh_Click(object sender, RoutedEventArgs e) {
            // A refresh is refused while the view model is still loading, so refreshes never
            // overlap.
            if (this._viewModel.IsLoading) {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return;
            }

            if (!this.CheckIsSelelcted())
                return;

            this._viewModel.Refresh(this.GetSelectedItems());
        }

        private void Copy_Click(object sender, RoutedEventArgs e) {
            if (!this.CheckIsSelelcted())
                return;

            var selectedItems = this.GetSelectedItems();
            // The clicked element's Tag holds comma-separated field keys, such as "Number,Event",
            // which pick the columns to copy.
            var keys = ((string) ((FrameworkElement) e.OriginalSource).Tag).Split(',');

            // Each item gets one slot per key plus two spare slots that stay null and join as
            // blank lines. With 2 keys and 3 items, count is 4 and item j fills slots j*4 and
            // j*4+1.
            var count = keys.Length + 2;
            var texts = new string[selectedItems.Length * count];
            // A key that matches no case leaves its slots null, which string.Join writes as an
            // empty line.
            for (var i = 0; i < keys.Length; i++)
                switch (keys[i]) {
                    case "Number":
                        for (var j = 0; j < selectedItems.Length; j++)
                            texts[j * count + i] = GetTrackingNumber(selectedItems[j]);
                        break;
                    case "OrderIds":
                        for (var j = 0; j < selectedItems.Length; j++)
                            texts[j * count + i] = GetOrderIds(selectedItems[j]);
                        break;
                    case "Event":
                        for (var j = 0; j < selectedItems.Length; j++)
                            texts[j * count + i] = GetEvent(selectedItems[j]);
                        break;
                    case "Events":
                        for (var j = 0; j < selectedItems.Length; j++)
                            texts[j*count + i] = GetEvents(selectedItems[j]);
                        break;
                }

            // The success message appears only when ClipboardUtility.SetText reports true.
            if (ClipboardUtility.SetText(string.Join(Environment.NewLine, texts)))
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(Lang.CopySucceed);
        }

        static string GetTrackingNumber(TrackLogisticsViewModel.Data data) {
            return data.Packet.TrackingNumber;
        }

        static string GetOrderIds(TrackLogisticsViewModel.Data data) {
            var orders = data.Packet.OwnerInvoice;
            // A packet with no owning invoice yields an empty field instead of failing.
            if (orders == null)
                return string.Empty;

            // Several order IDs are joined with tabs, while a single order returns its ID
            // directly.
            if (orders.ContainOrders.Count() > 1)
                return string.Join("\t", orders.ContainOrders.Select(tmp => tmp.OrderID));
            return orders.ContainOrders[0].OrderID;
        }

        static string GetEvent(TrackLogisticsViewModel.Data data) {
            // A missing result or latest event yields an empty field.
            if ((data.Result == null) || (data.Result.LatestEvent == null))
                return string.Empty;
            return data.Result.LatestEvent.ToString();
        }

        /// <summary>
        /// Lists the from-side events and then the to-side events, one per line, with a trailing
        /// newline after the last one.
        /// </summary>
        string GetEvents(TrackLogisticsViewModel.Data data) {
            var sb = new StringBuilder();
            if (data.Result != null) {
                if (data.Result.FromEventList != null)
                    foreach (var evt in data.Result.FromEventList)
                        sb.AppendLine(evt.ToString());
                if (data.Result.ToEventList != null)
                    foreach (var evt in data.Result.ToEventList)
                        sb.AppendLine(evt.ToString());
            }

            return sb.ToString();
        }

        private void SendEmail_Click(object sender, RoutedEventArgs e) {
            if (!this.CheckIsSelelcted())
                return;

            // The array follows SelectedItems order, and each entry is cast directly to Data.
            var data = new SendEmailTask.Data[listView.SelectedItems.Count];
            for (var i = 0; i < data.Length; i++) {
                var item = (TrackLogisticsViewModel.Data) listView.SelectedItems[i];
                var destItem = data[i] = new SendEmailTask.Data();

                var packet = item.Packet;
                if (packet != null) {
                    var invoice = packet.OwnerInvoice;
                    if (invoice != null) {
                        // Name is copied only together with a non-null email.
                        if (invoice.Address.Email != null) {
                            destItem.Email = invoice.Address.Email;
                            destItem.Name = invoice.Address.Name;
                        }

                        // With several orders, the null IDs are removed and the rest are
                        // deduplicated and comma-joined.
                        if (invoice.ContainOrders.Count() > 1 && invoice.ContainOrders != null)
                            destItem.OrderIds =
                                string.Join(",",
                                            invoice.ContainOrders.Select(tmp => tmp.OrderID).Where(tmp => tmp != null).
                                                    Distinct());
                        else
                            destItem.OrderIds = invoice.ContainOrders[0].OrderID;
                    }

                    destItem.TrackingNumber = packet.TrackingNumber;
                    // LogisticsCompany keeps its default when the packet has no shipping type.
                    if (packet.ShippingType != null)
                        destItem.LogisticsCompany = packet.ShippingType;
                }

                var result = item.Result;
                // The last event fields stay unset unless both the result and its latest event
                // exist.
                if ((result != null) && (result.LatestEvent != null)) {
                    destItem.LastEventTime = result.LatestEvent.Time;
                    destItem.LastEventMessage = result.LatestEvent.Message;
                }
            }

            // XOR flips the Side and Content bits of All, which removes them whenever All has them
            // set.
            var types = EmailParameters.All ^ EmailParameters.Side ^ EmailParameters.Content;
            var view = new SendEmailTaskView(data, types);
            // Setting Owner before ShowDialog ties the modal email window to this window.
            view.Owner = this;
            view.ShowDialog();
        }

        private void EmailAccountSet_Click(object sender, RoutedEventArgs e) {
            EmailAccountSet.ShowDialog(this);
        }

        private void EmailTemplateSet_Click(object sender, RoutedEventArgs e) {
            EmailTemplateSet.ShowDialog(null, this);
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // listView_Filter reads SelectedCategory, so refreshing after the selection changes
            // makes the visible rows follow the new category.
            this.listView.Refresh();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e) {
            // IsChecked is nullable, so an indeterminate state counts as unchecked and clears the
            // selection.
            if (((CheckBox) sender).IsChecked == true)
                this.listView.SelectAll();
            else
                this.listView.UnselectAll();
        }

        private void listView_Filter(object sender, FilterEventArgs e) {
            var item = e.Item as TrackLogisticsViewModel.Data;
            if (item == null) {
                e.Accepted = false;
                return;
            }

            // The All category shows every row. Otherwise the flags must overlap, so a selected
            // key of 2 and item keys of 3 give 2 & 3 = 2, and the row is shown.
            e.Accepted = (this._viewModel.SelectedCategory.Key == TrackLogisticsViewModel.CategoryKey.All) ||
                         ((this._viewModel.SelectedCategory.Key & item.CategoryKeys) > 0);
        }

        #endregion

    }
}
