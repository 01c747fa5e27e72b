/*
 * Defines a batch-edit step that rewrites the prices of a product's SKU rows, plus the argument
 * object the user fills in to drive it. The argument holds a shop, a category, that category's
 * attributes with the values the user ticked, an edit mode and a number. Picking a category loads
 * its attributes on a background thread, while deserializing loads them synchronously with that
 * refresh suppressed. At processing time the ticked values are expanded into every combination,
 * and each existing SKU whose property values cover some combination has its price changed by the
 * chosen mode.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.Entity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// Processor that edits the SKU price list of one SkuPropertyInfo at a time, using the
    /// attribute values ticked in its argument to decide which SKU rows are touched.
    /// </summary>
    class SkupropertyPriceProcessor : ProcessorBase<SkuPropertyInfo, ProductSkupropertyPriceAttributeArgument>
    {
        /// <summary>
        /// Shop handed to every default argument, so attribute lookups run against the same shop;
        /// the constructor rejects null.
        /// </summary>
        private readonly OnlineShop _currentShop;
        public SkupropertyPriceProcessor(OnlineShop currentShop)
        {
            if (currentShop == null) throw new ArgumentNullException("currentShop");
            this._currentShop = currentShop;
        }

        public override string DataTemplateKey
        {
            get { return "SkupropertyPriceProcessor"; }
        }

        public override string Title
        {
            get { return "多条件价格修改"; }
        }

        /// <summary>
        /// Each fresh argument is bound to the processor's shop, which it needs later to load
        /// category attributes.
        /// </summary>
        protected override ProductSkupropertyPriceAttributeArgument GetArgumentDefault()
        {
            return new ProductSkupropertyPriceAttributeArgument(this._currentShop);
        }

        /// <summary>
        /// Mutates the SKU prices of the given value in place and returns the same instance;
        /// nothing changes when the argument, the price list or the attribute list is missing, or
        /// when no attribute has a ticked value.
        /// </summary>
        protected override SkuPropertyInfo Process(SkuPropertyInfo value, ProductSkupropertyPriceAttributeArgument argument)
        {
            ProductSkupropertyPriceAttributeArgument arg = argument;
            if (arg != null && value.SkuPriceList != null && value.SkuPriceList.Count > 0 &&
                arg.AttributeList != null)
            {
                // Only attributes with at least one ticked value take part; if none are ticked the
                // value is returned untouched.
                List<AliProductAttribute2ForSku> atts =
                    argument.AttributeList.Where(t => t.SelectedCount > 0).ToList();
                if (atts != null && atts.Count > 0)
                {
                    // Built once per call, because the ticked combinations are the same for every
                    // SKU row of this value.
                    SkuPropertyInfo txtSkuProperty = GetSkuPropertyInfo(argument);
                    foreach (AliProductSkuPrice aliProductSkuPrice in value.SkuPriceList)
                    {
                        // Ends as true only when the inner loop breaks on a combination whose
                        // every AttrValueId appears in this SKU row's properties, i.e. the row
                        // matches that combination.
                        bool f = true;
                        foreach (var productSkuPrice in txtSkuProperty.SkuPriceList)
                        {
                            f = true;
                            // A combination with more properties than the SKU row cannot be
                            // contained in it, so it is rejected without the per-value search.
                            if (productSkuPrice.SkuPropertyList.Count > aliProductSkuPrice.SkuPropertyList.Count)
                            {
                                f = false;
                                continue;
                            }


                            // Rejects the combination if any of its AttrValueIds is absent from
                            // the SKU row, so a row with extra, unselected properties can still
                            // match.
                            if (productSkuPrice.SkuPropertyList.Any(skuPriceNewSkuProperty => aliProductSkuPrice.SkuPropertyList.FirstOrDefault(
                                    t => t.AttrValueId == skuPriceNewSkuProperty.AttrValueId) == null))
                            {
                                f = false;
                            }

                            if (f) break;
                        }

                        // Rows matching no combination keep their price; SkuPriceVal.Value is only
                        // read for matching rows and throws if the value was never set.
                        if (!f) continue;
                        switch (argument.SelectNumberEdit)
                        {
                            case NumberEditType.Replace:
                                aliProductSkuPrice.SkuPrice = argument.SkuPriceVal.Value;
                                break;
                            case NumberEditType.Plus:
                                aliProductSkuPrice.SkuPrice += argument.SkuPriceVal.Value;
                                break;
                            case NumberEditType.Minus:
                                aliProductSkuPrice.SkuPrice -= argument.SkuPriceVal.Value;
                                break;
                            case NumberEditType.Multiply:
                                aliProductSkuPrice.SkuPrice *= argument.SkuPriceVal.Value;
                                break;
                            case NumberEditType.Division:
                                aliProductSkuPrice.SkuPrice /= argument.SkuPriceVal.Value;
                                break;
                            // Adds a percentage of the current price, e.g. price 200 with value 15
                            // gives 200 + 200*15/100 = 230.
                            case NumberEditType.PercentPlus:
                                aliProductSkuPrice.SkuPrice = aliProductSkuPrice.SkuPrice +
                                                              (aliProductSkuPrice.SkuPrice *
                                                               argument.SkuPriceVal.Value/100);
                                break;
                            // Subtracts a percentage, e.g. price 200 with value 15 gives 200 - 30
                            // = 170.
                            case NumberEditType.PercentMinus:
                                aliProductSkuPrice.SkuPrice = aliProductSkuPrice.SkuPrice -
                                                              (aliProductSkuPrice.SkuPrice *
                                                               argument.SkuPriceVal.Value/100);
                                break;
                            default:
                                // Any edit mode outside the seven handled here stops processing
                                // with an exception.
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Expands the ticked attribute values into one AliProductSkuPrice per combination, so
        /// Process can test SKU rows against each combination.
        /// </summary>
        private SkuPropertyInfo GetSkuPropertyInfo(ProductSkupropertyPriceAttributeArgument argument)
        {
            List<AliProductSkuProperty> skuPropertyList = new List<AliProductSkuProperty>();
            List<List<AliProductSkuProperty>> skuPropertyTable = new List<List<AliProductSkuProperty>>();

            if (argument.AttributeList != null)
            {
                foreach (var productAttribute in argument.AttributeList)
                {
                    // Each attribute with ticked values contributes one row to skuPropertyTable,
                    // holding its ticked values in the order of its Values list.
                    if (productAttribute.SelectedCount > 0)
                    {
                        // Ids of the ticked items, used to pick the matching entries out of
                        // Values.
                        var selectedValues = new List<long>();
                        if (productAttribute.SelectedCount > 0)
                        {
                            foreach (var productAttributeValue in productAttribute.SelectedItems)
                            {
                                selectedValues.Add(productAttributeValue.Id);
                            }
                        }
                        var recomputeSkuProperty = new List<AliProductSkuProperty>();

                        // A ticked Id that is not present in Values yields no property, so a row
                        // can end up shorter than SelectedCount.
                        foreach (var productAttributeValue in productAttribute.Values)
                        {

                            if (selectedValues.Contains(productAttributeValue.Id))
                            {
                                var att = new AliProductSkuProperty(productAttribute, productAttributeValue);
                                recomputeSkuProperty.Add(att);
                            }

                        }
                        // skuPropertyList collects every selected property flat, while
                        // skuPropertyTable keeps them grouped per attribute for the cross product
                        // below.
                        skuPropertyList.AddRange(recomputeSkuProperty);
                        skuPropertyTable.Add(recomputeSkuProperty);
                    }
                }
            }
            // The fifth constructor argument carries the entered price value, which is read back
            // as ProductPrice when no other price source exists.
            SkuPropertyInfo txtSkuProperty = new SkuPropertyInfo(0, null, null, null, argument.SkuPriceVal.Value, 0);
            var skuPriceList = new List<AliProductSkuPrice>();
            if (skuPropertyTable.Count > 0)
            {
                // rowNumArray[i] holds how many combinations the rows from i onward produce, with
                // a trailing 1 as the base case.
                int[] rowNumArray = new int[skuPropertyTable.Count + 1];
                rowNumArray[skuPropertyTable.Count] = 1;
                for (int i = skuPropertyTable.Count - 1; i >= 0; i--)
                {
                    // Example: two rows of sizes 2 and 3 give rowNumArray = [6, 3, 1], so 6
                    // combinations in total.
                    rowNumArray[i] = rowNumArray[i + 1] * skuPropertyTable[i].Count;
                }
                // Walks combination indexes as a mixed-radix number in which the last row varies
                // fastest.
                for (int i = 0; i < rowNumArray[0]; i++)
                {
                    AliProductSkuProperty[] productSku = new AliProductSkuProperty[skuPropertyTable.Count];
                    for (int j = 0; j < skuPropertyTable.Count; j++)
                    {
                        // Picks the digit for row j; with sizes 2 and 3 and i = 4, row 0 takes
                        // index (4%6)/3 = 1 and row 1 takes index (4%3)/1 = 1.
                        productSku[j] = skuPropertyTable[j][(i % rowNumArray[j]) / rowNumArray[j + 1]];
                    }

                    AliProductSkuPrice productSkuPrice = new AliProductSkuPrice(productSku);
                    AliProductSkuPrice productSkuPriceOld;
                    // Price, code and stock are taken from a matching entry in the list currently
                    // on txtSkuProperty when one is found.
                    if (TryGetOldValue(txtSkuProperty.SkuPriceList, productSkuPrice.SkuPropertyList,
                        out productSkuPriceOld))
                    {
                        productSkuPrice.SkuPrice = productSkuPriceOld.SkuPrice;
                        productSkuPrice.SkuCode = productSkuPriceOld.SkuCode;
                        productSkuPrice.IpmSkuStock = productSkuPriceOld.IpmSkuStock;
                    }
                    else if (txtSkuProperty.SkuPriceList != null && txtSkuProperty.SkuPriceList.Count > 0)
                    {
                        // Without a match but with existing entries, the new combination gets the
                        // highest existing price.
                        productSkuPrice.SkuPrice = txtSkuProperty.SkuPriceList.Max(s => s.SkuPrice);
                    }
                    else
                    {
                        // With no entries at all, the price falls back to ProductPrice set in the
                        // constructor above.
                        productSkuPrice.SkuPrice = txtSkuProperty.ProductPrice;
                    }

                    skuPriceList.Add(productSkuPrice);
                }
                // Both lists are exposed read-only once every combination has been generated.
                txtSkuProperty.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(skuPropertyList);
                txtSkuProperty.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(skuPriceList);
            }
            else
            {
                // No attribute had ticked values, so the result carries no properties and no
                // prices.
                txtSkuProperty.SkuPropertyList = null;
                txtSkuProperty.SkuPriceList = null;
            }
            return txtSkuProperty;
        }

        /// <summary>
        /// Looks for an existing SKU price whose properties relate to the requested set, and
        /// returns a copy carrying its price, code and stock; false when either list is null or
        /// empty or nothing qualifies.
        /// </summary>
        private static bool TryGetOldValue(ReadOnlyCollection<AliProductSkuPrice> oldSkuPriceList,
            IList<AliProductSkuProperty> skuPropertyList,
            out AliProductSkuPrice result)
        {
            if (oldSkuPriceList != null && oldSkuPriceList.Count > 0 && skuPropertyList != null &&
                skuPropertyList.Count > 0)
            {

                foreach (var productSkuPrice in oldSkuPriceList)
                {
                    var oldSkuPropertyList = productSkuPrice.SkuPropertyList;
                    // Reading the predicate Contains as a test that some element matches, an entry
                    // is skipped only when the requested set has a value it lacks and it is not a
                    // smaller subset of the requested set; so it qualifies when it covers every
                    // requested value, or when it has fewer values, all of them requested.
                    if (oldSkuPropertyList.Count >= skuPropertyList.Count ||
                        oldSkuPropertyList.Contains(s => !skuPropertyList.Contains(s2 => s2.AttrValueId == s.AttrValueId)))
                    {
                        if (skuPropertyList.Contains(s => !oldSkuPropertyList.Contains(s2 => s2.AttrValueId == s.AttrValueId)))
                        {
                            continue;
                        }
                    }
                    // Rebuilds the property list in the old entry's order, swapping in the
                    // requested property object wherever AttrValueIds match and keeping the old
                    // one otherwise.
                    IList<AliProductSkuProperty> tempList = new List<AliProductSkuProperty>();
                    foreach (AliProductSkuProperty oldSkuProperty in productSkuPrice.SkuPropertyList)
                    {
                        var n = skuPropertyList.FirstOrDefault(m => m.AttrValueId == oldSkuProperty.AttrValueId);
                        if (n != null)
                        {
                            tempList.Add(n);
                        }
                        else
                        {
                            tempList.Add(oldSkuProperty);
                        }
                    }
                    // The first qualifying entry wins; later entries are not considered.
                    result = new AliProductSkuPrice(tempList)
                    {
                        IpmSkuStock = productSkuPrice.IpmSkuStock,
                        SkuPrice = productSkuPrice.SkuPrice,
                        SkuCode = productSkuPrice.SkuCode
                    };
                    return true;


                }
            }
            result = null;
            return false;
        }
    }


    /// <summary>
    /// Editable settings for the price processor; it exposes change notifications for binding,
    /// reports validation through IDataErrorInfo, and saves or restores itself as JSON.
    /// </summary>
    class ProductSkupropertyPriceAttributeArgument : ProcessorConvert, IDataErrorInfo, ISelectedCategoryIdArgument
    {
        /// <summary>
        /// When false, setting SelectedCategoryId does not start the background attribute load;
        /// DeserializeObject clears it while it fills the properties itself.
        /// </summary>
        private bool IsRefresh = true;
        public ProductSkupropertyPriceAttributeArgument(OnlineShop currentShop)
        {
            if (currentShop == null) throw new ArgumentNullException("currentShop");
            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// 当前店铺
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// Edit modes offered for selection, matching the cases Process handles.
        /// </summary>
        public NumberEditType[] NumberEditTypes
        {
            get
            {
                NumberEditType[] array = new NumberEditType[]{ NumberEditType.Replace, NumberEditType.Plus,
                    NumberEditType.Minus, NumberEditType.Multiply, NumberEditType.Division,NumberEditType.PercentPlus,NumberEditType.PercentMinus };
                return array;
            }
        }

        private long? _selectedCategoryId;

        /// <summary>
        /// 已选中类目ID
        /// </summary>
        public long? SelectedCategoryId
        {
            get
            {
                return _selectedCategoryId;
            }
            set
            {
                // Only a real change notifies and reloads, so reassigning the same category does
                // not refetch its attributes.
                if (_selectedCategoryId != value)
                {
                    _selectedCategoryId = value;
                    OnPropertyChanged("SelectedCategoryId");
                    //更换类目,相应属性列表也需要改变
                    if (IsRefresh)
                    {
                        BeginLoadAttribute();
                    }
                }
            }
        }

        private void BeginLoadAttribute()
        {
            // A null or non-positive category clears the attribute list instead of loading.
            if (SelectedCategoryId != null && SelectedCategoryId > 0)
            {
                IsLoadAttributeList = true;
                // Fetches the category's attributes off the calling thread and passes the
                // requested category Id as the tag, so EndLoadAttribute can tell which request
                // returned.
                ThreadProxy.Execute(ProductCategory2BLL.CreateInstance(CurrentShop).GetProductAttributes,
                    SelectedCategoryId.Value, false, true, EndLoadAttribute, SelectedCategoryId.Value);
            }
            else
            {
                IsLoadAttributeList = false;
                this.AttributeList = null;
            }
        }

        /// <summary>
        /// 类目属性初始化结果回调
        /// </summary>
        /// <param name="obj"></param>
        private void EndLoadAttribute(ThreadProxyCallbackResult obj)
        {
            // The tag is the category this load was started for.
            long tag = (long)obj.Tag;

            // Results for a category that is no longer selected are dropped, so a slow earlier
            // load cannot overwrite the list of a later choice.
            if (tag == SelectedCategoryId)
            {
                IsLoadAttributeList = false;

                if (obj.HasError)
                {
                    this.AttributeList = null;
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }

                // Only the AliProductAttribute2ForSku entries of the result are kept, ordered by
                // Spec; any other result type leaves the list null.
                var atts = obj.Result as AliProductAttribute2[];

                if (atts != null)
                {
                    AttributeList =
                        new ReadOnlyCollection<AliProductAttribute2ForSku>(
                            (from s in atts.OfType<AliProductAttribute2ForSku>()
                             orderby s.Spec
                             select s).ToArray());
                }
                else
                {
                    AttributeList = null;
                }
            }
        }

        private bool _isLoadAttributeList;

        /// <summary>
        /// 属性列表加载中...
        /// </summary>
        public bool IsLoadAttributeList
        {
            get
            {
                return _isLoadAttributeList;
            }
            set
            {
                if (_isLoadAttributeList != value)
                {
                    _isLoadAttributeList = value;
                    OnPropertyChanged("IsLoadAttributeList");
                }
            }
        }

        private ReadOnlyCollection<AliProductAttribute2ForSku> _attributeList;

        /// <summary>
        /// 产品属性
        /// </summary>
        public ReadOnlyCollection<AliProductAttribute2ForSku> AttributeList
        {
            get
            {
                return _attributeList;
            }
            private set
            {
                if (_attributeList != value)
                {
                    _attributeList = value;
                    OnPropertyChanged("AttributeList");
                }
            }
        }

        /// <summary>
        /// Operand of the edit: the new price for Replace, the amount for Plus, Minus, Multiply and
        /// Division, or the percentage for the two percent modes.
        /// </summary>
        private double? _skuPriceVal;
        /// <summary>
        /// 价格值
        /// </summary>
        public double? SkuPriceVal
        {
            get
            {
                return _skuPriceVal;
            }
            set
            {
                if (_skuPriceVal != value)
                {
                    _skuPriceVal = value;
                    OnPropertyChanged("SkuPriceVal");
                }
            }
        }

        private NumberEditType _selectNumberEdit = NumberEditType.Replace;
        /// <summary>
        /// 修改方式
        /// </summary>
        public NumberEditType SelectNumberEdit
        {
            get
            {
                return _selectNumberEdit;
            }
            set
            {
                if (_selectNumberEdit != value)
                {
                    _selectNumberEdit = value;
                    OnPropertyChanged("SelectNumberEdit");
                }
            }
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Combines the messages of the three validated properties, one per line, leaving out the
        /// ones that pass; an empty string means the argument is valid.
        /// </summary>
        public string Error
        {
            get
            {
                string[] errs = new string[]
                {
                    this["SelectedCategoryId"],this["SkuPriceVal"],this["AttributeList"]
                };
                return string.Join(Environment.NewLine, errs.Where(e => !String.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectedCategoryId":
                        // A null or non-positive category counts as missing.
                        if (this.SelectedCategoryId == null || this.SelectedCategoryId <= 0)
                        {
                            return lang.EmptyValueMessage;
                        }
                        break;
                    case "AttributeList":
                        // Fails both when the category has no attributes and when none of them has
                        // a ticked value, since Process would then change nothing.
                        if (AttributeList == null || AttributeList.Count < 1)
                        {
                            return "产品属性值不能为空";
                        }
                        if (AttributeList.FirstOrDefault(t => t.SelectedCount > 0) == null)
                        {
                            return "请选择需改变价格的属性";
                        }
                        break;
                    case "SkuPriceVal":
                        // Values below 0.001, including zero and negatives, are reported as not
                        // filled in.
                        if (this.SkuPriceVal == null || this.SkuPriceVal == null || this.SkuPriceVal < 0.001)
                        {
                            return "请填写期望修改后的价格";
                        }
                        break;
                }
                return string.Empty;
            }
        }
        #endregion

        public override string ToString()
        {
            // Summary text built from the edit mode's display name and the value; empty until a
            // value is entered.
            if (this.SkuPriceVal != null)
            {
              
                    return "所选属性价格" + this.SelectNumberEdit.GetDisplayName() + " " +
                           this.SkuPriceVal.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <returns></returns>
        public override string SerializeObject()
        {
            // AttributeList must be non-null here; each attribute's Read result is flattened into
            // one list of property records.
            List<AliProductProperty> productPropertyList = new List<AliProductProperty>();
            foreach (AliProductAttribute2ForSku productAttribute in AttributeList)
            {
                productPropertyList.AddRange(productAttribute.Read());
            }
            // Saved shape: category Id, edit mode, value and the selected property records, which
            // DeserializeObject reads back under the same names.
            var f = new
            {
                SelectedCategoryId = this.SelectedCategoryId,
                SelectNumberEdit = SelectNumberEdit,
                SkuPriceVal = this.SkuPriceVal,
                AliProductPropertylist = new ArrayList()
            };
            foreach (var item in productPropertyList)
            {
                f.AliProductPropertylist.Add(new
                {
                    attrId = item.AttrId,
                    attrValueId = item.AttrValueId,
                    attrValueEnd = item.AttrValueEnd,
                    attrValueStart = item.AttrValueStart,
                    attrValueUnit = item.AttrValueUnit
                });
            }
            return base.SerializeObject(f);
        }

        public override void DeserializeObject(string Data)
        {
            // Suppresses the background load that the SelectedCategoryId setter would start,
            // because the attributes are fetched synchronously below.
            IsRefresh = false;
            var obj = Newtonsoft.Json.Linq.JObject.Parse(Data);
            this.SelectedCategoryId = obj.Value<long>("SelectedCategoryId");
            this.SelectNumberEdit = (NumberEditType)(obj.Value<int>("SelectNumberEdit"));
            this.SkuPriceVal = obj.Value<double>("SkuPriceVal");

            // Same fetch, filter and ordering as the background load, so the restored list matches
            // what the user would see.
            var atts = ProductCategory2BLL.CreateInstance(CurrentShop)
                        .GetProductAttributes(this.SelectedCategoryId.Value, false, true);

            AttributeList =
                    new ReadOnlyCollection<AliProductAttribute2ForSku>(
                        (from s in atts.OfType<AliProductAttribute2ForSku>()
                         orderby s.Spec
                         select s).ToArray());

            var jToken2 = obj.Value<Newtonsoft.Json.Linq.JArray>("AliProductPropertylist");
            List<AliProductProperty> AliProductPropertylist = new List<AliProductProperty>();
            foreach (var item in jToken2)
            {
                // A missing attrValueId becomes 0 through GetValueOrDefault.
                AliProductPropertylist.Add(new AliProductProperty(
                        item.Value<long>("attrId"), item.Value<long?>("attrValueId").GetValueOrDefault())
                {
                    AttrValueEnd = item.Value<string>("attrValueEnd"),
                    AttrValueStart = item.Value<string>("attrValueStart"),
                    AttrValueUnit = item.Value<string>("attrValueUnit"),
                });
            }
            // Each attribute receives only the saved records whose AttrId equals its Id;
            // attributes without saved records are left as loaded.
            foreach (var item in AttributeList)
            {
                if (AliProductPropertylist.FirstOrDefault(o => o.AttrId == item.Id) != null)
                {
                    item.Bind(AliProductPropertylist.Where(o => o.AttrId == item.Id).ToList());
                }
            }
            // Restores the normal reload-on-category-change behaviour once restoring is complete.
            IsRefresh = true;
        }
    }
}
