/*
 * Passes the shop and image-picking callback to AddImageInDetailProcessor and overrides only the
 * title and _process. _process places the argument after the existing value, so "abc" with "<x>"
 * gives "abc<x>".
 */
using JSON.GTA.Entity;
using System;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    class BehindAddImageInDetailProcessor : AddImageInDetailProcessor
    {
        public BehindAddImageInDetailProcessor(ONLINE_SHOP currentShop, Func<ONLINE_SHOP, SelectImageType, Uri> selectImageUrl)
            : base(currentShop, selectImageUrl)
        {
        }

        public override string Title
        {
            get { return Entity.lang.BehindAddImageInDetailProcessorTitle; }
        }

        protected override string _process(string value, string argument)
        {
            return value + argument;
        }
    }
}
