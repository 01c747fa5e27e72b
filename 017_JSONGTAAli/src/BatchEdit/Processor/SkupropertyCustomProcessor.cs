/*
 * Batch-edit step that writes the custom text from its argument into matching SKU properties. A
 * property matches when the item's category equals the chosen category and its attribute id and
 * value id equal those of the chosen attribute and value. All other properties and items stay
 * unchanged.
 */
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using System;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class SkupropertyCustomProcessor : ProcessorBase<SkuPropertyInfo, ProductSkuPropertyCustomAttributeArgument>
    {
        private readonly JSON.GTA.Entity.OnlineShop _currentShop;
        public SkupropertyCustomProcessor(JSON.GTA.Entity.OnlineShop currentShop)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }
            this._currentShop = currentShop;
        }

        public override string DataTemplateKey
        {
            get { return "SkupropertyCustomProcessor"; }
        }

        public override string Title
        {
            get { return "修改自定义名称"; }
        }

        protected override ProductSkuPropertyCustomAttributeArgument GetArgumentDefault()
        {
            // Each new argument is bound to the shop passed to the constructor, which the argument
            // needs to load attributes.
            return new ProductSkuPropertyCustomAttributeArgument(_currentShop);
        }

        protected override SkuPropertyInfo Process(SkuPropertyInfo value, ProductSkuPropertyCustomAttributeArgument argument)
        {
            var arg = argument;
            if (arg != null && value.SkuPropertyList != null)
            {
                if (value.CategoryId == arg.SelectedCategoryId)
                {
                    // Every matching property gets the same text, and items are changed in place.
                    foreach (var p in value.SkuPropertyList)
                    {
                        if (p.AttrId == arg.SelectedAttribute.Id && p.AttrValueId == arg.SelectedSkuAttribute.Id)
                        {
                            p.CustomAttrValue = arg.SkuCustomVal;
                        }
                    }
                }
            }
            return value;
        }
    }
}
