/*
 * Dialog that applies one batch change to the price and stock of a product's SKUs, choosing the
 * SKUs by attribute values. The constructor groups the product's SKU properties by attribute into
 * AttrItem rows, each holding one AttrValueItem per property, and shows them with both operation
 * lists set to their first entry. The user ticks values. Modif_Click then filters SkuPriceList
 * through CheckIsChanged against those ticks, parses the two input boxes, asks for confirmation
 * and rewrites each matching SKU in place before setting DialogResult to true. SelectAll_Click and
 * Inverse_Click only flip IsSelected flags, which CheckIsChanged reads later.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// BatchSkuPrice.xaml 的交互逻辑
    /// </summary>
    public partial class BatchSkuPrice 
    {
        /// <summary>
        /// Product whose SkuPriceList entries Modif_Click changes in place.
        /// </summary>
        private readonly AliProduct _product;
        /// <summary>
        /// Holds one entry per distinct AttrId, in order of first appearance in SkuPropertyList. It
        /// is built once in the constructor and also feeds the attribute list on screen.
        /// </summary>
        private readonly List<AttrItem> _attrItems;

        public BatchSkuPrice(AliProduct product)
        {
            if (product == null) throw new ArgumentNullException("product");

            _product = product;

            InitializeComponent();

            calcMode.ItemsSource = new[] { CalcMode.None, CalcMode.Add, CalcMode.Substract, CalcMode.Multiple, CalcMode.Devided };
            // Selecting index 0 here means SelectedItem is never null, so the casts in Modif_Click
            // always have a value.
            calcMode.SelectedIndex = 0;
            cbInventoryMode.ItemsSource = new[] { CalcMode.None, CalcMode.Add, CalcMode.Substract, CalcMode.Multiple, CalcMode.Devided };
            cbInventoryMode.SelectedIndex = 0;

            _attrItems = new List<AttrItem>();
            foreach (AliProductSkuProperty skuProperty in product.SkuPropertyList)
            {
                // Properties lacking Attr or AttrValue get no checkbox. CheckIsChanged rejects any
                // SKU that uses such an AttrId, unless another property with the same AttrId has
                // both set.
                if (skuProperty.Attr != null && skuProperty.AttrValue != null)
                {
                    // The lookup by AttrId merges values of one attribute: Color=Red and
                    // Color=Blue give one Color row with two children.
                    AttrItem attrItem = _attrItems.FirstOrDefault(i => i.Attr.Id == skuProperty.AttrId);
                    if (attrItem == null)
                    {
                        attrItem = new AttrItem(skuProperty.Attr);
                        _attrItems.Add(attrItem);
                    }

                    attrItem.Children.Add(new AttrValueItem(skuProperty));
                }
            }

            attrItems.ItemsSource = _attrItems;
        }

        private void Modif_Click(object sender, RoutedEventArgs e)
        {
            //第一步：获取所有满足条件的skuPrice
            //第二步：修改

            CalcMode priceCalcMode = (CalcMode) calcMode.SelectedItem;
            CalcMode inventoryCalcMode = (CalcMode)cbInventoryMode.SelectedItem;

            // With nothing ticked every SKU passes CheckIsChanged, so the "select attributes
            // first" message shows only when the ticks exclude every SKU.
            List<AliProductSkuPrice> skuPriceList = new List<AliProductSkuPrice>();
            foreach (AliProductSkuPrice p in _product.SkuPriceList)
            {
                if (CheckIsChanged(p.SkuPropertyList))
                {
                    skuPriceList.Add(p);
                }
            }

            if(skuPriceList.Count > 0)
            {
                double in_calcValue;
                bool isValidatePrice = double.TryParse(calcValue.Text, out in_calcValue);

                int in_inventoryValue;
                bool isValidateInventory = int.TryParse(tbInventory.Text, out in_inventoryValue);

                // Each box is applied on its own, and a box that fails to parse is skipped. The
                // dialog stops and refocuses the price box only when both fail. For example, price
                // "5" with stock "abc" changes only prices.
                if (!isValidatePrice && !isValidateInventory)
                {
                    MessageBoxHelper.ShowMessage("请输入修改的值");
                    calcValue.SelectAll();
                    calcValue.Focus();
                    return;
                }

                if (MessageBoxHelper.Confirm(string.Format("确定按勾选属性修改<B>{0}</B>项的价格和库存？", skuPriceList.Count)))
                {
                    foreach (AliProductSkuPrice i in skuPriceList)
                    {
                        if (isValidatePrice)
                        {
                            i.SkuPrice = CalcHelper.Calc(i.SkuPrice, priceCalcMode, in_calcValue, 2);
                        }

                        if (isValidateInventory)
                        {
                            // The parsed int is passed to CalcHelper.Calc as a long for the stock
                            // value.
                            i.IpmSkuStock = CalcHelper.Calc(i.IpmSkuStock, inventoryCalcMode, (long)in_inventoryValue);
                        }
                    }

                    // This is reached only after confirmation; declining leaves every SKU
                    // unchanged and the dialog open.
                    DialogResult = true;
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请先选中属性");
            }
        }

        /// <summary>
        /// Returns true when, for each property of the SKU, its attribute row has either no ticked
        /// values or its own value ticked. A property whose AttrId has no row gives false, and an
        /// empty list gives true. For a SKU with Color=Red and Size=M, ticking Red and Blue with no
        /// size ticked passes; ticking only Blue fails.
        /// </summary>
        private bool CheckIsChanged(ReadOnlyCollection<AliProductSkuProperty> skuPropertyList)
        {
            foreach (AliProductSkuProperty i in skuPropertyList)
            {
                AttrItem attrItem = _attrItems.FirstOrDefault(m => m.Attr.Id == i.AttrId);
                if (attrItem != null)
                {
                    AttrValueItem[] valueItems = attrItem.Children.Where(c => c.IsSelected).ToArray();
                    if (valueItems.Length == 0 || valueItems.Contains(v =>v.SkuProperty.AttrValueId == i.AttrValueId))
                    {
                        continue;
                    }
                }

                return false;
            }

            return true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Expects the link's Tag to be an AttrItem; any other Tag value leaves the selection
            // unchanged.
            AttrItem attrItem = ((Hyperlink) sender).Tag as AttrItem;
            if (attrItem != null)
            {
                foreach (AttrValueItem i in attrItem.Children)
                {
                    i.IsSelected = true;
                }
            }
        }

        private void Inverse_Click(object sender, RoutedEventArgs e)
        {
            AttrItem attrItem = ((Hyperlink)sender).Tag as AttrItem;
            if (attrItem != null)
            {
                foreach (AttrValueItem i in attrItem.Children)
                {
                    i.IsSelected = !i.IsSelected;
                }
            }
        }

        private void scroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Shows the vertical scrollbar only while Content is taller than 400 units; otherwise
            // it is hidden.
            if (Content.ActualHeight > 400)
            {
                scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
            else
            {
                scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
        }

        /// <summary>
        /// One attribute row: the attribute plus one child per source SKU property that carried it.
        /// </summary>
        private class AttrItem
        {
            public AliProductAttribute2ForSku Attr { get; private set; }

            public List<AttrValueItem> Children { get; private set; }

            public AttrItem(AliProductAttribute2ForSku attr)
            {
                if (attr == null) throw new ArgumentNullException("attr");
                Attr = attr;
                Children = new List<AttrValueItem>();
            }
        }

        /// <summary>
        /// Checkbox state for one attribute value. IsSelected raises PropertyChanged only on a real
        /// change, so the assignments made by SelectAll_Click and Inverse_Click reach any bound
        /// view.
        /// </summary>
        private class AttrValueItem : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    _propertyChanged += value;
                }
                remove
                {
                    _propertyChanged -= value;
                }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public AliProductSkuProperty SkuProperty { get; private set; }

            private bool _isSelected;
            public bool IsSelected
            {
                get
                {
                    return _isSelected;
                }
                set
                {
                    if (_isSelected != value)
                    {
                        _isSelected = value;
                        this.OnPropertyChanged("IsSelected");
                    }
                }
            }


            public AttrValueItem(AliProductSkuProperty value)
            {
                if (value == null) throw new ArgumentNullException("value");
                SkuProperty = value;
            }
        }
        
    }

}
