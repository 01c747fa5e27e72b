/*
 * Variant of the Description model whose processors insert, remove or replace images in the
 * description HTML. The front-add, behind-add and replace processors get the shop and the
 * image-URL picker from the constructor, while the remove processor takes neither.
 */
using System;
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class DetailForImage : Detail
    {
        public const string AddImageInDetailProcessorDataTemplateKey = "AddImageInDetailProcessor";
        /// <summary>
        /// Callback that takes the shop and a SelectImageType and returns the chosen image Uri.
        /// </summary>
        private readonly Func<ONLINE_SHOP, SelectImageType, Uri> _selectImageUrl;
        public DetailForImage(ONLINE_SHOP currentShop, Func<ONLINE_SHOP, SelectImageType, Uri> selectImageUrl)
        {
            CurrentShop = currentShop;
            _selectImageUrl = selectImageUrl;
        }

        public ONLINE_SHOP CurrentShop { get; private set; }

        public override string Title
        {
            get { return lang.DetailForImage; }
        }

        protected override JSON.GTA.BatchEditBase.IProcessor[] GenProcessors()
        {
            return new JSON.GTA.BatchEditBase.IProcessor[]
            {
                new FrontAddImageInDetailProcessor(CurrentShop, _selectImageUrl),
                new BehindAddImageInDetailProcessor(CurrentShop, _selectImageUrl),
                new RemoveImageInDetailProcessor(),
                new ReplaceImageInDetailProcessor(CurrentShop, _selectImageUrl)
            };
        }
    }
}
