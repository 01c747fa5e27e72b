/*
 * Holds and validates a user's choice of category, picture-enabled SKU attribute, one of that
 * attribute's values and a string, SkuImageVal. Setting SelectedCategoryId starts a background
 * load of the category's attributes. The callback keeps only SKU attributes that allow customized
 * pictures. Assigning AttributeList selects its first entry, which in turn fills SkuAttribute from
 * that attribute's values. SerializeObject saves the selections with every property read from the
 * loaded attributes, and DeserializeObject loads the attributes synchronously, binds those
 * properties back and restores the selections by id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.BatchEdit.Processor {
    class ProductSkuPropertyImageAttributeArgument : ProcessorConvert, IDataErrorInfo, ISelectedCategoryIdArgument {
        private long? _selectedCategoryId;
        /// <summary>
        /// When true, the SelectedCategoryId setter skips the background load; DeserializeObject
        /// raises it so it can load attributes on its own thread instead.
        /// </summary>
        private bool IsBeginLoadAttribute;

        private AliProductAttribute2 _selectedAttribute;
        private bool _isLoadAttributeList;
        private ReadOnlyCollection<AliProductAttribute2> _attributeList;

        private ReadOnlyCollection<AliProductAttributeValue2> _skuAttribute;
        private AliProductAttributeValue2 _selectedSkuAttribute;
        private string _skuImageVal;

        public ProductSkuPropertyImageAttributeArgument(OnlineShop currentShop) {
            if (currentShop == null) throw new ArgumentNullException("currentShop");

            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// Assigning the same id again does nothing, so no second load is started.
        /// </summary>
        public long? SelectedCategoryId {
            get { return _selectedCategoryId; }
            set {
                if (_selectedCategoryId != value) {
                    _selectedCategoryId = value;
                    OnPropertyChanged("SelectedCategoryId");
                    if (!IsBeginLoadAttribute) {
                        BeginLoadAttribute();
                    }
                }
            }
        }

        /// <summary>
        /// A null, zero or negative id fails the lifted comparison and clears the list instead of
        /// loading. The id is passed both as the first load argument and as the callback tag, so
        /// EndLoadAttribute can tell which request answered.
        /// </summary>
        private void BeginLoadAttribute() {
            if (SelectedCategoryId > 0) {
                IsLoadAttributeList = true;
                ThreadProxy.Execute((x, y, z) => ProductCategory2BLL.CreateInstance(CurrentShop).GetProductAttributes(x, y, z), SelectedCategoryId.Value, false, true, EndLoadAttribute, SelectedCategoryId.Value);
            }
            else {
                IsLoadAttributeList = false;
                AttributeList = null;
            }
        }

        /// <summary>
        /// A reply whose tag no longer equals the current id belongs to a category the user has
        /// since left and is dropped, so a slow earlier request cannot overwrite a newer list;
        /// IsLoadAttributeList is left as it is for such a reply.
        /// </summary>
        private void EndLoadAttribute(ThreadProxyCallbackResult obj) {
            if ((long)obj.Tag == SelectedCategoryId) {
                IsLoadAttributeList = false;
                if (obj.HasError) {
                    AttributeList = null;
                    // Clearing the list also clears the attribute and value lists bound to it, and
                    // the error text is shown to the user.
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                } else {
                    var result = obj.Result as AliProductAttribute2[];

                    var attrList = new List<AliProductAttribute2ForSku>();
                    if (result != null) {
                        foreach (var attribute in result) {
                            if (attribute is AliProductAttribute2ForSku) {
                                attrList.Add(attribute as AliProductAttribute2ForSku);
                            }
                        }
                        // Five attributes of which two are SKU attributes and one of those has
                        // CustomizedPic set give a one-entry list.
                        AttributeList = new ReadOnlyCollection<AliProductAttribute2>(attrList.Where(attr => attr.CustomizedPic).ToArray());
                    } else {
                        AttributeList = null;
                    }
                }
            }
        }

        /// <summary>
        /// Choosing an attribute replaces SkuAttribute with its values, or with null when the
        /// choice is null or not a SKU attribute; SelectedSkuAttribute is not changed here.
        /// </summary>
        public AliProductAttribute2 SelectedAttribute {
            get { return _selectedAttribute; }
            set {
                if (_selectedAttribute != value) {
                    _selectedAttribute = value;
                    OnPropertyChanged("SelectedAttribute");

                    var skuAttribute = value as AliProductAttribute2ForSku;
                    SkuAttribute = skuAttribute != null ? skuAttribute.Values.AsReadOnly() : null;
                }
            }
        }

        public bool IsLoadAttributeList {
            get { return _isLoadAttributeList; }
            set {
                if (_isLoadAttributeList != value) {
                    _isLoadAttributeList = value;
                    OnPropertyChanged("IsLoadAttributeList");
                }
            }
        }

        public ReadOnlyCollection<AliProductAttribute2> AttributeList {
            get { return _attributeList; }
            // Assigning a list selects its first entry (null when empty), and assigning null
            // clears the selection, so the dependent lists follow every reload.
            private set {
                if (_attributeList != value) {
                    _attributeList = value;
                    OnPropertyChanged("AttributeList");
                    if (value != null) {
                        SelectedAttribute = value.FirstOrDefault();
                    } else {
                        SelectedAttribute = null;
                    }
                }
            }
        }

        public ReadOnlyCollection<AliProductAttributeValue2> SkuAttribute {
            get { return _skuAttribute; }
            set {
                if (_skuAttribute != value) {
                    _skuAttribute = value;
                    OnPropertyChanged("SkuAttribute");
                }
            }
        }

        public AliProductAttributeValue2 SelectedSkuAttribute {
            get { return _selectedSkuAttribute; }
            set {
                if (_selectedSkuAttribute != value) {
                    _selectedSkuAttribute = value;
                    OnPropertyChanged("SelectedSkuAttribute");
                }
            }
        }

        public string SkuImageVal {
            get { return _skuImageVal; }
            set {
                if (_skuImageVal != value) {
                    _skuImageVal = value;
                    OnPropertyChanged("SkuImageVal");
                }
            }
        }

        /// <summary>
        /// Joins the messages for the four inputs one per line, skipping empty ones; an empty
        /// result means every input is filled.
        /// </summary>
        public string Error {
            get {
                string[] _errors = new string[] { this["SelectedCategoryId"], this["SelectedAttribute"], this["SelectedSkuAttribute"], this["SkuImageVal"] };
                return string.Join(Environment.NewLine, _errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// The category id counts as missing when null, zero or negative; unknown column names are
        /// always valid.
        /// </summary>
        public string this[string columnName] {
            get {
                switch (columnName) {
                    case "SelectedCategoryId":
                        if (!(SelectedCategoryId > 0)) {
                            return lang.EmptyValueMessage;
                        }
                        break;
                    case "SelectedAttribute":
                        if (SelectedAttribute == null) {
                            return lang.EmptyValueMessage;
                        }
                        break;
                    case "SelectedSkuAttribute":
                        if (SelectedSkuAttribute == null) {
                            return lang.EmptyValueMessage;
                        }
                        break;
                    case "SkuImageVal":
                        if (string.IsNullOrWhiteSpace(SkuImageVal)) {
                            return lang.EmptyValueMessage;
                        }
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gives a line such as "Color[Red]:a.jpg" from the attribute's DisplayName, the value's
        /// Names and SkuImageVal; it reads both selections whenever SkuImageVal is set, and returns
        /// an empty string otherwise.
        /// </summary>
        public override string ToString() {
            if (!string.IsNullOrWhiteSpace(SkuImageVal)) {
                return string.Format("{0}[{1}]:{2}", SelectedAttribute.DisplayName, SelectedSkuAttribute.Names, SkuImageVal);
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads AttributeList and both selections directly, so all three must be set before
        /// saving. Each attribute's Read output is flattened into one list, written with the
        /// lower-case keys that DeserializeObject reads back.
        /// </summary>
        public override string SerializeObject() {
            var list = new List<AliProductProperty>();
            foreach (var aliProductAttribute2 in AttributeList) {
                list.AddRange(aliProductAttribute2.Read());
            }

            // An ArrayList lets entries of an anonymous type, which cannot be named in a typed
            // list, be added below.
            var obj = new {
                SelectedCategoryId = SelectedCategoryId,
                SelectedAttributeId = SelectedAttribute.Id,
                SelectedSkuAttributeId = SelectedSkuAttribute.Id,
                SkuImageVal = SkuImageVal,
                AliProductPropertylist = new ArrayList(),
            };
            foreach (var aliProductProperty in list) {
                obj.AliProductPropertylist.Add(new {
                    attrId = aliProductProperty.AttrId,
                    attrValueId = aliProductProperty.AttrValueId,
                    attrValueEnd = aliProductProperty.AttrValueEnd,
                    attrValueStart = aliProductProperty.AttrValueStart,
                    attrValueUnit = aliProductProperty.AttrValueUnit
                });
            }
            return base.SerializeObject(obj);
        }

        /// <summary>
        /// The id is assigned with the load flag raised so no background request starts, and the
        /// attributes are then fetched on the calling thread with the same arguments, so selections
        /// can be restored at once.
        /// </summary>
        public override void DeserializeObject(string Data) {
            var propDesc = JObject.Parse(Data);
            IsBeginLoadAttribute = true;
            SelectedCategoryId = propDesc.Value<long>("SelectedCategoryId");
            IsBeginLoadAttribute = false;

            var SelectedAttributeId = propDesc.Value<long>("SelectedAttributeId");
            var SelectedSkuAttributeId = propDesc.Value<long>("SelectedSkuAttributeId");
            SkuImageVal = propDesc.Value<string>("SkuImageVal");

            var result = ProductCategory2BLL.CreateInstance(CurrentShop).GetProductAttributes(SelectedCategoryId.Value, false, true);

            var attrList = new List<AliProductAttribute2ForSku>();
            if (result != null) {
                foreach (var attribute in result) {
                    if (attribute is AliProductAttribute2ForSku) {
                        attrList.Add(attribute as AliProductAttribute2ForSku);
                    }
                }
                // Same filter as EndLoadAttribute; assigning the list selects its first attribute,
                // which is replaced below.
                AttributeList = new ReadOnlyCollection<AliProductAttribute2>(attrList.Where(attr => attr.CustomizedPic).ToArray());
                var aliProductPropertylist = propDesc.Value<JArray>("AliProductPropertylist");
                var productPropertyList = new List<AliProductProperty>();
                foreach (var jToken in aliProductPropertylist) {
                    // A missing or null attrValueId becomes 0.
                    productPropertyList.Add(new AliProductProperty(jToken.Value<long>("attrId"), jToken.Value<long?>("attrValueId").GetValueOrDefault()) {
                        AttrValueEnd = jToken.Value<string>("attrValueEnd"),
                        AttrValueStart = jToken.Value<string>("attrValueStart"),
                        AttrValueUnit = jToken.Value<string>("attrValueUnit"),
                    });
                }

                // Each attribute is bound only to the saved properties whose AttrId equals its Id;
                // attributes with none are not bound.
                foreach (var item in AttributeList) {
                    if (productPropertyList.FirstOrDefault(o => o.AttrId == item.Id) != null) {
                        item.Bind(productPropertyList.Where(o => o.AttrId == item.Id).ToList());
                    }
                }

                // Restoring the attribute refills SkuAttribute, so the saved value id is then
                // looked up among that attribute's values; the order of these two lines matters.
                SelectedAttribute = AttributeList.FirstOrDefault(o => o.Id == SelectedAttributeId);
                SelectedSkuAttribute = SkuAttribute.FirstOrDefault(o => o.Id == SelectedSkuAttributeId);
            }
        }
    }
}
