/*
 * Puts an image with the argument string as its URL at the front of a product's detail entries. If
 * the first entry is already an image detail, the new image is placed ahead of that entry's own
 * images. Otherwise a new image detail holding only that image is inserted before the existing
 * entries. When the incoming list fails the IsEmptyAndGreaterThanZero check, a fresh one-entry
 * list is returned instead.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 批量修改详情前插入图片
    /// </summary>
    class FrontAddImageInDetailProcessor : AddImageInDetailProcessor
    {
        public FrontAddImageInDetailProcessor(JSON.GTA.Entity.OnlineShop currentShop,Func<string> selectOnlineImage) : base(currentShop,selectOnlineImage)
        {
        }

        public override string Title
        {
            get
            {
                return lang.FrontAddImageInDetailProcessorTitle;
            }
        }

        protected override ImageInDetailProcessor GetArgumentDefault()
        {
            return new ImageInDetailProcessor();
        }
        protected override List<ProductDetailNew> _process(List<ProductDetailNew> value, string argument)
        {
            if (value.IsEmptyAndGreaterThanZero())
            {
                // Only the first entry is checked, so an image detail further down the list is
                // never merged into.
                if (value.FirstOrDefault() is ProductDetailNewForImge)
                {
                    var product = value.FirstOrDefault() as ProductDetailNewForImge;
                    var images = new List<MobileDetailForImageItem>();
                    images.Add(new MobileDetailForImageItem() { ImgUrl = argument });
                    // The new image goes first and any existing images follow: existing images [a,
                    // b] with argument c give [c, a, b].
                    if (product.Images.IsEmptyAndGreaterThanZero())
                    {
                        images.AddRange(product.Images);
                    }
                    // The first entry is changed in place, so the caller's own list object is
                    // returned.
                    product.Images = images.ToArray();
                }
                else
                {
                    var imageDetail = new ProductDetailNewForImge();
                    var images = new List<MobileDetailForImageItem>();
                    images.Add(new MobileDetailForImageItem() { ImgUrl = argument });
                    imageDetail.Images = images.ToArray();
                    var detail = new List<ProductDetailNew>() { imageDetail };
                    // The original entries keep their order behind the new image detail.
                    detail.AddRange(value);
                    value = detail;
                }
            }
            else
            {
                // Whatever came in is discarded and replaced by a list holding just the new image
                // detail.
                value = new List<ProductDetailNew>();
                var imageDetail = new ProductDetailNewForImge();
                var images = new List<MobileDetailForImageItem>();
                images.Add(new MobileDetailForImageItem() { ImgUrl = argument });
                imageDetail.Images = images.ToArray();
                value.Add(imageDetail);
            }
            return value;
        }
    }
}
