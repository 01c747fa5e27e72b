/*
 * Exposes five dependency properties on a WPF user control so a host can supply the property,
 * attribute and value option lists, the category and the current shop by setting or binding them.
 * None is registered with a default value or a change callback. Each therefore reads null until
 * the host provides it, and no code here reacts when one changes. The option lists are typed as
 * read-only collections, so the control cannot add or remove entries through them.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using static JSON.GTA.Ali.CaptureData.CaptureDataViewModels;

namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// 属性匹配控件（如：阿里未知属性匹配日本属性）
    /// </summary>
    public partial class MatchProperty : UserControl
    {
        /// <summary>
        /// 属性选项。
        /// </summary>
        public static readonly DependencyProperty PropertyOptionsProperty = DependencyProperty.Register("PropertyOptions",
            typeof(ReadOnlyCollection<PropertyOption>), typeof(MatchProperty));

        /// <summary>
        /// 属性选项属性
        /// </summary>
        public ReadOnlyCollection<PropertyOption> PropertyOptions
        {
            // The cast yields null when nothing has been set, because no default is registered, so
            // readers must allow for an empty state before the host supplies a list.
            get { return (ReadOnlyCollection<PropertyOption>)GetValue(PropertyOptionsProperty); }
            // Bindings and styles write through SetValue directly, not through this setter, so
            // logic added here would not run for bound values.
            set { SetValue(PropertyOptionsProperty, value); }
        }

        /// <summary>
        /// 属性选项属性
        /// </summary>
        public static readonly DependencyProperty AttributeOptionsProperty = DependencyProperty.Register("AttributeOptions",
            typeof(ReadOnlyCollection<AttributeOption>), typeof(MatchProperty));

        /// <summary>
        /// 属性选项属性
        /// </summary>
        public ReadOnlyCollection<AttributeOption> AttributeOptions
        {
            get { return (ReadOnlyCollection<AttributeOption>)GetValue(AttributeOptionsProperty); }
            set { SetValue(AttributeOptionsProperty, value); }
        }


        /// <summary>
        /// 属性值选项。
        /// </summary>
        public static readonly DependencyProperty ValueOptionsProperty = DependencyProperty.Register("ValueOptions",
            typeof(ReadOnlyCollection<PropertyValueOption>), typeof(MatchProperty));

        /// <summary>
        /// 属性值选项属性
        /// </summary>
        public ReadOnlyCollection<PropertyValueOption> ValueOptions
        {
            get { return (ReadOnlyCollection<PropertyValueOption>)GetValue(ValueOptionsProperty); }
            set { SetValue(ValueOptionsProperty, value); }
        }

        /// <summary>
        /// 类目属性。
        /// </summary>
        public static readonly DependencyProperty CategoryProperty = DependencyProperty.Register("Category", typeof(AliProductCategory),
            typeof(MatchProperty));

        /// <summary>
        /// 类目属性
        /// </summary>
        public AliProductCategory Category
        {
            // Reads null until set; SetValue rejects values that are not an AliProductCategory, so
            // the cast cannot fail on a stored value.
            get { return (AliProductCategory)GetValue(CategoryProperty); }
            set { SetValue(CategoryProperty, value); }
        }

        /// <summary>
        /// 当前店铺属性。
        /// </summary>
        public static readonly DependencyProperty CurrentShopProperty = DependencyProperty.Register("CurrentShop", typeof(OnlineShop),
           typeof(MatchProperty));

        /// <summary>
        /// 当前店铺属性
        /// </summary>
        public OnlineShop CurrentShop
        {
            get { return (OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        public MatchProperty()
        {
            // Must run before any use of elements named in the markup, since it loads the markup
            // and creates them; earlier access would find them null.
            InitializeComponent();
        }
    }
}
