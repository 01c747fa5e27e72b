/*
 * Hosts a category's attribute controls through three dependency properties: shop, category and
 * attributes. A full reload fetches the category's attributes in the background and sets
 * CategoryId and Attributes together on success. Child attributes load per selected value, using
 * the path of attribute and value ids from the root down to it. Both loads skip when there is no
 * shop or when the category is 0 or less, and they report errors in a message box.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using AppContext = JSON.GTA.AppContext;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 类目属性的宿主：列出一个类目的属性（每种属性一种控件），按选中的属性值加载子属性；
    /// 属性控件经 ItemsPresenter 的 Tag 或 IProductAttributeControl 找到它
    /// </summary>
    public partial class ProductAttributeControl : UserControl, IProductAttributeControl
    {
        /// <summary>
        /// The default is null, so the getter falls back to the application's current shop.
        /// </summary>
        public static readonly DependencyProperty CurrentShopProperty =
            DependencyProperty.Register("CurrentShop", typeof(OnlineShop), typeof(ProductAttributeControl), new PropertyMetadata(null));
        /// <summary>
        /// The default 0 means no category, and every load below skips it.
        /// </summary>
        public static readonly DependencyProperty CategoryIdProperty =
            DependencyProperty.Register("CategoryId", typeof(long), typeof(ProductAttributeControl), new PropertyMetadata(0L));
        public static readonly DependencyProperty AttributesProperty =
            DependencyProperty.Register("Attributes", typeof(IEnumerable<AliProductAttribute2>), typeof(ProductAttributeControl), new PropertyMetadata(null));

        public ProductAttributeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 店铺（未设时为当前店铺）
        /// </summary>
        public OnlineShop CurrentShop
        {
            get { return (OnlineShop)GetValue(CurrentShopProperty) ?? AppContext.CurrentShop; }
            set { SetValue(CurrentShopProperty, value); }
        }

        public long CategoryId
        {
            get { return (long)GetValue(CategoryIdProperty); }
            set { SetValue(CategoryIdProperty, value); }
        }

        public IEnumerable<AliProductAttribute2> Attributes
        {
            get { return (IEnumerable<AliProductAttribute2>)GetValue(AttributesProperty); }
            set { SetValue(AttributesProperty, value); }
        }

        /// <summary>
        /// 从平台重新取类目的属性（刷新本地缓存），取到后显示
        /// </summary>
        public void RefreshAttributeExecuted1(long categoryId)
        {
            // The shop is read on the UI thread before the background call, because dependency
            // properties cannot be read from other threads.
            var shop = this.CurrentShop;
            if (shop == null || categoryId <= 0)
                return;
            ThreadProxy.Execute<long, AliProductAttribute2[]>(id => ProductCategory2BLL.CreateInstance(shop).GetProductAttributes(id, true), categoryId, obj =>
            {
                if (obj.HasError)
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                else
                {
                    // CategoryId changes only on success, so a failed refresh keeps the old
                    // category and attributes.
                    this.CategoryId = categoryId;
                    this.Attributes = (AliProductAttribute2[])obj.Result;
                }
            });
        }

        /// <summary>
        /// 车型层叠行按类目定层数（摩托车类目 5 层，其余 6 层）
        /// </summary>
        private void CarCascade_Loaded(object sender, RoutedEventArgs e)
        {
            // The car cascade row only gets its layer count once a category is set.
            if (this.CategoryId > 0)
                ((ProductAttribute2ForCarCascade)sender).GetIndex(this.CategoryId);
        }

        /// <summary>
        /// 加载选中属性值的子属性
        /// </summary>
        public void LoadChildAttributes(AliProductAttributeValue2 value)
        {
            var categoryId = this.CategoryId;
            var shop = this.CurrentShop;
            // Values already loaded, or with no shop or category, are skipped.
            if (value == null || value.IsLoaded || shop == null || categoryId <= 0)
                return;
            // 从根到该值的 (属性, 属性值) 路径
            var pathIdList = new List<KeyValuePair<long, long>>();
            // The code walks up through parent attributes and inserts at the front, so the path is
            // root-first. V2 under A2, whose parent value is V1 under A1, gives [(A1,V1),(A2,V2)].
            for (var current = value; current != null && current.ParentAttribute != null; current = current.ParentAttribute.ParentAttributeValue)
                pathIdList.Insert(0, new KeyValuePair<long, long>(current.ParentAttribute.Id, current.Id));
            ThreadProxy.Execute<long, List<KeyValuePair<long, long>>, AliProductAttribute2[]>((id, path) => ProductCategory2BLL.CreateInstance(shop).GetProductAttributes(id, path), categoryId, pathIdList, obj =>
            {
                if (obj.HasError)
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                else
                    value.ChildAttributes = new ReadOnlyCollection<AliProductAttribute2>((AliProductAttribute2[])obj.Result);
            });
        }
    }
}
