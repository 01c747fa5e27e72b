/*
 * Variant of AddImageInDetailProcessor with its own title and _process step; the shop and the
 * image-URL picker go straight to the base constructor.
 */
using System;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.BatchEdit.Model;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class BehindAddImageInDetailProcessor : AddImageInDetailProcessor
    {
        public BehindAddImageInDetailProcessor(OnlineShop currentShop, Func<OnlineShop, SelectImageType, Uri> selectImageUrl)
            : base(currentShop, selectImageUrl)
        {
        }

        public override string Title
        {
            get
            {
                return lang.BehindAddImageInDetailProcessorTitle;
            }
        }

        protected override string _process(string value, string argument)
        {
            return argument + value;
        }
    }
}
