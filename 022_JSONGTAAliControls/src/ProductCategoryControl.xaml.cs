using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductCategoryControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProductCategoryControl : UserControl
    {
        /// <summary>
        /// Changing the shop rebuilds the BLL instance that the category list binds to.
        /// </summary>
        public static readonly DependencyProperty CurrentShopProperty =
            DependencyProperty.Register("CurrentShop", typeof(OnlineShop), typeof(ProductCategoryControl), new PropertyMetadata(null, OnCurrentShopChanged));
        public static readonly DependencyProperty SelectedCategoryIdProperty =
            DependencyProperty.Register("SelectedCategoryId", typeof(long), typeof(ProductCategoryControl), new PropertyMetadata(0L, OnSelectedCategoryIdChanged));
        public static readonly DependencyProperty SelectedCategoryProperty =
            DependencyProperty.Register("SelectedCategory", typeof(AliProductCategory), typeof(ProductCategoryControl), new PropertyMetadata(null, OnSelectedCategoryChanged));

        public ProductCategoryControl()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return this.title.Text; }
            set { this.title.Text = value; }
        }

        public OnlineShop CurrentShop
        {
            get { return (OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (ProductCategoryControl)d;
            owner.OnCurrentShop();
        }

        private Product _productBLL;
        private void OnCurrentShop()
        {
            var onlineShop = this.CurrentShop;
            if (onlineShop == null)
            {
                _productBLL = null;
            }
            else
            {
                _productBLL = Product.EnsureInstance(onlineShop);
            }
            // ItemsSource binds to UsedProductCategoryList through this DataContext. A null shop
            // leaves the list with no items.
            categoryList.DataContext = this._productBLL;
        }

        public long SelectedCategoryId
        {
            get { return (long)GetValue(SelectedCategoryIdProperty); }
            set
            {
                SetValue(SelectedCategoryIdProperty, value);
            }
        }

        private static void OnSelectedCategoryIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ProductCategoryControl)d;
            control.OnSelectedCategoryIdChanged();
        }

        /// <summary>
        /// Any positive id is made selectable. It is looked up in the used list, then in local leaf
        /// categories, and otherwise a leaf placeholder with UnkownNames is created.
        /// </summary>
        private void OnSelectedCategoryIdChanged()
        {
            var newValue = this.SelectedCategoryId;
            if (newValue > 0)
            {
                var item = FindCategory(newValue);
                if (item == null)
                {
                    if (this._productBLL != null && this._productBLL.CategoryBLL != null)
                    {
                        item = this._productBLL.CategoryBLL.GetLocalLeafCategoryById(newValue);
                    }
                    if (item == null)
                    {
                        item = new AliProductCategory() { ID = newValue, Isleaf = true, Names = AliProductCategory.UnkownNames };
                    }
                    // The item must be in the list before it is selected, because a ComboBox
                    // ignores a SelectedItem that is not among its items.
                    this.AddOrReplaceUsedCategory(item);
                }
                // This raises categoryList_SelectionChanged, which brings SelectedCategory into
                // line.
                this.categoryList.SelectedItem = item;
            }
            else
            {
                // Zero or a negative id clears the selection.
                this.categoryList.SelectedItem = null;
            }
        }

        public AliProductCategory SelectedCategory
        {
            get { return (AliProductCategory)GetValue(SelectedCategoryProperty); }
            set
            {
                SetValue(SelectedCategoryProperty, value);
            }
        }

        private static void OnSelectedCategoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ProductCategoryControl)d;
            var item = (AliProductCategory)e.NewValue;
            if (item != null)
            {
                // Reference check. When the change came from categoryList_SelectionChanged, the
                // combo already holds the item, so nothing is added or selected again.
                if (control.categoryList.SelectedItem != item)
                {
                    control.AddOrReplaceUsedCategory(item);
                    control.categoryList.SelectedItem = item;
                }
            }
            else
            {
                control.categoryList.SelectedItem = null;
            }
        }

        /// <summary>
        /// 如果这个类目不在缓存中，则将它加进去
        /// </summary>
        private void AddOrReplaceUsedCategory(AliProductCategory category)
        {
            // Does nothing when no shop is set.
            if (_productBLL != null && _productBLL.UsedProductCategoryList != null)
            {
                _productBLL.UsedProductCategoryList.InsertOrReplaceForThread(category, AliProductCategory.Compare);
            }
        }

        /// <summary>
        /// 在缓存列表中查找
        /// </summary>
        private AliProductCategory FindCategory(long categoryId)
        {
            if (_productBLL != null && _productBLL.UsedProductCategoryList != null)
            {
                // Returns null when the id is not cached or no shop is set.
                return _productBLL.UsedProductCategoryList.FirstOrDefaultForThread(c => c.ID == categoryId);
            }
            return null;
        }

        #region User Interface Actions

        private void SelectMoreCategory_Click(object sender, RoutedEventArgs e)
        {
            var frm = new SelectProductCategory();
            // The owner keeps the dialog above this window.
            frm.Owner = Window.GetWindow(this);
            frm.SelectedItem = this.categoryList.SelectedItem as AliProductCategory;
            bool? success = frm.ShowDialog();
            // Only a confirmed dialog changes the selection. Cancel or close leaves it as it was.
            if (success == true && success.HasValue)
            {
                this.AddOrReplaceUsedCategory(frm.SelectedItem);
                // SetCurrentValue keeps any binding on SelectedCategoryId in place. The id handler
                // then finds the item that was just added.
                this.SetCurrentValue(SelectedCategoryIdProperty, frm.SelectedItem.ID);
            }
            frm = null;
        }

        private void categoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reached when the selection is cleared or the list is rebound to a different shop.
            if (this.categoryList.SelectedItem == null)
            {
                this.SetCurrentValue(SelectedCategoryIdProperty, 0L);
                this.SetCurrentValue(SelectedCategoryProperty, null);
            }
            else
            {
                var item = (AliProductCategory)this.categoryList.SelectedItem;
                // make sure the two properties are synchronized
                if (this.SelectedCategoryId != item.ID)
                {
                    this.SetCurrentValue(SelectedCategoryIdProperty, item.ID);
                }
                if (this.SelectedCategory != item)
                {
                    this.SetCurrentValue(SelectedCategoryProperty, item);
                }
            }
        }
        #endregion
    }
}
