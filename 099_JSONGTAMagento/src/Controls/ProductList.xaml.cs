/*
 * Shows products in a list view and lets the host decide, item by item, which ones stay visible.
 * Refresh installs a filter on the default collection view of the list's ItemsSource. That filter
 * raises Filter once per item and reads back args.Accepted, and Refresh then re-evaluates the
 * view. Selection can be read and set as MgtSimpleProduct arrays, and a double click reports the
 * selected product through ItemDoubleClick.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using FilterEventArgs = JSON.GTA.Controls.FilterEventArgs;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Magento.Controls
{
    /// <summary>
    /// 商品列表：显示 DataContext 的 Items（MgtSimpleProduct），由 Filter 事件决定显示哪些
    /// </summary>
    public partial class ProductList : UserControl
    {
        public ProductList()
        {
            InitializeComponent();
        }

        public event EventHandler<FilterEventArgs> Filter;

        public event EventHandler<ItemEventArgs<MgtSimpleProduct>> ItemDoubleClick;

        /// <summary>
        /// 按 Filter 重新筛选列表
        /// </summary>
        public void Refresh()
        {
            var view = CollectionViewSource.GetDefaultView(listView.ItemsSource);
            // With no ItemsSource there is no default view, so nothing is filtered.
            if (view == null)
                return;
            view.Filter = item =>
            {
                var args = new FilterEventArgs(item);
                // The handler is read per item, so subscribers added after Refresh are consulted
                // the next time the view evaluates its items.
                var handler = Filter;
                if (handler != null)
                    handler(this, args);
                return args.Accepted;
            };
            view.Refresh();
        }

        public bool IsSelected
        {
            get { return listView.SelectedItems.Count > 0; }
        }

        public MgtSimpleProduct[] SelectedItems
        {
            get { return listView.SelectedItems.OfType<MgtSimpleProduct>().ToArray(); }
            set
            {
                listView.SelectedItems.Clear();
                // A null value just clears the selection.
                foreach (var item in value ?? new MgtSimpleProduct[0])
                    listView.SelectedItems.Add(item);
            }
        }

        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Uses the selected item, not the row under the pointer; with nothing selected, no
            // event is raised.
            var item = listView.SelectedItem as MgtSimpleProduct;
            var handler = ItemDoubleClick;
            if (item != null && handler != null)
                handler(this, new ItemEventArgs<MgtSimpleProduct>(item));
        }
    }
}
