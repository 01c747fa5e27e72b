/*
 * Keeps a check-box list box and an AliProductAttribute2ForCheckBox's SelectedItems in step in
 * both directions, and marks the list red with a tooltip when the attribute reports an error for
 * SelectedItems. Setting ProductAttribute fills the list with the attribute's Values and
 * subscribes to its PropertyChanged and to the list's SelectionChanged. User clicks are copied
 * into the attribute by ReadSelectedItems; model changes come back through BindSelectedItems.
 * ValueMappings can also set the selection from mapped value ids. listBox.Tag is the shared guard:
 * each sync step clears it to the attribute's value before starting and restores it afterwards, so
 * the two directions do not feed each other.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductAttributeForCheckBox.xaml 的交互逻辑
    /// </summary>
    public partial class ProductAttributeForCheckBox : UserControl
    {
        #region Property Register

        /// <summary>
        /// Any new ValueMappings value goes to OnChangedValueMapping, which applies the mappings as
        /// the current selection.
        /// </summary>
        public static readonly DependencyProperty ValueMappingsProperty = DependencyProperty.Register("ValueMappings", typeof(ReadOnlyCollection<CaptureAttrValueMapping>),typeof(ProductAttributeForCheckBox), new PropertyMetadata(OnChangedValueMapping));

        /// <summary>
        /// A new ProductAttribute goes to OnProductAttributeChanged, which moves the event
        /// subscriptions from the old attribute to the new one.
        /// </summary>
        public static readonly DependencyProperty ProductAttributeProperty = DependencyProperty.Register("ProductAttribute", typeof(AliProductAttribute2ForCheckBox), typeof(ProductAttributeForCheckBox), new PropertyMetadata(default(AliProductAttribute2ForCheckBox), OnProductAttributeChanged));

        #endregion Property Register

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductAttributeForCheckBox"/> class.
        /// </summary>
        public ProductAttributeForCheckBox()
        {
            this.InitializeComponent();
        }

        #endregion Constructor

        #region Public Properties

        public ReadOnlyCollection<CaptureAttrValueMapping> ValueMappings
        {
            get { return (ReadOnlyCollection<CaptureAttrValueMapping>)GetValue(ValueMappingsProperty); }
            set { SetValue(ValueMappingsProperty, value); }
        }

        private static void OnChangedValueMapping(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProductAttributeForCheckBox cbox = (ProductAttributeForCheckBox)d;
            // The cast uses "as", so a value of another type reaches BindSelectedItems as null.
            cbox.BindSelectedItems(e.NewValue as ReadOnlyCollection<CaptureAttrValueMapping>);
        }

        private void BindSelectedItems(ReadOnlyCollection<CaptureAttrValueMapping> mappings)
        {
            // The selection is rebuilt only when the IsEmptyAndGreaterThanZero extension returns
            // true for the mappings.
            if (mappings.IsEmptyAndGreaterThanZero())
            {
                var productAttr = this.ProductAttribute;
                // Tag equals the attribute only when no other sync step is running. Clearing it
                // makes SelectionChanged, raised by Clear and Add below, stop in
                // ReadSelectedItems.
                if (productAttr != null && this.listBox.Tag == productAttr)
                {
                    this.listBox.Tag = null;
                    this.listBox.SelectedItems.Clear();
                    foreach (var item in mappings)
                    {
                        // Each mapping's TargeAttrValueId is matched against the Id of the
                        // attribute's Values, and the first match is selected.
                        var value = productAttr.Values.FirstOrDefault(s => s.Id == item.TargeAttrValueId);

                        this.listBox.SelectedItems.Add(value);
                    }
                    // Writes the rebuilt selection back to the attribute as an array. Its
                    // PropertyChanged reaches BindSelectedItems, which returns early while Tag is
                    // still null.
                    productAttr.SelectedItems = this.listBox.SelectedItems.Cast<AliProductAttributeValue2>().ToArray();

                    this.listBox.Tag = productAttr;
                    this.UpdateErrorMessage(productAttr);
                }
            }
        }

        /// <summary>
        /// 属性
        /// </summary>
        public AliProductAttribute2ForCheckBox ProductAttribute
        {
            get { return (AliProductAttribute2ForCheckBox)GetValue(ProductAttributeProperty); }
            set { SetValue(ProductAttributeProperty, value); }
        }

        private static void OnProductAttributeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProductAttributeForCheckBox cbox = (ProductAttributeForCheckBox)d;
            cbox.OnProductAttributeChanged((AliProductAttribute2ForCheckBox)e.NewValue, (AliProductAttribute2ForCheckBox)e.OldValue);
        }

        private void OnProductAttributeChanged(AliProductAttribute2ForCheckBox newValue, AliProductAttribute2ForCheckBox oldValue)
        {
            // Unsubscribes from the old attribute and the list so a replaced attribute no longer
            // drives this control.
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= this.ProdutAttribute_PropertyChanged;
                this.listBox.SelectionChanged -= this.listBox_SelectionChanged;
            }
            if (newValue != null)
            {
                // Tag must equal the new attribute before BindSelectedItems runs, or its guard
                // would skip the first sync.
                this.listBox.Tag = newValue;
                this.listBox.ItemsSource = newValue.Values;
                newValue.PropertyChanged += this.ProdutAttribute_PropertyChanged;
                this.listBox.SelectionChanged += this.listBox_SelectionChanged;
                this.BindSelectedItems();
            }
            else
            {
                this.listBox.Tag = null;
                this.listBox.ItemsSource = null;
                // newValue is null here, so this only resets the border and tooltip.
                this.UpdateErrorMessage(newValue);
            }
        }

        private void ProdutAttribute_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The event can come from another thread. Dispatcher.Invoke re-runs this handler on
            // the control's thread and waits for it to finish.
            if (this.CheckAccess())
            {
                // Only a SelectedItems change on the attribute now bound triggers a rebuild, so
                // events still queued from an older attribute are ignored.
                if (sender == this.ProductAttribute && e.PropertyName == "SelectedItems")
                {
                    this.BindSelectedItems();
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action<object, PropertyChangedEventArgs>(this.ProdutAttribute_PropertyChanged), sender, e);
            }
        }

        private void BindSelectedItems()
        {
            var productAttr = this.ProductAttribute as AliProductAttribute2ForCheckBox;
            // While Tag is cleared, the SelectionChanged events from Clear and Add stop in
            // ReadSelectedItems, so the half-built list is not copied back into the attribute.
            if (this.listBox.Tag == productAttr)
            {
                this.listBox.Tag = null;
                this.listBox.SelectedItems.Clear();
                if (productAttr.SelectedItems != null)
                {
                    foreach (AliProductAttributeValue2 item in productAttr.SelectedItems)
                    {
                        this.listBox.SelectedItems.Add(item);
                    }
                }
                // The error text is read after the selection is rebuilt, so it reflects the new
                // SelectedItems.
                this.UpdateErrorMessage(productAttr);
                this.listBox.Tag = productAttr;
            }
        }

        private void UpdateErrorMessage(AliProductAttribute2ForCheckBox productAttribute)
        {
            // The attribute's string indexer, keyed by property name, gives the error text.
            // Non-blank text shows a red border and a tooltip; a null attribute or blank text
            // clears both.
            if (productAttribute != null)
            {
                var error = productAttribute["SelectedItems"];
                if (!string.IsNullOrWhiteSpace(error))
                {
                    this.listBox.ToolTip = error;
                    this.listBox.BorderBrush = Brushes.Red;
                    return;
                }
            }
            this.listBox.ToolTip = null;
            this.listBox.BorderBrush = Brushes.Transparent;
        }

        /// <summary>
        /// Copies the list's current selection into the attribute. Tag is cleared first so the
        /// PropertyChanged raised by the setter does not rebuild the list from the value being
        /// written.
        /// </summary>
        private void ReadSelectedItems()
        {
            var productAttr = this.ProductAttribute as AliProductAttribute2ForCheckBox;
            if (this.listBox.Tag == productAttr)
            {
                this.listBox.Tag = null;
                productAttr.SelectedItems = this.listBox.SelectedItems.Cast<AliProductAttributeValue2>().ToArray();
                this.UpdateErrorMessage(productAttr);
                this.listBox.Tag = productAttr;
            }
        }
        #endregion Public Properties
        #region Events

        /// <summary>
        /// Handles the SelectionChanged event of the listBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        protected void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ReadSelectedItems();
        }
        #endregion Events
    }
}
