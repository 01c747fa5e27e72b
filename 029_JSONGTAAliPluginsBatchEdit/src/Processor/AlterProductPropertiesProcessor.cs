/*
 * Replaces selected attributes in a product's property list with values chosen in a
 * ProductAttributeArgument created for the current shop. Only products whose category matches the
 * argument's selected category are changed; all others pass through as received. ResetArgument
 * keeps the chosen category while discarding the other choices.
 */
namespace JSON.GTA.Ali.Plugins.BatchEdit.Processor
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Ali.Plugins.BatchEdit.Model;
    using JSON.GTA.Plugins.BatchEditBase;
    using JSON.GTA.Entity;

    class AlterProductPropertiesProcessor : ProcessorBase<PropertiesInfo, ProductAttributeArgument>
    {
        private readonly ONLINE_SHOP _currentShop;

        public AlterProductPropertiesProcessor(ONLINE_SHOP currentShop)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }

            this._currentShop = currentShop;
        }

        #region Properties & overrides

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
            return new ProductAttributeArgument(this._currentShop);
        }

        protected override PropertiesInfo Process(PropertiesInfo value, ProductAttributeArgument argument)
        {
            var a = argument;

            if (a != null)
            {
                // The HasValue check stops a product with a null CategoryId from matching an
                // argument that has no category selected.
                if (value.CategoryId == a.SelectedCategoryId && a.SelectedCategoryId.HasValue)
                {
                    Predicate<AliProductProperty> match;
                    var readItems = a.SelectedAttribute.Read();
                    var productProperties = new List<AliProductProperty>();

                    if (value.ProductProperties != null)
                    {
                        productProperties.AddRange(value.ProductProperties);
                        // Existing properties whose AttrId appears among the read items are
                        // removed, and then all read items are appended. Example: existing AttrIds
                        // 1 and 2 with read items 2 and 3 give 1, the new 2 and 3.
                        productProperties.RemoveAll(
                            match = p => readItems.Contains(p2 => p2.AttrId == p.AttrId)
                            );
                    }
                    productProperties.AddRange(readItems);

                    // The input object itself is updated and then returned.
                    value.ProductProperties = new ReadOnlyCollection<AliProductProperty>(productProperties);
                }
            }

            return value;
        }

        /// <summary>
        /// Builds a fresh argument for the shop and carries over only SelectedCategoryId, so all
        /// other selections return to their defaults. Argument must be non-null here.
        /// </summary>
        public override void ResetArgument()
        {
            var argument = new ProductAttributeArgument(this._currentShop);
            argument.SelectedCategoryId = Argument.SelectedCategoryId;
            Argument = argument;
        }

        #endregion
    }
}
