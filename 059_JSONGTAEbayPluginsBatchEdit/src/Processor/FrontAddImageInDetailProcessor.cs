/*
 * Passes the shop and image-picking callback to AddImageInDetailProcessor and overrides only the
 * title and _process. _process places the argument before the existing value, so "abc" with "<x>"
 * gives "<x>abc".
 */
using JSON.GTA.Entity;
using System;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    class FrontAddImageInDetailProcessor : AddImageInDetailProcessor
    {


        public FrontAddImageInDetailProcessor(ONLINE_SHOP currentShop, Func<ONLINE_SHOP, SelectImageType, Uri> selectImageUrl)
            : base(currentShop, selectImageUrl)
        {
        }
        public override string Title
        {
            get { return Entity.lang.FrontAddImageInDetailProcessorTitle; }
        }
        protected override string _process(string value, string argument)
        {
            return argument + value;
        }
    }
}
