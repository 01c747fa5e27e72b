/*
 * Runs a dialog that edits the price, discount price and stock of an AliProduct's SKU price
 * entries in one of three modes: all entries, entries filtered by checked attribute values, or one
 * attribute's values each with its own inputs. The nested ViewModel groups the product's SKU
 * properties by attribute Id into AttrInfo groups of AttrValueInfo rows, and restores the last
 * mode and the "is selected" flag from settings. On OK the window saves both settings, then
 * ViewModel.Calc dispatches to EditAll, EditBatch or EditAttr. These parse the text inputs and
 * write straight into the product's SkuPriceList entries. The edit-type combo handler switches
 * which input grid is visible for the current mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using JSON.GTA;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ali.Views
{
    public partial class BatchEditPriceAndStock : BaseWindow
    {
        /// <summary>
        /// Created once in the constructor and used as the DataContext, so the XAML bindings and
        /// every handler here read and write the same instance.
        /// </summary>
        private readonly ViewModel _viewModel;

        private readonly AttrValueInfo _attrValueInfo;

        public BatchEditPriceAndStock(AliProduct product)
        {
            this.InitializeComponent();

            // Both assignments take the same object, and its constructor already reads the saved
            // mode and flag, so bound controls show the restored values at once.
            this.DataContext = _viewModel = new ViewModel(product);

            // Lists every EditType member. cmbEditType_SelectionChanged reads the mode back from
            // the view model rather than from this combo.
            this.cmbEditType.ItemsSource = Enum.GetValues(typeof(EditType));
            // The price and stock combos get the same five calculation modes. Only EditBatch uses
            // the selected modes, through CalcHelper.Calc.
            this.cmbPrice.ItemsSource = new[] { CalcMode.None, CalcMode.Add, CalcMode.Substract, CalcMode.Multiple, CalcMode.Override };
            this.cmbStock.ItemsSource = new[] { CalcMode.None, CalcMode.Add, CalcMode.Substract, CalcMode.Multiple, CalcMode.Override };
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // The mode and flag are saved before Calc runs, so they persist even when EditBatch
            // shows its confirmation and the user declines it.
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.AliProductBatchEditPriceType_WLY, _viewModel.SelectEditType.ToString());
            //记住是否选中
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.AliIsBatchEditIsSelected, _viewModel.IsSelected.ToString());
            // Calc changes the product's SKU price entries in place, on both branches below.
            // Clearing the inputs afterwards does not undo it.
            _viewModel.Calc();

            
            // When IsSelected is true the dialog closes with a true result. Otherwise it stays
            // open with its inputs cleared, so another edit can follow on the already changed
            // product.
            if(_viewModel.IsSelected==true)
            {
                this.DialogResult = true;
            }
            else
            {
                //全量内容清空
                _viewModel.Price = string.Empty;
                // DiscountPrice is not cleared here, so it carries over to the next OK.
                _viewModel.Stock = string.Empty;
                // Per-value inputs exist only in Attr mode, so only then are the selected group's
                // rows cleared.
                if (_viewModel.SelectEditType == EditType.Attr)
                {
                    foreach (var item in _viewModel.SelectAttrInfo.Children)
                    {
                        item.Price=string.Empty;
                        item.Stock=string.Empty;
                    }
                }
            }
            // Shown after either branch, whatever Calc did.
            MessageBoxHelper.ShowMessage("修改成功");
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// The hyperlink's Tag carries the AttrInfo group it belongs to. Every value in that group
        /// is checked. A Tag that is not an AttrInfo does nothing.
        /// </summary>
        private void AllSelect_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            var attr = hyperlink.Tag as AttrInfo;
            if (attr != null)
            {
                foreach (var item in attr.Children)
                {
                    item.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Inverts each value's checkbox rather than clearing it. For example, red checked and blue
        /// unchecked becomes red unchecked and blue checked.
        /// </summary>
        private void UnSelect_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            var attr = hyperlink.Tag as AttrInfo;
            if (attr != null)
            {
                foreach (var item in attr.Children)
                {
                    item.IsSelected = !item.IsSelected;
                }
            }
        }

        /// <summary>
        /// Exactly one input grid is visible per mode, and the attribute-name combo is shown only
        /// in Attr mode, where EditAttr works on SelectAttrInfo.
        /// </summary>
        private void cmbEditType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (_viewModel.SelectEditType)
            {
                case EditType.ALL:
                    this.allGrid.Visibility = System.Windows.Visibility.Visible;
                    this.batchGrid.Visibility = System.Windows.Visibility.Collapsed;
                    this.attrGrid.Visibility = System.Windows.Visibility.Collapsed;
                    this.cmbAttrName.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case EditType.Batch:
                    this.allGrid.Visibility = System.Windows.Visibility.Collapsed;
                    this.batchGrid.Visibility = System.Windows.Visibility.Visible;
                    this.attrGrid.Visibility = System.Windows.Visibility.Collapsed;
                    this.cmbAttrName.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case EditType.Attr:
                    this.allGrid.Visibility = System.Windows.Visibility.Collapsed;
                    this.batchGrid.Visibility = System.Windows.Visibility.Collapsed;
                    this.attrGrid.Visibility = System.Windows.Visibility.Visible;
                    this.cmbAttrName.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Opens DefaultInventory modally and ignores its result.
        /// </summary>
        private void DefaultInventory_Click(object sender, RoutedEventArgs e)
        {
            DefaultInventory win = new DefaultInventory();
            win.ShowDialog();
        }

        /// <summary>
        /// The Display names are the labels the user sees. The member name is what Ok_Click saves
        /// and the ViewModel restores, so renaming a member loses the stored choice.
        /// </summary>
        private enum EditType
        {
            [Display(Name = "全量修改")]
            ALL,
            [Display(Name = "按条件修改")]
            Batch,
            [Display(Name = "按属性修改")]
            Attr
        }

        /// <summary>
        /// Holds all the dialog inputs and the attribute tree, and applies them to Product in Calc.
        /// It raises PropertyChanged only when a value actually changes.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            public ViewModel(AliProduct product)
            {
                this.Product = product;

                // When the product has no SKU property list, AttrInfos stays null and no group is
                // preselected.
                if (product.SkuPropertyList != null)
                {
                    var attrInfos = new List<AttrInfo>();
                    foreach (var skuProperty in product.SkuPropertyList)
                    {
                        // Properties lacking either their attribute or their value are left out of
                        // the tree.
                        if (skuProperty.Attr != null && skuProperty.AttrValue != null)
                        {
                            // Groups by attribute Id, casting Attr to AliProductAttribute2 to read
                            // it. For example, properties color=red, color=blue and size=S give
                            // two groups: color with two rows and size with one.
                            var attrInfo = attrInfos.FirstOrDefault(i => ((AliProductAttribute2)i.Attr).Id == skuProperty.AttrId);
                            if (attrInfo == null)
                            {
                                attrInfo = new AttrInfo(skuProperty.Attr);
                                attrInfos.Add(attrInfo);
                            }

                            attrInfo.Children.Add(new AttrValueInfo(skuProperty));
                        }
                    }
                    this.AttrInfos = attrInfos;
                    // Preselects the first group so Attr mode has a target without the user
                    // picking one.
                    if (this.AttrInfos.Any())
                    {
                        this.SelectAttrInfo = this.AttrInfos.First();
                    }
                }

                // Reads back the enum name that Ok_Click saves. An empty setting keeps the default
                // mode, ALL.
                var type = SettingBLL.CreateInstance().GetSetting(SettingKeys.AliProductBatchEditPriceType_WLY);
                if (!string.IsNullOrWhiteSpace(type))
                {
                    this.SelectEditType = type.ToEmun(EditType.ALL);
                }

                // The flag is stored with bool.ToString as "True" or "False". Convert.ToBoolean
                // accepts those in any case and throws FormatException on other text.
                var s= SettingBLL.CreateInstance().GetSetting(SettingKeys.AliIsBatchEditIsSelected);
                if (!string.IsNullOrWhiteSpace(s))
                {
                    this.IsSelected = Convert.ToBoolean(s);
                }
            }

            /// <summary>
            /// The event uses an explicit backing field so the field itself can carry the
            /// NonSerialized attribute.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public AliProduct Product { get; private set; }

            /// <summary>
            /// Starts as true, so without a stored setting OK closes the dialog after applying the
            /// edit.
            /// </summary>
            private bool _isSelected = true;
            public bool IsSelected
            {
                get
                {
                    return this._isSelected;
                }
                set
                {
                    if (this._isSelected != value)
                    {
                        this._isSelected = value;
                        this.OnPropertyChanged("IsSelected");
                    }
                }
            }

            private EditType _selectEditType;
            public EditType SelectEditType
            {
                get
                {
                    return this._selectEditType;
                }
                set
                {
                    if (this._selectEditType != value)
                    {
                        this._selectEditType = value;
                        this.OnPropertyChanged("SelectEditType");
                    }
                }
            }

            /// <summary>
            /// Kept as raw text. Each Edit method parses it, and text that does not parse (empty,
            /// null or non-numeric) leaves every SKU's price unchanged.
            /// </summary>
            private string _price;
            public string Price
            {
                get
                {
                    return this._price;
                }
                set
                {
                    if (this._price != value)
                    {
                        this._price = value;
                        this.OnPropertyChanged("Price");
                    }
                }
            }

            private string _discountPrice;
            public string DiscountPrice
            {
                get
                {
                    return this._discountPrice;
                }
                set
                {
                    if (this._discountPrice != value)
                    {
                        this._discountPrice = value;
                        this.OnPropertyChanged("DiscountPrice");
                    }
                }
            }

            private string _stock;
            public string Stock
            {
                get
                {
                    return this._stock;
                }
                set
                {
                    if (this._stock != value)
                    {
                        this._stock = value;
                        this.OnPropertyChanged("Stock");
                    }
                }
            }

            private List<AttrInfo> _attrInfos;
            public List<AttrInfo> AttrInfos
            {
                get
                {
                    return this._attrInfos;
                }
                set
                {
                    if (this._attrInfos != value)
                    {
                        this._attrInfos = value;
                        this.OnPropertyChanged("AttrInfos");
                    }
                }
            }

            private AttrInfo _selectAttrInfo;
            public AttrInfo SelectAttrInfo
            {
                get
                {
                    return this._selectAttrInfo;
                }
                set
                {
                    if (this._selectAttrInfo != value)
                    {
                        this._selectAttrInfo = value;
                        this.OnPropertyChanged("SelectAttrInfo");
                    }
                }
            }

            private CalcMode _selectPriceCalcMode;
            public CalcMode SelectPriceCalcMode
            {
                get
                {
                    return this._selectPriceCalcMode;
                }
                set
                {
                    if (this._selectPriceCalcMode != value)
                    {
                        this._selectPriceCalcMode = value;
                        this.OnPropertyChanged("SelectPriceCalcMode");
                    }
                }
            }

            private CalcMode _selectDiscountCalcMode;
            public CalcMode SelectDiscountCalcMode
            {
                get
                {
                    return this._selectDiscountCalcMode;
                }
                set
                {
                    if (this._selectDiscountCalcMode != value)
                    {
                        this._selectDiscountCalcMode = value;
                        this.OnPropertyChanged("SelectDiscountCalcMode");
                    }
                }
            }

            private CalcMode _selectStockCalcMode;
            public CalcMode SelectStockCalcMode
            {
                get
                {
                    return this._selectStockCalcMode;
                }
                set
                {
                    if (this._selectStockCalcMode != value)
                    {
                        this._selectStockCalcMode = value;
                        this.OnPropertyChanged("SelectStockCalcMode");
                    }
                }
            }

            /// <summary>
            /// Runs exactly one edit routine, chosen by SelectEditType.
            /// </summary>
            public void Calc()
            {
                switch (this.SelectEditType)
                {
                    case EditType.ALL:
                        this.EditAll();
                        break;
                    case EditType.Batch:
                        this.EditBatch();
                        break;
                    case EditType.Attr:
                        this.EditAttr();
                        break;
                }
            }

            /// <summary>
            /// Each of the three inputs is parsed on its own and only parsed ones are written, as
            /// plain overrides with no calculation mode. For example, Price "12.5" with Stock empty
            /// sets every SKU price to 12.5 and keeps all stock values.
            /// </summary>
            private void EditAll()
            {
                double price;
                var isPriceOk = double.TryParse(this.Price, out price);

                double discountPrice;
                var isDiscountPriceOk = double.TryParse(this.DiscountPrice, out discountPrice);

                int stock;
                var isStockOk = int.TryParse(this.Stock, out stock);

                {
                    foreach (var skuPrice in this.Product.SkuPriceList)
                    {
                        if (isPriceOk)
                        {
                            skuPrice.SkuPrice = price;
                        }
                        if (isDiscountPriceOk)
                        {
                            skuPrice.SkuDiscountPrice = discountPrice;
                        }
                        if (isStockOk)
                        {
                            skuPrice.IpmSkuStock = stock;
                        }
                    }
                }
            }

            /// <summary>
            /// Collects the SKU entries that pass the attribute filter, asks for confirmation
            /// showing their count, then combines each parsed input with the entry's current value
            /// under the chosen mode. If none match, it only shows a prompt to select attributes.
            /// </summary>
            private void EditBatch()
            {
                List<AliProductSkuPrice> list = new List<AliProductSkuPrice>();
                foreach (var skuPrice in this.Product.SkuPriceList)
                {
                    if (this.CheckIsChanged(skuPrice.SkuPropertyList))
                    {
                        list.Add(skuPrice);
                    }
                }
                if (list.Count > 0)
                {
                    double price;
                    var isPriceOk = double.TryParse(this.Price, out price);

                    double discountPrice;
                    var isDiscountPriceOk = double.TryParse(this.DiscountPrice, out discountPrice);

                    int stock;
                    var isStockOk = int.TryParse(this.Stock, out stock);
                    if (MessageBoxHelper.Confirm(string.Format("确定按勾选属性修改<B>{0}</B>项的价格和库存？", list.Count)))
                    {
                        foreach (var skuPrice in list)
                        {
                            if (isPriceOk)
                            {
                                // The chosen calculation mode and the parsed input are passed to
                                // CalcHelper.Calc together with the current value, and the result
                                // replaces that value.
                                skuPrice.SkuPrice = CalcHelper.Calc(skuPrice.SkuPrice, this.SelectPriceCalcMode, price, 2);
                            }
                            if (isDiscountPriceOk)
                            {
                                skuPrice.SkuDiscountPrice = CalcHelper.Calc(skuPrice.SkuDiscountPrice, this.SelectDiscountCalcMode, discountPrice, 2);
                            }
                            if (isStockOk)
                            {
                                // Stock is widened to long for CalcHelper.Calc, and the result is
                                // stored back into IpmSkuStock.
                                skuPrice.IpmSkuStock = CalcHelper.Calc(skuPrice.IpmSkuStock, this.SelectStockCalcMode, (long)stock);
                            }
                        }
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请先选中属性");
                }
            }

            /// <summary>
            /// Decides whether one SKU's attribute combination passes the checkbox filter. Each of
            /// its properties must belong to a known group, and that group must either have nothing
            /// checked (any value passes) or have this value checked. For example, with red checked
            /// under color and nothing under size, (red, S) passes and (blue, S) fails. A property
            /// with no matching group fails, and an empty list passes.
            /// </summary>
            private bool CheckIsChanged(System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuProperty> skuPropertyList)
            {
                foreach (var skuProperty in skuPropertyList)
                {
                    var attrInfo = this.AttrInfos.FirstOrDefault(i => ((AliProductAttribute2)i.Attr).Id == skuProperty.AttrId);
                    if (attrInfo != null)
                    {
                        var attrValues = attrInfo.Children.Where(c => c.IsSelected).ToArray();
                        // An empty checked set acts as a wildcard for its attribute, so leaving a
                        // whole group unchecked never excludes a SKU.
                        if (attrValues.Length == 0 || attrValues.Contains(v => v.SkuProperty.AttrValueId == skuProperty.AttrValueId))
                        {
                            continue;
                        }
                    }
                    return false;
                }
                return true;
            }

            /// <summary>
            /// For each value row of the selected group, parses that row's own Price and Stock and
            /// writes them to every SKU carrying that value. For example, red "10" and blue empty
            /// sets red SKUs to 10 and leaves blue ones unchanged. DiscountPrice comes from the
            /// window-level field, so the same discount applies for every row.
            /// </summary>
            private void EditAttr()
            {
                foreach (var item in this.SelectAttrInfo.Children)
                {
                    double price;
                    var isPriceOk = double.TryParse(item.Price, out price);

                    double discountPrice;
                    var isDiscountPriceOk = double.TryParse(this.DiscountPrice, out discountPrice);

                    int stock;
                    var isStockOk = int.TryParse(item.Stock, out stock);
                    {
                        // Matches on both the selected group's attribute Id and this row's value
                        // Id, so SKUs that share a value Id under another attribute are not
                        // touched.
                        foreach (var skuPrice in this.Product.SkuPriceList.Where(s => s.SkuPropertyList.Contains(k => k.AttrId == ((AliProductAttribute2)this.SelectAttrInfo.Attr).Id && k.AttrValue.Id == item.SkuProperty.AttrValueId)))
                        {
                            if (isPriceOk)
                            {
                                skuPrice.SkuPrice = price;
                            }
                            if (isDiscountPriceOk)
                            {
                                skuPrice.SkuDiscountPrice = discountPrice;
                            }
                            if (isStockOk)
                            {
                                skuPrice.IpmSkuStock = stock;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One attribute with the value rows found for it among the product's SKU properties. A
        /// null attribute is rejected at construction.
        /// </summary>
        private class AttrInfo
        {
            public AliProductAttribute2ForSku Attr { get; private set; }

            public List<AttrValueInfo> Children { get; private set; }

            public AttrInfo(AliProductAttribute2ForSku attr)
            {
                if (attr == null)
                {
                    throw new ArgumentNullException("attr");
                }
                this.Attr = attr;
                this.Children = new List<AttrValueInfo>();
            }
        }

        /// <summary>
        /// One attribute value row. Its checkbox feeds the Batch-mode filter, and its Price and
        /// Stock text are the per-value inputs in Attr mode.
        /// </summary>
        private class AttrValueInfo : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public AttrValueInfo(AliProductSkuProperty value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this.SkuProperty = value;
            }

            public AliProductSkuProperty SkuProperty { get; private set; }

            /// <summary>
            /// Starts unchecked. A group with no checked rows is treated as "any value" by
            /// CheckIsChanged.
            /// </summary>
            private bool _isSelected;
            public bool IsSelected
            {
                get
                {
                    return this._isSelected;
                }
                set
                {
                    if (this._isSelected != value)
                    {
                        this._isSelected = value;
                        this.OnPropertyChanged("IsSelected");
                    }
                }
            }

            private string _price;
            public string Price
            {
                get
                {
                    return this._price;
                }
                set
                {
                    if (this._price != value)
                    {
                        this._price = value;
                        this.OnPropertyChanged("Price");
                    }
                }
            }

            private string _stock;
            public string Stock
            {
                get
                {
                    return this._stock;
                }
                set
                {
                    if (this._stock != value)
                    {
                        this._stock = value;
                        this.OnPropertyChanged("Stock");
                    }
                }
            }
        }
    }
}
