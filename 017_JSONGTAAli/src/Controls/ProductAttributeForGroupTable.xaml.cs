/*
 * Code-behind for a user control that shows one product attribute, held in the Attribute
 * dependency property. When a popup opens for an attribute value whose children are not yet
 * loaded, it finds an IProductAttributeControl from the popup and asks it to load them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductAttributeForGroupTable.xaml 的交互逻辑
    /// </summary>
    public partial class ProductAttributeForGroupTable : UserControl
    {
        /// <summary>
        /// Registered with no metadata, so the default is null and there is no change callback.
        /// </summary>
        public static readonly DependencyProperty AttributeProperty = DependencyProperty.Register("Attribute", typeof(AliProductAttribute2), typeof(ProductAttributeForGroupTable));
        public ProductAttributeForGroupTable()
        {
            InitializeComponent();
        }

        public AliProductAttribute2 Attribute
        {
            get { return (AliProductAttribute2)GetValue(AttributeProperty); }
            set { SetValue(AttributeProperty, value); }
        }

        /// <summary>
        /// The popup's Tag must hold an AliProductAttributeValue2 or be null; any other type makes
        /// the cast throw. IsLoaded is checked so children load once, when the popup first opens.
        /// </summary>
        private void Popup_Opened(object sender, EventArgs e)
        {
            var popup = (System.Windows.Controls.Primitives.Popup)sender;
            var value = (AliProductAttributeValue2)popup.Tag;
            if (value!=null && !value.IsLoaded)
            {
                IProductAttributeControl _host;
                // If no host is found, nothing loads and the popup opens without children.
                if (popup.TryFindElement<IProductAttributeControl>(out _host))
                    _host.LoadChildAttributes(value);
            }
        }
    }
}
