/*
 * Lets the user pick colours and sizes for a WishProduct and turns the checked values into the
 * product's variant list. Construction calls Initialize, which builds a colour attribute and a set
 * of size attributes from the shared CommonPropertyBLL data. Colours already on the product start
 * checked. Selecting a size attribute fills SelectedAttrSize. Adding a custom colour or size
 * value, or calling GenerateVariants, rebuilds Product.Variants from every checked colour crossed
 * with every checked size, keeping existing variants that have an ID. ColorAttr and common are
 * static, so every instance shares them.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// 商品属性选择ViewModels
    /// </summary>
    public class SelectedAttrViewModels : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Extra size values that CombinationSizeAttrVal appends to the selected attribute's
        /// values, replacing any with the same Value. Initialize sets it to an empty array.
        /// </summary>
        private ProductAttrValue[] _proSizeVal;
        private bool _isWaiting;
        private string _message;
        /// <summary>
        /// 通用属性数据
        /// </summary>
        public static CommonPropertyBLL common { get; set; }
        /// <summary>
        /// 当前下载数据时的状态
        /// 如果正在下载。用于在界面中顯示進度
        /// </summary>
        public bool IsWaiting
        {

            get { return _isWaiting; }
            // Unlike most setters here, this one raises PropertyChanged even when the value is
            // unchanged.
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                 
                }
                OnPropertyChanged("IsWaiting");
            }
        }

        /// <summary>
        /// 下载数据进度的时的提示信息
        /// 文本类似于：正在加载属性中文名
        /// </summary>
        /// <value>正在处理的文本</value>
        public string Message
        {

            get { return _message; }
            // Raises PropertyChanged on every set, as IsWaiting does.
            set
            {
                if (_message != value)
                {
                    _message = value;
                   
                }
                OnPropertyChanged("Message");
            }
        }


        /// <summary>
        /// Size values offered for the current SelectedAttr. CombinationSizeAttrVal rebuilds it,
        /// and its checked entries become the size half of each generated variant.
        /// </summary>
        public ProductAttrValue[] SelectedAttrSize
        {
            get { return _selectedAttrSize; }
            set
            {
                if (_selectedAttrSize != value)
                {
                    _selectedAttrSize = value;
                    OnPropertyChanged("SelectedAttrSize");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared notifier for the properties that notify; ColorAttr, AttrsSource, SelectSizeValues
        /// and SelectColorValues never call it.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private ProductAttrValue[] _selectedAttrSize;

        private ProductAttribute _frequentColorAttr;

        /// <summary>
        /// 常用颜色属性
        /// </summary>
        public ProductAttribute FrequentColorAttr
        {
            get { return _frequentColorAttr; }
            set
            {
                if (_frequentColorAttr != value)
                {
                    _frequentColorAttr = value;
                    OnPropertyChanged("FrequentColorAttr");
                }
            }

        }
        /// <summary>
        /// Static, so running Initialize in any instance replaces the colour attribute seen by all
        /// instances.
        /// </summary>
        private static ProductAttribute _colorAttr;
        /// <summary>
        /// 颜色属性
        /// </summary>
        public static ProductAttribute ColorAttr
        {
            get { return _colorAttr; }
            set
            {
                if (_colorAttr != value)
                {
                    _colorAttr = value;
                }
            }
        }


        /// <summary>
        /// Initialize fills this with a single element, the ProductAttribute[] of non-colour
        /// attributes, not with the attributes themselves.
        /// </summary>
        private List<object> _attrsSource;
        /// <summary>
        /// 属性库
        /// </summary>
        public List<object> AttrsSource
        {
            get { return _attrsSource; }
            set
            {
                if (_attrsSource != value)
                {
                    _attrsSource = value;
                }
            }
        }


        private ProductAttribute[] _sizeattrsSource;

        /// <summary>
        /// 尺寸属性
        /// </summary>
        public ProductAttribute[] SizeAttrsSource
        {
            get { return _sizeattrsSource; }
            set
            {
                if (_sizeattrsSource != value)
                {
                    _sizeattrsSource = value;
                    OnPropertyChanged("SizeAttrsSource");
                }
            }
        }
        private WishProduct _product;

        public WishProduct Product
        {
            get { return _product; }
            set
            {
                if (_product != value)
                {
                    _product = value;
                    OnPropertyChanged("Product");
                }
            }
        }

        private string _customSizeValue;

        /// <summary>
        /// Text of a custom size value; the IDataErrorInfo indexer below validates it, and choosing
        /// a new SelectedAttr resets it to null.
        /// </summary>
        public string CustomSizeValue
        {
            get
            { return _customSizeValue; }
            set
            {
                if (_customSizeValue != value)
                {
                    _customSizeValue = value;
                    OnPropertyChanged("CustomSizeValue");
                }
            }
        }

        /// <summary>
        /// The object-level error is the CustomSizeValue error, so AddSizeAtrtValue can reject a
        /// bad custom size by checking it alone.
        /// </summary>
        public string Error
        {
            get { return this["CustomSizeValue"]; }
        }
        /// <summary>
        /// Only CustomSizeValue is validated; every other column, and a blank custom value, yields
        /// an empty string, which binding treats as no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "CustomSizeValue")
                {
                    if (string.IsNullOrWhiteSpace(CustomSizeValue))
                    {
                        return string.Empty;
                    }
                    // Validation is delegated to the selected size attribute, so the same text can
                    // pass for one attribute and fail for another.
                    return SelectedAttr.VerifyValues(CustomSizeValue);
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// 当前的尺寸属性值
        /// </summary>
        private ProductAttribute _selectedAttr;

        /// <summary>
        /// 当前的尺寸属性值
        /// </summary>
        public ProductAttribute SelectedAttr
        {
            get { return _selectedAttr; }
            set
            {
                // Null and the same instance are ignored, so the previous selection stays and
                // nothing is rebuilt.
                if (_selectedAttr != value && value != null)
                {
                    _selectedAttr = value;
                    OnPropertyChanged("SelectedAttr");
                    // The value list is rebuilt before the custom text is cleared, so the size
                    // list matches the new attribute when CustomSizeValue notifies.
                    CombinationSizeAttrVal(_selectedAttr);
                    CustomSizeValue = null;
                }
            }
        }


        /// <summary>
        /// 将属性给的属性值和图片中选定的属性值进行合并
        /// 加入到当前属性选择视图中
        /// </summary>
        /// <param name="attr"></param>
        private void CombinationSizeAttrVal(ProductAttribute attr)
        {

            // Builds a fresh list, so the attribute's own array is never changed. Example:
            // attribute values S, M, L plus _proSizeVal {M, XL} give S, L, M, XL. The _proSizeVal
            // objects replace the matching ones and go at the end.
            if (attr != null)
            {
                var vals = new List<ProductAttrValue>();
                if (attr.AttrValue != null)
                {
                    vals.AddRange(attr.AttrValue);
                }

                if (_proSizeVal != null)
                {
                    foreach (var item in _proSizeVal)
                    {
                        // Values are compared exactly, with case and spaces counting.
                        if (vals.Contains(v => v.Value == item.Value))
                        {
                            vals.RemoveAll(v => v.Value == item.Value);
                        }
                    }
                    // Appended after the removals so each Value appears once, taken from
                    // _proSizeVal where they clash.
                    vals.AddRange(_proSizeVal);
                }

                SelectedAttrSize = vals.ToArray();
            }
        }
        private ProductAttrValue[] _selectSizeValues;

        public ProductAttrValue[] SelectSizeValues
        {
            get { return _selectSizeValues; }
            set
            {
                if (_selectSizeValues != value)
                {
                    _selectSizeValues = value;
                }
            }
        }

        private ProductAttrValue[] _selectColorValues;

        public ProductAttrValue[] SelectColorValues
        {
            get { return _selectColorValues; }
            set
            {
                if (_selectColorValues != value)
                {
                    _selectColorValues = value;
                }
            }
        }

        /// <summary>
        /// 获取尺寸属性，选择的值
        /// </summary>
        public void GetSizeValue()
        {
            // Reads the attribute's own values, not SelectedAttrSize, and needs SelectedAttr to be
            // set.
            SelectSizeValues = SelectedAttr.AttrValue.Where(v => v.IsCheck).ToArray();
        }

        /// <summary>
        /// 获取颜色属性，选择的值
        /// </summary>
        public void GetColorValue()
        {
            // Takes the checked values of the first ProductAttribute item named "Color" in
            // AttrsSource. If none matches, SelectColorValues is left as it was.
            foreach (var item in AttrsSource)
            {
                if (item is ProductAttribute)
                {
                    if (((ProductAttribute)item).AttrName == "Color")
                    {
                        SelectColorValues = ((ProductAttribute)item).AttrValue.Where(v => v.IsCheck).ToArray();
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 生成产品属性组合
        /// </summary>
        public void GenerateVariants()
        {
            // Builds the colour and size axes, then replaces Product.Variants with the
            // combinations merged against existing variants.
            var ss = GenerateVariantsAttrs();
            VariationsComputing(ss);
        }

        /// <summary>
        /// 生成变种属性数组，用于计算变种
        /// 主要是把属性中的常用颜色添加属性值添加到属性数组中
        /// </summary>
        /// <returns></returns>
        private ProductAttribute[] GenerateVariantsAttrs()
        {
            // Colour is added before size, so every combination lists colour first. An axis with
            // no checked value is left out, and FrequentColorAttr must be non-null here.
            var attrsss = new List<ProductAttribute>();

            // 添加用户当前可选择的常用颜色
            if (FrequentColorAttr.AttrValue.Where(v => v.IsCheck).Count() > 0)
            {
                var attr = new ProductAttribute();
                attr.AttrName = FrequentColorAttr.AttrName;
                attr.AttrValue = FrequentColorAttr.AttrValue.Where(v => v.IsCheck).ToArray();
                attrsss.Add(attr);
            }

            //添加用户当前选择的尺码
            if (SelectedAttrSize is null == false)
            {
                if (SelectedAttrSize.Where(v => v.IsCheck).Count() > 0)
                {
                    var attr = new ProductAttribute();
                    // Any name other than "Color" is read as size by VariationsComputing, so this
                    // label only tells the two apart.
                    attr.AttrName = "尺码";
                    attr.AttrValue = SelectedAttrSize.Where(v => v.IsCheck).ToArray();
                    attrsss.Add(attr);
                }
            }

            return attrsss.ToArray();
        }

        /// <summary>
        /// Returns the Cartesian product of the attributes. Each combination is an array holding
        /// one single-value ProductAttribute per attribute, in input order. Empty input gives an
        /// empty list.
        /// </summary>
        private List<ProductAttribute[]> GenerateVariants(ProductAttribute[] attrs)
        {
            var result = new List<ProductAttribute[]>();
            var lsAttr = new List<ProductAttribute>();
            StartGenerating(lsAttr, attrs, 0, result);

            return result;
        }
        /// <summary>
        /// Depth-first recursion with lsAttr as a shared prefix buffer. Example: colours {Red,
        /// Blue} and sizes {S, M} give [Red,S], [Red,M], [Blue,S], [Blue,M]. An attribute with no
        /// values gives no combinations at all.
        /// </summary>
        private void StartGenerating(List<ProductAttribute> lsAttr, ProductAttribute[] attrs, int index, List<ProductAttribute[]> ss)
        {
            if (lsAttr != null && attrs != null && attrs.Length > 0)
            {
                // Snapshot of the prefix on entry, used to restore lsAttr after each branch so the
                // next value starts from the same prefix.
                var orgLsAttr = new List<ProductAttribute>();
                foreach (var item in lsAttr)
                {
                    orgLsAttr.Add(item);
                }
                if (index < (attrs.Length - 1))
                {
                    for (int i = 0; i < attrs[index].AttrValue.Length; i++)
                    {
                        lsAttr.Add(new ProductAttribute()
                        {
                            AttrName = attrs[index].AttrName,
                            AttrValue = new ProductAttrValue[] { attrs[index].AttrValue[i] }
                        });
                        // Increments a copy, so index keeps pointing at the current attribute for
                        // the rest of the loop.
                        int inindex = index;
                        StartGenerating(lsAttr, attrs, ++inindex, ss);
                        lsAttr.Clear();
                        lsAttr.AddRange(orgLsAttr);
                    }
                }
                else if (index == (attrs.Length - 1))
                {
                    for (int i = 0; i < attrs[index].AttrValue.Length; i++)
                    {
                        lsAttr.Add(new ProductAttribute()
                        {
                            AttrName = attrs[index].AttrName,
                            AttrValue = new ProductAttrValue[] { attrs[index].AttrValue[i] }
                        });

                        // ToArray copies the buffer, so the Clear that follows does not empty the
                        // stored combination.
                        ss.Add(lsAttr.ToArray());
                        lsAttr.Clear();
                        lsAttr.AddRange(orgLsAttr);
                    }
                }

            }
        }

        /// <summary>
        /// Starts from existing variants that carry a VariantsID, then adds a variant for each new
        /// colour/size combination not already present. A kept variant is never dropped, even if
        /// its colour or size is no longer checked.
        /// </summary>
        void VariationsComputing(ProductAttribute[] attrs)
        {
            //生成当前组合属性
            if (attrs != null)
            {
                var outattrstst = GenerateVariants(attrs);

                var vnlist = new List<WishProductVariants>();
                WishProductVariants oldVn = null;
                //获取现有变种
                //将所有的重复变种进行合并
                if (Product.Variants != null && Product.Variants.Length > 0)
                {
                    // A lone variant with blank colour and size is treated as a placeholder and
                    // not kept.
                    if (!(Product.Variants.Length == 1
                        && string.IsNullOrWhiteSpace(Product.Variants[0].Color)
                        && string.IsNullOrWhiteSpace(Product.Variants[0].Size)))
                    {
                        foreach (var item in Product.Variants)
                        {
                            //老库存判断方式
                            if (!string.IsNullOrEmpty(item.VariantsID))
                            {
                                vnlist.Add(item);
                            }
                        }
                    }
                }

                //循环新属性
                //主要是循环生成的新的属性变种，因为这里很可能新增的库存变化
                foreach (var item in outattrstst)
                {
                    // Each combination yields a new variant. Colour comes from the attribute named
                    // "Color", and any other attribute sets Size.
                    var varOne = new WishProductVariants(Product) { isNew = true };
                    foreach (var attr in item)
                    {
                        if (attr.AttrName == "Color")
                        {
                            varOne.Color = attr.AttrValue[0].Value;
                        }
                        else
                        {
                            varOne.Size = attr.AttrValue[0].Value;
                        }
                    }
                    // Matching ignores case, and a null Size counts as empty. Example: "red"/"m"
                    // matches an existing "Red"/"M" variant, so no duplicate is added.
                    if (vnlist.FirstOrDefault(x => string.Equals(x.Color, varOne.Color, StringComparison.CurrentCultureIgnoreCase)
                    && string.Equals(x.Size ?? "", varOne.Size ?? "", StringComparison.CurrentCultureIgnoreCase)) is null)
                    {
                        // Also searches variants without an ID, which were not kept, so a
                        // combination that was there before takes its data from a copy of the old
                        // variant.
                        oldVn = Product.Variants?.FirstOrDefault(x => string.Equals(x.Color, varOne.Color, StringComparison.CurrentCultureIgnoreCase)
                    && string.Equals(x.Size ?? "", varOne.Size ?? "", StringComparison.CurrentCultureIgnoreCase));

                        //老的库存原来的信息的改造
                        if (oldVn is null == false)
                        {
                            varOne = oldVn.Copy(Product);
                        }

                        vnlist.Add(varOne);
                    }
                }
                // With no kept variants and no combinations, one blank variant is added, so
                // Product.Variants is never left empty.
                if (vnlist.Count == 0)
                {
                    vnlist.Add(new WishProductVariants(Product));
                }

                // The final list is ordered by VariantsID descending, using the default string
                // comparison.
                Product.Variants = vnlist.OrderByDescending(v => v.VariantsID).ToArray();
            }
        }

        /// <summary>
        /// 添加自定义尺寸属性值
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public bool AddSizeAtrtValue(string val)
        {
            // A non-blank validation error on CustomSizeValue stops the add with a message, before
            // val itself is looked at.
            if (!string.IsNullOrWhiteSpace(Error))
            {
                UserInterfaceFactory.Message.ShowMessage(lang.InputSizeError);
                return false;
            }
            if (SelectedAttr != null && !string.IsNullOrWhiteSpace(val))
            {
                var eValues = SelectedAttr.AttrValue == null ? new List<ProductAttrValue>() : new List<ProductAttrValue>(SelectedAttr.AttrValue);
                // Exact, case-sensitive match against the attribute's current values. A match is
                // only checked, not added again.
                ProductAttrValue aavalue = eValues.FirstOrDefault(v => v.Value == val);
                if (aavalue is null)
                {
                    ProductAttrValue proattrValue = new ProductAttrValue(SelectedAttr) { Value = val, 
                        DisPlayValue = val, IsUserIncrease = true ,IsCommon=true};
                    eValues.Add(proattrValue);
                    SelectedAttr.AttrValue = eValues.ToArray();
                    // SelectedAttrSize is rebuilt from the new array so the added value shows up.
                    // It is checked after the rebuild, which still counts because the same object
                    // is shared.
                    CombinationSizeAttrVal(SelectedAttr);
                    proattrValue.IsCheck = true;
                }
                else
                {
                    aavalue.IsCheck = true;
                }
                // Variants are regenerated at once, so the new or re-checked size shows up in
                // Product.Variants.
                GenerateVariants();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 添加颜色自定义属性值
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public bool AddColorAtrtValue(string val)
        {
            // Same flow as the size version, on FrequentColorAttr. It has no validation step, and
            // the new value is not marked IsCommon.
            if (FrequentColorAttr != null && !string.IsNullOrWhiteSpace(val))
            {
                var eValues = FrequentColorAttr.AttrValue == null ? new List<ProductAttrValue>() : new List<ProductAttrValue>(FrequentColorAttr.AttrValue);
                ProductAttrValue aavalue = eValues.FirstOrDefault(v => v.Value == val);
                if (aavalue is null)
                {
                    ProductAttrValue proattrValue = new ProductAttrValue(FrequentColorAttr) { Value = val, DisPlayValue = val, IsUserIncrease = true };
                    if (proattrValue is null == false)
                    {
                        eValues.Add(proattrValue);
                        FrequentColorAttr.AttrValue = eValues.ToArray();
                        proattrValue.IsCheck = true;
                    }
                    else
                    {
                        UserInterfaceFactory.Message.ShowMessage(lang.NoCustom);
                        return false;
                    }
                }
                else
                {
                    aavalue.IsCheck = true;
                }
                GenerateVariants();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 再一次从服务器初始化属性数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AgainInitialize(object sender, EventArgs e)
        {
            try
            {
                // Reloads the attribute data for the same Product, then reselects the size
                // attribute by name in the rebuilt SizeAttrsSource.
                IsWaiting = true;
                Message = lang.LoadingData;
                Initialize(Product);
                if (SelectedAttr != null)
                {
                    // The new SizeAttrsSource holds new objects, so the setter fires and rebuilds
                    // SelectedAttrSize, which Initialize had emptied. First throws if no attribute
                    // keeps the old name.
                    SelectedAttr = SizeAttrsSource.First(v => v.AttrName == SelectedAttr.AttrName);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Runs once per process, so every instance shares the same CommonPropertyBLL data.
        /// </summary>
        static SelectedAttrViewModels()
        {
            common = CommonPropertyBLL.EnsureInstance();
        }
        /// <summary>
        /// 属性选择时数据初始化
        /// </summary>
        /// <param name="product"></param>
        public SelectedAttrViewModels(WishProduct product)
        {

            // Product is set before Initialize runs, because variant generation later reads
            // this.Product.
            this.Product = product;
            Initialize(product);
        }

        private void Initialize(WishProduct product)
        {
            try
            {
                // Any exception is shown in a message box and swallowed, so construction does not
                // fail when loading data does.
                IsWaiting = true;
                Message = lang.LoadingData;
                var temppp = new List<ProductAttribute>();
                if (common.Datas.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in common.Datas)
                    {
                        var temp1 = new ProductAttribute();
                        temp1.AttrName = item.PropertyName;
                        temp1.IsCustom = true;//通用属性值可自加，是自定义属性

                        // Display, stored and Chinese values are all set from the same common
                        // property value.
                        temp1.AttrValue = item.PropertyValues.Select(i => new ProductAttrValue(temp1)
                        {
                            DisPlayValue = i.PropertyValue,
                            Value = i.PropertyValue,
                            ValueCN = i.PropertyValue
                        }).ToArray();

                        temppp.Add(temp1);
                    }
                }
                // The common property named "Color" becomes the shared colour attribute. It is
                // null if there is none, and the later ColorAttr.AttrValue lookups need it.
                ColorAttr = temppp.FirstOrDefault(a => a.AttrName == "Color");
                var ypp = new List<ProductAttrValue>();
                // The frequent colour list starts with copies of the colour values marked
                // IsCommon.
                ypp.AddRange(ProductAttrValue.Copys(ColorAttr, ColorAttr?.AttrValue.Where(v => v.IsCommon).ToArray()));


                //生成颜色常用属性

                var selectedColors = CommonMethods.GetSelectedAttrValue(product, "颜色");

                if (selectedColors != null)
                {
                    foreach (var item in selectedColors)
                    {
                        // Colours already on the product that are not yet in the list are added as
                        // copies, checked and with IsDisable set.
                        if (!ypp.Select(v => v.Value.ToLower()).Contains(item.ToLower()))
                        {
                            // This lookup ignores spaces and case, so "Light Blue" on the product
                            // matches "lightblue" in the library.
                            var attr = ColorAttr.AttrValue.FirstOrDefault(v => string.Equals(v.Value.Replace(" ", ""), item.Replace(" ", ""), StringComparison.CurrentCultureIgnoreCase));
                            if (attr is null == false)
                            {
                                var dfd = ProductAttrValue.Copy(ColorAttr, attr);
                                dfd.IsCheck = true;
                                dfd.IsDisable = true;
                                ypp.Add(dfd);//产品中有用户添加的属性值  
                            }
                            else
                            {
                                //没有用户映射的属性
                                attr = new ProductAttrValue(ColorAttr) { Value = item };
                                var dfd = ProductAttrValue.Copy(ColorAttr, attr);
                                dfd.IsCheck = true;
                                dfd.IsDisable = true;
                                ypp.Add(dfd);//产品中有用户添加的属性值  
                            }
                        }
                        else
                        {
                            // Here the colour is already in the list, and that entry is checked
                            // and has IsDisable set instead of being added again.
                            var vj = ypp.First(v => string.Equals(v.Value.Replace(" ", ""), item.Replace(" ", ""), StringComparison.CurrentCultureIgnoreCase));
                            vj.IsCheck = true;
                            vj.IsDisable = true;
                        }
                    }
                }

                if (ColorAttr != null)
                {
                    // FrequentColorAttr keeps ColorAttr's name, help text, custom flag and
                    // validation, but only the collected values.
                    FrequentColorAttr = new ProductAttribute()
                    {
                        AttrName = ColorAttr.AttrName,
                        HelpDescribe = ColorAttr.HelpDescribe,
                        IsCustom = ColorAttr.IsCustom,
                        RegularValidation = ColorAttr.RegularValidation,
                        AttrValue = ypp.ToArray()
                    };
                }
                // Once colour is taken out, the remaining common attributes serve as the size
                // attributes.
                temppp.Remove(ColorAttr);


                var dsac = CommonMethods.GetSelectedAttrValue(product, "尺码");
                // The product's current size values are passed to ProductAttribute.Copys together
                // with the size attributes.
                SizeAttrsSource = ProductAttribute.Copys(temppp.ToArray(), dsac);

                var combainTypes = new List<object>();
                combainTypes.Add(temppp.ToArray());

                AttrsSource = combainTypes;
                // Both the size list and the merge values start empty until a size attribute is
                // selected.
                _proSizeVal = SelectedAttrSize = new List<ProductAttrValue>().ToArray();
            }
            catch (Exception ex)
            {
                // Errors are shown to the user, and the finally block clears IsWaiting either way.
                MessageBoxHelper.ShowMessage(ex);
            }
            finally
            {
                IsWaiting = false;
            }
        }
    }
}
