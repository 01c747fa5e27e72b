/*
 * Backs a list control that shows Wish invoices in a grid view. Its columns come either from a
 * saved column layout or from a default set chosen by the selected order group's local status.
 * Setting SelectedDisplayGroup rebuilds the columns, but only while no saved layout is in effect;
 * the settings dialog saves a new layout and then forces a rebuild. Selection changes feed
 * SelectedItem, which holds an invoice only when exactly one row is selected. The copy handlers
 * put receiver names, order, product, package or tracking IDs on the clipboard, one per line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.Utilities;
using System.IO;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.Libraries.ExcelTemplate;
using JSON.GTA.CaptureData;
using GTA.Collect.Model;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.BLL;


namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// InvoiceList.xaml 的交互逻辑
    /// </summary>
    public partial class InvoiceList : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Key under which GridViewColumnConfig both reads and saves this control's column layout,
        /// so a layout saved in the settings dialog is the one read back by GetDisplayColumns.
        /// </summary>
        private const string GridViewConfigKey = "Wish.InvoiceList";

        #region Constructor
        public InvoiceList()
        {
            InitializeComponent();
        }
        #endregion

        #region Property
        /// <summary>
        /// The accessors combine and remove handlers on the private delegate field below instead of
        /// a compiler-generated one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(this._propertyChanged, value);
            }
            remove
            {
                this._propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(this._propertyChanged, value);
            }
        }

        /// <summary>
        /// The attribute keeps subscribers out of any serialization that honours
        /// NonSerializedAttribute.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Raises PropertyChanged with this control as sender; does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Defaults to null and is written only by listView_SelectionChanged through the private
        /// setter, so outside code can read or bind to it but not set it.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(InvoiceList), new PropertyMetadata(null));
        public object SelectedItem
        {
            get
            {
                return (object)GetValue(SelectedItemProperty);
            }
            private set
            {
                SetValue(SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// No change callback is registered, so setting the source does not touch the columns.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(InvoiceList), new PropertyMetadata(null));
        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Registered with a change callback, so every new value goes through
        /// SelectedDisplayGroupChange; no default is given, so it starts as null.
        /// </summary>
        public static readonly DependencyProperty SelectedDisplayGroupProperty =
            DependencyProperty.Register("SelectedDisplayGroup", typeof(WishOrderGroup), typeof(InvoiceList), new UIPropertyMetadata(new PropertyChangedCallback(SelectedDisplayGroupChange)));
        public WishOrderGroup SelectedDisplayGroup
        {
            get
            {
                return (WishOrderGroup)GetValue(SelectedDisplayGroupProperty);
            }
            set
            {
                SetValue(SelectedDisplayGroupProperty, value);
            }
        }
        /// <summary>
        /// Passes false, so the columns are rebuilt only while no saved layout is active; with a
        /// saved layout they stay as they are when the group changes.
        /// </summary>
        public static void SelectedDisplayGroupChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var invoiceList = (InvoiceList)sender;
            invoiceList.UpdateVeiwColumns(false);
        }

        #endregion

        /// <summary>
        /// Removes errorInfo and, for groups keyed PackDelivery or SendOff, puts it back at column
        /// index 12 through InsertForThread; for any other key the column stays removed.
        /// </summary>
        private void UpdateVeiwColumns()
        {
            gridView.Columns.Remove(errorInfo);
            switch (SelectedDisplayGroup.Key)
            {
                case "PackDelivery":
                case "SendOff":
                    gridView.Columns.InsertForThread(12, errorInfo);
                    break;
            }
        }

        /// <summary>
        /// True when at least one row is selected; the multi-row copy handlers test this, while the
        /// single-row handlers test SelectedItem instead.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return listView.SelectedItems.Count > 0;
            }
        }
        public MultiFonctionListView OwnerListView
        {
            get
            {
                return listView;
            }
        }

        #region Event
        /// <summary>
        /// Header check box handler: only a checked state selects every row, so both unchecked and
        /// indeterminate (null) clear the selection.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        /// <summary>
        /// SelectedItem is set only for a single selection; with zero or several rows selected it
        /// becomes null, which turns the single-row copy actions into no-ops.
        /// </summary>
        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listView.SelectedItems.Count == 1)
            {
                SelectedItem = listView.SelectedItem;
            }
            else
            {
                SelectedItem = null;
            }
        }

        /// <summary>
        /// Copies the receiver name of the one selected invoice; nothing happens when zero or
        /// several rows are selected.
        /// </summary>
        private void CopyReceiverName_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedItem != null)
            {
                ClipboardUtility.SetText(((WishInvoice)SelectedItem).Receiver.ReceiverName);
            }
        }

        /// <summary>
        /// Flattens the order IDs of every selected invoice into one list; for example two invoices
        /// with 2 and 3 orders give 5 lines joined by Environment.NewLine.
        /// </summary>
        private void CopyOrderId_Click(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<string> ids = new List<string>();
                foreach (WishInvoice trackModel in listView.SelectedItems)
                {
                    ids.AddRange(trackModel.OrderList.Select(o => o.OrderID).ToList());
                }

                ClipboardUtility.SetText(string.Join(Environment.NewLine, ids));
            }
        }

        /// <summary>
        /// Works only on the single selected invoice and copies the product ID of each of its
        /// orders, one per line, keeping duplicates.
        /// </summary>
        private void CopyProductID_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedItem != null)
            {
                ClipboardUtility.SetText(string.Join(Environment.NewLine, ((WishInvoice)SelectedItem).OrderList.Select(o => o.ProductID)));
            }
        }

        /// <summary>
        /// Copies one package ID per selected invoice, in the order listView.SelectedItems yields
        /// them.
        /// </summary>
        private void CopyPackageID_Click(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<string> ids = new List<string>();
                foreach (WishInvoice trackModel in listView.SelectedItems)
                {
                    ids.Add(trackModel.PackageID);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, ids));
            }
        }

        /// <summary>
        /// Opens the column settings dialog seeded with the columns GetDisplayColumns currently
        /// resolves; only when the dialog returns true is the layout saved under GridViewConfigKey
        /// and the grid rebuilt with isRefresh true, which bypasses the saved-layout check.
        /// </summary>
        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            var config = new GridViewConfig(new ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetDisplayColumns())));
            // Ties the dialog to the window that hosts this control.
            config.Owner = Window.GetWindow(this);
            if (config.ShowDialog() == true)
            {
                GridViewColumnConfig.Save(GridViewConfigKey, config.DisplayColumns);
                UpdateVeiwColumns(true);
            }
        }

        /// <summary>
        /// True after GetDisplayColumns resolved at least one saved column; while true, group
        /// changes leave the columns alone.
        /// </summary>
        private bool _isCustomDislpayColumn = false;

        /// <summary>
        /// Clears the grid, re-adds SelectColumn first and then each display column in order;
        /// skipped when isRefresh is false and a saved layout is in effect.
        /// </summary>
        private void UpdateVeiwColumns(bool isRefresh)
        {
            if (isRefresh || _isCustomDislpayColumn == false)
            {
                gridView.Columns.Clear();
                gridView.Columns.Add(SelectColumn);

                var columns = GetDisplayColumns();
                foreach (MultiFonctionGridViewColumn column in columns)
                {
                    gridView.Columns.Add(column);
                }
            }
        }

        /// <summary>
        /// Each saved entry is matched by name via FindName to a column declared in this control,
        /// gets its saved width and, when IsFilterRange is set, its filter range; entries whose
        /// name matches no column are dropped.
        /// </summary>
        private List<MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            var displayColumns = new List<MultiFonctionGridViewColumn>();
            var datas = GridViewColumnConfig.Read(GridViewConfigKey);
            if (datas != null && datas.Length > 0)
            {
                foreach (GridViewColumnConfig columnData in datas)
                {
                    MultiFonctionGridViewColumn column = this.FindName(columnData.Name) as MultiFonctionGridViewColumn;
                    if (column != null)
                    {
                        column.Width = columnData.Width;
                        if (columnData.IsFilterRange)
                        {
                            column.FilterRange = columnData.FilterRange;
                        }
                        displayColumns.Add(column);
                    }
                }
                // Set here even if no entry matched; the empty check below resets it in that case.
                _isCustomDislpayColumn = true;
            }
            // Covers both no saved layout and a saved layout in which no name matched; for example
            // three saved entries all missing from the markup yield the defaults and leave the
            // flag false.
            if (displayColumns.Count == 0)

            {
                _isCustomDislpayColumn = false;
                // Nine leading columns shared by every status, followed by extra columns chosen by
                // the group's local status; statuses not listed in the switch get only these nine.
                displayColumns.Add(IsWishExpress);
                displayColumns.Add(IdColumn);
                displayColumns.Add(ShopName);
                displayColumns.Add(OrderIdColumn);
                displayColumns.Add(OrderTime);
                displayColumns.Add(MarksColumn);
                displayColumns.Add(localRemark);
                displayColumns.Add(Quantity);
                displayColumns.Add(CurrencyCode);
                switch (SelectedDisplayGroup.LocalStatus)
                {
                    case WishOrderLocalStatus.PendingPrint:
                        displayColumns.Add(Shipping);
                        displayColumns.Add(OrderTotal);
                        break;
                    // Only this status adds errorInfo to the default set.
                    case WishOrderLocalStatus.PendingAudit:
                        displayColumns.Add(TrackingNumber);
                        displayColumns.Add(LogisticsCompany);
                        displayColumns.Add(ShippingProvider);
                        displayColumns.Add(LocalStatus);
                        displayColumns.Add(OnlineState);
                        displayColumns.Add(ShippingIsConsistent);
                        displayColumns.Add(AddressIsConsistent);
                        displayColumns.Add(LogisticsState);
                        displayColumns.Add(errorInfo);
                        break;
                    case WishOrderLocalStatus.PendingDeliver:
                        displayColumns.Add(Country);
                        displayColumns.Add(TrackingNumber);
                        displayColumns.Add(LogisticsCompany);
                        displayColumns.Add(ShippingProvider);
                        displayColumns.Add(ReceiverName);
                        displayColumns.Add(OnlineState);
                        break;
                    case WishOrderLocalStatus.Canceled:
                        displayColumns.Add(LastUpdate);
                        displayColumns.Add(LocalUpdateTime);
                        displayColumns.Add(TrackingNumber);
                        displayColumns.Add(LogisticsCompany);
                        displayColumns.Add(ShippingProvider);
                        displayColumns.Add(OrderTotal);
                        displayColumns.Add(ShippingDate);
                        displayColumns.Add(RefundedReason);
                        displayColumns.Add(RefundedTime);
                        displayColumns.Add(RefundedBy);
                        break;
                    // These four statuses share one column set: local status, logistics state and
                    // shipping date.
                    case WishOrderLocalStatus.PendingMatching:
                    case WishOrderLocalStatus.Pending:
                    case WishOrderLocalStatus.PendingPacking:
                    case WishOrderLocalStatus.HasMatched:
                        displayColumns.Add(LocalStatus);
                        displayColumns.Add(LogisticsState);
                        displayColumns.Add(ShippingDate);
                        break;
                    default:
                        break;
                }
            }
            return displayColumns;
        }


        /// <summary>
        /// Copies one tracking number per selected invoice, joined by newlines; does nothing when
        /// no row is selected.
        /// </summary>
        private void CopyTrack_Click(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<string> trackingNumbers = new List<string>();
                foreach (WishInvoice trackModel in listView.SelectedItems)
                {
                    trackingNumbers.Add(trackModel.TrackingNumber);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, trackingNumbers));
            }
        }
        #endregion
    }
}
