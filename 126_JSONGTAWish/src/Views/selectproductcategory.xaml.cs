/*
 * Runs a dialog for choosing one product category for an online shop, backed by a view model that
 * loads, searches and tracks the categories. The SelectedItem dependency property works in both
 * directions. Setting it from outside pushes the value into the view model, and accepting a
 * category writes it back with SetCurrentValue before closing with true. The Select button and a
 * left double-click accept only leaf categories. Searching replaces the view model's Categories
 * with the matches, and emptying the search box reloads them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.Entity;
using System.Windows.Input;
 
namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// SelectProductCategory.xaml 的交互逻辑
    /// </summary>
    public partial class SelectProductCategory : BaseWindow
    {
        private readonly SelectProductCategoryViewModel _viewModel;

        public SelectProductCategory(JSON.GTA.Entity.OnlineShop onlineShop)
        {
            InitializeComponent();
            DataContext = _viewModel = new SelectProductCategoryViewModel(onlineShop);
        }

        /// <summary>
        /// 设置或获取当前选择的分类项
        /// </summary>
        public ProductCategory SelectedItem
        {
            get { return (ProductCategory)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem"
                , typeof(ProductCategory)
                , typeof(SelectProductCategory)
                , new PropertyMetadata(null, OnSelectedItemChange));

        /// <summary>
        /// Runs on every value change, including the write made when a category is accepted, so the
        /// view model holds the same selection as the property.
        /// </summary>
        private static void OnSelectedItemChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SelectProductCategory)d)._viewModel.SetSelectedCategory((ProductCategory)e.NewValue);
        }


        private void Select_Click(object sender, RoutedEventArgs e)
        {
            var category = _viewModel.GetSelectedCategory();
            // A null or non-leaf category keeps the dialog open and asks for a category at the
            // last level.
            if (category != null && category.IsLeaf)
            {
                SelectCategoryAndColseWindow(category);
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择最后一级分类");
            }
        }

        private void SelectCategoryAndColseWindow(ProductCategory selectedCategory)
        {
            // SetCurrentValue changes the value without removing a binding set on SelectedItem, so
            // a caller bound to it still receives the result.
            this.SetCurrentValue(SelectedItemProperty, selectedCategory);
            this.DialogResult = true;
        }

        void JalbeLixectCategoryControl_SelectCategoryAndColseWindow(object sender, EventArgs e)
        {
            // The sender itself is taken as the chosen category, with no leaf check. A sender that
            // is not a ProductCategory stores null.
            SelectCategoryAndColseWindow(sender as ProductCategory);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // While IsShowProgressBar is true, every close attempt is cancelled and a message
            // explains why.
            if (IsShowProgressBar)
            {
                e.Cancel = true;
                MessageBoxHelper.ShowMessage(Lang.RunningNotCloseWindow);
            }
            base.OnClosing(e);
        }

        private void search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                search_Click(sender, e);
        }

        /// <summary>
        /// 分类搜索框输入过程中自动还原分类树
        /// </summary>
        private void CategoryKeytext_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty or whitespace box restores the categories with LoadDatas(false), whereas
            // Refresh passes true. The not-found tip is hidden on any edit.
            if(string.IsNullOrWhiteSpace(CategoryKeytext.Text))
            {
                _viewModel.LoadDatas(false);
            }
            keywrodTip.Visibility = Visibility.Hidden;
        }


        private void search_Click(object sender, RoutedEventArgs e)
        {
            string keyword = CategoryKeytext.Text;
            if (!string.IsNullOrWhiteSpace(keyword))
            {
                ProductCategory[] catetories = _viewModel.searchCategoryKeyword(keyword);
                // A null or empty result shows the not-found tip and leaves the current Categories
                // unchanged.
                if (catetories == null || catetories.Count() <= 0)
                {
                    keywrodTip.Visibility = Visibility.Visible;
                }
                else
                {
                    //载入查询的分类信息
                    _viewModel.Categories = catetories;
                }
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.LoadDatas(true);
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Scrolls whichever list raised the event so its new selection is visible.
            ListBox list = (ListBox)sender;
            var data = list.SelectedItem;
            if (data != null)
            {
                list.ScrollIntoView(data);
            }
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Only a left double-click on a leaf category accepts it; other clicks leave the
                // dialog open.
                var category = ((ListBox)sender).SelectedItem as ProductCategory;
                if (category != null && category.IsLeaf)
                {
                    this.SetCurrentValue(SelectedItemProperty, category);
                    this.DialogResult = true;
                }
            }
        }

    }
}
