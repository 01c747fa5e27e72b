/*
 * Batch-edit step that sets one recommended product attribute on items of a chosen category and
 * site. ProductAttributeArgument supplies the category, the site, and the selected attribute with
 * its ticked recommended values. Process turns these into an EbayItemAttr and swaps it into the
 * item's property list. It does nothing when that attribute name is already a variation specific.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.Plugins.BatchEdit.Model;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.UserInterfaceFactory;
using System.Collections.ObjectModel;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    /// <summary>
    /// 修改产品属性
    /// </summary>
    internal class AlterProductPropertiesProcessor : ProcessorBase<PropertiesInfo, ProductAttributeArgument>
    {
        public AlterProductPropertiesProcessor(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
        }

        public ONLINE_SHOP CurrentShop { get; private set; }

        public override string Title
        {
            get { return lang.AlterProductPropertiesProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "AlterProductPropertiesProcessor"; }
        }

        protected override ProductAttributeArgument GetArgumentDefault()
        {
            return new ProductAttributeArgument(CurrentShop);
        }

        protected override PropertiesInfo Process(PropertiesInfo value, ProductAttributeArgument argument)
        {
            if (argument != null)
            {
                
                // Items of any other category or site pass through unchanged.
                if (value.CategoryId == argument.SelectedCategoryId && value.SiteID == argument.SelectedSiteId)
                {
                    // Only values flagged IsSelect are kept, so unticked recommendations never
                    // reach the item.
                    EbayItemAttr newProperties = new EbayItemAttr()
                    {
                        Name = argument.SelectedAttribute.Name,
                        Value = argument.SelectedAttribute.ValueRecommendation.Where(v => v.IsSelect).Select(v => v.Value).ToArray(),
                        Product=value.Product
                    };

                    //变体属性中不存在该属性时才修改
                    if (value.Product.VariationSpecificsSet == null || value.Product.VariationSpecificsSet.Length <= 0 || value.Product.VariationSpecificsSet.FirstOrDefault(v => v.Name == newProperties.Name) == null)
                    {
                        // Rebuilds the list instead of editing it: existing properties with the
                        // same name are removed, then the new one is added only if it has values.
                        // For example, [Brand: X, Color: Red] with Color set to {Blue} becomes
                        // [Brand: X, Color: Blue]. With nothing ticked, Color is removed and the
                        // result is [Brand: X].
                        List<EbayItemAttr> list = new List<EbayItemAttr>();
                        if (value.ProductProperties != null && value.ProductProperties.Count > 0)
                        {
                            list.AddRange(value.ProductProperties);
                            list.RemoveAll(p => newProperties.Name == p.Name);
                        }
                        if (newProperties.Value != null && newProperties.Value.Length > 0) list.Add(newProperties);
                        // A new read-only collection is assigned, so the item receives a fresh
                        // list rather than a modified one.
                        value.ProductProperties = new ReadOnlyCollection<EbayItemAttr>(list);
                    }
                }
            }
            return value;
        }
    }
}
