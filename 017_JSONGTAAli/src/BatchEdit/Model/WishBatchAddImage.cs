/*
 * Model for a product's marketing images, with two processors: one replaces the images and one
 * removes them. GetValue hands out a List copy of MarketImages, or null. SetValue either wraps the
 * edited list read-only or clears the field.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BatchEdit.Processor;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class WishBatchAddImage : SimpleModelBase<List<CommonModel>>
    {
        public override string Category { get; set; } = "其他";

        public WishBatchAddImage()
        {
        }

        public override string Title
        {
            get { return "营销图"; }
        }

        /// <summary>
        /// Created on the first GenProcessors call and reused afterwards.
        /// </summary>
        private IProcessor[] processors;

        protected override IProcessor[] GenProcessors()
        {
            if (null == processors)
            {
                processors = new IProcessor[]
                {
                    new ReplaceWishMarketImagesProcessor(),
                    new RemoveMarketImagesProcessor()
                };

            }
            return processors;
        }

        protected override List<CommonModel> GetValue(AliProduct product)
        {
            var marketImages = product.MarketImages;
            // ToList copies, so processors edit a separate list rather than the product's
            // collection.
            return null == marketImages ? null : marketImages.ToList(); 
        }

        protected override bool SetValue(ref AliProduct product, List<CommonModel> value)
        {
            if (value.IsEmptyAndGreaterThanZero())
            {
                product.MarketImages = new System.Collections.ObjectModel.ReadOnlyCollection<CommonModel>(value);
            }
            else
            {
                product.MarketImages = null;
            }
            // Always true, whether or not the images differ.
            return true;
        }
    }
}
