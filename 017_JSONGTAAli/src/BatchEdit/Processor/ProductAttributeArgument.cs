/*
 * Holds the batch-edit argument for setting product attributes: a selected category, the non-SKU
 * attributes loaded for it, and one selected attribute. Setting SelectedCategoryId starts a load
 * through ThreadProxy. Its callback fills AttributeList, and AttributeList then selects its first
 * entry; the IsRefresh flag switches both of these cascades off. IDataErrorInfo validation
 * requires a positive category id, a selected attribute and no error reported by that attribute.
 * SerializeObject saves the category, the selected attribute id and the properties read from every
 * loaded attribute. DeserializeObject rebuilds the same state with synchronous loads and binds the
 * saved properties back onto the attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class ProductAttributeArgument : ProcessorConvert, IDataErrorInfo, ISelectedCategoryIdArgument
    {
        public ProductAttributeArgument(OnlineShop currentShop)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }
            this.CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }
        /// <summary>
        /// Public field. While it is false, a category change does not reload attributes and a new
        /// AttributeList does not reset SelectedAttribute. DeserializeObject turns it off during a
        /// restore.
        /// </summary>
        public Boolean IsRefresh = true;
        #region 实现接口

        public Nullable<long> SelectedCategoryId
        {
            get { return _selectedCategoryId; }
            set
            {
                // Only a real change notifies and reloads, so assigning the same id again starts
                // no second load.
                if (_selectedCategoryId != value)
                {
                    _selectedCategoryId = value;
                    this.OnPropertyChanged("SelectedCategoryId");
                    if (IsRefresh)
                    {
                        this.BeginLoadAttribute();
                    }
                }
            }
        }

        #endregion

        #region 类属性

        private Nullable<long> _selectedCategoryId;

        private AliProductAttribute2 _selectedAttribute;
        public AliProductAttribute2 SelectedAttribute
        {
            get { return _selectedAttribute; }
            set
            {
                if (_selectedAttribute != value)
                {
                    _selectedAttribute = value;
                    this.OnPropertyChanged("SelectedAttribute");
                }
            }
        }

        private Boolean _isLoadAttributeList;
        public Boolean IsLoadAttributeList
        {
            get { return _isLoadAttributeList; }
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
        public ReadOnlyCollection<AliProductAttribute2> AttributeList
        {
            get { return _attributeList; }
            private set
            {
                if (_attributeList != value)
                {
                    _attributeList = value;
                    this.OnPropertyChanged("AttributeList");
                    // Selecting the first attribute after each load keeps SelectedAttribute
                    // pointing into the current list. A null list clears the selection.
                    if (IsRefresh)
                    {
                        if (value != null)
                        {
                            SelectedAttribute = value.FirstOrDefault();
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

        #region 类方法

        private void BeginLoadAttribute()
        {
            // A null id compares false with 0, so null, zero and negative ids all take the else
            // branch. That branch clears the list instead of loading.
            if (SelectedCategoryId > 0)
            {
                IsLoadAttributeList = true;
                // Hands GetProductAttributes(id, false, true) to ThreadProxy with EndLoadAttribute
                // as the callback. The requested id is passed as the tag so the callback knows
                // which request finished.
                ThreadProxy.Execute(ProductCategory2BLL.CreateInstance(this.CurrentShop).GetProductAttributes, SelectedCategoryId.Value, false, true, EndLoadAttribute, SelectedCategoryId.Value);
            }
            else
            {
                IsLoadAttributeList = false;
                this.AttributeList = null;
            }
        }

        private void EndLoadAttribute(ThreadProxyCallbackResult obj)
        {
            var categoryId = (long)obj.Tag;
            // A reply whose tag no longer matches the current category is dropped, along with its
            // loading-flag update. Example: a load for 10 starts, then the category becomes 20.
            // The reply for 10 is ignored, and only the reply for 20 fills the list.
            if (categoryId == SelectedCategoryId)
            {
                IsLoadAttributeList = false;
                if (obj.HasError)
                {
                    this.AttributeList = null;
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else if (obj.Result is AliProductAttribute2[])
                {
                    // SKU attributes (AliProductAttribute2ForSku) are filtered out, so only
                    // non-SKU attributes can be chosen. DeserializeObject applies the same filter.
                    AttributeList = new ReadOnlyCollection<AliProductAttribute2>((obj.Result as AliProductAttribute2[]).Where(attr => !(attr is AliProductAttribute2ForSku)).ToArray());
                }
                else
                {
                    // A result that is not an attribute array is treated as having no attributes.
                    this.AttributeList = null;
                }
            }
        }

        #endregion

        #region 实现IDataErrorInfo接口

        public string Error
        {
            get
            {
                // Runs the three column checks and joins the non-blank messages with newlines. An
                // empty result means the argument is valid.
                var array = new string[]
                    {
                        this["SelectedCategoryId"],
                        this["SelectedAttribute"],
                        this["SelectedAttributeValue"]
                    };
                var result = string.Join(Environment.NewLine, array.Where(e => !string.IsNullOrWhiteSpace(e)));
                return result;
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectedCategoryId":
                        // Null and non-positive ids both fail, the same range that
                        // BeginLoadAttribute refuses to load.
                        if (SelectedCategoryId == null || SelectedCategoryId <= 0)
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
                    case "SelectedAttributeValue":
                        if (this.SelectedAttribute != null)
                        {
                            // Passes on the selected attribute's own Error, so problems with the
                            // values entered for it show up under this column.
                            return this.SelectedAttribute.Error;
                        }
                        break;
                }
                return String.Empty;
            }
        }
        #endregion

        #region 重写基类

        /// <summary>
        /// Builds a summary such as "Color:Red,Blue; Size:M" from the selected attribute's
        /// properties, grouped by AttrId. Without a selection it returns an empty string.
        /// </summary>
        public override string ToString()
        {
            if (this.SelectedAttribute != null)
            {
                var sels = this.SelectedAttribute.Read();

                var items = new List<string>();
                var delimiter = ":";
                foreach (var item in sels.GroupBy(prop => prop.AttrId))
                {
                    var key = string.Empty;
                    var values = new List<string>();
                    foreach (var val in item)
                    {
                        // Each group's key comes from its first property. That is the attribute's
                        // DisplayName, or the numeric AttrId when no attribute object is attached.
                        if (string.IsNullOrEmpty(key))
                        {
                            if (val.Attribute != null)
                            {
                                key = val.Attribute.DisplayName;
                            }
                            else
                            {
                                key = val.AttrId.ToString();
                            }
                        }
                        if (val.AttributeValue != null)
                        {
                            // Values flagged IsOther are left out. Properties with no
                            // AttributeValue object contribute their raw AttrValue text instead.
                            if (!val.AttributeValue.IsOther)
                            {
                                values.Add(val.AttributeValue.ToString());
                            }
                        }
                        else
                        {
                            values.Add(val.AttrValue);
                        }
                    }

                    items.Add(key + delimiter + string.Join(",", values));
                }
                return string.Join("; ", items);
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Reads properties from every attribute in AttributeList, not only the selected one, so
        /// values on the other attributes are saved too. AttributeList and SelectedAttribute must
        /// both be set before this is called.
        /// </summary>
        public override string SerializeObject()
        {
            //获取批量属性并未编辑属性的合集
            var propArray = new List<AliProductProperty>();
            foreach (var attr in this.AttributeList)
            {
                propArray.AddRange(attr.Read());
            }

            var args = new
            {
                SelectedCategoryId = SelectedCategoryId,
                AliProductPropertylist = new ArrayList(),
                SelectedAttributeId = SelectedAttribute.Id,
            };
            foreach (var prop in propArray)
            {
                // Each property is stored under these camel-case keys, which DeserializeObject
                // reads back by the same names.
                args.AliProductPropertylist.Add(new
                {
                    attrId = prop.AttrId,
                    attrValueId = prop.AttrValueId,
                    attrValue = prop.AttrValue,
                    attrValueEnd = prop.AttrValueEnd,
                    attrValueStart = prop.AttrValueStart,
                    attrValueUnit = prop.AttrValueUnit,
                });
            }

            return base.SerializeObject(args);
        }

        public override void DeserializeObject(string Data)
        {
            // Turning refresh off stops the category setter from starting an asynchronous load,
            // and stops the AttributeList setter from overwriting the saved selection. It is
            // turned back on at the end.
            IsRefresh = false;//防止按分类刷新属性数据
            JObject jobj = JObject.Parse(Data);
            SelectedCategoryId = jobj.Value<long>("SelectedCategoryId");
            long SelectedAttributeId = jobj.Value<long>("SelectedAttributeId");
            // Loads the attributes synchronously with the same arguments the asynchronous path
            // uses, so the list exists before properties are bound to it.
            var productAttrs = ProductCategory2BLL.CreateInstance(this.CurrentShop).GetProductAttributes(SelectedCategoryId.Value, false, true);
            //解绑SKU
            this.AttributeList = new ReadOnlyCollection<AliProductAttribute2>(productAttrs.Where(attr => !(attr is AliProductAttribute2ForSku)).ToArray());

            JArray propary = jobj.Value<JArray>("AliProductPropertylist");
            List<AliProductProperty> proplist = new List<AliProductProperty>();
            foreach (var prop in propary)
            {
                // An entry with a blank attrValueId is rebuilt as a text-valued property from
                // attrValue. Otherwise it is rebuilt with its numeric value id. Range and unit
                // fields are copied in both cases.
                if (string.IsNullOrWhiteSpace(prop.Value<string>("attrValueId")))
                {
                    proplist.Add(new AliProductProperty(prop.Value<long>("attrId"), prop.Value<string>("attrValue"))
                    {
                        AttrValueEnd = prop.Value<string>("attrValueEnd"),
                        AttrValueStart = prop.Value<string>("attrValueStart"),
                        AttrValueUnit = prop.Value<string>("attrValueUnit"),
                    });
                }
                else
                {
                    proplist.Add(new AliProductProperty(prop.Value<long>("attrId"), prop.Value<long?>("attrValueId").GetValueOrDefault())
                    {
                        AttrValueEnd = prop.Value<string>("attrValueEnd"),
                        AttrValueStart = prop.Value<string>("attrValueStart"),
                        AttrValueUnit = prop.Value<string>("attrValueUnit"),
                    });
                }
            }

            // Each loaded attribute is bound only to the saved properties whose AttrId equals its
            // Id. Attributes with no saved properties stay as loaded.
            foreach (var item in AttributeList)
            {
                if (proplist.FirstOrDefault(o => o.AttrId == item.Id) != null)
                {
                    item.Bind(proplist.Where(o => o.AttrId == item.Id).ToList());
                }
            }

            // Restores the selection by saved id. The code below uses the result without a null
            // check, so the saved id must exist among the loaded attributes.
            SelectedAttribute = AttributeList.FirstOrDefault(o => o.Id == SelectedAttributeId);

            // For a list-box attribute whose chosen item has sub-attributes, the child attributes
            // are loaded for that item's path. Only the first child is then bound to its saved
            // properties.
            if (SelectedAttribute.AttributeShowTypeValue == AliProductAttributeShowTypes.list_box)
            {
                AliProductAttribute2ForListBox attrForListBox = (AliProductAttribute2ForListBox)SelectedAttribute;
                if (attrForListBox.SelectedItem != null && attrForListBox.SelectedItem.HasSubAttr)
                {
                    attrForListBox.SelectedItem.ChildAttributes = new ReadOnlyCollection<AliProductAttribute2>(ProductCategory2BLL.CreateInstance(this.CurrentShop).GetProductAttributes(SelectedCategoryId.Value, ProductAttributeHelper.GetPathList(attrForListBox.SelectedItem), false, true));
                    if (attrForListBox.SelectedItem.ChildAttributes.IsEmptyAndGreaterThanZero() && proplist.FirstOrDefault(o => o.AttrId == attrForListBox.SelectedItem.ChildAttributes[0].Id) != null)
                    {
                        attrForListBox.SelectedItem.ChildAttributes[0].Bind(proplist.Where(o => o.AttrId == attrForListBox.SelectedItem.ChildAttributes[0].Id).ToList());
                    }
                }
            }
            // Restores normal behaviour, so later category changes reload attributes again.
            IsRefresh = true;
        }

        #endregion
    }
}
