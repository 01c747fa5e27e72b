/*
 * Lets the user edit a list of custom product properties held in one dependency property. Adding
 * or deleting never changes the current collection: each click copies it into a list, alters the
 * copy and stores a new read-only collection, so anything bound to the property receives a new
 * value.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Controls.ComboBox;
using JSON.GTA.Language;
using JSON.GTA.Utilities;
using JSON.GTA.Plugins;
using JSON.GTA.Verification;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductCustomProperties.xaml 的交互逻辑
    /// </summary>
    public partial class ProductCustomProperties : UserControl
    {
        public ProductCustomProperties()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The property is registered without metadata, so it has no default value and starts as
        /// null.
        /// </summary>
        public static readonly DependencyProperty CustomPropertiesProperty =
                DependencyProperty.Register("CustomProperties", typeof(ReadOnlyCollection<AliProductCustomProperty>), typeof(ProductCustomProperties));

        public ReadOnlyCollection<AliProductCustomProperty> CustomProperties
        {
            get { return (ReadOnlyCollection<AliProductCustomProperty>)GetValue(CustomPropertiesProperty); }
            set { SetValue(CustomPropertiesProperty, value); }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // Each delete button's Tag holds the row item it removes, and Remove drops only the
            // first matching entry in the copy.
            var item = (AliProductCustomProperty)((Button)sender).Tag;
            List<AliProductCustomProperty> items = new List<AliProductCustomProperty>(CustomProperties);
            items.Remove(item);       
            // SetCurrentValue replaces the value but keeps any binding set on the property,
            // whereas a plain assignment would replace that binding with a local value.
            SetCurrentValue(CustomPropertiesProperty, new ReadOnlyCollection<AliProductCustomProperty>(items));    
        }

        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            var items = new List<AliProductCustomProperty>();
            // A null collection is treated as empty, so the first click on an unset property
            // yields a collection with one new item.
            if (CustomProperties != null)
            {
                items.AddRange(CustomProperties);
            }
            items.Add(new AliProductCustomProperty());
            SetCurrentValue(CustomPropertiesProperty, new ReadOnlyCollection<AliProductCustomProperty>(items));    
        }

    }
}
