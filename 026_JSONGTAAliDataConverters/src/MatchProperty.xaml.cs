/*
 * Lets the user map the custom name/value properties of products to a category's system
 * attributes, mark them invalid, or keep them custom, then rewrites each product's property, SKU
 * property and SKU price lists to match. The ViewModel groups the products by leaf category and
 * builds one CategoryInfo per category. Each CategoryInfo loads that category's attributes and
 * builds a PropertyOption for every distinct custom property name. Each PropertyOption builds
 * PropertyValueOption entries for its distinct values once a system attribute is chosen. Choices
 * that Execute saves through MappingBLL are read back by CategoryInfo and PropertyValueOption to
 * preselect them next time. The ViewModel's IsWaiting blocks closing while work runs, and Execute
 * depends on initialisation having filled CategoryList and each category's PropertyOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;

using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.DataConverters
{
    /// <summary>
    /// MatchProperty.xaml 的交互逻辑
    /// </summary>
    public partial class MatchProperty : BaseWindow
    {
        /// <summary>
        /// 视图数据
        /// </summary>
        private readonly ViewModel _viewModel;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="currentShop">所属店铺</param>
        /// <param name="productList">当前类目下新建发布产品</param>
        public MatchProperty(ONLINE_SHOP currentShop, List<AliProduct> productList)
        {
            // Builds the XAML-defined controls; the view model assigned next becomes their binding
            // source.
            InitializeComponent();

            // The same instance is kept in _viewModel so OnClosing and OK_Click can reach
            // IsWaiting and Execute without casting DataContext.
            DataContext = _viewModel = new ViewModel(this, currentShop, productList);
        }

        /// <summary>
        /// 关闭窗口事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // While InitDatas or Execute is running, any close request is cancelled and a notice
            // is shown, including Cancel's DialogResult = false.
            if (_viewModel.IsWaiting)
            {//阻止关闭窗口
                e.Cancel = true;

                MessageBoxHelper.ShowMessage("正在处理中，请稍等……");
            }

            // Called in both branches so BaseWindow's closing logic runs with e.Cancel already
            // decided.
            base.OnClosing(e);
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is rewritten unless the user confirms; on success, Execute closes the dialog
            // from its callback with DialogResult = true.
            if (MessageBoxHelper.Confirm(lang.ConfirmMappingProperty))
            {
                _viewModel.Execute();
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog; OnClosing cancels this
            // while work is in progress.
            DialogResult = false;
        }

        /// <summary>
        /// 视图数据
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// 待处理的产品列表
            /// </summary>
            private readonly List<AliProduct> _productList;

            /// <summary>
            /// 类目业务逻辑
            /// </summary>
            private readonly ProductCategory2BLL _categoryBLL;

            /// <summary>
            /// 当前店铺
            /// </summary>
            private readonly ONLINE_SHOP _currentShop;

            /// <summary>
            /// 所属窗口
            /// </summary>
            private MatchProperty _owner;

            /// <summary>
            /// 是否正在处理
            /// </summary>
            private bool _isWaiting;

            /// <summary>
            /// 等待提示
            /// </summary>
            private string _waitMessage;

            /// <summary>
            /// 属性发生改变事件处理
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// 发布产品分类列表
            /// </summary>
            private List<CategoryInfo> _categoryList;

            /// <summary>
            /// 已选择的分类
            /// </summary>
            private CategoryInfo _selectedCategory;

            /// <summary>
            /// 初始化
            /// </summary>
            /// <param name="owner"></param>
            public ViewModel(MatchProperty owner, ONLINE_SHOP currentShop, List<AliProduct> productList)
            {
                // The owner is kept so executeCallback can close the window with DialogResult =
                // true.
                _owner = owner;
                _currentShop = currentShop;
                // The shop entity is cast to OnlineShop to obtain the category business object,
                // and the same instance is passed to every CategoryInfo built in InitDatas.
                _categoryBLL = ProductCategory2BLL.CreateInstance((OnlineShop)_currentShop);

                _productList = productList;

                // Category loading is handed to ThreadProxy.Execute rather than run inline here;
                // IsWaiting is raised inside InitDatas itself.
                ThreadProxy.Execute(InitDatas);
            }

            /// <summary>
            /// 初始化数据
            /// </summary>
            private void InitDatas()
            {
                // Raised first so the window refuses to close and the wait message shows until the
                // finally block clears them.
                IsWaiting = true;
                WaitMessage = lang.InitializingDatas;

                try
                {
                    //先按照类目ID分类
                    var categoryProducts = _productList.GroupBy(p => p.CategoryId);

                    // A group gets no CategoryInfo if its CategoryId is zero or negative, or if no
                    // local leaf category is found for it, so execute leaves those products
                    // untouched. Example: products in categories 5, 5, 0 and 9, with 9 unknown,
                    // yield one CategoryInfo for 5 holding two products.
                    var categoryList = new List<CategoryInfo>();
                    AliProductCategory leafCategory;
                    foreach (var item in categoryProducts)
                    {
                        if (item.Key > 0)
                        {//剔除错误的类目ID
                            leafCategory = _categoryBLL.GetLocalLeafCategoryById(item.Key);
                            if (leafCategory != null)
                            {
                                // Each CategoryInfo receives its group's products as an array and
                                // starts loading its own attributes and property options.
                                categoryList.Add(new CategoryInfo(_currentShop, _categoryBLL, leafCategory, item.ToArray()));
                            }
                        }
                    }

                    // Published as a whole after the loop, so the binding sees a single change
                    // rather than a growing list.
                    CategoryList = categoryList;
                    // Selects the first category for display, or null when no group survived the
                    // filtering.
                    SelectedCategory = categoryList.FirstOrDefault();
                }
                catch (Exception exc)
                {
                    // Errors are shown to the user instead of rethrown; CategoryList then keeps
                    // its previous value, which is null on the first load.
                    MessageBoxHelper.ShowMessage(exc.Message);
                }
                finally
                {
                    // Runs whether loading succeeded or failed, so the window can be closed
                    // afterwards.
                    IsWaiting = false;
                    WaitMessage = string.Empty;
                }
            }

            /// <summary>
            /// 获取或设置指示是否正在处理
            /// </summary>
            public bool IsWaiting
            {
                get
                {
                    return _isWaiting;
                }
                set
                {
                    // Only a real change raises PropertyChanged; the other setters in these
                    // classes follow the same rule.
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;

                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            /// <summary>
            /// 获取或设置等待提示
            /// </summary>
            public string WaitMessage
            {
                get
                {
                    return _waitMessage;
                }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;

                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            /// <summary>
            /// 属性发生改变事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                // Explicit add/remove over a private delegate field lets that field carry
                // [NonSerialized], which applies only to fields.
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// 引发属性发生改变事件
            /// </summary>
            /// <param name="propertyName"></param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                // Raises nothing while no handler is attached, such as before the window binds to
                // this object.
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// 发布产品分类列表（按照类目分）
            /// </summary>
            public List<CategoryInfo> CategoryList
            {
                get
                {
                    return _categoryList;
                }
                private set
                {
                    if (_categoryList != value)
                    {
                        _categoryList = value;

                        OnPropertyChanged("CategoryList");
                    }
                }
            }

            /// <summary>
            /// 已选择的分类
            /// </summary>
            public CategoryInfo SelectedCategory
            {
                get
                {
                    return _selectedCategory;
                }
                set
                {
                    if (_selectedCategory != value)
                    {
                        _selectedCategory = value;

                        OnPropertyChanged("SelectedCategory");
                    }
                }
            }

            /// <summary>
            /// 执行匹配属性操作
            /// </summary>
            internal void Execute()
            {
                // Set before the hand-off so closing is blocked from the moment the user confirms;
                // executeCallback clears both values.
                IsWaiting = true;
                WaitMessage = lang.MatchPropertyExecuting;

                // execute does the work and has no catch of its own; executeCallback reads
                // HasError and Error to decide between an error message and closing.
                ThreadProxy.Execute(execute, executeCallback);
            }

            /// <summary>
            /// 执行匹配属性操作
            /// </summary>
            private void execute()
            {
                // One MappingBLL records every choice, keyed by category ID, custom property name
                // and value, so CategoryInfo.initDatas and PropertyValueOption can restore those
                // choices later.
                var mappingBLL = new MappingBLL();
                List<AliProductProperty> list;
                List<AliProductSkuProperty> skuPropList;
                bool isSkuPropChanged;
                List<AliProductCustomProperty> customPropList;

                // Only categories that survived InitDatas are visited, and the PropertyOptions
                // lookup below needs that category's initDatas to have completed.
                foreach (var category in CategoryList)
                {
                    foreach (var product in category.ProductList)
                    {
                        // Products without custom properties are skipped entirely, so their
                        // property, SKU and price lists are not reassigned.
                        if (product.CustomPropertyList != null && product.CustomPropertyList.Count > 0)
                        {

                            // Working copies of the existing lists; mapped values are merged into
                            // these, and the product's lists are replaced with read-only wrappers
                            // at the end.
                            list = new List<AliProductProperty>();
                            if (product.PropertyList != null && product.PropertyList.Count > 0)
                            {
                                list.AddRange(product.PropertyList);
                            }

                            skuPropList = new List<AliProductSkuProperty>();
                            if (product.SkuPropertyList != null && product.SkuPropertyList.Count > 0)
                            {
                                skuPropList.AddRange(product.SkuPropertyList);
                            }
                            // Records whether any SKU pair was actually added; SKU properties and
                            // prices are regenerated only in that case.
                            isSkuPropChanged = false;

                            // Collects the properties left as custom; mapped or invalid ones are
                            // left out and so disappear from the product.
                            customPropList = new List<AliProductCustomProperty>();

                            foreach (var customProperty in product.CustomPropertyList)
                            {
                                // initDatas created a PropertyOption for every distinct name in
                                // this category's products, so once it has completed, the lookup
                                // by Name finds one.
                                var propOption = category.PropertyOptions.First(p => p.Name == customProperty.Name);
                                switch (propOption.SelectedAttributeOption.OptionType)
                                {
                                    // Kept as a custom property on the product, with no mapping
                                    // saved.
                                    case AttributeOptionType.Custom:
                                        customPropList.Add(customProperty);
                                        break;

                                    // Dropped from the product, and -1 is saved as the attribute
                                    // ID so initDatas preselects Invalid for this name next time.
                                    case AttributeOptionType.Invalid:
                                        mappingBLL.SaveAttribute(category.Category.ID, customProperty.Name, customProperty.Value, -1, null);
                                        break;

                                    // Mapped to a system attribute: the value option for this
                                    // exact value supplies the attribute instance the user filled
                                    // in for it.
                                    case AttributeOptionType.System:
                                        // ValueOptions holds one entry per distinct value of this
                                        // name, built by PropertyValueOption.Create when System
                                        // was selected, so a matching Value is present.
                                        var valueOption = propOption.ValueOptions.First(v => v.Value == customProperty.Value);
                                        // Read before the SKU branch because both branches pass
                                        // its result to SaveAttribute.
                                        var readonlyList = valueOption.ProductAttribute.Read();
                                        if (propOption.SelectedAttributeOption.IsSku)
                                        {
                                            // For a SKU attribute, the selected values become SKU
                                            // property pairs rather than plain properties. A pair
                                            // already on the product, or added by an earlier
                                            // custom property, is not added again. Example: custom
                                            // values Red and Crimson both mapped to Colour/Red add
                                            // Colour/Red once.
                                            var skuAttr = (AliProductAttribute2ForSku)valueOption.ProductAttribute;
                                            if (skuAttr.SelectedCount > 0)
                                            {
                                                foreach (AliProductAttributeValue2 skuAttrValue in skuAttr.SelectedItems)
                                                {
                                                    if (!skuPropList.Contains(s => s.AttrId == skuAttr.Id && s.AttrValueId == skuAttrValue.Id))
                                                    {
                                                        skuPropList.Add(new AliProductSkuProperty(skuAttr, skuAttrValue));
                                                        isSkuPropChanged = true;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Replaces rather than appends: existing properties
                                            // whose AttrId appears in readonlyList are removed
                                            // before the new values are added, so the attribute
                                            // keeps only the values mapped last.
                                            list.RemoveAll(p => readonlyList.Contains(l => l.AttrId == p.AttrId));
                                            list.AddRange(readonlyList);
                                        }

                                        // Saves the attribute chosen for this name, together with
                                        // the values read from this value's attribute, so
                                        // PropertyValueOption can rebind them next time.
                                        mappingBLL.SaveAttribute(category.Category.ID, customProperty.Name, customProperty.Value, propOption.SelectedAttributeOption.ProductAttribute.Id, readonlyList.ToList());

                                        break;
                                }
                            }

                            // Both are replaced with read-only wrappers over the working lists
                            // built above.
                            product.CustomPropertyList = customPropList.AsReadOnly();
                            product.PropertyList = list.AsReadOnly();


                            if (isSkuPropChanged)
                            {
                                //要生成SKU属性及SKU价格列表
                                var skuAttrs = category.AttributeOptions.Where(a => a.IsSku).Select(a => (AliProductAttribute2ForSku)a.ProductAttribute).OrderBy(s => s.Spec).ToArray();

                                // Rebuilds the SKU properties in the category's attribute order
                                // (sorted by Spec) and, within each attribute, in the order of its
                                // Values, grouping the pairs by attribute. Pairs whose attribute
                                // or value does not appear among the category's SKU attributes
                                // find no slot and are dropped.
                                var realSkuPropList = new List<AliProductSkuProperty>(skuPropList.Count);
                                var customSkuPropListCollection = new List<List<AliProductSkuProperty>>();
                                List<AliProductSkuProperty> childSkuPropList;
                                AliProductSkuProperty skuProp;
                                foreach (var skuAttr in skuAttrs)
                                {
                                    childSkuPropList = new List<AliProductSkuProperty>();
                                    foreach (AliProductAttributeValue2 skuAttrValue in skuAttr.Values)
                                    {
                                        skuProp = skuPropList.FirstOrDefault(s => s.AttrId == skuAttr.Id && s.AttrValueId == skuAttrValue.Id);
                                        if (skuProp != null)
                                        {
                                            childSkuPropList.Add(skuProp);
                                        }
                                    }

                                    // An attribute with no chosen values contributes no group, so
                                    // it does not multiply the combinations below.
                                    if (childSkuPropList.Count > 0)
                                    {
                                        realSkuPropList.AddRange(childSkuPropList);
                                        customSkuPropListCollection.Add(childSkuPropList);
                                    }
                                }

                                // The old entries are kept so prices, codes and stock can carry
                                // over to matching new combinations.
                                var oldSkuPriceList = product.SkuPriceList;

                                var skuPriceList = new List<AliProductSkuPrice>();

                                // With no SKU group left, the product's SKU property and price
                                // lists stay as they were.
                                if (customSkuPropListCollection.Count > 0)
                                {
                                    // mod[i] is the number of combinations formed by groups i
                                    // through the last, and mod[count] = 1. Example: group sizes 2
                                    // and 3 give mod = {6, 3, 1}.
                                    int[] mod = new int[customSkuPropListCollection.Count + 1];//mod[i]:len(0,i),from last
                                    mod[customSkuPropListCollection.Count] = 1;
                                    for (int i = customSkuPropListCollection.Count - 1; i >= 0; i--)
                                    {
                                        mod[i] = mod[i + 1] * customSkuPropListCollection[i].Count;
                                    }

                                    // Enumerates all mod[0] combinations, decoding each n like a
                                    // mixed-radix number in which the last group changes fastest.
                                    for (int n = 0; n < mod[0]; n++)
                                    {
                                        var skuArray = new AliProductSkuProperty[customSkuPropListCollection.Count];
                                        for (int i = 0; i < customSkuPropListCollection.Count; i++)
                                        {
                                            // The index in group i is (n % mod[i]) / mod[i+1].
                                            // With sizes 2 and 3, n = 4 gives (4 % 6) / 3 = 1 and
                                            // (4 % 3) / 1 = 1, so the second value of each group;
                                            // n = 0..5 yields (0,0), (0,1), (0,2), (1,0), (1,1),
                                            // (1,2).
                                            skuArray[i] = customSkuPropListCollection[i][(n % mod[i]) / mod[i + 1]];
                                        }

                                        // A new combination takes the product price until an old
                                        // entry matches.
                                        var skuPrice = new AliProductSkuPrice(skuArray) { SkuPrice = product.ProductPrice };
                                        if (oldSkuPriceList != null)
                                        {
                                            foreach (var oldSkuPrice in oldSkuPriceList)
                                            {
                                                // An old entry matches when its property Ids are a
                                                // smaller subset of the new combination's, or when
                                                // every Id of the new combination appears in it.
                                                // Example: old {Red} matches new {Red, L}; old {Red,
                                                // L} matches new {Red}; old {Blue} does not match
                                                // {Red, L}. The first match in old order wins.
                                                if ((oldSkuPrice.SkuPropertyList.Count < skuPrice.SkuPropertyList.Count &&
                                                    !oldSkuPrice.SkuPropertyList.Contains(s => !skuPrice.SkuPropertyList.Contains(s2 => s2.Id == s.Id))) ||
                                                    !skuPrice.SkuPropertyList.Contains(s => !oldSkuPrice.SkuPropertyList.Contains(s2 => s2.Id == s.Id)))
                                                {
                                                    // Price, code and stock are copied together from the
                                                    // matched old entry.
                                                    skuPrice.SkuPrice = oldSkuPrice.SkuPrice;
                                                    skuPrice.SkuCode = oldSkuPrice.SkuCode;
                                                    skuPrice.IpmSkuStock = oldSkuPrice.IpmSkuStock;

                                                    break;
                                                }
                                            }
                                        }

                                        skuPriceList.Add(skuPrice);
                                    }


                                    // Both SKU lists are replaced together, so the price entries
                                    // are built only from properties that are in SkuPropertyList.
                                    product.SkuPropertyList = realSkuPropList.AsReadOnly();
                                    product.SkuPriceList = skuPriceList.AsReadOnly();
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// 执行匹配属性回调
            /// </summary>
            /// <param name="obj"></param>
            private void executeCallback(ThreadProxyCallbackResult obj)
            {
                // IsWaiting is cleared before DialogResult is set; otherwise OnClosing would
                // cancel the close that DialogResult = true triggers.
                IsWaiting = false;
                WaitMessage = string.Empty;

                // On failure the window stays open; products already processed by execute keep the
                // changes made to them.
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    // Closes the dialog, reporting success to the code that opened it.
                    _owner.DialogResult = true;
                }
            }
        }

        /// <summary>
        /// 类目相关属性
        /// </summary>
        private class CategoryInfo : INotifyPropertyChanged
        {
            /// <summary>
            /// 类目的产品属性
            /// </summary>
            private readonly ProductCategory2BLL _categoryBLL;

            /// <summary>
            /// 类目产品属性
            /// </summary>
            private List<AttributeOption> _attributeOptions;

            /// <summary>
            /// 属性选项列表
            /// </summary>
            private List<PropertyOption> _propertyOptions;

            /// <summary>
            /// 是否正在处理
            /// </summary>
            private bool _isWaiting;

            /// <summary>
            /// 等待提示
            /// </summary>
            private string _waitMessage;

            /// <summary>
            /// 属性发生改变事件处理
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// 初始化
            /// </summary>
            /// <param name="categoryBLL"></param>
            /// <param name="category"></param>
            public CategoryInfo(ONLINE_SHOP currentShop, ProductCategory2BLL categoryBLL, AliProductCategory category, AliProduct[] productList)
            {
                // These are set before InitDatas because initDatas reads Category and ProductList.
                CurrentShop = currentShop;
                _categoryBLL = categoryBLL;
                Category = category;
                ProductList = productList;

                InitDatas();
            }

            /// <summary>
            /// 初始化数据
            /// </summary>
            private void InitDatas()
            {
                // Each category loads through ThreadProxy.Execute and reports progress through its
                // own IsWaiting and WaitMessage, separate from the ViewModel's.
                ThreadProxy.Execute(initDatas);
            }

            /// <summary>
            /// 初始化数据操作
            /// </summary>
            private void initDatas()
            {
                IsWaiting = true;
                WaitMessage = lang.InitializingDatas;

                try
                {
                    // AttributeOption.Create also accepts a null array and still yields the Custom
                    // and Invalid entries.
                    var productAttributes = _categoryBLL.GetProductAttributes(Category.ID);
                    // AttributeOptions[0] is always Custom and [1] is always Invalid, followed by
                    // one System option per attribute.
                    AttributeOptions = AttributeOption.Create(productAttributes);

                    // Maps each custom property name to its distinct values, in first-seen order,
                    // across all products in this category. Example: products with Colour=Red and
                    // with Colour=Red, Size=L give Colour → [Red] and Size → [L].
                    var valueListDict = new Dictionary<string, List<string>>();
                    List<string> valueList;
                    foreach (var product in ProductList)
                    {
                        if (product.CustomPropertyList != null)
                        {
                            foreach (var property in product.CustomPropertyList)
                            {
                                if (!valueListDict.TryGetValue(property.Name, out valueList))
                                {
                                    valueList = new List<string>();
                                    valueListDict.Add(property.Name, valueList);
                                }

                                if (!valueList.Contains(property.Value))
                                {
                                    valueList.Add(property.Value);
                                }
                            }
                        }
                    }

                    var propOptionList = new List<PropertyOption>();
                    var mappingBLL = new MappingBLL();
                    AttributeOption attrBaseOption, attrOption;
                    // Builds one PropertyOption per distinct name, preselecting the option that
                    // execute saved earlier.
                    foreach (var kv in valueListDict)
                    {
                        // The default is the Custom option, used when nothing was saved or when
                        // the saved attribute is not among this category's options.
                        attrBaseOption = AttributeOptions[0];


                        // Reads the ID that execute saved for this category and name: positive for
                        // a system attribute, -1 for invalid; any other value keeps the Custom
                        // default.
                        var attrId = mappingBLL.ReadAttributeName(Category.ID, kv.Key);
                        if (attrId > 0)
                        {
                            attrOption = AttributeOptions.FirstOrDefault(o => o.OptionType == AttributeOptionType.System && o.ProductAttribute.Id == attrId);
                            if (attrOption != null)
                            {
                                attrBaseOption = attrOption;
                            }
                        }
                        else if (attrId == -1)
                        {
                            // -1 is what execute saves for Invalid, so the Invalid option is
                            // restored.
                            attrOption = AttributeOptions.FirstOrDefault(o => o.OptionType == AttributeOptionType.Invalid);
                            if (attrBaseOption != null)
                            {
                                attrBaseOption = attrOption;
                            }
                        }

                        // Setting SelectedAttributeOption in the initializer goes through its
                        // setter, which builds ValueOptions for a System choice.
                        propOptionList.Add(new PropertyOption(this, kv.Key, kv.Value) { SelectedAttributeOption = attrBaseOption });
                    }

                    // Assigned once, after all options are built.
                    PropertyOptions = propOptionList;
                }
                catch (Exception exc)
                {
                    MessageBoxHelper.ShowMessage(exc.Message);
                }
                finally
                {
                    IsWaiting = false;
                    WaitMessage = string.Empty;
                }
            }

            /// <summary>
            /// 当前店铺
            /// </summary>
            public ONLINE_SHOP CurrentShop
            {
                get;
                private set;
            }

            /// <summary>
            /// 类目
            /// </summary>
            public AliProductCategory Category
            {
                get;
                private set;
            }

            /// <summary>
            /// 产品列表
            /// </summary>
            public AliProduct[] ProductList
            {
                get;
                private set;
            }

            /// <summary>
            /// 获取或设置类目产品属性
            /// </summary>
            public List<AttributeOption> AttributeOptions
            {
                get
                {
                    return _attributeOptions;
                }
                set
                {
                    if (_attributeOptions != value)
                    {
                        _attributeOptions = value;

                        OnPropertyChanged("AttributeOptions");
                    }
                }
            }

            /// <summary>
            /// 获取或设置属性选项列表
            /// </summary>
            public List<PropertyOption> PropertyOptions
            {
                get
                {
                    return _propertyOptions;
                }
                private set
                {
                    if (_propertyOptions != value)
                    {
                        _propertyOptions = value;

                        OnPropertyChanged("PropertyOptions");
                    }
                }
            }

            /// <summary>
            /// 获取或设置指示是否正在处理
            /// </summary>
            public bool IsWaiting
            {
                get
                {
                    return _isWaiting;
                }
                private set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;

                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            /// <summary>
            /// 获取或设置等待提示
            /// </summary>
            public string WaitMessage
            {
                get
                {
                    return _waitMessage;
                }
                private set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;

                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            /// <summary>
            /// 属性发生改变事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// 引发属性发生改变事件
            /// </summary>
            /// <param name="propertyName"></param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// 产品属性选项
        /// </summary>
        private class AttributeOption
        {
            /// <summary>
            /// 获取阿里产品属性实现对象
            /// </summary>
            public AliProductAttribute2 ProductAttribute
            {
                get;
                private set;
            }

            /// <summary>
            /// 指示是否为SKU属性
            /// </summary>
            public bool IsSku
            {
                get;
                private set;
            }

            /// <summary>
            /// 获取选项类型
            /// </summary>
            public AttributeOptionType OptionType
            {
                get;
                private set;
            }

            /// <summary>
            /// 初始化
            /// </summary>
            /// <param name="type"></param>
            private AttributeOption(AttributeOptionType type)
            {
                OptionType = type;
            }

            /// <summary>
            /// 初始化
            /// </summary>
            /// <param name="productAttribute"></param>
            private AttributeOption(AliProductAttribute2 productAttribute)
                : this(AttributeOptionType.System)
            {
                ProductAttribute = productAttribute;
                // Whether this is a SKU attribute is decided by the attribute's runtime type;
                // execute casts ProductAttribute to AliProductAttribute2ForSku when it is true.
                IsSku = ProductAttribute is AliProductAttribute2ForSku;
            }

            /// <summary>
            /// 创建
            /// </summary>
            /// <param name="productAttributeList"></param>
            /// <returns></returns>
            public static List<AttributeOption> Create(AliProductAttribute2[] productAttributeList)
            {
                var attrs = new List<AttributeOption>();

                // Custom and Invalid always come first, at indexes 0 and 1, which initDatas relies
                // on for its default and its -1 case.
                attrs.Add(new AttributeOption(AttributeOptionType.Custom));
                attrs.Add(new AttributeOption(AttributeOptionType.Invalid));

                // A null attribute array yields only the two fixed options.
                if (productAttributeList != null)
                {
                    foreach (var item in productAttributeList)
                    {
                        attrs.Add(new AttributeOption(item));
                    }
                }

                return attrs;
            }

            /// <summary>
            /// 重写输出，以方便识别
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // System options show the attribute's names; the two fixed options show the
                // Display name of their enum value, obtained through DisplayHelper.
                if (OptionType == AttributeOptionType.System)
                {
                    return ProductAttribute.Names.ToString();
                }

                return DisplayHelper.GetDisplayName(OptionType);
            }
        }

        /// <summary>
        /// 产品属性选项
        /// </summary>
        private class PropertyOption : INotifyPropertyChanged
        {
            /// <summary>
            /// 属性选项对应的值列表选项
            /// </summary>
            private List<PropertyValueOption> _valueOptions;

            /// <summary>
            /// 已选择属性
            /// </summary>
            private AttributeOption _selectedAttributeOption;

            /// <summary>
            /// 属性发生改变事件处理
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// 初始化
            /// </summary>
            public PropertyOption(CategoryInfo owner, string name, List<string> values)
            {
                Owner = owner;
                Name = name;
                Values = values;
            }

            /// <summary>
            /// 获取所属类目
            /// </summary>
            public CategoryInfo Owner
            {
                get;
                private set;
            }

            /// <summary>
            /// 获取属性名称
            /// </summary>
            public string Name
            {
                get;
                private set;
            }

            /// <summary>
            /// 属性值列表
            /// </summary>
            public List<string> Values
            {
                get;
                private set;
            }

            /// <summary>
            /// 获取或设置属性选项对应的值列表选项
            /// </summary>
            public List<PropertyValueOption> ValueOptions
            {
                get
                {
                    return _valueOptions;
                }
                set
                {
                    if (_valueOptions != value)
                    {
                        _valueOptions = value;

                        OnPropertyChanged("ValueOptions");
                    }
                }
            }

            /// <summary>
            /// 获取或设置已选择属性
            /// </summary>
            public AttributeOption SelectedAttributeOption
            {
                get
                {
                    return _selectedAttributeOption;
                }
                set
                {
                    // Changing the choice rebuilds ValueOptions from scratch, so values filled in
                    // for a previously chosen attribute are not carried over.
                    if (_selectedAttributeOption != value)
                    {
                        _selectedAttributeOption = value;

                        OnPropertyChanged("SelectedAttributeOption");

                        // This is null for Custom or Invalid, since those need no per-value
                        // attribute.
                        ValueOptions = PropertyValueOption.Create(this, SelectedAttributeOption, Values);
                    }
                }
            }

            /// <summary>
            /// 属性发生改变事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// 引发属性发生改变事件
            /// </summary>
            /// <param name="propertyName"></param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// 产品属性值选项
        /// </summary>
        private class PropertyValueOption
        {
            /// <summary>
            /// 获取所属属性
            /// </summary>
            public PropertyOption Owner
            {
                get;
                private set;
            }

            /// <summary>
            /// 获取属性值
            /// </summary>
            public string Value
            {
                get;
                private set;
            }

            /// <summary>
            /// 获取产品属性
            /// </summary>
            public AliProductAttribute2 ProductAttribute
            {
                get;
                private set;
            }

            /// <summary>
            /// 初始化
            /// </summary>
            /// <param name="owner"></param>
            /// <param name="value"></param>
            /// <param name="productAttribute"></param>
            private PropertyValueOption(PropertyOption owner, string value, AliProductAttribute2 productAttribute)
            {
                Owner = owner;
                Value = value;
                ProductAttribute = productAttribute;

                // A value that execute saved for this category, property name and value is bound
                // back onto the attribute, so earlier choices reappear.
                var attrValue = new MappingBLL().ReadAttributeValue(Owner.Owner.Category.ID, Owner.Name, Value);
                if (attrValue != null)
                {
                    ProductAttribute.Bind(attrValue);
                }
                else if (productAttribute is AliProductAttribute2ForInput)
                {
                    // With no saved value, a free-input attribute is prefilled with the raw custom
                    // value.
                    var inputAttr = (AliProductAttribute2ForInput)productAttribute;
                    inputAttr.Value = value;
                }
            }

            /// <summary>
            /// 创建一组值选项
            /// </summary>
            /// <param name="valueList"></param>
            /// <returns></returns>
            public static List<PropertyValueOption> Create(PropertyOption owner, AttributeOption attrbuteOption, List<string> valueList)
            {
                // Only a System option gets value options; Custom, Invalid or no selection returns
                // null.
                if (attrbuteOption != null && attrbuteOption.OptionType == AttributeOptionType.System)
                {
                    var valueOptions = new List<PropertyValueOption>();

                    foreach (var item in valueList)
                    {
                        // Each value gets its own Clone() of the attribute, so execute reads one
                        // value's choices separately from another's through
                        // valueOption.ProductAttribute.Read().
                        valueOptions.Add(new PropertyValueOption(owner, item, attrbuteOption.ProductAttribute.Clone()));
                    }

                    return valueOptions;
                }

                return null;
            }
        }

        /// <summary>
        /// 类目产品属性类型
        /// </summary>
        private enum AttributeOptionType
        {
            /// <summary>
            /// 系统属性
            /// </summary>
            [Display(Name = "系统属性")]
            System = 0,

            /// <summary>
            /// 自定义属性
            /// </summary>
            [Display(Name = "自定义属性")]
            Custom = 1,

            /// <summary>
            /// 无效属性
            /// </summary>
            [Display(Name = "无效属性")]
            Invalid = 2
        }
    }
}
