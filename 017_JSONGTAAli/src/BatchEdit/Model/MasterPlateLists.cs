/*
 * Batch-edits regional pricing for a shop's products. The product itself is handed to one of eight
 * processors. From the result, only the national quote type and the quote configuration are
 * written back onto the product. The shop is required because two of the processors are built with
 * it.
 */
using System;

using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.API;

using Newtonsoft.Json;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 区域定价
    /// </summary>
    internal class MasterPlateLists : SimpleModelBase<AliProduct>
    {
        readonly OnlineShop _currentShop;
        public override string Category { get; set; } = "价格与库存";

        public MasterPlateLists(OnlineShop currentShop)
        {
            // A missing shop fails here at construction rather than later inside the processors
            // that use it.
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }
            _currentShop = currentShop;
        }

        public override string Title
        {
            get { return "区域定价"; }
        }


        protected override IProcessor[] GenProcessors()
        {
            // The array position is the processor index used by Process and
            // SelectedProcessorIndex, so reordering the entries changes which operation an index
            // selects.
            return new IProcessor[]{     
                new AlterMasterPlateLists(),
                new AddMasterPlateCountry(),
                new EmptyMasterPlateListsProcessor("Old"),
                new AlterNewNationalProcessorNew(_currentShop),
                new AlterNewNationalProcessor(_currentShop),
                new AlterMasterPlateCountry(),
                new AddNewMasterPlateCountry(),
                 new EmptyMasterPlateListsProcessor("New"),
            };
        }

        protected override AliProduct GetValue(AliProduct product)
        {
            return product;
        }

        /// <summary>
        /// Always returns true, so every processed product counts as changed.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, AliProduct value)
        {
             product.SelectNationalQuoteType = value.SelectNationalQuoteType;
             product.NationalQuoteConfiguration = value.NationalQuoteConfiguration;
             return true;
        }

       
    }
}
