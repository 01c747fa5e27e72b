/*
 * A user control that lists DHInvoice rows in a MultiFonctionListView with a select-all checkbox,
 * copy-to-clipboard actions for order ids and receiver names, and a user-configurable column
 * layout. Selection is exposed through a read-only SelectedItem that is set only while exactly one
 * row is selected. GetDisplayColumns resolves a saved layout under GridViewConfigKey or falls back
 * to a fixed default list. UpdateVeiwColumns rebuilds the grid from it, and Setting_Click saves an
 * edited layout and rebuilds.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.DHGate.Entity;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.DHGate.CustomControls
{
    /// <summary>
    /// InvoiceList.xaml 的交互逻辑
    /// </summary>
    public partial class InvoiceList : UserControl
    {

        /// <summary>
        /// Publicly read-only; only listView_SelectionChanged writes it.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
           DependencyProperty.Register("SelectedItem", typeof(object), typeof(InvoiceList), new PropertyMetadata(null));

        public object SelectedItem
        {
            get { return (object)this.GetValue(SelectedItemProperty); }
            private set { this.SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
                DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(InvoiceList), new PropertyMetadata(null));


        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public InvoiceList()
        {
            InitializeComponent();
            // Passing true forces the columns to be built from the saved or default layout when
            // the control is created.
            UpdateVeiwColumns(true);
        }
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            var ctl = (CheckBox)sender;
            // IsChecked can also be null; only true selects all, while false or null clears the
            // selection.
            if (ctl.IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }
        /// <summary>
        /// Gives callers direct access to the inner list view, for example to read selected items.
        /// </summary>
        public MultiFonctionListView OwnerListView
        {
            get { return this.listView; }
        }

        /// <summary>
        /// Key under which the column layout is both read and saved, so both uses must match.
        /// </summary>
        const string GridViewConfigKey = "DHGate.InvoiceList";

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem reflects only a single selection; selecting three rows or clearing the
            // selection sets it to null.
            if (listView.SelectedItems.Count == 1)
            {
                // Skips setting an unchanged value, which avoids a redundant property change
                // notification.
                if (this.SelectedItem != listView.SelectedItem)
                {
                    this.SelectedItem = listView.SelectedItem;
                }
            }
            else
            {
                this.SelectedItem = null;
            }
        }

        private void CopyOrderId_Click(object sender, RoutedEventArgs e)
        {

            if (CheckIsSelected())
            {
                // Flattens every selected invoice's ContainOrders into one list of ids; two
                // invoices holding two and one orders give three lines on the clipboard.
                var items = from item in this.listView.GetSelectedItems<DHInvoice>()
                            from order in item.ContainOrders
                            select order.OrderId;
                var result = Utilities.ClipboardUtility.SetText(string.Join(System.Environment.NewLine, items));
                // The success message appears only when the clipboard write reports success.
                if (result)
                {
                    MessageBoxHelper.ShowMessage(Lang.CopySucceed);
                }
            }
        }

        private void CopyReceiverName_Click(object sender, RoutedEventArgs e)
        {

            if (CheckIsSelected())
            {
                var items = new List<string>();
                foreach (var item in this.listView.GetSelectedItems<DHInvoice>())
                {
                    // string.Join treats a null name part as empty, so a missing last name gives
                    // "First " rather than failing; a null Receiver would throw.
                    items.Add(string.Join(" ", item.Receiver.FirstName, item.Receiver.LastName));
                }
                var result = Utilities.ClipboardUtility.SetText(string.Join(System.Environment.NewLine, items));
                if (result)
                {
                    MessageBoxHelper.ShowMessage(Lang.CopySucceed);
                }
            }
        }
        private bool CheckIsSelected()
        {
            // With nothing selected the user is told so, and both copy handlers do nothing.
            if (this.listView.SelectedItems.Count > 0)
            {
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
                return false;
            }
        }
        private List<MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            var columns = new List<MultiFonctionGridViewColumn>();
            // Saved entries keep their saved order; each is matched by name to a named element of
            // this control, and names that do not resolve to a column are skipped.
            var vconfigs = GridViewColumnConfig.Read(GridViewConfigKey);
            if (vconfigs != null && vconfigs.Length > 0)
            {


                foreach (var item in vconfigs)
                {
                    var ctl = FindName(item.Name) as MultiFonctionGridViewColumn;
                    if (ctl != null)
                    {
                        ctl.Width = item.Width;
                        // A saved filter range is applied only when the entry is flagged as having
                        // one, otherwise the column keeps its own.
                        if(item.IsFilterRange)
                        {
                            ctl.FilterRange = item.FilterRange;
                        }
                        columns.Add(ctl);
                    }
                }
                // Set even if no saved name resolved; the fallback below resets it in that case.
                _isCustomDislpayColumn = true;
            }
            // The default layout is used when there is no saved config or none of its names
            // matched a column.
            if (columns.Count == 0)
            {
                _isCustomDislpayColumn = false;
                columns.Add(IdColumn);
                columns.Add(MarksColumn);
                columns.Add(LocalRemarkColumn);
                columns.Add(StatusColumn);
                columns.Add(LastNameColumn);
                columns.Add(CountryColumn);
                columns.Add(OrderNumberColumn);
                columns.Add(PackateNumberColumn);
                columns.Add(ShippingTypeColumn);
                columns.Add(ProductNumberColumn);
                columns.Add(ShippingStatusColumn);
                columns.Add(ErrorMessageColumn);
                columns.Add(TotalPriceColumn);
                columns.Add(TotalStatusColumn);
                columns.Add(FirestProductImageColumn);
                columns.Add(UpdateTimeColumn);
                columns.Add(StartedDateColumn);
                columns.Add(PayDateColumn);
                columns.Add(PayConfirmDateColumn);
                columns.Add(ProcessingTimeColumn);
                columns.Add(DeliverTimeColumn);
                columns.Add(BuyerCoDateColumn);

            }
            return columns;
        }
        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is seeded with the currently displayed columns, whether they came from
            // saved config or the defaults.
            var cs = new ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetDisplayColumns()));
            var config = new GridViewConfig(cs)
            {
                Owner = Window.GetWindow(this),
            };
            if (config.ShowDialog() == true)
            {
                // The layout is saved and the grid rebuilt only when the dialog is confirmed.
                GridViewColumnConfig.Save(GridViewConfigKey, config.DisplayColumns);
                UpdateVeiwColumns(true);
            }
        }
        /// <summary>
        /// True when the current layout came from saved config rather than the default list.
        /// </summary>
        bool _isCustomDislpayColumn;
        private void UpdateVeiwColumns(bool isRefresh)
        {
            // With isRefresh false a custom layout would be kept as is, while a default layout is
            // rebuilt anyway; every call here passes true.
            if (isRefresh || !_isCustomDislpayColumn)
            {
                gridView.Columns.Clear();
                // The selection column always comes first and is kept out of the configurable
                // list.
                gridView.Columns.Add(SelectColumn);
                foreach (var column in GetDisplayColumns())
                {
                    gridView.Columns.Add(column);
                }
            }
        }
    }
}
