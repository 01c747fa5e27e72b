/*
 * Code-behind for a window that lists tracked packages, where each row is a
 * TrackLogisticsViewModel.Data holding a Packet and its tracking Result. The constructor builds
 * the view model, which owns the OrderBLL and the invoices. The handlers then act on the rows
 * selected in listView: marking packets in the background, refreshing tracking, copying chosen
 * fields to the clipboard, and opening a details popup. A category filter hides every row that
 * does not share a flag with the selected category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.ViewModels;
using JSON.Trackers.Entity;
using Microsoft.Practices.Prism;
using JSON.GTA.Controls;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Windows;

namespace JSON.GTA.Wish.Views
{
    public partial class TrackLogistics
    {
        private TrackLogisticsViewModel _viewModel;

        public TrackLogistics(OrderBLL _bll, IEnumerable<WishInvoice> wishInvoice)
        {
            InitializeComponent();

            // The view model is built only outside the designer, so design mode shows the window
            // without a DataContext and needs no BLL or invoices.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                DataContext = _viewModel = new TrackLogisticsViewModel(this, _bll, wishInvoice);
            }
        }

        /// <summary>
        /// Returns true when at least one row is selected. Otherwise it tells the user to pick a
        /// package and returns false, so callers can stop there.
        /// </summary>
        private bool CheckIsSelelcted()
        {
            if (this.listView.SelectedItem != null)
                return true;
            MessageBoxHelper.ShowMessage(lang.PleaseSelectPackage);
            return false;
        }
        private TrackLogisticsViewModel.Data[] GetSelectedItems()
        {
            return this.listView.SelectedItems.OfType<TrackLogisticsViewModel.Data>().ToArray();
        }
        private void Mark_Click(object sender, RoutedEventArgs e)
        {
            // The progress bar turns on before the branch and turns off again only in
            // UpdateMarksCallback.
            base.IsShowProgressBar = true;
            var markItem = (MarkItem)((ToolButton)e.OriginalSource).Header;
            // The clear-mark item opens the MarkView dialog and sets no marks on the selection.
            if (markItem.Type == MarkItemType.ClearMark)
            {
                MarkView.ShowDialog(Window.GetWindow(this));
            }
            else if (this.CheckIsSelelcted())
            {
                // Several rows can share one packet, so packets are deduplicated before marking.
                // The boolean passed on records whether the click came from the exceptionMark
                // button.
                ThreadProxy.Execute(_viewModel.OrderBLL.SetMarks, this.GetSelectedItems().Select(d => d.Packet).Distinct().ToArray(), markItem,
                                    (object)this.exceptionMark == sender, UpdateMarksCallback, null);
            }
        }
        /// <summary>
        /// Runs when SetMarks finishes. It hides the progress bar and shows the error message if
        /// the call failed.
        /// </summary>
        private void UpdateMarksCallback(ThreadProxyCallbackResult result)
        {
            base.IsShowProgressBar = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
        private void CustomTrack_Click(object sender, RoutedEventArgs e)
        {
            TrackingLogistic.Track(this);
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelelcted())
            {
                var selectedItems = this.GetSelectedItems();
                // The clicked element's Tag is a comma-separated list of field names, and each
                // name picks the column index it fills.
                var tags = ((string)(((FrameworkElement)e.OriginalSource).Tag)).Split(',');
                var columnCount = tags.Length + 2;
                // Values are laid out row by row with columnCount slots per item, so item j, field
                // i goes to j * columnCount + i. For example, with tags "Number,Event" and 2
                // items, columnCount is 4: item 0 fills 0 and 1, item 1 fills 4 and 5, and slots
                // 2, 3, 6 and 7 stay null.
                var values = new string[selectedItems.Length * columnCount];
                for (int i = 0; i < tags.Length; i++)
                {
                    switch (tags[i])
                    {
                        case "Number":
                            for (int j = 0; j < selectedItems.Length; j++)
                                values[j * columnCount + i] = GetTrackingNumber(selectedItems[j]); break;
                        case "OrderIds":
                            for (int j = 0; j < selectedItems.Length; j++)
                                values[j * columnCount + i] = GetOrderIds(selectedItems[j]); break;
                        case "Event":
                            for (int j = 0; j < selectedItems.Length; j++)
                                values[j * columnCount + i] = GetEvent(selectedItems[j]); break;
                        case "Events":
                            for (int j = 0; j < selectedItems.Length; j++)
                                values[j * columnCount + i] = GetEvents(selectedItems[j]); break;

                        // An unknown tag leaves its slots null.
                        default: continue;
                    }
                }
                // Every slot goes on its own line, and null slots become empty lines. The success
                // message appears only when the clipboard accepted the text.
                if (ClipboardUtility.SetText(string.Join(Environment.NewLine, values)))
                {
                    MessageBoxHelper.ShowMessage(lang.CopySuccessMessage);
                }
            }
        }

        private static string GetTrackingNumber(TrackLogisticsViewModel.Data data)
        {
            return data.Packet.TrackingNumber;
        }

        /// <summary>
        /// Several order IDs are joined with tabs, while a single order returns just its ID. A row
        /// with no packet gives an empty string.
        /// </summary>
        private static string GetOrderIds(TrackLogisticsViewModel.Data data)
        {
            if (data.Packet != null)
            {
                if (data.Packet.OrderList.Count() > 1)
                    return string.Join("\t", data.Packet.OrderList.Select(tmp => tmp.OrderID));
                else
                    return data.Packet.OrderList[0].OrderID.ToString();
            }
            return string.Empty;
        }

        private static string GetEvent(TrackLogisticsViewModel.Data data)
        {
            if (data.Result != null && data.Result.LatestEvent != null)
            {
                return data.Result.LatestEvent.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Lists the from-side events first and then the to-side events, one per line. A null
        /// result or a null list adds nothing.
        /// </summary>
        private string GetEvents(TrackLogisticsViewModel.Data data)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (data.Result != null)
            {
                if (data.Result.FromEventList != null)
                {
                    foreach (EventInfo info in data.Result.FromEventList)
                    {
                        sb.AppendLine(info.ToString());
                    }
                }
                if (data.Result.ToEventList != null)
                {
                    foreach (EventInfo info in data.Result.ToEventList)
                    {
                        sb.AppendLine(info.ToString());
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// One popup is shared by every row. When the clicked link sits in a different TextBlock,
        /// the popup is closed, moved to that block and given the row's data, then reopened.
        /// </summary>
        private void ShowDetails_Click(object sender, RoutedEventArgs e)
        {
            var linker = (Hyperlink)sender;
            var textBlock = (TextBlock)linker.Parent;
            if (this.popup.PlacementTarget != textBlock)
            {
                this.popup.IsOpen = false;
                this.popup.PlacementTarget = textBlock;
                this.popup.DataContext = textBlock.DataContext;
            }

            if (!popup.IsOpen)
                popup.IsOpen = true;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Selects all rows only when the box is checked, while unchecked or indeterminate
            // clears the selection.
            if (((CheckBox)sender).IsChecked.GetValueOrDefault() && ((CheckBox)sender).IsChecked.HasValue)
                this.listView.SelectAll();
            else
                this.listView.UnselectAll();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // A refresh cannot start while the view model still reports a load in progress.
            if (_viewModel.IsLoading)
            {
                MessageBoxHelper.ShowMessage(lang.LoadingTrackInfoMessage);
                return;
            }
            if (CheckIsSelelcted())
            {
                _viewModel.Refresh(GetSelectedItems());
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.listView.Refresh();
        }

        private void listView_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item is TrackLogisticsViewModel.Data)
            {
                var data = (TrackLogisticsViewModel.Data)e.Item;
                // Category keys are bit flags. A row passes when the selected key is All or shares
                // any bit with the row's keys, so a selected 2 against row keys 6 gives 2 & 6 = 2,
                // which passes.
                e.Accepted = _viewModel.SelectedCategory.Key == TrackLogisticsViewModel.CategoryKey.All || (_viewModel.SelectedCategory.Key & data.CategoryKeys) > 0;
            }
            else
            {
                e.Accepted = false;
            }
        }
    }
}
