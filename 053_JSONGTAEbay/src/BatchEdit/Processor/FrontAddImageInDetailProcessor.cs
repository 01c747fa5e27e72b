/*
 * Image-in-description processor that puts the argument ahead of the current description, so
 * "<img/>" and "<p>x</p>" give "<img/><p>x</p>"; the shop and the picker pass to the base.
 */
using System;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.BatchEdit.Model;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class FrontAddImageInDetailProcessor : AddImageInDetailProcessor
    {
        public FrontAddImageInDetailProcessor(OnlineShop currentShop, Func<OnlineShop, SelectImageType, Uri> selectImageUrl)
            : base(currentShop, selectImageUrl)
        {
        }

        public override string Title
        {
            get
            {
                return lang.FrontAddImageInDetailProcessorTitle;
            }
        }

        protected override string _process(string value, string argument)
        {
            return argument + value;
        }
    }
}
