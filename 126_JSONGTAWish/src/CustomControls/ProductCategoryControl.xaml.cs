/*
 * Lets the user pick a product category for the current shop and keeps the choice in step across
 * the category list and three bindable properties. Setting CurrentShop obtains a ProductBLL for
 * that shop and makes it the category list's DataContext; lookups and inserts go through its
 * used-category list. Setting SelectedCategoryId or SelectedCategory from outside selects the
 * matching category in the list, adding it to the used list first if needed. A user's pick in the
 * list, or in the dialog opened by the more button, is written back with SetCurrentValue so
 * outside bindings stay in place. The search box filters the list's items as the user types.
 */
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.Views;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// ProductCategoryControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProductCategoryControl : UserControl
    {
        /// <summary>
        /// Null while no shop is set; every lookup and insert checks for that and quietly does
        /// nothing.
        /// </summary>
        ProductBLL _productBLL;

        public ProductCategoryControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Default is null; each change rebuilds _productBLL through OnCurrentShop.
        /// </summary>
        public static readonly DependencyProperty CurrentShopProperty = DependencyProperty.Register("CurrentShop", typeof(GTA.Entity.OnlineShop), typeof(ProductCategoryControl), new PropertyMetadata(null, OnCurrentShopChanged));

        public GTA.Entity.OnlineShop CurrentShop
        {
            get { return (GTA.Entity.OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ProductCategoryControl;

            control.OnCurrentShop();
        }

        private void OnCurrentShop()
        {
            var shop = this.CurrentShop;

            if (shop != null)
            {
                _productBLL = ProductBLL.CreateInstances(shop);
            }
            else
            {
                _productBLL = null;
            }

            // Assigned even when null, so clearing the shop also clears the list's data context.
            this.categoryList.DataContext = _productBLL;
        }



        /// <summary>
        /// Has no change callback; the control only writes it, from the selected category's name.
        /// </summary>
        public static readonly DependencyProperty SelectedCategoryNameProperty = DependencyProperty.Register("SelectedCategoryName", typeof(string), typeof(ProductCategoryControl), new PropertyMetadata(null));

        public string SelectedCategoryName
        {
            get { return (string)GetValue(SelectedCategoryNameProperty); }
            set { SetValue(SelectedCategoryNameProperty, value); }
        }


        /// <summary>
        /// 0 means no category. The default must be the long literal 0L, because WPF rejects a
        /// default whose type differs from the registered long type.
        /// </summary>
        public static readonly DependencyProperty SelectedCategoryIdProperty = DependencyProperty.Register("SelectedCategoryId", typeof(long), typeof(ProductCategoryControl), new PropertyMetadata(0L, OnSelectedCategoryIdChanged));

        public long SelectedCategoryId
        {
            get { return (long)GetValue(SelectedCategoryIdProperty); }
            set { SetValue(SelectedCategoryIdProperty, value); }
        }


        private static void OnSelectedCategoryIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ProductCategoryControl;

            control.OnSelectedCategoryIdChanged();
        }

        /// <summary>
        /// Resolves an id in this order: the used list, then ProductCategoryBLL's local leaf
        /// categories, then a placeholder. For example, id 123 found in neither gives a leaf
        /// category with id 123 named 未知类目. That category is stored in the used list when one
        /// exists, selected, and its name is pushed to SelectedCategoryName.
        /// </summary>
        private void OnSelectedCategoryIdChanged()
        {
            var categoryId = this.SelectedCategoryId;

            if (categoryId > 0)
            {
                var category = FindCategory(categoryId);

                if (category == null)
                {
                    if (_productBLL != null && _productBLL.ProductCategoryBLL != null)
                    {
                        category = _productBLL.ProductCategoryBLL.GetLocalLeafCategoryById(categoryId);
                    }

                    if (category == null)
                    {
                        category = new ProductCategory
                        {
                            CategoryId = categoryId,
                            IsLeaf = true,
                            CategroyName = "未知类目",
                        };
                    }

                    // Only a category not already in the used list reaches here, so the list can
                    // hold the item it is about to select.
                    AddOrReplaceUsedCategory(category);
                }

                this.categoryList.SelectedItem = category;
                // SetCurrentValue changes the value without replacing a binding that a caller may
                // have on SelectedCategoryName.
                this.SetCurrentValue(ProductCategoryControl.SelectedCategoryNameProperty, category?.CategroyName);

                this.searchTxt.Text = "";
            }
            else
            {
                // An id of 0 or below clears the list selection. If something was selected,
                // categoryList_SelectionChanged then resets the name, the category and the text.
                this.categoryList.SelectedItem = null;
            }
        }


        public static readonly DependencyProperty SelectedCategoryProperty = DependencyProperty.Register("SelectedCategory", typeof(ProductCategory), typeof(ProductCategoryControl), new PropertyMetadata(null, OnSelectedCategoryChanged));

        public ProductCategory SelectedCategory
        {
            get { return (ProductCategory)GetValue(SelectedCategoryProperty); }
            set { SetValue(SelectedCategoryProperty, value); }
        }

        /// <summary>
        /// Acts only when the new category is a different object from the list's selected item.
        /// When categoryList_SelectionChanged itself sets this property, the two already match, so
        /// the round trip does not insert the category again.
        /// </summary>
        private static void OnSelectedCategoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ProductCategoryControl;

            var category = e.NewValue as ProductCategory;

            if (category != null)
            {
                if (control.categoryList.SelectedItem != category)
                {
                    control.AddOrReplaceUsedCategory(category);

                    control.categoryList.SelectedItem = category;
                }
            }
            else
            {
                control.categoryList.SelectedItem = null;
            }
        }



        /// <summary>
        /// Adds the category to the used list, or replaces the entry that ProductCategory.Compare
        /// matches. Does nothing without a BLL or used list.
        /// </summary>
        private void AddOrReplaceUsedCategory(ProductCategory category)
        {
            if (_productBLL != null && _productBLL .UsedProductCategoryList != null)
            {
                _productBLL .UsedProductCategoryList.InsertOrReplaceForThread(category, ProductCategory.Compare);
            }
        }

        /// <summary>
        /// Searches only the used list, by CategoryId, and returns null when there is no shop.
        /// </summary>
        private ProductCategory FindCategory(long categoryId)
        {
            if (_productBLL != null && _productBLL.UsedProductCategoryList != null)
            {
                return _productBLL.UsedProductCategoryList.FirstOrDefaultForThread((c) => c.CategoryId == categoryId);
            }

            return null;
        }

        /// <summary>
        /// Opens the category dialog owned by this control's window, preselected with the current
        /// item. On OK the chosen category is stored first, so the id change that follows finds it
        /// through FindCategory and selects it in the list.
        /// </summary>
        private void SelectMoreCategory_Click(object sender, RoutedEventArgs e)
        {
            var window = new SelectProductCategory(this.CurrentShop);
            window.Owner = Window.GetWindow(this);
            window.SelectedItem = this.categoryList.SelectedItem as ProductCategory;

            var result = window.ShowDialog();

            if (result == true)
            {
                AddOrReplaceUsedCategory(window.SelectedItem);

                this.SetCurrentValueSelectedCategoryIdProperty(window.SelectedItem);
            }

            window = null;
        }

        /// <summary>
        /// Writes the list selection back to the bindable properties. The equality guards skip
        /// properties that already hold the value, for example when the selection came from
        /// OnSelectedCategoryIdChanged.
        /// </summary>
        private void categoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.categoryList.SelectedItem == null)
            {
                this.SetCurrentValueSelectedCategoryIdProperty(null);

                this.SetCurrentValue(ProductCategoryControl.SelectedCategoryProperty, null);

                this.txt.Text = null;
            }
            else
            {
                var category = (ProductCategory)this.categoryList.SelectedItem;

                if (this.SelectedCategoryId != category.CategoryId)
                {
                    this.SetCurrentValueSelectedCategoryIdProperty(category);
                }

                if (this.SelectedCategory != category)
                {
                    this.SetCurrentValue(ProductCategoryControl.SelectedCategoryProperty, category);
                }

                // The txt box shows the selected category's name.
                this.txt.Text = category.CategroyName;
            }
        }

        /// <summary>
        /// Writing null sets the id to 0 and the name to null. The id callback then clears the list
        /// selection.
        /// </summary>
        public void SetCurrentValueSelectedCategoryIdProperty(ProductCategory category)
        {
            if (category == null)
            {
                this.SetCurrentValue(ProductCategoryControl.SelectedCategoryIdProperty, (long)0);

                this.SetCurrentValue(ProductCategoryControl.SelectedCategoryNameProperty, null);
            }
            else
            {
                this.SetCurrentValue(ProductCategoryControl.SelectedCategoryIdProperty, category.CategoryId);

                this.SetCurrentValue(ProductCategoryControl.SelectedCategoryNameProperty, category.CategroyName);
            }
        }

        /// <summary>
        /// A new predicate is assigned on every keystroke, which makes the view re-check all items
        /// against the current search text. Each item is expected to implement GTA.Entity.IFilter.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.categoryList.Items.Filter = (item) =>
            {
                var category = item as GTA.Entity.IFilter;

                return category.IsMatch(this.searchTxt.Text);
            };
        }
        
    }
}
