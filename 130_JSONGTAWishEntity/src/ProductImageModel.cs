/*
 * Adds a slot name and a callback for manual URI edits to the product image, and copies itself
 * with both.
 */
using System;
using System.Collections.Generic;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 编辑界面的一个图片位（主图、附图N）；变体的主图也用它
    /// </summary>
    public class ProductImageModel : WishProductImage
    {
        /// <summary>
        /// 图片位名称（主图、附图1……）
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 手动修改地址时回调（旧地址，本图片）
        /// </summary>
        public Action<string, ProductImageModel> UrlEditorChage { get; set; }

        /// <summary>
        /// The base ImageUri setter calls this only after a real change. The callback therefore
        /// gets the previous URI and this image, which already holds the new one.
        /// </summary>
        protected override void OnImageUriChanged(string oldUri)
        {
            UrlEditorChage?.Invoke(oldUri, this);
        }

        /// <summary>
        /// This hides the base Copy. A call made through a WishProductImage reference runs the base
        /// version and loses Name and the callback.
        /// </summary>
        public new ProductImageModel Copy()
        {
            // ImageUri is assigned before UrlEditorChage in this initializer, so building the copy
            // does not fire the callback. The delegate is shared, and VariationSkus gets its own
            // list.
            return new ProductImageModel
            {
                ImageUri = ImageUri,
                IsWatermark = IsWatermark,
                IsCleanImage = IsCleanImage,
                Name = Name,
                VariationSkus = VariationSkus == null ? null : new List<string>(VariationSkus),
                UrlEditorChage = UrlEditorChage
            };
        }
    }
}
