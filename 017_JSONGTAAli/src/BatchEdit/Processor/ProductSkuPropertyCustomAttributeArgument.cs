/*
 * Holds one batch-edit choice for SKU properties: a category, one of its SKU attributes that allow
 * a customized name, one value of that attribute, and the custom text to apply, with validation
 * and saving. Setting SelectedCategoryId starts a background attribute fetch. EndLoadAttribute
 * keeps only SKU attributes flagged CustomizedName and sets AttributeList, whose setter selects
 * the first attribute, and that selection fills SkuAttribute with its values. The public
 * IsDeserializeObject flag turns off the background fetch and the automatic selection, so
 * DeserializeObject can load attributes synchronously and restore the saved selections by id.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class ProductSkuPropertyCustomAttributeArgument : ProcessorConvert, IDataErrorInfo, ISelectedCategoryIdArgument
    {
        public ProductSkuPropertyCustomAttributeArgument(JSON.GTA.Entity.OnlineShop currentShop)
        {
            if (currentShop == null)
            {
                // The shop is required because both attribute lookups go through a
                // ProductCategory2BLL instance created for it.
                throw new ArgumentNullException("currentShop");
            }
            this.CurrentShop = currentShop;
        }
        public JSON.GTA.Entity.OnlineShop CurrentShop { get; private set; }
        #region SelectedCategoryId(长整型)


        private Nullable<long> _selectedCategoryId;

        public Nullable<long> SelectedCategoryId
        {
            get { return _selectedCategoryId; }
            set
            {
                // Assigning the same id again raises no notification and starts no new fetch.
                if (_selectedCategoryId != value)
                {
                    _selectedCategoryId = value;
                    this.OnPropertyChanged("SelectedCategoryId");
                    // The fetch is skipped while DeserializeObject is running, because that method
                    // loads the attributes itself, synchronously.
                    if (!IsDeserializeObject)
                    {
                        BeginLoadAttribute();
                    }
                }
            }
        }

        private void BeginLoadAttribute()
        {
            // This is a lifted comparison, so a null id compares false. Null, zero or a negative
            // id all take the else branch, which clears the list and, through the AttributeList
            // setter, the selected attribute.
            if (this.SelectedCategoryId > 0)
            {
                IsLoadAttributeList = true;
                // The category id is passed both as the query argument and as the callback tag, so
                // EndLoadAttribute can tell which request a result belongs to.
                ThreadProxy.Execute<long, bool, bool, AliProductAttribute2[]>(ProductCategory2BLL.CreateInstance(CurrentShop).GetProductAttributes, this.SelectedCategoryId.Value, false, true, EndLoadAttribute, this.SelectedCategoryId.Value);
            }
            else
            {
                IsLoadAttributeList = false;
                AttributeList = null;
            }
        }
        private void EndLoadAttribute(ThreadProxyCallbackResult obj)
        {
            // Results for a category that is no longer selected are ignored. For example, picking
            // 5 and then 7 quickly discards the reply for 5 even if it arrives last, and the
            // loading flag stays set until the reply for 7 comes.
            long id = (long)obj.Tag;
            if (id == this.SelectedCategoryId)
            {
                IsLoadAttributeList = false;
                if (obj.HasError)
                {
                    AttributeList = null;
                    // On failure the list is cleared before the message is shown.
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    AliProductAttribute2[] list = obj.Result as AliProductAttribute2[];
                    List<AliProductAttribute2ForSku> listForSku = new List<AliProductAttribute2ForSku>();
                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            // Only SKU-type attributes are kept; other kinds of attribute in the
                            // reply are dropped.
                            if (item is AliProductAttribute2ForSku)
                            {
                                listForSku.Add(item as AliProductAttribute2ForSku);
                            }
                        }
                        // Of those, only attributes with CustomizedName set are offered. If none
                        // qualify, the list is empty rather than null, and the first-item
                        // selection in the AttributeList setter yields a null attribute.
                        AttributeList = new ReadOnlyCollection<AliProductAttribute2>((from attr in listForSku where attr.CustomizedName select attr).ToArray());
                    }
                    else
                    {
                        AttributeList = null;
                    }
                }
            }
        }
        #endregion
        #region SelectedAttribute(阿里商品属性)

        private AliProductAttribute2 _selectedAttribute;
        /// <summary>
        /// 商品属性
        /// </summary>
        public AliProductAttribute2 SelectedAttribute
        {
            get
            {
                return _selectedAttribute;
            }
            set
            {
                if (_selectedAttribute != value)
                {
                    _selectedAttribute = value;
                    this.OnPropertyChanged("SelectedAttribute");
                    AliProductAttribute2ForSku skuAttribute = value as AliProductAttribute2ForSku;
                    // Picking an attribute replaces the value list with that attribute's Values. A
                    // null or non-SKU attribute leaves SkuAttribute null. SelectedSkuAttribute is
                    // not reset here.
                    this.SkuAttribute = skuAttribute != null ? skuAttribute.Values.AsReadOnly() : null;
                }
            }
        }

        private bool _isLoadAttributeList;
        /// <summary>
        /// 是否正在加载类目型列表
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
                    this.OnPropertyChanged("IsLoadAttributeList");
                }
            }
        }

        private ReadOnlyCollection<AliProductAttribute2> _attributeList;
        /// <summary>
        /// 类目型列表
        /// </summary>
        public ReadOnlyCollection<AliProductAttribute2> AttributeList
        {
            get
            {
                return _attributeList;
            }
            // Only this class assigns the list, either from a fetch result or during
            // deserialization.
            private set
            {
                if (_attributeList != value)
                {
                    _attributeList = value;
                    this.OnPropertyChanged("AttributeList");
                    // During deserialization the selection is left alone so the saved attribute id
                    // can be restored afterwards.
                    if (!IsDeserializeObject)
                    {
                        if (value != null)
                        {
                            this.SelectedAttribute = value.FirstOrDefault();
                        }
                        else
                        {
                            this.SelectedAttribute = null;
                        }
                    }
                }
            }
        }
        #endregion

        private ReadOnlyCollection<AliProductAttributeValue2> _skuAttribute;
        /// <summary>
        /// 属性值
        /// </summary>
        public ReadOnlyCollection<AliProductAttributeValue2> SkuAttribute
        {
            get
            {
                return _skuAttribute;
            }
            set
            {
                if (_skuAttribute != value)
                {
                    _skuAttribute = value;
                    this.OnPropertyChanged("SkuAttribute");
                }
            }
        }

        private AliProductAttributeValue2 _selectedSkuAttribute;
        /// <summary>
        /// 选中的属性值
        /// </summary>
        public AliProductAttributeValue2 SelectedSkuAttribute
        {
            get
            {
                return _selectedSkuAttribute;
            }
            set
            {
                if (_selectedSkuAttribute != value)
                {
                    _selectedSkuAttribute = value;
                    this.OnPropertyChanged("SelectedSkuAttribute");
                }
            }
        }

        private string _skuCustomVal;

        public string SkuCustomVal
        {
            get { return _skuCustomVal; }
            set
            {
                if (_skuCustomVal != value)
                {
                    _skuCustomVal = value; 
                    this.OnPropertyChanged("SkuCustomVal");
                }
            }
        }

        public string Error
        {
            get
            {
                // Reuses the per-property indexer for the four validated properties.
                string[] errors = new string[] 
                {
                    this["SelectedCategoryId"],
                    this["SelectedAttribute"],
                    this["SelectedSkuAttribute"],
                    this["SkuCustomVal"]
                };
                // Blank messages are skipped. The result is empty when all four properties are
                // valid; otherwise it has one line per failing property.
                return string.Join(Environment.NewLine, from e in errors where !string.IsNullOrWhiteSpace(e) select e);
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectedCategoryId":
                        // The comparison is negated so that a null id, which compares false, also
                        // counts as empty.
                        if (!(this.SelectedCategoryId > 0))
                        {
                            return lang.EmptyValueMessage;
                        }
                        break;
                    case "SelectedAttribute":
                        if (this.SelectedAttribute == null)
                        {
                            return lang.EmptyValueMessage;
                        }
                        break;
                    case "SelectedSkuAttribute":
                        if (this.SelectedSkuAttribute == null)
                        {
                            return lang.EmptyValueMessage;
                        }
                        break;
                    case "SkuCustomVal":
                        if (string.IsNullOrWhiteSpace(SkuCustomVal))
                        {
                            return lang.EmptyValueMessage;
                        }
                        break;
                }
                // Valid values, and any other property name, report no error.
                return string.Empty;
            }
        }

        public override string ToString()
        {
            // Without custom text, the argument describes itself as an empty string.
            if (!string.IsNullOrWhiteSpace(SkuCustomVal))
            {
                // For example, DisplayName "Color", Names "Red" and custom text "Crimson" give
                // "Color[Red]:Crimson".
                return string.Format("{0}[{1}]:{2}", this.SelectedAttribute.DisplayName, this.SelectedSkuAttribute.Names, this.SkuCustomVal);
            }
            return string.Empty;
        }

        public override string SerializeObject()
        {
            // Collects the properties each listed attribute's Read returns, so values bound to the
            // attributes are saved along with the selection.
            List<AliProductProperty> props = new List<AliProductProperty>();
            foreach (var item in AttributeList)
            {
                props.AddRange (item.Read());
            }
            // The property names here are the keys DeserializeObject reads back; the attribute and
            // its value are saved by id only. An ArrayList is used so anonymous objects can be
            // added to it.
            var model = new 
            {
                SelectedCategoryId =SelectedCategoryId,
                SelectedAttributeId = this.SelectedAttribute.Id,
                SelectedSkuAttributeId = this.SelectedSkuAttribute.Id,
                SkuCustomVal = this.SkuCustomVal,
                AliProductPropertylist = new System.Collections.ArrayList()
            };
            foreach (var item in props)
            {
                // These lower-case keys match the ones DeserializeObject reads for each saved
                // property.
                model.AliProductPropertylist.Add(new
                {
                    attrId = item.AttrId,
                    attrValueId = item.AttrValueId,
                    attrValueEnd=item.AttrValueEnd,
                    attrValueStart=item.AttrValueStart,
                    attrValueUnit=item.AttrValueUnit
                });
            }
            return base.SerializeObject(model);
        }
        /// <summary>
        /// Set only while DeserializeObject runs; the SelectedCategoryId and AttributeList setters
        /// check it.
        /// </summary>
        public bool IsDeserializeObject = false;
        public override void DeserializeObject(string Data)
        {
            // Must be set before SelectedCategoryId is assigned. Otherwise the setter would start
            // a background fetch alongside the synchronous load below.
            IsDeserializeObject = true;
            JObject jo = JObject.Parse(Data);
            this.SelectedCategoryId = jo.Value<long>("SelectedCategoryId");
            // The ids are kept in locals until the attribute list exists to look them up in.
            long SelectedAttributeId = jo.Value<long>("SelectedAttributeId");
            long SelectedSkuAttributeId = jo.Value<long>("SelectedSkuAttributeId");
            this.SkuCustomVal = jo.Value<string>("SkuCustomVal");
            // Synchronous call with the same arguments as the background fetch, so the restored
            // list is built the same way.
            var attris = ProductCategory2BLL.CreateInstance(this.CurrentShop).GetProductAttributes(this.SelectedCategoryId.Value, false, true);
            List<AliProductAttribute2ForSku> listForSku = new List<AliProductAttribute2ForSku>();
            // When the service returns null, nothing below runs: the attribute list and both
            // selections keep their previous state, and only the category id and custom text are
            // restored.
            if (attris != null)
            {
                foreach (var item in attris)
                {
                    if (item is AliProductAttribute2ForSku)
                    {
                        listForSku.Add(item as AliProductAttribute2ForSku);
                    }
                }
                // Same filter as EndLoadAttribute. Because the flag is set, the setter does not
                // pick a first attribute.
                this.AttributeList = new ReadOnlyCollection<AliProductAttribute2>((from attr in listForSku where attr.CustomizedName select attr).ToArray());
                var attrs = jo.Value<JArray>("AliProductPropertylist");
                List<AliProductProperty> props = new List<AliProductProperty>();
                foreach (JToken item in attrs)
                {
                    // A missing or null attrValueId becomes 0; the range and unit fields are
                    // copied as strings.
                    props.Add(new AliProductProperty(item.Value<long>("attrId"), item.Value<long?>("attrValueId").GetValueOrDefault()) { AttrValueEnd = item.Value<string>("attrValueEnd"), AttrValueStart = item.Value<string>("attrValueStart"), AttrValueUnit = item.Value<string>("attrValueUnit") });
                }
                foreach (var item in AttributeList)
                {
                    // Each attribute is bound with every saved property carrying its id;
                    // attributes with no saved properties are left untouched.
                    AliProductProperty prop = props.FirstOrDefault(o => o.AttrId == item.Id);
                    if (prop != null)
                    {
                        item.Bind((from o in props where o.AttrId == item.Id select o).ToList());
                    }
                }
                // The SelectedAttribute setter is not gated by the flag, so it refreshes
                // SkuAttribute here. The next line then searches SkuAttribute for the saved value
                // id.
                this.SelectedAttribute = AttributeList.FirstOrDefault(o => o.Id == SelectedAttributeId);
                this.SelectedSkuAttribute = this.SkuAttribute.FirstOrDefault(o => o.Id == SelectedSkuAttributeId);
            }
            // Cleared last, so later category changes load asynchronously again.
            IsDeserializeObject = false;
        }
    }
}
