/*
 * Shows a WPF dialog that applies one arithmetic change to the prices of a product's SKU
 * combinations, picked by attribute value. The constructor groups the product's SKU properties by
 * attribute id into AttrItem groups of AttrValueItem checkboxes. Modif_Click parses the entered
 * value and keeps each SKU price whose properties pass CheckIsChanged against the current checks.
 * After confirmation it rewrites those prices through CalcHelper.Calc with 2 as the last argument,
 * then closes with a true DialogResult. The select-all and inverse links change the checks within
 * one attribute group.
 */
namespace JSON.GTA.Ali.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;

    public partial class BatchSkuPrice : BaseWindow
    {
        private readonly AliProduct _product;
        /// <summary>
        /// One group per distinct attribute id, in the order each attribute first appears in
        /// SkuPropertyList; CheckIsChanged reads the checks from these groups.
        /// </summary>
        private readonly List<AttrItem> _attrItems;

        public BatchSkuPrice(AliProduct product)
        {
            if (product == null)
                throw new ArgumentNullException("product");
            this._product = product;
            this.InitializeComponent();
            // The mode list shows every CalcMode value, and index 0 preselects the first declared
            // one.
            this.calcMode.ItemsSource = Enum.GetValues(typeof(CalcMode));
            this.calcMode.SelectedIndex = 0;

            this._attrItems = new List<BatchSkuPrice.AttrItem>();

            foreach (var skuProperty in product.SkuPropertyList)
            {
                // Properties lacking Attr or AttrValue get no checkbox, and their attribute gets
                // no group unless another property supplies one.
                if (skuProperty.Attr != null && skuProperty.AttrValue != null)
                {
                    // Groups by attribute id: properties color=red, color=blue and size=M give a
                    // color group with two children and a size group with one.
                    var attrItem = this._attrItems.FirstOrDefault(i => ((AliProductAttribute2)i.Attr).Id == skuProperty.AttrId);
                    if (attrItem == null)
                    {
                        attrItem = new BatchSkuPrice.AttrItem(skuProperty.Attr);
                        this._attrItems.Add(attrItem);
                    }
                    attrItem.Children.Add(new BatchSkuPrice.AttrValueItem(skuProperty));
                }
            }

            this.attrItems.ItemsSource = this._attrItems;
        }

        private void Modif_Click(object sender, RoutedEventArgs e)
        {
            var calcMode = (CalcMode)this.calcMode.SelectedItem;
            double result;
            if (double.TryParse(this.calcValue.Text, out result))
            {
                List<AliProductSkuPrice> list = new List<AliProductSkuPrice>();
                foreach (var product in this._product.SkuPriceList)
                {
                    // Every price entry is tested, not only the entries tied to checked values.
                    if (this.CheckIsChanged(product.SkuPropertyList))
                        list.Add(product);
                }
                if (list.Count > 0)
                {
                    if (MessageBoxHelper.Confirm(string.Format("确定按勾选属性修改<B>{0}</B>项的价格？", list.Count)))
                    {
                        // Prices change only after the user confirms; declining leaves every price
                        // as it was and keeps the dialog open.
                        foreach (var product in list)
                            product.SkuPrice = CalcHelper.Calc(product.SkuPrice, calcMode, result, 2);
                        // Setting DialogResult closes a window opened with ShowDialog and returns
                        // true to the caller.
                        this.DialogResult = new bool?(true);
                    }
                }
                else
                    MessageBoxHelper.ShowMessage("请先选中属性");
            }
            else
            {
                MessageBoxHelper.ShowMessage("请输入修改的值");
                // Selecting the bad text and focusing the box lets the user retype at once.
                this.calcValue.SelectAll();
                this.calcValue.Focus();
            }
        }

        /// <summary>
        /// Returns true only if each of the SKU's properties passes its group. An attribute with no
        /// checked values accepts any value, and one with checks needs the SKU's value among them.
        /// A property whose attribute has no group fails at once. With only red checked under color
        /// and nothing under size, red/M passes and blue/M fails. An empty property list passes,
        /// and with nothing checked anywhere every SKU whose attributes all have groups passes.
        /// </summary>
        private bool CheckIsChanged(System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuProperty> skuPropertyList)
        {
            foreach (AliProductSkuProperty skuProperty in skuPropertyList)
            {
                var attrItem = this._attrItems.FirstOrDefault(i => ((AliProductAttribute2)i.Attr).Id == skuProperty.AttrId);
                if (attrItem != null)
                {
                    var array = attrItem.Children.Where(c => c.IsSelected).ToArray();
                    if (array.Length == 0 || CollectionExt.Contains(array, v => v.SkuProperty.AttrValueId == skuProperty.AttrValueId))
                        continue;
                }
                return false;
            }
            return true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = new bool?(false);
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // The link's Tag carries its group; any other Tag leaves the checks as they are.
            AttrItem attrItem = ((System.Windows.Documents.Hyperlink)sender).Tag as AttrItem;
            if (attrItem != null)
            {
                foreach (var child in attrItem.Children)
                    child.IsSelected = true;
            }
        }

        private void Inverse_Click(object sender, RoutedEventArgs e)
        {
            AttrItem attrItem = ((System.Windows.Documents.Hyperlink)sender).Tag as AttrItem;
            if (attrItem != null)
            {
                foreach (var child in attrItem.Children)
                    child.IsSelected = !child.IsSelected;
            }
        }

        private class AttrItem
        {
            public AliProductAttribute2ForSku Attr { get; private set; }

            public List<AttrValueItem> Children { get; private set; }

            public AttrItem(AliProductAttribute2ForSku attr)
            {
                if (attr == null)
                    throw new ArgumentNullException("attr");
                this.Attr = attr;
                this.Children = new List<BatchSkuPrice.AttrValueItem>();
            }
        }

        /// <summary>
        /// Change notification lets the bound checkboxes redraw when SelectAll_Click or
        /// Inverse_Click set IsSelected in code.
        /// </summary>
        private class AttrValueItem : INotifyPropertyChanged
        {
            private bool _isSelected;

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                // Copying the handler to a local keeps the null check and the call on the same
                // delegate.
                var handler = this.PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }

            public AliProductSkuProperty SkuProperty { get; private set; }

            public bool IsSelected
            {
                get
                {
                    return this._isSelected;
                }
                set
                {
                    // The event is raised only when the value really changes.
                    if (this._isSelected != value)
                    {
                        this._isSelected = value;
                        this.OnPropertyChanged("IsSelected");
                    }
                }
            }

            public AttrValueItem(AliProductSkuProperty value)
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.SkuProperty = value;
            }
        }
    }
}
