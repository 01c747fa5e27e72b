/*
 * A window that lets the user map custom product properties, grouped by category, onto platform
 * attributes, then rewrites those products' property, SKU property and SKU price lists. ViewModel
 * groups the products by category and builds a CategoryInfo for each category found locally. Each
 * CategoryInfo loads the category's platform attributes as AttributeOption entries and builds one
 * PropertyOption per distinct custom property name, preselected from saved mappings or from a name
 * match. Changing a PropertyOption's selection rebuilds its PropertyValueOption list. On
 * confirmation, execute applies every choice to the products, saves the mappings through
 * MappingBLL and rebuilds SKU prices when SKU values were added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using DataAnnotations = System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 映射属性窗口
    /// </summary>
    public partial class MatchProperty
    {
        #region 实例化与资源释放

        /// <summary>
        /// The same instance is also the window's DataContext. OnClosing reads its IsWaiting flag,
        /// and the click handlers start its Execute.
        /// </summary>
        private readonly ViewModel _viewModel;

        public MatchProperty(OnlineShop currentShop, List<AliProduct> productList)
        {
            InitializeComponent();

            // One assignment stores the view model in the field and makes it the binding source,
            // so the bindings and the code-behind share one instance.
            this.DataContext = _viewModel = new ViewModel(this, currentShop, productList);
        }

        #endregion

        #region 方法重写

        /// <summary>
        /// 处于正在加载状态时设置关闭窗体不可用
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The close request is cancelled while a load or an execute run is pending.
            // executeCallback clears IsWaiting before it sets DialogResult, so the close that
            // follows a successful run is not blocked here.
            if (_viewModel.IsWaiting)
            {
                e.Cancel = true;
                MessageBoxHelper.ShowMessage("正在处理中，请稍等……");
            }

            base.OnClosing(e);
        }

        #endregion

        #region 事件处理

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the user confirms. Execute then sets the wait state and hands
            // the real work to execute.
            if (MessageBoxHelper.Confirm(lang.ConfirmMappingProperty))
            {
                _viewModel.Execute();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false closes the dialog without touching the products.
            this.DialogResult = false;
        }

        #endregion

        #region ViewModel

        /// <summary>
        /// 窗口视图数据模型
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            #region 构造函数和属性

            #region 构造函数

            /// <summary>
            /// The fields are filled before InitDatas is passed to ThreadProxy, because InitDatas
            /// reads _productList, _categoryBLL and _currentShop.
            /// </summary>
            public ViewModel(MatchProperty owner, OnlineShop currentShop, List<AliProduct> productList)
            {
                this._owner = owner;
                this._currentShop = currentShop;
                this._categoryBLL = ProductCategory2BLL.CreateInstance(this._currentShop);
                this._productList = productList;

                // The category list stays null until InitDatas has finished. Only InitDatas
                // assigns it.
                ThreadProxy.Execute(this.InitDatas);
            }

            #endregion

            #endregion

            #region 私有变量

            /// <summary>
            /// 产品信息
            /// </summary>
            private readonly List<AliProduct> _productList;

            /// <summary>
            /// 类目绑定BLL类
            /// </summary>
            private readonly ProductCategory2BLL _categoryBLL;

            /// <summary>
            /// 商铺实体
            /// </summary>
            private readonly OnlineShop _currentShop;

            /// <summary>
            /// 当前窗口
            /// </summary>
            private MatchProperty _owner;

            #endregion

            #region 公共属性

            /// <summary>
            /// Backing field for IsWaiting. The window's OnClosing checks this flag to refuse
            /// closing while work is pending.
            /// </summary>
            bool _isWaiting;
            /// <summary>
            /// 是否处于等待状态
            /// </summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            string _waitMessage;
            /// <summary>
            /// 等待信息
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

            #endregion

            #region INotifyPropertyChanged成员

            /// <summary>
            /// Handlers added through the explicit add/remove accessors are kept in this delegate
            /// field. OnPropertyChanged invokes it only when at least one handler is attached.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// PropertyChanged 在属性值发生更改时发生。
            /// </summary>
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

            /// <summary>
            /// 属性更改触发事件
            /// </summary>
            /// <param name="propertyName"></param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                // Nothing is raised when no handler is attached. The property setters call this
                // only when the value actually changes.
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            #region 类目

            /// <summary>
            /// One entry per category that has products and resolves to a local leaf category.
            /// execute walks this list in order, and only these products are changed.
            /// </summary>
            private List<CategoryInfo> _categoryList;
            public List<CategoryInfo> CategoryList
            {
                get
                {
                    return this._categoryList;
                }
                private set
                {
                    if (this._categoryList != value)
                    {
                        this._categoryList = value;
                        this.OnPropertyChanged("CategoryList");
                    }
                }
            }

            /// <summary>
            /// Set to the first category after loading, or to null when no category qualified.
            /// </summary>
            private CategoryInfo _selectedCategory;
            public CategoryInfo SelectedCategory
            {
                get
                {
                    return this._selectedCategory;
                }
                set
                {
                    if (this._selectedCategory != value)
                    {
                        this._selectedCategory = value;
                        this.OnPropertyChanged("SelectedCategory");
                    }
                }
            }

            #endregion

            #region 初始化数据

            /// <summary>
            /// Builds the category list from the product list, and shows the wait state and message
            /// for the whole time.
            /// </summary>
            private void InitDatas()
            {
                IsWaiting = true;
                WaitMessage = lang.InitializingDatas;

                try
                {
                    // Products are grouped by CategoryId. A product list with CategoryIds 5, 5 and
                    // 9 gives two groups: 5 with two products and 9 with one.
                    var list = this._productList.GroupBy(p => p.CategoryId);
                    var arr = new List<CategoryInfo>();
                    foreach (var item in list)
                    {
                        // Groups whose CategoryId is zero or negative are skipped, so those
                        // products never appear in any CategoryInfo and execute never touches
                        // them.
                        if (item.Key > 0)
                        {
                            // Groups whose id does not resolve to a local leaf category are left
                            // out in the same way.
                            var category = this._categoryBLL.GetLocalLeafCategoryById(item.Key);
                            if (category != null)
                            {
                                arr.Add(new CategoryInfo(_currentShop, this._categoryBLL, category, item.ToArray()));
                            }
                        }
                    }

                    this.CategoryList = arr;
                    // FirstOrDefault yields null for an empty list instead of throwing.
                    this.SelectedCategory = arr.FirstOrDefault();
                }
                catch (Exception ex)
                {
                    // A failure is only reported by message. CategoryList keeps its earlier value,
                    // which is null on the first load.
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
                finally
                {
                    // The wait state is cleared whether the load succeeded or failed.
                    IsWaiting = false;
                    WaitMessage = string.Empty;
                }
            }

            #endregion

            #region 执行

            /// <summary>
            /// Sets the wait state before the work starts, so the window cannot be closed while the
            /// products are being rewritten.
            /// </summary>
            internal void Execute()
            {
                IsWaiting = true;
                WaitMessage = lang.MatchPropertyExecuting;

                // execute does the work. executeCallback receives the result, clears the wait
                // state and either reports the error or closes the dialog.
                ThreadProxy.Execute(execute, executeCallback);
            }

            /// <summary>
            /// Applies every PropertyOption choice to the products of each category. It replaces
            /// the products' CustomPropertyList and PropertyList, may replace SkuPropertyList and
            /// SkuPriceList, and saves each mapping through one MappingBLL.
            /// </summary>
            private void execute()
            {
                // One MappingBLL records every name/value mapping in this run.
                // CategoryInfo.initDatas and PropertyValueOption later read these saved mappings
                // back.
                var mappingBLL = new MappingBLL();
                foreach (var category in CategoryList)
                {
                    foreach (var product in category.ProductList)
                    {
                        // Only products that have custom properties are processed. The else branch
                        // ends the whole run at the first product that has none.
                        if (product.CustomPropertyList != null && product.CustomPropertyList.Count > 0)
                        {             
                            // A working copy of the existing properties. It becomes the product's
                            // new PropertyList after all custom properties of this product are
                            // handled.
                            var propList = new List<AliProductProperty>();
                            if (product.PropertyList != null && product.PropertyList.Count > 0)
                            {
                                propList.AddRange(product.PropertyList);
                            }

                            // A working copy of the existing SKU properties. The SKU branch only
                            // ever adds to it.
                            var skuPropList = new List<AliProductSkuProperty>();
                            if(product.SkuPropertyList!=null&& product.SkuPropertyList.Count>0)
                            {
                                skuPropList.AddRange(product.SkuPropertyList);
                            }

                            // Set only when a new SKU attribute value is added. It decides whether
                            // the SKU price combinations are rebuilt.
                            bool changedSkuAttr = false;
                            // Custom properties mapped as Custom are kept here. Those mapped as
                            // Invalid or System are dropped from the product.
                            List<AliProductCustomProperty> retainCustomPropList = new List<AliProductCustomProperty>();

                            foreach (var customProperty in product.CustomPropertyList)
                            {
                                // If the category's PropertyOptions are null or empty, nothing is
                                // added to retainCustomPropList. That empties the product's
                                // CustomPropertyList below.
                                if (category.PropertyOptions != null && category.PropertyOptions.Count > 0)
                                {
                                    // Every name exists here, because CategoryInfo built
                                    // PropertyOptions from the custom property names of these same
                                    // products.
                                    var currentValueOption = category.PropertyOptions.First(p => p.Name == customProperty.Name);
                                    // Only Custom, Invalid and System exist, so exactly one branch
                                    // runs for each custom property.
                                    switch (currentValueOption.SelectedAttributeOption.OptionType)
                                    {
                                        // A property kept as Custom stays in the product's
                                        // CustomPropertyList unchanged.
                                        case AttributeOptionType.Custom:
                                            retainCustomPropList.Add(customProperty);
                                            break;
                                        // Invalid is saved with attribute id -1, which
                                        // CategoryInfo.initDatas reads back to preselect the
                                        // Invalid option next time. The property is removed from
                                        // the product.
                                        case AttributeOptionType.Invalid:
                                            mappingBLL.SaveAttribute(category.Category.ID, customProperty.Name, customProperty.Value, -1, null);
                                            break;
                                        case AttributeOptionType.System:
                                            // The value option list holds one entry per distinct
                                            // value of this name, so the product's own value is
                                            // always found.
                                            var valueOption = currentValueOption.ValueOptions.First(v => v.Value == customProperty.Value);
                                            // Read produces the property entries from the
                                            // attribute as the user edited it. They feed both the
                                            // product and the saved mapping.
                                            var attrValueList = valueOption.ProductAttribute.Read();
                                            // An SKU attribute adds its selected values to the SKU
                                            // list. Any other attribute merges into the ordinary
                                            // property list.
                                            if (currentValueOption.SelectedAttributeOption.IsSku)
                                            {
                                                var skuAttr = (AliProductAttribute2ForSku)valueOption.ProductAttribute;
                                                if (skuAttr.SelectedCount > 0)
                                                {
                                                    foreach (AliProductAttributeValue2 skuAttrValue in skuAttr.SelectedItems)
                                                    {
                                                        // Skips pairs with the same attribute id and value
                                                        // id already present, so mapping the same value
                                                        // twice does not duplicate SKU entries.
                                                        if (!skuPropList.Contains(s => s.AttrId == skuAttr.Id && s.AttrValueId == skuAttrValue.Id))
                                                        {
                                                            skuPropList.Add(new AliProductSkuProperty(skuAttr, skuAttrValue));
                                                            changedSkuAttr = true;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Every property whose AttrId appears in the new
                                                // entries is removed before they are added, so an
                                                // attribute is replaced instead of listed twice.
                                                propList.RemoveAll(p => attrValueList.Contains(l => l.AttrId == p.AttrId));
                                                propList.AddRange(attrValueList);
                                            }

                                            // The mapping is saved under the category id, property
                                            // name and value, together with the chosen platform
                                            // attribute id and the produced entries.
                                            mappingBLL.SaveAttribute(category.Category.ID, customProperty.Name, customProperty.Value, currentValueOption.SelectedAttributeOption.ProductAttribute.Id, attrValueList.ToList());
                                            break;
                                    }

                                }
                            }

                            // The product keeps only the Custom-mapped properties and gets the
                            // merged PropertyList, both wrapped as read-only collections.
                            product.CustomPropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>(retainCustomPropList);
                            product.PropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductProperty>(propList);

                            //重算Sku
                            if (changedSkuAttr)
                            {
                                // The category's SKU attributes, taken only from System options
                                // marked IsSku and ordered by Spec. This order sets the position
                                // of each attribute in every SKU combination.
                                var skuAttrList = category.AttributeOptions.Where(a => a.IsSku).Select(a =>(AliProductAttribute2ForSku) a.ProductAttribute).OrderBy(s=>s.Spec).ToArray();

                                // SKU properties whose attribute or value does not occur among the
                                // category's SKU attributes never reach this list, so they are
                                // dropped from the product.
                                var retainSkuPropList = new List<AliProductSkuProperty>(skuPropList.Count);
                                //排序后包含全部属性值
                                var sortSkuPropGroupList = new List<List<AliProductSkuProperty>>();
                                // For each SKU attribute, the product's chosen values are
                                // collected in the attribute's own value order. An attribute with
                                // no chosen value adds no group.
                                foreach (var skuAttr in skuAttrList)
                                {
                                    var sortSkuPropList = new List<AliProductSkuProperty>();
                                    foreach (var skuAttrValue in skuAttr.Values)
                                    {
                                        var skuProp = skuPropList.FirstOrDefault(s => s.AttrId == skuAttr.Id && s.AttrValueId == skuAttrValue.Id);
                                        if (skuProp != null)
                                        {
                                            sortSkuPropList.Add(skuProp);
                                        }
                                    }

                                    // Only non-empty groups take part in the combination step, so
                                    // an unused attribute does not reduce the count to zero.
                                    if (sortSkuPropList.Count > 0)
                                    {
                                        retainSkuPropList.AddRange(sortSkuPropList);
                                        sortSkuPropGroupList.Add(sortSkuPropList);
                                    }
                                }

                                //进行排列组合
                                var oldSkuPriceList = product.SkuPriceList;
                                var retainSkuPriceList = new List<AliProductSkuPrice>();
                                if (sortSkuPropGroupList.Count > 0)
                                {
                                    // Mixed-radix place values for the combination index, with the
                                    // last cell fixed at 1. For group sizes [2,3] the array is
                                    // [6,3,1], and 6 is the number of combinations.
                                    var arrayIndex = new int[sortSkuPropGroupList.Count + 1];
                                    arrayIndex[sortSkuPropGroupList.Count] = 1;
                                    for (int i = sortSkuPropGroupList.Count - 1; i >= 0; i--)
                                    {
                                        arrayIndex[i] = arrayIndex[i + 1] * sortSkuPropGroupList[i].Count;
                                    }

                                    // arrayIndex[0] is the product of all group sizes, so each i
                                    // from 0 to that count minus 1 gives one distinct combination.
                                    for (int i = 0; i < arrayIndex[0]; i++)
                                    {
                                        //扩展
                                        var sortSkuPropArray = new AliProductSkuProperty[sortSkuPropGroupList.Count];
                                        for (int j = 0; j < sortSkuPropGroupList.Count; j++)
                                        {
                                            // Picks the digit for group j. For sizes [2,3] and
                                            // i=4: j=0 gives (4%6)/3=1, and j=1 gives (4%3)/1=1,
                                            // so the combination is the second entry of both
                                            // groups.
                                            sortSkuPropArray[j] = sortSkuPropGroupList[j][(i % arrayIndex[j]) / arrayIndex[j + 1]];
                                        }

                                        // A new combination starts with the product price. A
                                        // matching earlier entry below overwrites it.
                                        var skuPrice = new AliProductSkuPrice(sortSkuPropArray)
                                        {
                                            //默认为产品价格
                                            SkuPrice = product.ProductPrice
                                        };

                                        //与之前的SkuPrice对比，如果包含了就符合转换之前的
                                        if (oldSkuPriceList != null)
                                        {
                                            // An earlier entry is reused when its properties are a
                                            // proper subset of the new ones (fewer, all
                                            // contained), or when every new property is contained
                                            // in it. Ids are compared to decide containment, and
                                            // any other case moves on to the next earlier entry.
                                            foreach (var oldSkuPrice in oldSkuPriceList)
                                            {
                                                //原来的不是现在的真子集时，要求现在的全部包含在原来的中
                                                if (oldSkuPrice.SkuPropertyList.Count >= skuPrice.SkuPropertyList.Count
                                                    || oldSkuPrice.SkuPropertyList.Contains(s => !skuPrice.SkuPropertyList.Contains(s2 => s2.Id == s.Id)))
                                                {
                                                    if (skuPrice.SkuPropertyList.Contains(s => !oldSkuPrice.SkuPropertyList.Contains(s2 => s2.Id == s.Id)))
                                                    {
                                                        //现在的多出来
                                                        continue;
                                                    }
                                                }

                                                //复制信息
                                                skuPrice.SkuPrice = oldSkuPrice.SkuPrice;
                                                skuPrice.SkuCode = oldSkuPrice.SkuCode;
                                                skuPrice.IpmSkuStock = oldSkuPrice.IpmSkuStock;
                                                // The first matching earlier entry gives price, code
                                                // and stock. Later matches are ignored.
                                                break;
                                            }
                                        }

                                        // Every combination is kept, whether or not an earlier
                                        // entry matched it.
                                        retainSkuPriceList.Add(skuPrice);
                                    }

                                    // Both SKU lists are replaced only when at least one group
                                    // existed. Otherwise the product's SKU lists stay as they
                                    // were.
                                    product.SkuPropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuProperty>(retainSkuPropList);
                                    product.SkuPriceList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuPrice>(retainSkuPriceList);
                                }

                            }
                        }
                        else
                        {
                            // The notice is shown, and return then ends execute for every
                            // remaining product and category. Products already processed keep
                            // their changes, and executeCallback still sees no error.
                            MessageBoxHelper.ShowMessage("提示", "不存在任何自定义属性", false);
                            return;
                        }
                    }
                }
            }

            /// <summary>
            /// The wait state is cleared first, so the close caused by setting DialogResult passes
            /// the check in OnClosing.
            /// </summary>
            private void executeCallback(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    // Setting DialogResult to true closes the window and reports success to
                    // whoever opened it as a dialog.
                    _owner.DialogResult = true;
                }
            }

            #endregion
        }

        #endregion

        #region CategoryInfo

        /// <summary>
        /// 类目信息
        /// </summary>
        private class CategoryInfo : INotifyPropertyChanged
        {
            #region 构造函数和属性

            #region 构造函数

            /// <summary>
            /// Holds the shared category BLL and this category's products, then starts loading the
            /// attribute and property options.
            /// </summary>
            public CategoryInfo(OnlineShop currentShop, JSON.GTA.Ali.BLL.ProductCategory2BLL categoryBLL, AliProductCategory category, JSON.GTA.Ali.Entity.AliProduct[] productList)
            {
                this.CurrentShop = currentShop;
                this._categoryBLL = categoryBLL;
                this.Category = category;
                this.ProductList = productList;

                // The options are built inside initDatas, so AttributeOptions and PropertyOptions
                // stay null until it finishes. execute checks PropertyOptions for null for that
                // reason.
                this.InitDatas();
            }

            #endregion

            #region 属性

            /// <summary>
            /// 商铺
            /// </summary>
            public OnlineShop CurrentShop { get; private set; }

            /// <summary>
            /// 叶子节点类目
            /// </summary>
            public AliProductCategory Category { get; private set; }

            /// <summary>
            /// 产品列表，当前类目下产品
            /// </summary>
            public AliProduct[] ProductList { get; private set; }

            /// <summary>
            /// 属性列表
            /// </summary>
            public List<AttributeOption> AttributeOptions
            {
                // The Custom and Invalid entries come first, followed by one System entry per
                // platform attribute. It is also the source of SKU attributes when execute
                // rebuilds SKU prices.
                get
                {
                    return this._attributeOptions;
                }
                set
                {
                    if (this._attributeOptions != value)
                    {
                        this._attributeOptions = value;
                        this.OnPropertyChanged("AttributeOptions");
                    }
                }
            }

            /// <summary>
            /// 自定义属性列表
            /// </summary>
            public List<PropertyOption> PropertyOptions
            {
                // One entry per distinct custom property name among this category's products. Only
                // initDatas assigns it.
                get
                {
                    return this._propertyOptions;
                }
                private set
                {
                    if (this._propertyOptions != value)
                    {
                        this._propertyOptions = value;
                        this.OnPropertyChanged("PropertyOptions");
                    }
                }
            }

            #endregion

            #endregion

            #region 私有变量

            private readonly ProductCategory2BLL _categoryBLL;

            private List<AttributeOption> _attributeOptions;

            private List<PropertyOption> _propertyOptions;

            #endregion

            #region INotifyPropertyChanged成员

            /// <summary>
            /// A wait flag for this category alone, separate from the ViewModel's flag that
            /// OnClosing checks.
            /// </summary>
            bool _isWaiting;
            /// <summary>
            /// 是否处于等待状态
            /// </summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                private set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            string _waitMessage;
            /// <summary>
            /// 等待信息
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

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// PropertyChanged 在属性值发生更改时发生。
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }

            /// <summary>
            /// 属性更改触发事件
            /// </summary>
            /// <param name="propertyName"></param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            #region 初始化数据

            /// <summary>
            /// Passes initDatas to ThreadProxy without a callback. initDatas handles its own errors
            /// and wait state.
            /// </summary>
            private void InitDatas()
            {
                ThreadProxy.Execute(initDatas);
            }

            /// <summary>
            /// Builds AttributeOptions from the category's platform attributes. It then gathers
            /// each custom name's distinct values and creates a PropertyOption per name,
            /// preselected from saved mappings or from a name match.
            /// </summary>
            private void initDatas()
            {
                IsWaiting = true;
                WaitMessage = lang.InitializingDatas;

                try
                {
                    //初始化属性列表
                    var arr = AttributeOption.Create(this._categoryBLL.GetProductAttributes(this.Category.ID, false, true));
                    // arr always starts with Custom at index 0 and Invalid at index 1, as
                    // AttributeOption.Create adds them first, even when the category has no
                    // platform attributes.
                    AttributeOptions = arr;

                    //初始化自定义属性列表
                    var dic = new Dictionary<string, List<string>>();
                    // Products whose CustomPropertyList is null add nothing.
                    foreach (var product in ProductList)
                    {
                        if (product.CustomPropertyList != null)
                        {
                            foreach (var customProperty in product.CustomPropertyList)
                            {
                                List<string> valueList;
                                // The first occurrence of a name creates its value list, so names
                                // keep their first-seen order.
                                if (!dic.TryGetValue(customProperty.Name, out valueList))
                                {
                                    valueList = new List<string>();
                                    dic.Add(customProperty.Name, valueList);
                                }

                                // Values are kept distinct per name. Two products with Color=Red
                                // and one with Color=Blue give Color -> [Red, Blue].
                                if (!valueList.Contains(customProperty.Value))
                                {
                                    valueList.Add(customProperty.Value);
                                }
                            }
                        }
                    }

                    var properyOptionList = new List<PropertyOption>();
                    var mappingBLL=new MappingBLL();
                    // Each name gets its own PropertyOption, which execute later finds by name.
                    foreach (var name in dic)
                    {
                        //默认为第一个选择项
                        var attrOption = arr[0];
                        //已保存的映射结果
                        long attrId= mappingBLL.ReadAttributeName(Category.ID, name.Key);
                        // A saved id above zero picks the System option with that platform
                        // attribute id. If the attribute is no longer in the list, the selection
                        // stays Custom.
                        if (attrId > 0)
                        {
                            var tmpAttrOption = arr.FirstOrDefault(o=>o.OptionType== AttributeOptionType.System && o.ProductAttribute.Id == attrId);
                            if (tmpAttrOption != null)
                            {
                                attrOption = tmpAttrOption;
                            }
                        }
                        else if(attrId==-1)
                        {
                            // A saved -1 is the value execute stores for Invalid, so that option
                            // is restored.
                            attrOption = arr.FirstOrDefault(o=>o.OptionType== AttributeOptionType.Invalid);
                        }
                        else
                        {
                            //根据名称查找
                            var tmpAttrOption = arr.FirstOrDefault(a => a.OptionType == AttributeOptionType.System && a.ProductAttribute.Names.NameEn == name.Key);
                            // With no saved mapping, a System attribute whose English name equals
                            // the custom name exactly is chosen. Otherwise Custom remains
                            // selected.
                            if (tmpAttrOption != null)
                            {
                                attrOption = tmpAttrOption;
                            }
                        }

                        // Setting SelectedAttributeOption in the initializer runs its setter,
                        // which builds ValueOptions. Those ValueOptions are null unless the choice
                        // is System.
                        var property = new PropertyOption(this, name.Key, name.Value)
                        {
                            SelectedAttributeOption = attrOption
                        };

                        //更新显示的属性值
                        if (property.ValueOptions != null && property.ValueOptions.Any())
                        {
                            // Each value option already holds its own clone of the attribute. This
                            // pass sets its selection from the raw text, after any saved binding
                            // applied in the PropertyValueOption constructor.
                            foreach (var item in property.ValueOptions)
                            {
                                if (item.ProductAttribute == null)
                                    continue;

                                // The show type decides how the raw text becomes a selection. Show
                                // types not listed here are left as the constructor set them.
                                switch (item.ProductAttribute.AttributeShowTypeValue)
                                {
                                    // A list box takes the first value whose English name equals
                                    // the text. When none matches, SelectedItem is set to null.
                                    case AliProductAttributeShowTypes.list_box:
                                        var dropDown = item.ProductAttribute as AliProductAttribute2ForListBox;
                                        dropDown.SelectedItem = (dropDown as AliProductAttribute2ForListBox)
                                                                ?.Values.FirstOrDefault(v => v.Names?.NameEn == item.Value);
                                        break;
                                    case AliProductAttributeShowTypes.check_box:
                                        // Check box text is split on commas, and each part selects
                                        // the value whose English name matches it. Parts with no
                                        // match are skipped, so "Red,Pink" with only Red known
                                        // selects Red alone.
                                        var checkValue = item.Value.Split(',');
                                        if (checkValue != null && checkValue.Any())
                                        {
                                            List<AliProductAttributeValue2> list = new List<AliProductAttributeValue2>();
                                            foreach (var s in checkValue)
                                            {
                                                var value = (item.ProductAttribute as AliProductAttribute2ForCheckBox)
                                                            ?.Values.FirstOrDefault(t => t.Names.NameEn == s);
                                                if (value != null)
                                                {
                                                    list.Add(value);
                                                }
                                            }

                                            (item.ProductAttribute as AliProductAttribute2ForCheckBox).SelectedItems =
                                                list?.ToArray();
                                        }
                                        break;
                                    // The three input show types all take the raw text as their
                                    // value.
                                    case AliProductAttributeShowTypes.input:
                                    case AliProductAttributeShowTypes.input_string:
                                    case AliProductAttributeShowTypes.input_int:
                                        (item.ProductAttribute as AliProductAttribute2ForInput).Value = item.Value;
                                        break;
                                    // Radio, Select and MultiSelect are handled like a list box,
                                    // with a single SelectedItem taken from the English name
                                    // match.
                                    case AliProductAttributeShowTypes.radio:
                                        var singleCheck = item.ProductAttribute as AliProductAttribute2ForListBox;
                                        singleCheck.SelectedItem = (singleCheck as AliProductAttribute2ForListBox)
                                                                   ?.Values.FirstOrDefault(v => v.Names?.NameEn == item.Value);
                                        break;
                                    case AliProductAttributeShowTypes.Select:
                                        var select = item.ProductAttribute as AliProductAttribute2ForListBox;
                                        select.SelectedItem = (select as AliProductAttribute2ForListBox)
                                                              ?.Values.FirstOrDefault(v => v.Names?.NameEn == item.Value);
                                        break;
                                    case AliProductAttributeShowTypes.MultiSelect:
                                        var multiSelect = item.ProductAttribute as AliProductAttribute2ForListBox;
                                        multiSelect.SelectedItem = (multiSelect as AliProductAttribute2ForListBox)
                                                                   ?.Values.FirstOrDefault(v => v.Names?.NameEn == item.Value);
                                        break;
                                }

                            }
                        }
                        properyOptionList.Add(property);
                    }
                    // Assigned only once every name has been processed. A failure part way leaves
                    // PropertyOptions null, and execute then empties these products' custom
                    // properties.
                    PropertyOptions = properyOptionList;
                }
                catch (Exception ex)
                {
                    // The error is only shown, and the wait state is still cleared in finally.
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
                finally
                {
                    IsWaiting = false;
                    WaitMessage = string.Empty;
                }
            }

            #endregion
        }

        /// <summary>
        /// 属性选择项
        /// </summary>
        private class AttributeOption
        {
            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="type"></param>
            AttributeOption(AttributeOptionType type)
            {
                this.OptionType = type;
            }

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="productAttribute"></param>
            AttributeOption(AliProductAttribute2 productAttribute)
                : this(AttributeOptionType.System)
            {
                // Used only for platform attributes. The chained constructor sets the type to
                // System, so Custom and Invalid options have a null ProductAttribute and IsSku
                // false.
                this.ProductAttribute = productAttribute;
                // IsSku is true only for SKU attribute instances. execute uses it to choose
                // between SKU merging and property merging, and to pick the attributes for SKU
                // rebuilding.
                this.IsSku = this.ProductAttribute is AliProductAttribute2ForSku;
            }

            /// <summary>
            /// 平台属性
            /// </summary>
            public AliProductAttribute2 ProductAttribute { get; private set; }

            /// <summary>
            /// 是否是SKU，如果选择的是自定义则该值无任何意义
            /// </summary>
            public bool IsSku { get; private set; }

            /// <summary>
            /// 属性类型
            /// </summary>
            public AttributeOptionType OptionType { get; private set; }

            /// <summary>
            /// 根据平台属性创建属性选择项
            /// </summary>
            /// <param name="productAttributeList"></param>
            /// <returns></returns>
            public static List<AttributeOption> Create(AliProductAttribute2[] productAttributeList)
            {
                // Builds the choices offered for every custom name: Custom, Invalid, then one
                // System entry per platform attribute in the given order. A null array gives only
                // the first two.
                List<AttributeOption> retList = new List<AttributeOption>();

                //自定义
                retList.Add(new AttributeOption(AttributeOptionType.Custom));

                //无效属性
                retList.Add(new AttributeOption(AttributeOptionType.Invalid));
                if (productAttributeList != null)
                {
                    foreach (var item in productAttributeList)
                    {
                        retList.Add(new AttributeOption(item));
                    }
                }

                return retList;
            }

            /// <summary>
            /// 转换为字符串
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // System entries show the platform attribute's names. The other two show the
                // Display name from their enum member.
                if (this.OptionType == AttributeOptionType.System)
                {
                    return this.ProductAttribute.Names.ToString();
                }

                return DisplayHelper.GetDisplayName(this.OptionType);
            }
        }

        /// <summary>
        /// 属性选择项类型
        /// </summary>
        private enum AttributeOptionType
        {
            /// <summary>
            /// The Display names are read back through DisplayHelper in AttributeOption.ToString
            /// for the Custom and Invalid choices.
            /// </summary>
            [DataAnnotations.Display(Name = "系统属性")]
            System,
            [DataAnnotations.Display(Name = "自定义属性")]
            Custom,
            [DataAnnotations.Display(Name = "无效属性")]
            Invalid
        }

        /// <summary>
        /// 自定义属性
        /// </summary>
        private class PropertyOption : INotifyPropertyChanged
        {
            /// <summary>
            /// Values are the distinct values of this name across the category's products. The
            /// PropertyValueOption constructor uses the owner's category id to read saved mappings.
            /// </summary>
            public PropertyOption(CategoryInfo owner, string name, List<string> values)
            {
                this.Owner = owner;
                this.Name = name;
                this.Values = values;
            }

            /// <summary>
            /// 类目信息
            /// </summary>
            public CategoryInfo Owner { get; private set; }

            /// <summary>
            /// 属性名称
            /// </summary>
            public string Name { get; private set; }

            /// <summary>
            /// 属性
            /// </summary>
            public List<string> Values { get; private set; }

            /// <summary>
            /// Replaced whenever the selected attribute changes. execute looks up a product's value
            /// in this list when the choice is System.
            /// </summary>
            private List<PropertyValueOption> _valueOptions;
            /// <summary>
            /// 属性选项列表
            /// </summary>
            public List<PropertyValueOption> ValueOptions
            {
                get
                {
                    return this._valueOptions;
                }
                set
                {
                    if (this._valueOptions != value)
                    {
                        this._valueOptions = value;
                        this.OnPropertyChanged("ValueOptions");
                    }
                }
            }

            /// <summary>
            /// The user's choice for this custom name. execute switches on its OptionType.
            /// </summary>
            private AttributeOption _selectedAttributeOption;
            /// <summary>
            /// 属性选择项
            /// </summary>
            public AttributeOption SelectedAttributeOption
            {
                get
                {
                    return this._selectedAttributeOption;
                }
                set
                {
                    if (this._selectedAttributeOption != value)
                    {
                        this._selectedAttributeOption = value;
                        this.OnPropertyChanged("SelectedAttributeOption");

                        // Changing the choice rebuilds every value option with fresh attribute
                        // clones, so edits made under an earlier choice are dropped. Custom or
                        // Invalid choices leave ValueOptions null.
                        this.ValueOptions = PropertyValueOption.Create(this, this.SelectedAttributeOption, this.Values);
                    }
                }
            }

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// PropertyChanged 在属性值发生更改时发生。
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }

            /// <summary>
            /// 属性更改触发事件
            /// </summary>
            /// <param name="propertyName"></param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// 属性选项
        /// </summary>
        private class PropertyValueOption
        {
            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="owner"></param>
            /// <param name="value"></param>
            /// <param name="productAttribute"></param>
            PropertyValueOption(PropertyOption owner, string value, AliProductAttribute2 productAttribute)
            {
                // Each custom value gets its own attribute instance, so the user can map it
                // independently. It is then filled from the saved mapping for this category, name
                // and value.
                this.Owner = owner;
                this.Value = value;
                this.ProductAttribute = productAttribute;

                //读取已保存的属性值映射
                var result = new JSON.GTA.Ali.BLL.MappingBLL().ReadAttributeValue(Owner.Owner.Category.ID, Owner.Name, this.Value);
                // A saved value mapping is bound into the attribute. Without one, an input
                // attribute takes the raw custom value as its text.
                if (result != null)
                {
                    ProductAttribute.Bind(result);
                }
                else
                {
                    if (productAttribute is AliProductAttribute2ForInput)
                    {
                        (productAttribute as AliProductAttribute2ForInput).Value = value;
                    }
                }
            }

            /// <summary>
            /// 属性列表
            /// </summary>
            public PropertyOption Owner { get; private set; }

            /// <summary>
            /// 属性选项名
            /// </summary>
            public string Value { get; private set; }

            /// <summary>
            /// 当前属性映射的系统属性
            /// </summary>
            public AliProductAttribute2 ProductAttribute { get; private set; }

            /// <summary>
            /// 创建属性选项列表
            /// </summary>
            /// <param name="owner"></param>
            /// <param name="attrbuteOption"></param>
            /// <param name="valueList"></param>
            /// <returns></returns>
            public static List<PropertyValueOption> Create(PropertyOption owner, AttributeOption attrbuteOption, List<string> valueList)
            {
                // Value options are built only for System choices, one per value in valueList.
                // Custom, Invalid or a null choice returns null.
                if (attrbuteOption != null)
                {
                    switch (attrbuteOption.OptionType)
                    {
                        case AttributeOptionType.System:
                            //属性值列表        
                            var retList = new List<PropertyValueOption>();
                            foreach (var item in valueList)
                            {
                                // Clone gives each value its own copy of the platform attribute,
                                // so selections made for one value do not change the others.
                                retList.Add(new PropertyValueOption(owner, item, attrbuteOption.ProductAttribute.Clone()));
                            }

                            return retList;

                        default:
                            return null;
                    }
                }

                return null;
            }
        }
        #endregion
    }
}
