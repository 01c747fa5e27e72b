/*
 * Lets the user pick an eBay category for a shop and site, and keeps the category text box, the
 * SelectedCategoryId property and the SelectedCategory property in step. Setting CurrentShop
 * prepares the business objects used for lookups, and SelectSiteID decides which site is searched.
 * The select-more button runs OpenSelectProductCategory through ThreadProxy, which raises the
 * waiting event and shows the SelectProductCategory dialog on the dispatcher; a confirmed choice
 * becomes the new SelectedCategoryId. Changing the id writes the category into the text box's Tag
 * and Text, and the text box's change handler pushes id and category back out, with equality
 * checks stopping repeated updates.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.Views;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ebay.Controls
{
    /// <summary>
    /// ProductCategory.xaml 的交互逻辑
    /// </summary>
    public partial class ProductCategoryControl : UserControl
    {
        #region CurrentShop
        public static readonly DependencyProperty CurrentShopProperty = DependencyProperty.Register(
            "CurrentShop", typeof(OnlineShop), typeof(ProductCategoryControl),
            new PropertyMetadata(null, OnCurrentShopChanged));

        public OnlineShop CurrentShop
        {
            set { SetValue(CurrentShopProperty, value); }
            get { return (OnlineShop)GetValue(CurrentShopProperty); }
        }

        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProductCategoryControl).OnCurrentShop();
        }

        /// <summary>
        /// Rebuilds the product, category and base-details business objects for the new shop; they
        /// must exist before a non-empty SelectedCategoryId is handled, because the lookup there
        /// reads _categoryBLL.
        /// </summary>
        private void OnCurrentShop()
        {
            var shop = CurrentShop;
            if (shop != null)
            {
                _productBLL = ProductBLL.CreateInstance(shop);
                _categoryBLL = CategoryBLL.EnsureInstances(shop);
                _detailsBLL = EbayBaseDetailsBLL.EnsureInstances(shop);
            }
            else
            {
                // Without a shop there is no category business object, so FindCategory returns
                // null from then on.
                _productBLL = null;
                _categoryBLL = null;
            }
        }
        #endregion

        #region SelectSiteID
        public static readonly DependencyProperty SelectSiteIDProperty = DependencyProperty.Register(
            "SelectSiteID", typeof(int?), typeof(ProductCategoryControl), new UIPropertyMetadata(OnSelectSiteIDChanged));

        public int? SelectSiteID
        {
            set { SetValue(SelectSiteIDProperty, value); }
            get { return (int?)GetValue(SelectSiteIDProperty); }
        }

        /// <summary>
        /// Changing the site refreshes nothing here; the new value is only read at the next lookup
        /// or dialog.
        /// </summary>
        private static void OnSelectSiteIDChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region SelectedCategoryId
        public static readonly DependencyProperty SelectedCategoryIdProperty = DependencyProperty.Register(
            "SelectedCategoryId", typeof(string), typeof(ProductCategoryControl),
                new PropertyMetadata(null, OnSelectedCategoryIdChanged));

        public string SelectedCategoryId
        {
            set { SetValue(SelectedCategoryIdProperty, value); }
            get { return (string)GetValue(SelectedCategoryIdProperty); }
        }

        private static void OnSelectedCategoryIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProductCategoryControl).OnSelectedCategoryIdChanged();
        }

        /// <summary>
        /// Resolves the id to a category and shows it. FindCategory first searches within the
        /// selected site; when that yields nothing, the first category with that id anywhere in
        /// _categoryBLL.Category is used instead. A blank id clears the text, which in turn clears
        /// both selection properties through categoryText_TextChanged.
        /// </summary>
        private void OnSelectedCategoryIdChanged()
        {
            string categoryId = SelectedCategoryId;
            if (!string.IsNullOrWhiteSpace(categoryId))
            {
                var category = FindCategory(categoryId);
                if (category == null)
                {
                    category = _categoryBLL.Category.FirstOrDefault(c => c.CategoryID == categoryId);
                }
                // Tag must be set before Text, because assigning Text raises
                // categoryText_TextChanged, which reads the category back from Tag.
                categoryText.Tag = category;
                categoryText.Text = category.CategoryName;
            }
            else
            {
                categoryText.Text = null;
            }
        }
        #endregion

        #region SelectedCategory
        public static readonly DependencyProperty SelectedCategoryProperty = DependencyProperty.Register(
            "SelectedCategory", typeof(EbayCategoryType), typeof(ProductCategoryControl),
                new PropertyMetadata(null, OnSelectedCategoryChanged));

        public EbayCategoryType SelectedCategory
        {
            get
            {
                return (EbayCategoryType)GetValue(SelectedCategoryProperty);
            }
            set
            {
                SetValue(SelectedCategoryProperty, value);
            }
        }

        /// <summary>
        /// Shows a newly assigned category's name. When the text already equals that name nothing
        /// is done, which ends the loop when categoryText_TextChanged pushes the same category back
        /// into this property.
        /// </summary>
        private static void OnSelectedCategoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProductCategoryControl control = (ProductCategoryControl)d;
            EbayCategoryType category = (EbayCategoryType)e.NewValue;
            if (category != null)
            {
                if (control.categoryText.Text != category.CategoryName)
                {
                    control.AddOrReplaceUsedCategory(category);
                    control.categoryText.Text = category.CategoryName;
                }
            }
            else
            {
                control.categoryText.Text = null;
            }
        }
        #endregion

        private void AddOrReplaceUsedCategory(EbayCategoryType category)
        {
        }

        /// <summary>
        /// Returns the category for the id within the selected site, or null when there is no
        /// category business object, its Category list is null, or SelectSiteID has no value.
        /// </summary>
        private EbayCategoryType FindCategory(string categoryId)
        {
            if (_categoryBLL != null && _categoryBLL.Category != null)
            {
                if (SelectSiteID.HasValue)
                {
                    return _categoryBLL.GetOneCategory(SelectSiteID.Value, categoryId);
                }
            }
            return null;
        }

        public ProductCategoryControl()
        {
            this.InitializeComponent();
        }

        CategoryBLL _categoryBLL;
        ProductBLL _productBLL;

        EbayBaseDetailsBLL _detailsBLL;

        #region 事件
        /// <summary>
        /// IsWaitingChanged.
        /// </summary>
        public delegate void IsWaitingChanged(bool bl);

        /// <summary>
        /// Backing delegate for MyWaitingChanged; because it is a public field, handlers can also
        /// be attached to it directly.
        /// </summary>
        public ProductCategoryControl.IsWaitingChanged _myWaitingChanged = null;

        /// <summary>
        /// IsWaitingChanged define
        /// </summary>
        public event ProductCategoryControl.IsWaitingChanged MyWaitingChanged
        {
            add { _myWaitingChanged += value; }
            remove { _myWaitingChanged -= value; }
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// Runs on whatever thread OpenSelectProductCategory is running on.
        /// </summary>
        void WaitingChanged(bool bl)
        {
            if (_myWaitingChanged != null)
            {
                _myWaitingChanged(bl);
            }
        }

        /// <summary>
        /// The dialog is opened for SelectSiteID, so without a site the user is only asked to
        /// choose one first.
        /// </summary>
        private void SelectMoreCategory_Click(object sender, RoutedEventArgs e)
        {
            if (SelectSiteID != null)
            {
                ThreadProxy.Execute<int>(OpenSelectProductCategory, SelectSiteID.Value, null, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage("请先选择站点");
            }
        }

        /// <summary>
        /// OpenSelectProductCategory
        /// </summary>
        private void OpenSelectProductCategory(Int32 selectSiteID)
        {
            // Raises waiting(true), waits one second, then shows the dialog on the application
            // dispatcher. Dispatcher.Invoke blocks until NewSelectProductCategory returns, so
            // waiting(false) in finally fires only after the modal dialog closes, and also when
            // showing it throws.
            try
            {
                WaitingChanged(true);
                System.Threading.Thread.Sleep(1000);
                Application.Current.Dispatcher.Invoke(new Action<int>(NewSelectProductCategory), selectSiteID);
            }
            finally
            {
                WaitingChanged(false);
            }
        }

        private void NewSelectProductCategory(Int32 selectSiteID)
        {
            // The dialog gets the current shop and the chosen site, and is owned by this control's
            // window.
            Views.SelectProductCategory spc = new Views.SelectProductCategory(new EbayItemBusinessProduct(this.CurrentShop) { SiteID = selectSiteID }, false);
            spc.Owner = Window.GetWindow(this);
            if (spc.ShowDialog() == true)
            {
                // SetCurrentValue leaves any binding on SelectedCategoryId in place while changing
                // its value.
                SetCurrentValue(SelectedCategoryIdProperty, spc.OutputSelectedItem.CategoryID);
            }
        }

        private void categoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void categoryText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Blank text clears both the id and the category object.
            if (string.IsNullOrWhiteSpace(categoryText.Text))
            {
                SetCurrentValue(SelectedCategoryIdProperty, null);
                SetCurrentValue(SelectedCategoryProperty, null);
            }
            else
            {
                // The category comes from Tag, written by OnSelectedCategoryIdChanged; each
                // property is set only when it differs, so the change callbacks do not fire again
                // for the same value. Example: after the dialog sets id X, the id already matches
                // here, so only SelectedCategory is updated.
                EbayCategoryType category = (EbayCategoryType)categoryText.Tag;
                if (SelectedCategoryId != category.CategoryID)
                {
                    SetCurrentValue(SelectedCategoryIdProperty, category.CategoryID);
                }
                if (SelectedCategory != category)
                {
                    SetCurrentValue(SelectedCategoryProperty, category);
                }
            }
        }
        #endregion
    }
}
