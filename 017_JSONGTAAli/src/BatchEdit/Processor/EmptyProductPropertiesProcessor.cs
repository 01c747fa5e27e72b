/*
 * Removes one chosen attribute from the properties of products in one chosen category. The
 * argument reuses ProductAttributeArgument to pick the category and attribute, but it suppresses
 * validation of the attribute value because no value is needed. The processor then drops every
 * property whose AttrId equals the selected attribute's Id, leaving other categories and
 * attributes untouched.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 清空产品属性（ProductProperties 模型的第二项）：去掉所选类目商品上所选属性的值。
    /// </summary>
    class EmptyProductPropertiesProcessor : ProcessorBase<PropertiesInfo, EmptyProductAttributeArgument>
    {
        private readonly OnlineShop _currentShop;

        public EmptyProductPropertiesProcessor(OnlineShop currentShop)
        {
            if (currentShop == null) throw new ArgumentNullException("currentShop");
            _currentShop = currentShop;
        }

        public override string Title
        {
            get { return "清空产品属性"; }
        }

        public override string DataTemplateKey
        {
            get { return "EmptyProductPropertiesProcessor"; }
        }

        protected override EmptyProductAttributeArgument GetArgumentDefault()
        {
            return new EmptyProductAttributeArgument(_currentShop);
        }

        protected override PropertiesInfo Process(PropertiesInfo value, EmptyProductAttributeArgument argument)
        {
            // Nothing changes unless the product is in the selected category and both an attribute
            // and a property list exist. For example, with category 12 selected, a product in
            // category 15 keeps all its properties.
            if (argument != null && argument.SelectedAttribute != null && value.CategoryId == argument.SelectedCategoryId && value.ProductProperties != null)
            {
                value.ProductProperties = new ReadOnlyCollection<AliProductProperty>(
                    value.ProductProperties.Where(p => p.AttrId != argument.SelectedAttribute.Id).ToList());
            }
            return value;
        }
    }

    /// <summary>
    /// 清空产品属性的参数：类目与要清空的属性（同 ProductAttributeArgument 选择与保存，属性不需填值）。
    /// </summary>
    class EmptyProductAttributeArgument : ProductAttributeArgument, IDataErrorInfo
    {
        public EmptyProductAttributeArgument(OnlineShop currentShop)
            : base(currentShop)
        {
        }

        string IDataErrorInfo.Error
        {
            get
            {
                // Only the category and attribute errors are joined, one per line, and blank
                // messages are dropped.
                string[] errs = { this["SelectedCategoryId"], this["SelectedAttribute"] };
                return string.Join(Environment.NewLine, errs.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        string IDataErrorInfo.this[string columnName]
        {
            // The explicit interface indexer returns no error for the attribute-value column and
            // forwards every other column to the inherited indexer. Binding through IDataErrorInfo
            // therefore accepts an empty attribute value.
            get { return columnName == "SelectedAttributeValue" ? string.Empty : this[columnName]; }
        }

        public override string ToString()
        {
            return SelectedAttribute == null ? string.Empty : "清空 " + SelectedAttribute.DisplayName;
        }
    }
}
