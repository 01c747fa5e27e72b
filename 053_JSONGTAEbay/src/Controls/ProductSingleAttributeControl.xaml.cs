/*
 * Displays one attribute's name recommendation and lets the user add values to it. The add button
 * finds the nearby new-value text box by walking the visual tree with FindFirstVisualChild and
 * passes non-blank text to ProductViewModel.AddAttrValue. When a combo box loses focus, text typed
 * into it that matches no existing value is appended to the attribute's recommendations as a
 * selected custom value.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ebay.Controls
{
    /// <summary>
    /// ProductSingleAttributeControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProductSingleAttributeControl : UserControl
    {

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(EbayNameRecommendationType), typeof(ProductSingleAttributeControl),
            new PropertyMetadata(OnItemsSourceChange));

        public EbayNameRecommendationType ItemsSource
        {
            get { return (EbayNameRecommendationType)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourceChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public ProductSingleAttributeControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The button's Tag must hold the EbayNameRecommendationType being edited, and a text box
        /// named txtNewAttrValue must lie below the element returned by button.GetParent();
        /// otherwise nothing is added. The box is cleared after a successful add.
        /// </summary>
        private void Add_AttributeValue(object sender, RoutedEventArgs e)
        {
            var button = (Button)e.Source;

            var newAttrValue = FindFirstVisualChild<TextBox>(button.GetParent(), "txtNewAttrValue");
            if ((newAttrValue != null) && !string.IsNullOrWhiteSpace(newAttrValue.Text))
            {

                var nameRecommedation = button.Tag as EbayNameRecommendationType;
                if (nameRecommedation == null)
                {
                    return;
                }
                ProductViewModel.AddAttrValue(nameRecommedation, newAttrValue.Text, true);
                newAttrValue.Text = null;
            }
        }
        private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            string txt = ((ComboBox)sender).Text;

            if (string.IsNullOrWhiteSpace(txt))
            {
                return;
            }

            // Matching is exact and case-sensitive: typing "red" when "Red" exists adds a new
            // custom entry.
            var val = ((ComboBox)sender).Items.Cast<EbayValueRecommendationType>().Where(v => v.Value == txt).FirstOrDefault();
            if (val == null)
            {
                val = new EbayValueRecommendationType(null) { Value = txt, IsSelect = true, IsCustom = true };

                // The existing items plus the new value become a fresh array, assigned to the
                // ValueRecommendation of the attribute held in the combo box's Tag.
                List<EbayValueRecommendationType> list = ((ComboBox)sender).Items.Cast<EbayValueRecommendationType>().ToList();
                list.Add(val);
                ((EbayNameRecommendationType)((ComboBox)sender).Tag).ValueRecommendation = list.ToArray();
            }
        }

        private void SelectAttr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// 根据元素的名称向下查找第一个控件.
        /// </summary>
        private T FindFirstVisualChild<T>(DependencyObject obj, string childName)
        {
            // Depth-first search: each child is tested by type and Name before its own children
            // are searched, so the first match in visual tree order wins; default(T) is returned
            // when nothing matches.
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                if (child != null
                    && child is T
                    && child.GetValue(FrameworkElement.NameProperty).ToString() == childName)
                {
                    return (T)(object)child;
                }

                T childOfChild = FindFirstVisualChild<T>(child, childName);
                if (childOfChild != null)
                    return childOfChild;
            }
            return default(T);
        }
    }
}
