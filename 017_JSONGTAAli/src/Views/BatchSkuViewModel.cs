/*
 * Backs batch editing of SKU codes and main SKUs for a set of Ali products from one shop. The
 * constructor hands InitDatas to ThreadProxy, which groups the products by category into
 * CategoryInfo rows, one ProductSku per SKU price, and selects the first category.
 * ProductPropertyList must then be built from the selected rows; BatchEditSku and GenerateSku use
 * it to expand a format string of bracketed placeholders into SkuCode or MainSku values.
 * SubmitChanged collects the unsaved rows of every category and sends them one product at a time
 * through ThreadProxy, with IsWaiting and WaitMessage showing progress.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Setters raise PropertyChanged only when the new value differs from the stored one. Arrays
    /// and lists are compared by reference and strings by value. RecordCategoryId and
    /// EditMainSkuRecordCategoryId never notify.
    /// </summary>
    public class BatchSkuViewModel:INotifyPropertyChanged
    {
        /// <summary>
        /// The fields are assigned before InitDatas is started because it reads _categoryBLL and
        /// _productList. CategoryList and SelectedCategory stay unset until InitDatas has finished.
        /// </summary>
        public BatchSkuViewModel(OnlineShop currentShop, AliProduct[] productList)
        {
            this._currentShop = currentShop;
            this._categoryBLL = ProductCategory2BLL.CreateInstance(this._currentShop);
            this._productList = productList;

            ThreadProxy.Execute(this.InitDatas);

        }

        /// <summary>
        /// Only read in this class. InitDatas groups it but never changes the array.
        /// </summary>
        public readonly AliProduct[] _productList;
        private readonly ProductCategory2BLL _categoryBLL;
        private readonly OnlineShop _currentShop;
        private bool _isWaiting;
        private string _waitMessage;
        #region Fields
        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors. NonSerialized keeps
        /// subscribers out of any binary serialization of the view model.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        #endregion Fields

        #region Methods
        /// <summary>
        /// Builds one CategoryInfo per known category. Example: products A (category 5, three SKU
        /// prices), B (category 5, no SKU prices) and C (category 0) give a single CategoryInfo for
        /// 5 with four rows, and C is dropped.
        /// </summary>
        private void InitDatas()
        {

            this.IsWaiting = true;
            this.WaitMessage = lang.LoadingDatas;
            try
            {
                // Groups on the CategoryId value, so every product of one category shares one
                // CategoryInfo.
                var list = this._productList.GroupBy(p => p.CategoryId);

                List<CategoryInfo> categoryInfos = new List<CategoryInfo>();
                foreach (var item in list)
                {
                    // Products whose category id is zero or negative get no row at all.
                    if (item.Key > 0)
                    {
                        var category = this._categoryBLL.GetLocalLeafCategoryById(item.Key);
                        // A category missing from the local leaf categories is skipped together
                        // with all its products.
                        if (category != null)
                        {
                            List<ProductSku> datas = new List<ProductSku>();

                            foreach (var data in item)
                            {
                                // Each SKU price becomes its own row. A product without prices
                                // still gets one row with a null SkuPrice, so it can be edited
                                // too.
                                if (data.SkuPriceList != null && data.SkuPriceList.Count>0 )
                                {
                                    foreach (var skuPrice in data.SkuPriceList)
                                    {
                                        datas.Add(new ProductSku(data, skuPrice));
                                    }
                                }
                                else
                                { 
                                    datas.Add(new ProductSku(data,null));
                                }
                            }

                            // Attributes are fetched once per category, not per product.
                            var attibutes = this._categoryBLL.GetProductAttributes(item.Key,false,true);

                            categoryInfos.Add(new CategoryInfo(category
                                , datas.ToArray()
                                , BatchSkuAttributeOption.Create(attibutes).ToArray()));
                        }
                    }
                }
                this.CategoryList = categoryInfos;
                // FirstOrDefault gives null when no category survived. Setting it also raises
                // SelectedCategoryChange.
                this.SelectedCategory = categoryInfos.FirstOrDefault();

                // The finally block still runs after this return, so the wait state is cleared on
                // success as well.
                return;
            }
            catch (Exception ex)
            {
                // On failure the message is shown and CategoryList and SelectedCategory keep their
                // previous values.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
            finally
            {
                this.IsWaiting = false;
                this.WaitMessage = String.Empty;
            }

        }


        #endregion Methods

        #region Properties
        public bool IsWaiting
        {
            get
            {
                return this._isWaiting;
            }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }
        public string WaitMessage
        {
            get
            {
                return this._waitMessage;
            }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }
        #endregion Properties

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// Reads the backing delegate because the event's custom accessors leave no field named
        /// PropertyChanged to invoke.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }

        #endregion

        #region 分类页相关属性
        private List<CategoryInfo> _categoryList;
        /// <summary>
        /// 获取分类列表
        /// </summary>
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

        private CategoryInfo _selectedCategory;

        public CategoryInfo SelectedCategory
        {
            get { return this._selectedCategory; }
            set
            {
                if (this._selectedCategory!= value)
                {
                    this._selectedCategory = value;
                    this.OnPropertyChanged("SelectedCategory");

                    // Fired with a null sender and null arguments, and only when the selection
                    // really changed.
                    if (this.SelectedCategoryChange != null)
                        this.SelectedCategoryChange(null, null);
                }
            }
        }

        public event EventHandler SelectedCategoryChange;



        #region 自动提交SKU
        /// <summary>
        /// Gathers rows from every category, not just the selected one, so edits made under other
        /// categories are submitted too. CategoryList must already be set.
        /// </summary>
        internal void SubmitChanged()
        {
            List<ProductSku> list = new List<ProductSku>();
            foreach (var item in this.CategoryList)
            {
                // Only rows whose IsChanged is NotSaved are sent. Rows marked by SetSucceed in an
                // earlier submit drop out.
                list.AddRange(item.Datas.Where(d => d.IsChanged == SkuCodeEditStatus.NotSaved).ToArray());
            }

              
           var  _productSkus= list.ToArray();
            #region 检验要保存的数据
            if (_productSkus != null)
            {


                List<KeyValuePair<AliProduct, ProductSku[]>> group = new List<KeyValuePair<AliProduct, ProductSku[]>>();
                // Grouping is by Product instance. For example, three changed rows of product A
                // and one of product B give two groups, so SubmitCurrent makes two product calls.
                foreach (var item in _productSkus.GroupBy(d => d.Product))
                {
                    group.Add(new KeyValuePair<AliProduct, ProductSku[]>(item.Key,item.ToArray()));
                }
                // The count shown is the number of rows, not products. A confirmation still
                // appears when it is zero.
                if (MessageBoxHelper.Confirm("确定提交修改的<B>" + _productSkus.Length + "</B>个属性？"))
                {
                    // SubmitCallback runs after SubmitCurrent, whether SubmitCurrent finished or
                    // failed.
                    ThreadProxy.Execute(this.SubmitCurrent, group, this.SubmitCallback);
                }
            }
            #endregion
        }

        private void SubmitCurrent(List<KeyValuePair<AliProduct, ProductSku[]>> groups)
        {
            // If VerifyAli fails, nothing is sent and IsWaiting is never set; SubmitCallback still
            // resets the wait state and reports.
            if (VerifyHelper.VerifyAli(Modules.Message, true, true))
            {
                #region 初始化本地数据加载状态选项
                this.IsWaiting = true;
                #endregion
                
                for (int i = 0; i < groups.Count; i++)
                {
                     // Progress counts products, so with two groups it shows 1/2 and then 2/2.
                     this.WaitMessage = string.Format("正在修改{0}/{1}个产品……", i+1, groups.Count);
                     JSON.GTA.Ali.BLL.Product.EnsureInstance(this._currentShop, false).EnsureLocalLatest(groups[i].Key,false,true, false, null, false,false);

                     foreach (var item in groups[i].Value)
                     {
                         // Rows are marked succeeded only after their product's EnsureLocalLatest
                         // returns. If that call throws, this group and every later group stay
                         // NotSaved.
                         item.SetSucceed();
                     }
                }
               

            }

        }

        /// <summary>
        /// 保存之后的结果回传，
        /// </summary>
        /// <param name="obj"></param>
        private void SubmitCallback(ThreadProxyCallbackResult obj)
        {
            // Clears the wait state before the message box appears, so the progress display is
            // gone while the result is shown.
            this.WaitMessage = string.Empty;
            this.IsWaiting = false;

            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                MessageBoxHelper.ShowMessage("商家编码已经全部修改成功");
            }

        }

        #endregion 自动提交SKU
        #endregion 分类页相关属性

        #region 批量修改SKU方式
        /// <summary>
        /// Pairs the arrays by index. skus needs at least as many entries as productSkus, or an
        /// IndexOutOfRangeException is thrown; extra entries are ignored.
        /// </summary>
        public void BatchModifyingSku(ProductSku[] productSkus, string[] skus)
        {
            for (int i = 0; i < productSkus.Length; i++)
            {
                productSkus[i].SkuCode = skus[i];
            }
        }
        #endregion


        #region 批量编辑时 增加生成SKU方法
        /// <summary>
        /// Expands SkuFormat for each row in array order. ProductPropertyList must already be
        /// built, and SkuFormat must not be null. Each bracketed attribute name is replaced by the
        /// value mapped in SetSkuCode, and a [start,length] token becomes a zero-padded counter.
        /// </summary>
        public void BatchEditSku(ProductSku[] productSkus)
        {
            int id = 0;
            string format = string.Empty;
            // id starts at the parsed start value, and format holds the zero padding for the
            // counter.
            GrowId(this.SkuFormat, out id, out format);
            foreach (var product in productSkus)
            {
                string sku = this.SkuFormat;

                // A blank MainSku removes its placeholder instead of leaving it in the code.
                if (!string.IsNullOrWhiteSpace(product.MainSku))
                {
                    sku = sku.Replace("[" + lang.MainSku + "]", product.MainSku);
                }
                else
                {
                    sku = sku.Replace("[" + lang.MainSku + "]", string.Empty);
                }

                // SouceSkuCode is substituted as it is, without a blank check.
                sku = sku.Replace("[" + lang.OldSkuCode + "]", product.SouceSkuCode);

                if (product.Product.PropertyList != null)
                {
                    foreach (var prooerty in product.Product.PropertyList)
                    {

                        // The name sits inside a '[' in the format, so its index is at least 1;
                        // the > 0 test is true whenever the name appears.
                        if (prooerty.Attribute != null && !string.IsNullOrEmpty(prooerty.Attribute.DisplayName) && sku.IndexOf(prooerty.Attribute.DisplayName) > 0)
                        {                            
                            SetSkuCode(ref sku, prooerty.Attribute.DisplayName, prooerty.AttrValue);                            
                        }
                    }
                }

                if (product.SkuPrice != null)
                {
                    foreach (var skuProperty in product.SkuPrice.SkuPropertyList)
                    {
                        if (sku.IndexOf(skuProperty.Attr.DisplayName) > 0)
                        {
                            // A custom value set on the row wins over the English name of the
                            // chosen value, which is also the order SetProductPropertyList used to
                            // record options.
                            if (!string.IsNullOrWhiteSpace(skuProperty.CustomAttrValue))
                            {
                                SetSkuCode(ref sku, skuProperty.Attr.DisplayName, skuProperty.CustomAttrValue);                            
                            }
                            else
                            {
                                SetSkuCode(ref sku, skuProperty.Attr.DisplayName, skuProperty.AttrValue.Names.NameEn);
                            }
                        }
                    }
                }

                id++;
                //格式化数字
                sku = Regex.Replace(sku, @"\[\d+,\d+\]", String.Format("{0:" + format+ "}", id - 1));
                // Strips the remaining bracketed tokens, such as names with no matching option,
                // and then all spaces. A token containing '-' is not matched and stays in the
                // code.
                product.SkuCode = Regex.Replace(sku, @"\[[^\]-]+\]", "").Replace(" ", "");
            }
        }
        #endregion

        #region 提出ID规则
        //提出ID规则
        private void GrowId(string sku, out int start,out string format)
        {
            // Reads the first [start,length] token of the format. If none is found, or a number
            // does not parse, start and length stay 0.
            start = 0;        
            int len = 0;
            
            //如果填有id规则
            Match match = Regex.Match(sku, @"\[\d+,\d+\]");
            // Regex.Match never returns null. With no token, match.ToString() is empty, no digits
            // are found, and both values stay 0.
            if (match != null)
            {
                //数字
                MatchCollection numberMatches = Regex.Matches(match.ToString(), @"\d+");
                //起始数字0，长度
                
                if (numberMatches != null && numberMatches.Count == 2)
                {
                    int.TryParse(numberMatches[0].ToString(), out start);
                    int.TryParse(numberMatches[1].ToString(), out len);
                }
            }

            // Builds one '0' per digit of length, with at least one. Example: [10,3] gives start
            // 10 and format 000, so the counter prints 010, 011 and so on.
            format = "0";
            for (int i = 1; i < len; i++)
            {
                format = string.Format(format + "{0}", "0");
            }
        }
        #endregion

        #region 批量修改中修改更新 SKU
        //查找这个属性的属性值，设置SKU编号
        private void SetSkuCode(ref  string sku, string attributeName, string attributeValue)
        {
            // ProductPropertyList must be non-null, so one of the property-list builders has to
            // run first.
            var skuOption = ProductPropertyList.FirstOrDefault(p => p.PropertyName == attributeName);
            SkuPropertyValueOption skuValue = null;

            if (skuOption != null)
            {
                // Matches on OldPropertyName, the original value, so a PropertyValue edited in the
                // option list still maps from the product's real attribute value.
                skuValue = skuOption.SkuPropertyValues.FirstOrDefault(v => v.OldPropertyName == attributeValue);

            }

            if (skuValue != null)
            {                
                // The edited PropertyValue replaces the placeholder, which is how the user's short
                // codes reach the SKU.
                sku = sku.Replace("[" + attributeName + "]", skuValue.PropertyValue);                
            }
            else
            {
                // An unmapped value removes the placeholder, so nothing of the raw attribute value
                // reaches the SKU.
                sku = sku.Replace("[" + attributeName + "]", string.Empty);
            }
        }
      
        long _recordCategoryId;
        /// <summary>
        /// Plain storage with no change notification. It is not read anywhere in this class.
        /// </summary>
        public long RecordCategoryId
        {
            get
            {
                return _recordCategoryId;
            }
            set
            {
                _recordCategoryId = value;
            }
        }

        private string _skuFormat;
        /// <summary>
        /// The pattern BatchEditSku expands. Both property-list builders reset it to an empty
        /// string.
        /// </summary>
        public string SkuFormat
        {
            get
            {
                return this._skuFormat;
            }
            set
            {
                if (this._skuFormat != value)
                {
                    this._skuFormat = value;
                    this.OnPropertyChanged("SkuFormat");
                }
            }
        }
        #endregion







        #region 批量编辑页面
        /// <summary>
        /// Holds the names offered as placeholders: the option names, sku options first, followed
        /// by the OldSkuCode, MainSku and GrowthId labels.
        /// </summary>
        private string[] _propertyNameList;
        /// <summary>
        /// 获取当前属性名称
        /// </summary>
        public string[] PropertyNameList
        {
            get
            {
                return this._propertyNameList;
            }
            set
            {
                if (this._propertyNameList !=value)
                {
                    this._propertyNameList = value;
                    this.OnPropertyChanged("PropertyNameList");
                }
            }
        }



        /// <summary>
        /// Replaced as a whole by SetProductPropertyList, and read by SetSkuCode and
        /// InitEditMainSkuData.
        /// </summary>
        private ObservableCollection<SkuPropertyOption> _productPropertyList;
        /// <summary>
        /// 获取当前属性下属性值
        /// </summary>
        public ObservableCollection<SkuPropertyOption> ProductPropertyList
        {
            get { return _productPropertyList; }
            set {
                if (_productPropertyList != value)
                {
                    _productPropertyList = value;
                    this.OnPropertyChanged("ProductPropertyList");
                }
            }
        }




        private List<ProductSku> productSku = new List<ProductSku>();

        //初始化属性列表
        public ProductSku[] InitSetProductProperList()
        {
            // SelectedCategory must not be null. Returns the same array that was used to build the
            // options.
            this.SetProductPropertyList(this.SelectedCategory.Datas);
            SkuFormat = string.Empty;
            return this.SelectedCategory.Datas;
        }

        //传递筛选出来的产品列表，生成该类产品的相关属性
        public ProductSku[] SetSelectProductProperList(ProductSku[] productSkus)
        {
            // Same as InitSetProductProperList, but for a filtered set of rows chosen by the
            // caller.
            this.SetProductPropertyList(productSkus);
            SkuFormat = string.Empty;
            return productSkus;
        }

        /// <summary>
        /// Merges the attribute values of all given rows into one option per property name.
        /// </summary>
        private void SetProductPropertyList(ProductSku[] productSkus)
        {
            try
            {
                // For a null or empty input nothing changes: the old options, names and collection
                // remain.
                if (productSkus != null && productSkus.Any())
                {
                    //一个新的集合
                    ProductPropertyList = new ObservableCollection<SkuPropertyOption>();

                    foreach (var item in productSkus)
                    {
                        //普通属性，非sku属性
                        if (item.Product != null && item.Product.PropertyList != null && item.Product.PropertyList.Any())
                        {
                            foreach (var property in item.Product.PropertyList)
                            {
                                // Only ordinary attributes entered as free input become options;
                                // attributes with other show types are ignored.
                                if (property.Attribute != null && property.Attribute.AttributeShowTypeValue == AliProductAttributeShowTypes.input)
                                {
                                    setPropertyList(property.Attribute.DisplayName, property.AttrValue, false);                                    
                                }
                            }
                        }

                        //sku属性
                        if (item.SkuPrice != null && item.SkuPrice.SkuPropertyList != null && item.SkuPrice.SkuPropertyList.Any())
                        {
                            foreach (var property in item.SkuPrice.SkuPropertyList)
                            {
                                if (!string.IsNullOrWhiteSpace(property.CustomAttrValue))
                                {
                                    setPropertyList(property.Attr.DisplayName, property.CustomAttrValue,true);
                                }
                                else
                                {
                                    setPropertyList(property.Attr.DisplayName, property.AttrValue.Names.NameEn, true);
                                }
                            }
                        }
                    }
                    List<string> names = new List<string>();
                    //将属性排序
                    if (this.ProductPropertyList.Count > 0 && this.ProductPropertyList.Any())
                    {
                        foreach (var item in this.ProductPropertyList)
                        {
                            // Values are sorted by their original text so the list is stable
                            // whatever order the rows came in.
                            if (item.SkuPropertyValues != null && item.SkuPropertyValues.Any())
                                item.SkuPropertyValues = item.SkuPropertyValues.OrderBy(s => s.OldPropertyName).ToList();
                        }
                        // OrderByDescending on a bool puts sku options first. The sort is stable,
                        // so the options keep their first-seen order within each group.
                        this.ProductPropertyList = new ObservableCollection<SkuPropertyOption>(this.ProductPropertyList.OrderByDescending(s => s.IsSku));//属性排属性值的序
                        names = this.ProductPropertyList.Select(s => s.PropertyName).ToList();
                    }

                    // The three fixed placeholders always come after the property names, even when
                    // no property was found.
                    names.Add(lang.OldSkuCode);
                    names.Add(lang.MainSku);
                    names.Add(lang.GrowthId);

                    this.PropertyNameList = names?.ToArray();//设置属性名称
                }
            }
            catch (Exception ex)
            {
                // Rethrows with only the message, so callers see a plain Exception without the
                // original type.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds propertyValue under propertyName, creating the option on first sight. The first
        /// call for a name fixes its IsSku, even if the same name later appears as the other kind.
        /// </summary>
        private void setPropertyList(string propertyName, string propertyValue,bool isSku)
        {
            var propertyOption = ProductPropertyList.FirstOrDefault(p => p.PropertyName == propertyName); 
            if (propertyOption != null)
            {
                if (!string.IsNullOrWhiteSpace(propertyValue)) //找这个产品属性值列表里有没有一样的
                {
                    
                    if (propertyOption.SkuPropertyValues == null)
                        propertyOption.SkuPropertyValues = new List<SkuPropertyValueOption>();

                    // Duplicates are found through PropertyValue, which equals OldPropertyName
                    // when the value is added, so each distinct value appears once.
                    if (propertyOption.SkuPropertyValues.FirstOrDefault(s => s.PropertyValue == propertyValue) == null)
                    {
                        SkuPropertyValueOption categoryOptionValue = new SkuPropertyValueOption();

                        categoryOptionValue.PropertyValue = propertyValue;
                        categoryOptionValue.OldPropertyName = propertyValue;
                        propertyOption.SkuPropertyValues.Add(categoryOptionValue);
                    }
                }
            }
            else
            {
                // A blank first value still creates the option, but its value list stays null
                // until a non-blank value arrives.
                SkuPropertyOption categoryOption = new SkuPropertyOption();

                categoryOption.PropertyName = propertyName;
                categoryOption.IsSku = isSku;    
                if (!string.IsNullOrWhiteSpace(propertyValue))
                {


                    if (categoryOption.SkuPropertyValues == null)
                        categoryOption.SkuPropertyValues = new List<SkuPropertyValueOption>();

                    //需要保存的属性值 
                    SkuPropertyValueOption categoryOptionValue = new SkuPropertyValueOption();

                    categoryOptionValue.PropertyValue = propertyValue;
                    categoryOptionValue.OldPropertyName = propertyValue;

                    categoryOption.SkuPropertyValues.Add(categoryOptionValue);
                }
                // Added through ObservableCollectionExt.AddForThread rather than Add.
                ObservableCollectionExt.AddForThread(ProductPropertyList, categoryOption);

            }
        }
        #endregion



        #region // 批量编辑主SKU

       /// <summary>
       /// Holds one row per product, with a null SkuPrice, separate from the category rows.
       /// ImportMainSku copies the results back.
       /// </summary>
       ProductSku[] _products;
        /// <summary>
        ///编辑主SKU时的数据源
        /// </summary>
        public ProductSku[] Products
        {
            get
            {
                return this._products;
            }
            set
            {
                if (this._products != value)
                {
                    this._products = value;
                    this.OnPropertyChanged("Products");
                }
            }
        }


        /// <summary>
        /// Placeholder names for MainSkuFormat: the non-sku option names, then the GrowthId and
        /// SeqId labels.
        /// </summary>
        List<string> _propertyNames;
        /// <summary>
        /// 编辑主SKU时的详细属性
        /// </summary>
        public List<string> PropertyNames
        {
            get
            {
                return this._propertyNames;
            }
            set
            {
                if (this._propertyNames != value)
                {
                    this._propertyNames = value;
                    this.OnPropertyChanged("PropertyNames");
                }
            }
        }
        string _mainSkuFormat;
        public string MainSkuFormat
        {
            get
            {
                return this._mainSkuFormat;
            }
            set
            {
                if (this._mainSkuFormat != value)
                {
                    this._mainSkuFormat = value;
                    this.OnPropertyChanged("MainSkuFormat");
                }
            }
        }



        /// <summary>
        /// Remembers which category Products was built for, so a later call for the same category
        /// keeps the user's edits.
        /// </summary>
        public long EditMainSkuRecordCategoryId
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilds only when the selected category changed. The default 0 means the first call
        /// builds, unless the category id is 0. ProductPropertyList must already exist.
        /// </summary>
        public void InitEditMainSkuData()
        {

            if (this.EditMainSkuRecordCategoryId != this.SelectedCategory.Category.ID)
            {
                this.EditMainSkuRecordCategoryId = this.SelectedCategory.Category.ID;
                this.MainSkuFormat = string.Empty;

                var products = this.SelectedCategory.Datas.ToList();

                List<ProductSku> datas = new List<ProductSku>();
                // Keeps the first row of each product id. Rows of product 7 (three) and product 9
                // (two) give two entries.
                products = products.Where((x, i) => products.FindIndex(f => { return f.Product.ID == x.Product.ID; }) == i).ToList();
                foreach (var item in products)
                {
                    // Each new row starts from the category row's current MainSku, so existing
                    // main SKUs are shown for editing.
                    ProductSku data = new ProductSku(item.Product,null);
                    data.MainSku = item.MainSku;
                    datas.Add(data);
                }
                this.Products = datas.ToArray();

                //加载有分类的属性
                this.PropertyNames = this.ProductPropertyList.Where(p => p.IsSku == false).Select(p => p.PropertyName).ToList();
                // The two fixed placeholders are added after the non-sku property names.
                this.PropertyNames.Add(lang.GrowthId);
                this.PropertyNames.Add(lang.SeqId);

                // datas was copied by ToArray into Products, so clearing these lists does not
                // empty Products.
                datas.Clear();
                products.Clear();
            }
           

           
        }


        /// <summary>
        /// Like BatchEditSku, but only ordinary product attributes and the counter are substituted,
        /// and the result goes to MainSku. Products and MainSkuFormat must be set.
        /// </summary>
        public void GenerateSku()
        {
            int id = 0;
            string format = string.Empty;
            GrowId(this.MainSkuFormat, out id, out format);
            foreach (var product in this.Products)
            {
                string sku = this.MainSkuFormat;

                if (product.Product.PropertyList != null)
                {
                    foreach (var prooerty in product.Product.PropertyList)
                    {

                        if (prooerty.Attribute != null && !string.IsNullOrEmpty(prooerty.Attribute.DisplayName) && sku.IndexOf(prooerty.Attribute.DisplayName) > 0)
                        {
                            SetSkuCode(ref sku, prooerty.Attribute.DisplayName, prooerty.AttrValue);
                        }
                    }
                }

                id++;
                //格式化数字
                sku = Regex.Replace(sku, @"\[\d+,\d+\]", String.Format("{0:" + format + "}", id - 1));
                product.MainSku = Regex.Replace(sku, @"\[[^\]-]+\]", "").Replace(" ", "");
                // The SeqId placeholder is removed by the cleanup above, and the product id is
                // then added at the end of the code, wherever the placeholder stood.
                if (this.MainSkuFormat.Contains("[" + lang.SeqId + "]"))
                {
                    product.MainSku += product.Product.ID.ToString();
                }
            }
        }

        /// <summary>
        /// Copies each product's generated MainSku to every category row of that product. Products
        /// must come from InitEditMainSkuData for this category; otherwise no match is found and
        /// reading MainSku throws.
        /// </summary>
        public void ImportMainSku()
        {
            var datas = this.SelectedCategory.Datas;
            for (int i = 0; i < datas.Length; i++)
            {
                var data = datas[i];
                data.MainSku = this.Products.FirstOrDefault(p => p.Product.ID == data.Product.ID).MainSku;
            }
        }
        #endregion
    }
}
