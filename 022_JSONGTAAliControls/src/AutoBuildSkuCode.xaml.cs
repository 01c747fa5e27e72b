/*
 * Generates a SKU code for each product SKU from a pattern built out of its attribute names. The
 * view model takes the attribute columns from the first SKU, collects the distinct values seen for
 * each attribute across all SKUs, and proposes a pattern such as "Code-[Color]-[Size]". Both the
 * pattern and each value's replacement text are bindable, so the user can edit them before
 * confirming. On OK, Perform replaces each "[name]" token with the value of that SKU and stores
 * the result in its SkuCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// AutoBuildSkuCode.xaml 的交互逻辑
    /// </summary>
    public partial class AutoBuildSkuCode : BaseWindow
    {
        private readonly ViewModel _viewModel;

        public AutoBuildSkuCode(IEnumerable<AliProductSkuPrice> productSkus)
        {
            if (productSkus == null)
                throw new ArgumentNullException("productSkus");

            // The view model is assigned before InitializeComponent, so it is already the
            // DataContext when the XAML bindings are created.
            this.DataContext = _viewModel = new ViewModel(productSkus);

            InitializeComponent();
        }

        /// <summary>
        /// Perform writes the codes before DialogResult is set; setting DialogResult on a window
        /// opened with ShowDialog also closes it.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Perform();
            this.DialogResult = true;
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private class ViewModel : INotifyPropertyChanged
        {            
            private readonly IEnumerable<AliProductSkuPrice> _productSkus;

            /// <summary>
            /// The first SKU's property list fixes the attribute columns and their order, and the
            /// loop over all SKUs collects each distinct AttrValueId under its attribute, once per
            /// value. For example, SKUs Red/S, Red/M and Blue/S give Color {Red, Blue} and Size {S,
            /// M}.
            /// </summary>
            public ViewModel(IEnumerable<AliProductSkuPrice> productSkus)
            {
                if (productSkus == null)
                    throw new ArgumentNullException("productSkus");

                _productSkus = productSkus;

                foreach (var productSku in _productSkus)
                {
                    if (Attributes == null)
                    {
                        Attributes = new AttributeItem[productSku.SkuPropertyList.Count];

                        for (int i = 0; i < productSku.SkuPropertyList.Count; i++)
                        {
                            var sp = productSku.SkuPropertyList[i];
                            Attributes[i] = new AttributeItem(sp.Attr);
                        }
                    }

                    foreach (var property in productSku.SkuPropertyList)
                    {
                        var attrItem = Attributes.FirstOrDefault(a => a.Attribute.Id == property.AttrId);

                        if (!attrItem.AttributeValues.Contains(av => av.AttrValueId == property.AttrValueId))
                            attrItem.AttributeValues.Add(new AttributeValueItem(property));
                    }
                }

                // Each attribute adds "-[name]" using its Chinese name, so attributes Color and
                // Size yield "Code-[Color]-[Size]"; these bracketed tokens are what Perform later
                // replaces.
                var buildFormat = new StringBuilder();
                buildFormat.Append("Code");
                foreach (var attr in Attributes)
                {
                    buildFormat.Append("-");
                    buildFormat.Append("[");
                    buildFormat.Append(attr.Attribute.Names.NameCn);
                    buildFormat.Append("]");
                }
                BuildFormat = buildFormat.ToString();
            }

            public AttributeItem[] Attributes { get; private set; }

            private string _buildFormat;
            public string BuildFormat 
            {
                get { return _buildFormat; }
                set
                {
                    if (_buildFormat != value)
                    {
                        _buildFormat = value;
                        OnPropertyChanged("BuildFormat");
                    }
                }
            }

            #region Implement INotifyPropertyChanged

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            /// <summary>
            /// For each SKU, starts from the current BuildFormat, which may have been edited, and
            /// replaces each attribute's "[name]" token with that SKU's value. For example,
            /// "Code-[Color]-[Size]" for a Red, XL SKU becomes "Code-Red-XL". A token the user
            /// removed from the pattern is simply not replaced.
            /// </summary>
            internal void Perform()
            {
                foreach (var productSku in _productSkus)
                {
                    var skuCode = BuildFormat;

                    foreach (var property in productSku.SkuPropertyList)
                    {
                        // First throws if a SKU has an attribute or value that the constructor did
                        // not collect; the constructor collects values from every SKU, but only
                        // attributes from the first.
                        var attrItem = Attributes.First(a => a.Attribute.Id == property.AttrId);
                        var attrValueItem = attrItem.AttributeValues.First(av => av.AttrValueId == property.AttrValueId);

                        skuCode = skuCode.Replace(
                            string.Format("[{0}]", attrItem.Attribute.Names.NameCn),
                            attrValueItem.Value
                            );
                    }

                    productSku.SkuCode = skuCode;
                }
            }
        }

        /// <summary>
        /// One attribute column of the dialog, holding the attribute and the distinct values found
        /// for it across the SKUs.
        /// </summary>
        private class AttributeItem
        {
            public AttributeItem(AliProductAttribute2 attribute)
            {
                if (attribute == null)
                    throw new ArgumentNullException("attribute");

                Attribute = attribute;
                AttributeValues = new List<AttributeValueItem>();
            }

            public AliProductAttribute2 Attribute { get; private set; }
            public List<AttributeValueItem> AttributeValues { get; private set; }
        }

        private class AttributeValueItem : INotifyPropertyChanged
        {
            #region Implement INotifyPropertyChanged

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            /// <summary>
            /// Replacement text is chosen in order: the custom value with spaces removed, then the
            /// English name of the attribute value with spaces removed, and otherwise the numeric
            /// AttrValueId. For example, "Light Blue" becomes "LightBlue".
            /// </summary>
            public AttributeValueItem(AliProductSkuProperty property)
            {
                if (property == null)
                    throw new ArgumentNullException("property");

                AttrValueId = property.AttrValueId;
                AttrValue = property.DisplayAttrValue;
                if (string.IsNullOrWhiteSpace(property.CustomAttrValue))
                {
                    if (property.AttrValue != null)
                        Value = property.AttrValue.Names.NameEn.Replace(" ", "");
                    else
                        Value = AttrValueId.ToString();
                }
                else
                {
                    Value = property.CustomAttrValue.Replace(" ", "");
                }
            }

            public long AttrValueId { get; private set; }

            /// <summary>
            /// Display text shown for the value, kept separate from Value, which is the text
            /// inserted into the SKU code.
            /// </summary>
            public string AttrValue { get; private set; }

            private string _value;
            /// <summary>
            /// Raises PropertyChanged when the user edits the replacement text; Perform reads the
            /// edited text.
            /// </summary>
            public string Value
            {
                get { return _value; }
                set 
                {
                    if (_value != value)
                    {
                        _value = value;
                        OnPropertyChanged("Value");
                    }
                }
            }
        }
    }
}
