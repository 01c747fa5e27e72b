/*
 * Lists Wish products in a MultiFonctionListView, which is exposed as OwnerListView. The Products
 * property becomes the list's ItemsSource, and Filter subscriptions are forwarded to the list
 * view. SelectedSearchItem decides whether the error column is shown. The control remembers the
 * last selected product and selects it again by ProductSeqID when the selection is cleared. It
 * also opens an edit window on double-click and can capitalise product names.
 */
using System;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Wish.Views;
using System.Windows.Controls.Primitives;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// ProductList.xaml 的交互逻辑
    /// </summary>
    public partial class ProductList : UserControl
    {
        public ProductList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checking the box selects every row, and unchecking it clears the selection.
        /// </summary>
        private void ckbSelectAll_Click(object sender, RoutedEventArgs e)
        {
            var ck = sender as CheckBox;
            if (ck.IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        /// <summary>
        /// Handlers attach directly to the list view's Filter event.
        /// </summary>
        public event EventHandler<FilterEventArgs> Filter
        {
            add
            {
                listView.Filter += value;
            }
            remove
            {
                listView.Filter -= value;
            }
        }

        /// <summary>
        /// Registered under the name Products despite the field's name; the callback replaces the
        /// list's ItemsSource.
        /// </summary>
        public static readonly DependencyProperty MyPropertyProperty =
            DependencyProperty.Register("Products", typeof(IEnumerable<WishProduct>), typeof(ProductList), 
                new PropertyMetadata(new PropertyChangedCallback(OnProductsChanged)));

        public IEnumerable<WishProduct> Products
        {
            get { return (IEnumerable<WishProduct>) GetValue(MyPropertyProperty); }
            set { SetValue(MyPropertyProperty, value); }
        }

        private static void OnProductsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var root = d as ProductList;
            root.listView.ItemsSource = e.NewValue as IEnumerable<WishProduct>;
        }


        public static readonly DependencyProperty SelectedSearchItemProperty =
            DependencyProperty.Register("SelectedSearchItem", typeof(ProductSearchItem), typeof(ProductList), new UIPropertyMetadata(null, OnSelectedSearchItemChanged));

        public ProductSearchItem SelectedSearchItem
        {
            get { return (ProductSearchItem)GetValue(SelectedSearchItemProperty); }
            set { SetValue(SelectedSearchItemProperty, value); }
        }

        private static void OnSelectedSearchItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var root = sender as ProductList;
            root.UpdateVeiwColumns();
        }

        /// <summary>
        /// The column is always removed first, so repeated changes never add it twice; removing an
        /// absent column does nothing. It is put back at index 4 only for the titles 发布失败 and 部分成功,
        /// which needs at least four other columns in the grid.
        /// </summary>
        private void UpdateVeiwColumns()
        {
            this.ProductGridView.Columns.Remove(this.ErrorColumn);

            if (this.SelectedSearchItem?.Title == "发布失败" || this.SelectedSearchItem?.Title == "部分成功")
            {
                this.ProductGridView.Columns.Insert(4, this.ErrorColumn);
            }
        }


        public GTA.Controls.MultiFonctionListView OwnerListView { get { return listView; }}

        /// <summary>
        /// The last non-null selection, used to restore the selection when it is cleared.
        /// </summary>
        WishProduct oldProduct = null;

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listView = (ListView)sender;

            if (listView.SelectedItem != null)
            {
                this.oldProduct = listView.SelectedItem as WishProduct;
            }
            else
            {
                // Matches on ProductSeqID rather than on the object, so a refreshed list holding
                // new objects for the same product gets that product selected again.
                listView.SelectedItem = listView.Items.Cast<WishProduct>().FirstOrDefault(pro => pro.ProductSeqID == oldProduct.ProductSeqID);
            }
        }

        private void listView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selectedProduct = listView.SelectedItem as WishProduct;

            // A non-modal edit window owned by this control's window, hosting a Product view for
            // the selected product with IsUpper set.
            var win = new BaseWindow()
            {
                Title = "编辑产品",
                Owner = Window.GetWindow(this),
                Height = 450,
                Width = 1024,
                Content = new Product
                {
                    SelectedProduct = selectedProduct,
                    IsUpper = true
                }
            };
            win.Show();
        }

        /// <summary>
        /// Upper-cases the first character of each listed product's name using the current culture,
        /// for example "phone case" becomes "Phone case". Empty names are skipped.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.Items != null && this.listView.Items.Count > 0)
            {
                foreach (WishProduct wishFullProduct in listView.Items)
                {
                    if (string.IsNullOrEmpty(wishFullProduct.Name))
                        continue;

                    wishFullProduct.Name = wishFullProduct.Name.Substring(0, 1).ToUpper() + wishFullProduct.Name.Substring(1);
                }
            }

        }
    }
}
