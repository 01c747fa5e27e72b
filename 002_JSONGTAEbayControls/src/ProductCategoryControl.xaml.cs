/*
 * A WPF user control that lets the user pick an eBay category for a shop and site, and keeps the
 * SelectedCategoryId and SelectedCategory dependency properties in step with the categoryText box.
 * Setting CurrentShop builds the business-logic objects that category lookups use, so it has to be
 * set before a non-empty SelectedCategoryId arrives. A new SelectedCategoryId is looked up and
 * written into categoryText's Tag and Text, and the text-changed handler then copies that Tag back
 * into both properties. The selection button opens a category dialog for SelectSiteID and raises
 * MyWaitingChanged around the wait.
 */
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.Views;
using JSON.GTA.Entity;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ebay.Controls
{
    /// <summary>
    /// ProductCategoryControl.xaml 的交互逻辑
    /// </summary>

    public partial class ProductCategoryControl : System.Windows.Controls.UserControl
    {
        #region 构造函数
        public ProductCategoryControl()
        {
            InitializeComponent();
        }
        #endregion

        #region CurrentShop
        /// <summary>
        /// 获取或设置当前 店铺的值。
        /// </summary>
        /// <value>当前 店铺。</value>
        public ONLINE_SHOP CurrentShop
        {
            get { return (ONLINE_SHOP)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }
        // 服务对象
        private CategoryBLL _categoryBLL;
        private ProductBLL _productBLL;
        private EbayBaseDetailsBLL _detailsBLL;

        /// <summary>
        /// Every change, including a change to null, calls OnCurrentShop, which rebuilds or clears
        /// the service objects.
        /// </summary>
        public static readonly DependencyProperty CurrentShopProperty =
            DependencyProperty.Register("CurrentShop", typeof(ONLINE_SHOP), typeof(ProductCategoryControl), new PropertyMetadata(null, OnCurrentShopChanged));
        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProductCategoryControl ctrl = (ProductCategoryControl)d;
            ctrl.OnCurrentShop();
        }
        private void OnCurrentShop()
        {
            ONLINE_SHOP shop = this.CurrentShop;
            if (shop != null)
            {
                // ProductBLL gets a new instance for each shop, while the category and details
                // objects come from EnsureInstances for the same shop.
                _productBLL = JSON.GTA.Ebay.BLL.ProductBLL.CreateInstance((OnlineShop)shop);
                _categoryBLL = CategoryBLL.EnsureInstances((OnlineShop)shop);
                _detailsBLL = EbayBaseDetailsBLL.EnsureInstances((OnlineShop)shop);
            }
            else
            {
                // With no shop, the product and category objects are cleared, so FindCategory
                // returns null from then on.
                _productBLL = null;
                _categoryBLL = null;
            }
        }
        #endregion

        #region SelectSiteID
        /// <summary>
        /// 获取或设置 网站 ID 的值。
        /// </summary>
        /// <value>网站 ID。</value>
        public int? SelectSiteID
        {
            get { return (int?)GetValue(SelectSiteIDProperty); }
            set { SetValue(SelectSiteIDProperty, value); }
        }
        public static readonly DependencyProperty SelectSiteIDProperty =
            DependencyProperty.Register("SelectSiteID", typeof(int?), typeof(ProductCategoryControl), new UIPropertyMetadata(OnSelectSiteIDChanged));
        private static void OnSelectSiteIDChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region SelectedCategoryId
        /// <summary>
        /// 获取或设置 分类 ID 的值。
        /// </summary>
        /// <value>分类 ID。</value>
        public string SelectedCategoryId
        {
            get { return (string)GetValue(SelectedCategoryIdProperty); }
            set { SetValue(SelectedCategoryIdProperty, value); }
        }
        public static readonly DependencyProperty SelectedCategoryIdProperty =
            DependencyProperty.Register("SelectedCategoryId", typeof(string), typeof(ProductCategoryControl), new PropertyMetadata(null, OnSelectedCategoryIdChanged));
        private static void OnSelectedCategoryIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProductCategoryControl ctrl = (ProductCategoryControl)d;
            ctrl.OnSelectedCategoryIdChanged();
        }
        private void OnSelectedCategoryIdChanged()
        {
            string categoryId = this.SelectedCategoryId;
            // A null, empty or whitespace ID only clears the text, and categoryText_TextChanged
            // then resets both selection properties to null.
            if (string.IsNullOrWhiteSpace(categoryId) == false)
            {
                // The site-specific lookup is tried first. When it gives nothing (no category
                // service, no site or no match), the first entry in the shop's whole category list
                // with the same CategoryID is used instead.
                EbayCategoryType category = FindCategory(categoryId);
                if (category == null)
                {
                    category = _categoryBLL.Category.FirstOrDefault(c => c.CategoryID == categoryId);
                }
                // Tag is set before Text because setting Text raises categoryText_TextChanged,
                // which reads the category back from Tag to update SelectedCategoryId and
                // SelectedCategory.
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
        /// <summary>
        /// 获取或设置 选中分类 的值。
        /// </summary>
        /// <value>选中分类。</value>
        public EbayCategoryType SelectedCategory
        {
            get { return (EbayCategoryType)GetValue(SelectedCategoryProperty); }
            set { SetValue(SelectedCategoryProperty, value); }
        }
        public static readonly DependencyProperty SelectedCategoryProperty =
            DependencyProperty.Register("SelectedCategory", typeof(EbayCategoryType), typeof(ProductCategoryControl), new PropertyMetadata(null, OnSelectedCategoryChanged));
        private static void OnSelectedCategoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProductCategoryControl ctrl = (ProductCategoryControl)d;
            EbayCategoryType oldCategory = (EbayCategoryType)e.NewValue;
            // When the category's name already matches the box, nothing is written. This stops the
            // loop with categoryText_TextChanged, which is itself one of the places that sets this
            // property.
            if (oldCategory != null)
            {
                if (ctrl.categoryText.Text != oldCategory.CategoryName)
                {
                    ctrl.AddOrReplaceUsedCategory(oldCategory);
                    ctrl.categoryText.Text = oldCategory.CategoryName;
                }

            }
            else
            {
                // Emptying the box makes the text handler clear SelectedCategoryId as well.
                ctrl.categoryText.Text = null;
            }
        }
        #endregion

        private void AddOrReplaceUsedCategory(EbayCategoryType category)
        {
        }
        /// <summary>
        /// Returns the site-specific category from GetOneCategory, or null when there is no
        /// category service, no loaded category list or no SelectSiteID.
        /// </summary>
        private EbayCategoryType FindCategory(string categoryId)
        {
            if (_categoryBLL != null && _categoryBLL.Category != null)
            {
                if (this.SelectSiteID != null)
                {
                    return _categoryBLL.GetOneCategory(this.SelectSiteID.Value, categoryId);
                }
            }
            return null;
        }

        public delegate void IsWaitingChanged(bool bl);
        /// <summary>
        /// Raised with true before the category dialog is prepared and with false once it is done,
        /// so a host can show a busy state.
        /// </summary>
        public event IsWaitingChanged MyWaitingChanged
        {
            add
            {
                _myWaitingChanged += value;
            }
            remove
            {
                _myWaitingChanged -= value;
            }

        }
        /// <summary>
        /// This backing delegate for MyWaitingChanged is public, so callers can also assign it
        /// directly.
        /// </summary>
        public IsWaitingChanged _myWaitingChanged;
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void WaitingChanged(bool bl)
        {
            if (_myWaitingChanged != null)
            {
                _myWaitingChanged(bl);
            }
        }


        private void SelectMoreCategory_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is scoped to a site, so without SelectSiteID the user is asked to choose
            // a site first.
            if (this.SelectSiteID != null)
            {
                JSON.GTA.Utilities.ThreadProxy.Execute(OpenSelectProductCategory, this.SelectSiteID.Value);
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.PleaseSelectSite);
            }
        }
        private void OpenSelectProductCategory(int selectSiteID)
        {
            try
            {
                // The waiting flag is raised, the thread pauses for one second, and then the
                // dialog is created through the application dispatcher. Dispatcher.Invoke waits
                // until the modal dialog closes, and the finally block clears the flag even if the
                // dialog throws.
                WaitingChanged(true);
                System.Threading.Thread.Sleep(1000);
                Application.Current.Dispatcher.Invoke(new Action<int>(NewSelectProductCategory), selectSiteID);

            }
            finally
            {
                WaitingChanged(false);
            }
        }
        private void NewSelectProductCategory(int selectSiteID)
        {

            // The dialog is seeded with a product that carries only the site ID. Owning it by this
            // control's window keeps it above that window.
            SelectProductCategory sel = new SelectProductCategory(new EbayItemBusinessProduct() { SiteID = selectSiteID }, false);
            sel.Owner = Window.GetWindow(this);
            if (sel.ShowDialog() == true)
            {
                // SetCurrentValue changes the value without removing a binding on the property.
                // Its change callback then fills the text box and, through the box,
                // SelectedCategory.
                this.SetCurrentValue(SelectedCategoryIdProperty, sel.OutputSelectedItem.CategoryID);
            }
        }

        private void categoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Empty text clears both selection properties. Any other text copies the category stored
        /// in Tag into whichever property differs, and comparing first avoids re-running the
        /// property callbacks when the values already match.
        /// </summary>
        private void categoryText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(categoryText.Text))
            {
                this.SetCurrentValue(SelectedCategoryIdProperty, null);
                this.SetCurrentValue(SelectedCategoryProperty, null);
            }
            else
            {
                EbayCategoryType category = (EbayCategoryType)categoryText.Tag;
                if (this.SelectedCategoryId != category.CategoryID)
                {

                    this.SetCurrentValue(SelectedCategoryIdProperty, category.CategoryID);
                }
                if (this.SelectedCategory != category)
                {

                    this.SetCurrentValue(SelectedCategoryProperty, category);
                }
            }
        }

    }
}
