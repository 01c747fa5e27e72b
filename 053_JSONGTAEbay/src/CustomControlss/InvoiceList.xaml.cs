/*
 * A user control that lists eBay invoices in a MultiFonctionListView and publishes the single
 * selected invoice through the read-only SelectedItem. It passes Filter subscriptions and Refresh
 * calls straight to the inner list view. Its grid columns come from a column configuration saved
 * under GridViewConfigKey, or from a fixed default set when no saved column matches. The
 * _isCustomDislpayColumn flag is set by GetDisplayColumns and read by UpdateVeiwColumns. Changes
 * to SelectedDisplayGroup rebuild the columns only while the defaults are in use. Saving from the
 * settings dialog always forces a rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Controls;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// InvoiceList.xaml 的交互逻辑
    /// </summary>
    public partial class InvoiceList : System.Windows.Controls.UserControl
    {
        public InvoiceList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to null. The setter below is private, so only the selection handler writes this
        /// value.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(InvoiceList), new PropertyMetadata(null));

        public object SelectedItem
        {
            get { return (object)GetValue(SelectedItemProperty); }
            private set { SetValue(SelectedItemProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(InvoiceList), new PropertyMetadata(null));

        public EbayOrderGroup SelectedDisplayGroup
        {
            get { return (EbayOrderGroup)GetValue(SelectedDisplayGroupProperty); }
            set { SetValue(SelectedDisplayGroupProperty, value); }
        }

        /// <summary>
        /// No default value is given, so the property starts as null. Every change runs
        /// SelectedDisplayGroupChange.
        /// </summary>
        public static readonly DependencyProperty SelectedDisplayGroupProperty = DependencyProperty.Register("SelectedDisplayGroup", typeof(EbayOrderGroup), typeof(InvoiceList), new UIPropertyMetadata(SelectedDisplayGroupChange));

        /// <summary>
        /// Reads neither the old nor the new group. Passing false means the columns are rebuilt
        /// only while the default set is shown, so a saved layout is kept.
        /// </summary>
        public static void SelectedDisplayGroupChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            InvoiceList orderList = sender as InvoiceList;
            orderList.UpdateVeiwColumns(false);
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Publishes an item only when exactly one row is selected; zero or several selected
            // rows clear it. The inequality check avoids writing the same value again, and a row
            // that is not an EbayInvoice becomes null.
            if (listView.SelectedItems.Count == 1)
            {
                if (SelectedItem != listView.SelectedItem)
                    SelectedItem = listView.SelectedItem as EbayInvoice;
            }
            else
            {
                SelectedItem = null;
            }
        }

        public MultiFonctionListView OwnerListView
        {
            get { return this.listView; }
        }
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so the indeterminate state counts as unchecked.
            if ((sender as CheckBox).IsChecked == true)
                listView.SelectAll();
            else
                listView.UnselectAll();
        }

        /// <summary>
        /// Handlers are attached to the inner list view itself, so the sender they receive is that
        /// list view.
        /// </summary>
        public event EventHandler<JSON.GTA.Controls.FilterEventArgs> Filter
        {
            add { this.listView.Filter += value; }
            remove { this.listView.Filter -= value; }
        }

        public void Refresh()
        {
            listView.Refresh();
        }

        /// <summary>
        /// Looks up each saved column by its XAML name, applies the saved width and, where flagged,
        /// its filter range, and keeps the saved order. Unknown names are skipped. For example, a
        /// saved list of three names with one unknown yields two columns and sets the flag to true.
        /// </summary>
        private List<MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            List<MultiFonctionGridViewColumn> result = new List<MultiFonctionGridViewColumn>();

            var columns = JSON.GTA.ControlLibrary.GridViewColumnConfig.Read(GridViewConfigKey);
            if (columns != null && columns.Length > 0)
            {
                foreach (var item in columns)
                {
                    MultiFonctionGridViewColumn column = this.FindName(item.Name) as MultiFonctionGridViewColumn;
                    if (column != null)
                    {
                        column.Width = item.Width;
                        if (item.IsFilterRange)
                        {
                            column.FilterRange = item.FilterRange;
                        }
                        result.Add(column);
                    }
                }
                // Set as soon as any saved configuration exists; the fallback below resets it when
                // no saved name matched.
                _isCustomDislpayColumn = true;
            }
            if (result.Count == 0)
            {
                // The fixed default layout of 20 columns.
                _isCustomDislpayColumn = false;
                result.Add(SeqID);
                result.Add(SellingManagerSalesRecordNumber);
                result.Add(Marks);
                result.Add(LocalStatus);
                result.Add(CreateTime);
                result.Add(AddressName);
                result.Add(AddressCountryName);
                result.Add(OrderNumber);
                result.Add(Subtotal);
                result.Add(ShipCost);
                result.Add(Total);
                result.Add(ShippingStatus);
                result.Add(PaymentStatusDetails);
                result.Add(LogisticsStatusColumn);
                result.Add(OrderStatus);
                result.Add(PaidTime);
                result.Add(UpdateTime);
                result.Add(PackageId);
                result.Add(ShippingCarrierUsed);
                result.Add(LastTimeModified);
            }
            return result;
        }

        private void UpdateVeiwColumns(bool isRefresh)
        {
            // SelectColumn is always put back first, so the selection checkbox column survives
            // every layout.
            if (isRefresh || _isCustomDislpayColumn == false)
            {
                gridView.Columns.Clear();
                gridView.Columns.Add(SelectColumn);
                foreach (var item in GetDisplayColumns())
                {
                    gridView.Columns.Add(item);
                }
            }
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the columns as currently resolved, whether from the saved set
            // or the defaults.
            var result = new JSON.GTA.ControlLibrary.GridViewConfig(new System.Collections.ObjectModel.ObservableCollection<JSON.GTA.ControlLibrary.GridViewColumnConfig>(JSON.GTA.ControlLibrary.GridViewColumnConfig.Create(this, GetDisplayColumns())));
            result.Owner = Window.GetWindow(this);
            if (result.ShowDialog() == true)
            {
                // Passing true forces the rebuild, which is needed because the flag is normally
                // true once a layout has been saved.
                JSON.GTA.ControlLibrary.GridViewColumnConfig.Save(GridViewConfigKey, result.DisplayColumns);
                UpdateVeiwColumns(true);
            }
        }
        /// <summary>
        /// True while the shown columns come from a saved configuration; UpdateVeiwColumns then
        /// skips group-change rebuilds.
        /// </summary>
        private bool _isCustomDislpayColumn = false;
        private const string GridViewConfigKey = "Ebay.InvoiceList";
    }
}
