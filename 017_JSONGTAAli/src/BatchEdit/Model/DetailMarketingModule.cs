/*
 * Batch-edits a product's marketing-module description by handing each processor the product
 * paired with the chosen locale, then taking the product back from that pair. Four processors are
 * offered: three instances of one related-product processor told apart by their ProcessorType
 * (Front, Behind, Remove) and one replace processor. All four are bound to the shop given at
 * construction.
 */
using System;
using System.Collections.Generic;

using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 描述(营销模块)
    /// </summary>
    internal class DetailMarketingModule : SimpleModelBase<KeyValuePair<AliProduct, string>>
    {
        private JSON.GTA.Entity.OnlineShop _currentShop;
        public override string Category { get; set; } = "详描";

        public DetailMarketingModule(JSON.GTA.Entity.OnlineShop currentShop)
        {
            _currentShop = currentShop;
            // Starts as an empty list, so callers can add locales without first checking for null.
            LocaleTypes = new List<string>();
        }

        public override string Title
        {
            get { return "描述(营销模块)"; }
        }

        /// <summary>
        /// Read on every GetValue call, so it must be set before processing starts. A null locale
        /// is carried through the pair as it is.
        /// </summary>
        public string LocaleType { get; set; }

        public List<string> LocaleTypes { get; set; }

        public override bool IsMultilingual
        {
            get { return true; }
        }

        protected override JSON.GTA.BatchEditBase.IProcessor[] GenProcessors()
        {
            return new JSON.GTA.BatchEditBase.IProcessor[]
                       {
                          new AddRelatedProductProcessor(_currentShop, ProcessorType.Front),
                          new AddRelatedProductProcessor(_currentShop, ProcessorType.Behind),
                          new ReplaceMarketingModuleProductProcessor(_currentShop, ProcessorType.Replace),
                          new AddRelatedProductProcessor(_currentShop, ProcessorType.Remove)
                       };
        }

        protected override KeyValuePair<AliProduct, string> GetValue(AliProduct product)
        {
            return new KeyValuePair<AliProduct, string>(product, LocaleType);
        }

        /// <summary>
        /// Takes the product out of the pair the processor returned and always reports a change,
        /// even when nothing differs.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, KeyValuePair<AliProduct, string> value)
        {
            product = value.Key;
            return true;
        }
    }
}
