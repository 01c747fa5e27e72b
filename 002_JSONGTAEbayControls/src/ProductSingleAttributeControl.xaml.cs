/*
 * A WPF user control for editing the values of one eBay item attribute. The attribute is an
 * EbayNameRecommendationType supplied through ItemsSource and carried in the Tag of the control's
 * buttons and combo boxes. The add button finds the text box named txtNewAttrValue under its
 * parent and passes its text to ProductViewModel.AddAttrValue. Leaving a combo box with typed text
 * that matches no listed value appends that text as a new custom, selected value.
 * FindFirstVisualChild does the depth-first visual-tree search that the add button relies on.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JSON.GTA.Ebay.Controls
{
    /// <summary>
    /// Interaction logic for ProductSingleAttributeControl.xaml
    /// </summary>
    public partial class ProductSingleAttributeControl : System.Windows.Controls.UserControl
    {
        public ProductSingleAttributeControl()
        {
            InitializeComponent();
        }

        #region ItemsSource
        public EbayNameRecommendationType ItemsSource
        {
            get { return (EbayNameRecommendationType)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(EbayNameRecommendationType), typeof(ProductSingleAttributeControl), new PropertyMetadata(OnItemsSourceChange));
        private static void OnItemsSourceChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        private void Add_AttributeValue(object sender, RoutedEventArgs e)
        {
            // e.Source is cast to Button, so this handler must be raised by a button whose Tag
            // holds the attribute.
            var btn = (System.Windows.Controls.Button)e.Source;

            // The search starts at the object returned by GetParent for the button, so the text
            // box has to sit under that same element.
            TextBox txt = FindFirstVisualChild<System.Windows.Controls.TextBox>(btn.GetParent(), "txtNewAttrValue");
            if (txt != null && !string.IsNullOrWhiteSpace(txt.Text))
            {
                var spec = btn.Tag as EbayNameRecommendationType;
                if (spec == null)
                    return;

                // The typed text is added to the attribute with true as the last argument, and the
                // box is then emptied for the next entry.
                ProductViewModel.AddAttrValue(spec,txt.Text,true);
                txt.Text = null;
            }
        }
        private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var cmb = ((System.Windows.Controls.ComboBox)sender);
            string txt = cmb.Text;
            if (string.IsNullOrWhiteSpace(txt))
                return;
            // Matching on Value is exact and case-sensitive. An existing match leaves the list
            // unchanged.
            var attrValue = cmb.Items.Cast<EbayValueRecommendationType>().Where(val => val.Value == txt).FirstOrDefault();
            if (attrValue == null)
            {
                // The new value is built for the attribute held in the combo box's Tag and is
                // marked both selected and custom.
                attrValue = new EbayValueRecommendationType((EbayNameRecommendationType)cmb.Tag) { Value = txt, IsSelect = true, IsCustom = true };
                // The current items are copied into a list, the new value is appended, and the
                // attribute's array is replaced as a whole rather than edited in place.
                var sc = cmb.Items.Cast<EbayValueRecommendationType>().ToList();
                sc.Add(attrValue);
                ((EbayNameRecommendationType)cmb.Tag).ValueRecommendation = sc.ToArray();
            }
        }


        private void SelectAttr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Each child is checked for type T and a Name equal to childName before its own children
        /// are searched. The first match in depth-first order is returned, or default(T) if there
        /// is none.
        /// </summary>
        private T FindFirstVisualChild<T>(DependencyObject obj, string childName)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                {
                    if (child.GetValue(FrameworkElement.NameProperty).ToString() == childName)
                    {
                        return (T)(object)child;
                    }
                }
                T outChild = FindFirstVisualChild<T>(child, childName);
                if (outChild != null)
                    return outChild;
            }
            return default(T);
        }
    }
}
