/*
 * Groups the main-image processors for a product into one batch-edit model whose value is the
 * whole AliProduct. GenProcessors builds seven processors that share the shop and the online-image
 * picker passed to the constructor. The three SimpleImagesProcessor entries differ only in the
 * ProductImageBatchEdit operation each wraps.
 */
using System;
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 产品图片（主图）：添加、替换、调整位置、移除多余/指定图片、加水印、删除最后一张
    /// </summary>
    class Images : SimpleModelBase<AliProduct>
    {
        private readonly OnlineShop _currentShop;
        private readonly Func<string> _selectOnlineImage;

        public Images(OnlineShop currentShop, Func<string> selectOnlineImage)
        {
            this._currentShop = currentShop;
            this._selectOnlineImage = selectOnlineImage;
        }

        public override string Category { get; set; } = "其他";

        public override string Title
        {
            get { return lang.Images; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                new AddImageProcessor(_currentShop, _selectOnlineImage),
                new ReplaceImageProcessor(_currentShop, _selectOnlineImage),
                new SettingPositionImagesProcessor(_currentShop, _selectOnlineImage),
                new SimpleImagesProcessor(_currentShop, ProductImageBatchEdit.RemoveImages),
                new SimpleImagesProcessor(_currentShop, ProductImageBatchEdit.RemoveAppointImages),
                new SimpleImagesProcessor(_currentShop, ProductImageBatchEdit.Watermarking),
                new DeleteEndIndexProcessor(_currentShop),
            };
        }

        protected override AliProduct GetValue(AliProduct product)
        {
            return product;
        }

        /// <summary>
        /// Replaces the caller's product with the processed instance and always reports a change.
        /// No comparison is made, because the value is the product itself, so an edit that altered
        /// nothing still counts as a change.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, AliProduct value)
        {
            product = value;
            return true;
        }
    }
}
