/*
 * Batch-edits the custom names of a product's SKU properties. GetValue hands the two processors
 * (replace and empty) a mutable list copy of the properties, and SetValue wraps the processed list
 * back into a read-only collection on the product.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using control = JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class SkupropertyCustomModel : SimpleModelBase<List<AliProductSkuProperty>>
    {
        public override string Category { get; set; } = "属性";
        #region Title

        public override string Title
        {
            get { return "规格属性-自定义名称"; }
        }

        #endregion

        #region GenProcessors

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                new SkupropertyCustomReplaceProcessor(),
                new SkupropertyCustomEmptyProcessor()
            };
        }

        #endregion

        #region Get/Set Value

        /// <summary>
        /// ToList creates a new list, so processors can add or remove entries without touching the
        /// product's collection until SetValue runs.
        /// </summary>
        protected override List<AliProductSkuProperty> GetValue(AliProduct product)
        {
            return product.SkuPropertyList.ToList();
        }

        /// <summary>
        /// The ReadOnlyCollection wraps the given list rather than copying it, and the method
        /// always reports a change.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, List<AliProductSkuProperty> value)
        {
            product.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(value);
            return true;
        }
        #endregion

       

    }
}
