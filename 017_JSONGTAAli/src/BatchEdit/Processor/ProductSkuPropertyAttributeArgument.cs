/*
 * Lets the user pick a category and tick SKU attribute values, then saves and restores those
 * ticks. Changing SelectedCategoryId starts a background load of that category's attributes
 * through ThreadProxy, and the callback fills AttributeList with the SKU attributes sorted by
 * Spec. Restoring instead loads the attributes synchronously and re-applies the saved values with
 * Bind. Validation needs a positive category and at least one attribute with a ticked value.
 * ToString and SerializeObject both read only attributes whose SelectedCount is above zero.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 添加/移除 SKU 属性值的参数（SkuPropertyProcessor）：类目及其 SKU 属性中勾选的值；
    /// 勾选按属性的 Read/Bind 保存与恢复，同价格参数 ProductSkupropertyPriceAttributeArgument。
    /// </summary>
    class ProductSkuPropertyAttributeArgument : ProcessorConvert, IDataErrorInfo, ISelectedCategoryIdArgument
    {
        private long? _selectedCategoryId;
        /// <summary>
        /// True while a background attribute load is pending. It is cleared when the result for the
        /// current category arrives, or when the category is cleared.
        /// </summary>
        private bool _isLoadAttributeList;
        private ReadOnlyCollection<AliProductAttribute2ForSku> _attributeList;
        // 恢复保存的参数时不在后台加载属性
        private bool _isRestoring;

        public ProductSkuPropertyAttributeArgument(OnlineShop currentShop)
        {
            if (currentShop == null) throw new ArgumentNullException("currentShop");
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        public long? SelectedCategoryId
        {
            get { return _selectedCategoryId; }
            set
            {
                // Only an actual change of category raises notification and starts a load;
                // assigning the same value again does nothing.
                if (_selectedCategoryId != value)
                {
                    _selectedCategoryId = value;
                    OnPropertyChanged("SelectedCategoryId");
                    if (!_isRestoring)
                    {
                        BeginLoadAttribute();
                    }
                }
            }
        }

        public bool IsLoadAttributeList
        {
            get { return _isLoadAttributeList; }
            set
            {
                if (_isLoadAttributeList != value)
                {
                    _isLoadAttributeList = value;
                    OnPropertyChanged("IsLoadAttributeList");
                }
            }
        }

        public ReadOnlyCollection<AliProductAttribute2ForSku> AttributeList
        {
            get { return _attributeList; }
            private set
            {
                if (_attributeList != value)
                {
                    _attributeList = value;
                    OnPropertyChanged("AttributeList");
                }
            }
        }

        private void BeginLoadAttribute()
        {
            // A null, zero or negative category clears the list instead of loading. The category
            // ID is passed both as the request argument and as the callback tag.
            if (SelectedCategoryId > 0)
            {
                IsLoadAttributeList = true;
                // The two boolean arguments are the same ones DeserializeObject passes in its
                // synchronous call.
                ThreadProxy.Execute(ProductCategory2BLL.CreateInstance(CurrentShop).GetProductAttributes,
                    SelectedCategoryId.Value, false, true, EndLoadAttribute, SelectedCategoryId.Value);
            }
            else
            {
                IsLoadAttributeList = false;
                AttributeList = null;
            }
        }

        private void EndLoadAttribute(ThreadProxyCallbackResult obj)
        {
            // 类目已改选时丢弃旧类目的结果
            if ((long)obj.Tag != SelectedCategoryId) return;
            IsLoadAttributeList = false;
            if (obj.HasError)
            {
                AttributeList = null;
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // A result that is not an AliProduct2 array becomes null through the as cast, which
            // leaves AttributeList null.
            AttributeList = ToSkuAttributes(obj.Result as AliProductAttribute2[]);
        }

        private static ReadOnlyCollection<AliProductAttribute2ForSku> ToSkuAttributes(AliProductAttribute2[] attributes)
        {
            // Keeps only the SKU attribute subtype, ordered by Spec. For example, three attributes
            // of which two are AliProductAttribute2ForSku yield a two-item list.
            return attributes == null ? null : new ReadOnlyCollection<AliProductAttribute2ForSku>(attributes.OfType<AliProductAttribute2ForSku>().OrderBy(s => s.Spec).ToArray());
        }

        public string Error
        {
            get
            {
                string[] errs = { this["SelectedCategoryId"], this["AttributeList"] };
                return string.Join(Environment.NewLine, errs.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectedCategoryId":
                        // !(x > 0) also catches null, because a lifted comparison with null is
                        // false.
                        if (!(SelectedCategoryId > 0)) return lang.EmptyValueMessage;
                        break;
                    case "AttributeList":
                        if (AttributeList == null || AttributeList.FirstOrDefault(t => t.SelectedCount > 0) == null)
                        {
                            return "请选择SKU属性值";
                        }
                        break;
                }
                return string.Empty;
            }
        }

        public override string ToString()
        {
            if (AttributeList == null) return string.Empty;
            return string.Join(";", AttributeList.Where(a => a.SelectedCount > 0)
                .Select(a => a.DisplayName + ":" + string.Join(",", a.SelectedItems.Select(v => v.ToString()))));
        }

        public override string SerializeObject()
        {
            // Each ticked attribute's Read output is flattened into attrId/attrValueId pairs. With
            // no attribute list, an empty array is stored beside the category.
            var properties = AttributeList == null ? new List<AliProductProperty>() : AttributeList.Where(a => a.SelectedCount > 0).SelectMany(a => a.Read()).ToList();
            return base.SerializeObject(new
            {
                SelectedCategoryId = SelectedCategoryId,
                AliProductPropertylist = properties.Select(p => new { attrId = p.AttrId, attrValueId = p.AttrValueId }).ToArray()
            });
        }

        public override void DeserializeObject(string Data)
        {
            var obj = JObject.Parse(Data);
            // _isRestoring suppresses the background load the setter would start. The attributes
            // are fetched synchronously just below, and the saved ticks must be bound to that
            // list.
            _isRestoring = true;
            SelectedCategoryId = obj.Value<long?>("SelectedCategoryId");
            _isRestoring = false;
            if (!(SelectedCategoryId > 0)) return;
            AttributeList = ToSkuAttributes(ProductCategory2BLL.CreateInstance(CurrentShop).GetProductAttributes(SelectedCategoryId.Value, false, true));
            var properties = obj.Value<JArray>("AliProductPropertylist")
                .Select(t => new AliProductProperty(t.Value<long>("attrId"), t.Value<long?>("attrValueId").GetValueOrDefault())).ToList();
            foreach (var attribute in AttributeList)
            {
                var own = properties.Where(p => p.AttrId == attribute.Id).ToList();
                // Saved values are grouped by attribute ID and bound per attribute. Attributes
                // with no saved value are left as loaded.
                if (own.Count > 0) attribute.Bind(own);
            }
        }
    }
}
