/*
 * Batch processor that writes one chosen attribute into the property list of every product in the
 * argument's category. Process reads the updated properties from the selected attribute, drops
 * existing properties with the same AttrId and appends the new ones, so all other properties are
 * kept. For an input attribute that has a unit but no typed value, the number is first taken from
 * the product's current value. ResetArgument rebuilds the argument but keeps the selected
 * category.
 */
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 修改产品的属性
    /// </summary>
    class AlterProductPropertiesProcessor : ProcessorBase<PropertiesInfo, ProductAttributeArgument>
    {
        private readonly OnlineShop _currentShop;
        public AlterProductPropertiesProcessor(OnlineShop currentShop)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }
            this._currentShop = currentShop;
        }

        public override string Title
        {
            get
            {
                return lang.AlterProductPropertiesProcessorTitle;
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                return "AlterProductPropertiesProcessor";
            }
        }

        protected override ProductAttributeArgument GetArgumentDefault()
        {
            return new ProductAttributeArgument(_currentShop);
        }

        protected override PropertiesInfo Process(PropertiesInfo value, ProductAttributeArgument argument)
        {
            if (argument != null)
            {
                // Products in other categories pass through unchanged.
                if (value.CategoryId == argument.SelectedCategoryId)
                {
                    var pdAttribute = argument.SelectedAttribute as AliProductAttribute2ForInput;
                    // Fills a blank value from the product's current one: an existing "12 cm"
                    // splits into two parts and supplies "12", while a value with one part or
                    // three parts supplies nothing.
                    if (pdAttribute != null && string.IsNullOrWhiteSpace(pdAttribute.Value) && pdAttribute.SelectedUnit != null)
                    {
                        var pro = value.ProductProperties?.FirstOrDefault(t => t.AttrId == pdAttribute.Id);
                        if (pro != null && !string.IsNullOrWhiteSpace(pro.AttrValue))
                        {
                            var vals = pro.AttrValue?.Split(' ');
                            if (vals != null && vals.Length == 2)
                            {
                                pdAttribute.Value = vals[0];
                            }
                        }
                        // Assigned back so that Read below uses the filled Value.
                        argument.SelectedAttribute = pdAttribute;
                    }

                    var updateProperties = argument.SelectedAttribute.Read();
                    var otherProperies = new List<AliProductProperty>();
                    if (value.ProductProperties != null)
                    {
                        otherProperies.AddRange(value.ProductProperties);
                        // Because matches are removed by AttrId and then appended, replaced
                        // entries end up after the untouched ones; a null property list yields
                        // only the updated properties.
                        otherProperies.RemoveAll(p => updateProperties.Contains(p2 => p2.AttrId == p.AttrId));
                    }

                    otherProperies.AddRange(updateProperties);
                    value.ProductProperties = new ReadOnlyCollection<AliProductProperty>(otherProperies);
                }
            }
            return value;
        }

        public override void ResetArgument()
        {
            // Other selections are cleared, but SelectedCategoryId is copied so the next run still
            // targets the same category.
            var newCurrentArgument = new ProductAttributeArgument(_currentShop);
            newCurrentArgument.SelectedCategoryId = base.Argument.SelectedCategoryId;
            base.Argument = newCurrentArgument;
        }
    }
}
