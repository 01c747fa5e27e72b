/*
 * Batch-edit model whose value is the whole product, so its processors can work on the picture
 * details directly. AddImageProcessor receives the shop and the image-URL picker, and
 * RemoveImagesProcessor needs neither.
 */
using System;
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class Images : SimpleModelBase<EbayItemBusinessProduct>
    {
        private readonly Func<ONLINE_SHOP, SelectImageType, Uri> _selectImageUrl;
        public Images(ONLINE_SHOP currentShop, Func<ONLINE_SHOP, SelectImageType, Uri> selectImageUrl)
        {
            CurrentShop = currentShop;
            _selectImageUrl = selectImageUrl;
        }

        public ONLINE_SHOP CurrentShop { get; private set; }

        public override string Title
        {
            get { return lang.Images; }
        }

        protected override JSON.GTA.BatchEditBase.IProcessor[] GenProcessors()
        {
            return new JSON.GTA.BatchEditBase.IProcessor[]
            {
                new AddImageProcessor(CurrentShop,_selectImageUrl),
                new RemoveImagesProcessor()
            };
        }

        protected override EbayItemBusinessProduct GetValue(EbayItemBusinessProduct product)
        {
            return product;
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, EbayItemBusinessProduct value)
        {
            // Through ref, the caller's reference is replaced, so whichever product object a
            // processor returns takes the place of the original.
            product = value;
        }
    }
}
