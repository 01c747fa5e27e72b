/*
 * A WPF user control that lists AliProduct items in a grid with a select-all checkbox column, copy
 * and settings commands, and filtering passed through to the inner list view. Its column layout
 * comes from a configuration saved under a fixed key; when that yields no usable columns, a
 * default set that depends on View is used. Selection changes feed SelectedLocalId, which raises
 * SelectedLocalIdChanged. The settings dialog saves a new layout and rebuilds the columns, and
 * GetDisplayColumns records whether the saved layout is in use.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductList.xaml 的交互逻辑
    /// </summary>
    public partial class ProductList : UserControl
    {
        /// <summary>
        /// Both GetDisplayColumns (read) and Setting_Click (save) use this key, so they always
        /// share the same stored layout.
        /// </summary>
        private const string GridViewConfigKey = "Ali.ProductList";

        public ProductList()
        {
            InitializeComponent();

            // Runs after InitializeComponent because the columns it looks up by name come from the
            // XAML. Passing true forces a build whatever the custom-layout flag says.
            UpdateVeiwColumns(true);
        }

        /// <summary>
        /// Defaults to All. A change calls UpdateVeiwColumns(false), which rebuilds only when no
        /// saved layout is in use, because only the default column set depends on View.
        /// </summary>
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(ProductListView), typeof(ProductList),
                      new UIPropertyMetadata(ProductListView.All, OnViewChanged));

        public ProductListView View
        {
            get { return (ProductListView)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        private static void OnViewChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ProductList instance = sender as ProductList;

            if (instance != null)
            {
                instance.UpdateVeiwColumns(false);
            }
        }

        /// <summary>
        /// Defaults to 0. It holds the product ID for a single selection and -1 for a
        /// multi-selection. WPF runs the callback only when the value really changes, so selecting
        /// another product with the same ID raises no event.
        /// </summary>
        public static readonly DependencyProperty SelectedLocalIdProperty = DependencyProperty.Register("SelectedLocalId", typeof(int), typeof(ProductList), new UIPropertyMetadata(0, OnSelectedLocalIdChanged));

        public int SelectedLocalId
        {
            get { return (int)GetValue(SelectedLocalIdProperty); }
            // The setter is private, so only listView_SelectionChanged writes this value.
            private set { SetValue(SelectedLocalIdProperty, value); }
        }

        private static void OnSelectedLocalIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProductList instance = d as ProductList;

            if (instance.SelectedLocalIdChanged != null)
            {
                instance.SelectedLocalIdChanged(instance, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedLocalIdChanged;

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable<AliProduct>), typeof(ProductList), new UIPropertyMetadata());

        public IEnumerable<AliProduct> ItemsSource
        {
            get { return (IEnumerable<AliProduct>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty CurrentShopProperty = DependencyProperty.Register("CurrentShop", typeof(ONLINE_SHOP), typeof(ProductList),
            new PropertyMetadata(null, OnCurrentShopChanged));

        public event EventHandler<MouseButtonEventArgs> ItemDoubleClick;

        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && ItemDoubleClick != null)
            {
                DependencyObject depObj = e.OriginalSource as DependencyObject;
                // Walks up from the element that was clicked to the element that raised the event.
                // A double-click that lands inside a CheckBox (for example, the row's select box)
                // is swallowed rather than forwarded.
                while (depObj != null && depObj != e.Source)
                {
                    if (depObj is CheckBox)
                    {
                        return;
                    }
                    else if (depObj is FrameworkContentElement)
                    {
                        depObj = ((FrameworkContentElement)depObj).Parent;
                    }
                    else
                    {
                        depObj = VisualTreeHelper.GetParent(depObj);
                    }
                }

                ItemDoubleClick(sender, e);
            }
        }

        public ONLINE_SHOP CurrentShop
        {
            get { return (ONLINE_SHOP)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public ListView ListView
        {
            get { return listView; }
        }

        public void SetSelectedItems(IEnumerable<AliProduct> items)
        {
            // Clears first, so passing null or an empty sequence leaves nothing selected. Each Add
            // raises SelectionChanged and so updates SelectedLocalId.
            listView.SelectedItems.Clear();
            if (items != null)
            {
                foreach (AliProduct item in items)
                {
                    listView.SelectedItems.Add(item);
                }
            }
        }

        private void Copy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Requires a parameter whose string form is non-empty; Copy_Executed depends on this
            // when it calls ToString without a null check.
            e.CanExecute = e.Parameter != null && !string.IsNullOrEmpty(e.Parameter.ToString());
        }

        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            bool rslt = ClipboardUtility.SetText(e.Parameter.ToString());
            if (rslt)
            {
                MessageBoxHelper.ShowMessage(lang.CopySucceedMessage);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.CopyFailMessage);
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so both unchecked and indeterminate states unselect
            // everything.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If nothing is selected, neither branch runs and the previous value stays. For
            // example, selecting ID 5 gives 5, adding a second item gives -1, and clearing the
            // selection leaves -1.
            if (listView.SelectedItems.Count == 1 && listView.SelectedItem is AliProduct)
            {
                AliProduct product = listView.SelectedItem as AliProduct;
                SelectedLocalId = product.ID;
            }
            else if (listView.SelectedItems.Count > 1)
            {
                SelectedLocalId = -1;
            }
        }

        public event EventHandler<FilterEventArgs> Filter
        {
            // Handlers attach straight to the inner list view, so whoever subscribes sees that
            // control's own FilterEventArgs.
            add { listView.Filter += value; }
            remove { listView.Filter -= value; }
        }

        public void Refresh()
        {
            listView.Refresh();
        }

        public void ReplaceSelectedItems(AliProduct oldValue, AliProduct newValue)
        {
            // The old item is swapped for the new one only if it was selected, so the selection
            // follows an item that was replaced.
            if (listView.SelectedItems.Contains(oldValue))
            {
                listView.SelectedItems.Remove(oldValue);
                listView.SelectedItems.Add(newValue);
            }
        }

        public AliProduct[] GetSelectedItems()
        {
            return listView.GetSelectedItems<AliProduct>();
        }

        public bool CheckIsSelected()
        {
            // Shows a message itself when the answer is false, so callers only need to stop.
            if (listView.SelectedItems.Count > 0)
            {
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectProductMessage);
                return false;
            }

        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the columns currently in effect, whether saved or default.
            ObservableCollection<GridViewColumnConfig> columns = new ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetDisplayColumns()));
            GridViewConfig window = new GridViewConfig(columns);
            window.Owner = Window.GetWindow(this);

            bool? rslt = window.ShowDialog();
            // Cancelling the dialog leaves both the stored layout and the grid unchanged.
            if (rslt == true)
            {
                GridViewColumnConfig.Save(GridViewConfigKey, window.DisplayColumns);

                UpdateVeiwColumns(true);
            }
        }

        /// <summary>
        /// True when the last call to GetDisplayColumns used at least one column from the saved
        /// layout.
        /// </summary>
        private bool _isCustomDislpayColumn = false;
        private void UpdateVeiwColumns(bool isRefresh)
        {
            if (isRefresh || _isCustomDislpayColumn == false)
            {
                // The select column is always put first and is not part of the configurable list.
                gridView.Columns.Clear();
                gridView.Columns.Add(SelectColumn);
                foreach (MultiFonctionGridViewColumn column in GetDisplayColumns())
                {
                    gridView.Columns.Add(column);
                }
            }
        }

        private List<MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            List<MultiFonctionGridViewColumn> columns = new List<MultiFonctionGridViewColumn>();
            GridViewColumnConfig[] configs = GridViewColumnConfig.Read(GridViewConfigKey);
            if (configs != null && configs.Length > 0)
            {
                MultiFonctionGridViewColumn column;
                foreach (GridViewColumnConfig item in configs)
                {
                    // Entries are resolved through FindName. Names that match no column are
                    // skipped, along with their width and filter range.
                    column = this.FindName(item.Name) as MultiFonctionGridViewColumn;
                    if (column != null)
                    {
                        column.Width = item.Width;
                        // The filter range is copied only when the entry marks the column as
                        // range-filtered.
                        if (item.IsFilterRange)
                        {
                            column.FilterRange = item.FilterRange;
                        }

                        columns.Add(column);
                    }
                }
                // Set even if no names matched. The check below resets it, so a config whose names
                // are all unknown falls back to the defaults with the flag false.
                _isCustomDislpayColumn = true;
            }

            if (columns.Count == 0)
            {
                _isCustomDislpayColumn = false;
                columns.Add(ImageColumn);
                columns.Add(SeqIdColumn);
                columns.Add(SubjectColumn);
                columns.Add(CategoryColumn);
                columns.Add(GroupIdsColumn);
                columns.Add(PriceColumn);
                columns.Add(IpmSkuStockColmun);
                columns.Add(OnlineStateColumn);
                columns.Add(LocalStateColumn);
                columns.Add(FreightTemplateIdColumn);
                // The one column that depends on View sits between FreightTemplateId and Source.
                // Online adds OfflineReason, OfflineError adds ErrorMessage, and any other view
                // adds neither.
                switch (View)
                {
                    case ProductListView.Online:
                        columns.Add(OfflineReasonColumn);
                        break;
                    case ProductListView.OfflineError:
                        columns.Add(ErrorMessageColumn);
                        break;
                }
                columns.Add(SourceColumn);
                columns.Add(UpdateTimeColumn);
                columns.Add(SkuCodeColumn);
            }

            return columns;
        }
    }
}
