/*
 * Batch-edit processor that appends one image URL, passed as the string argument, to the end of a
 * product's detail module list. If the last module is already an image module, the URL is added to
 * that module's image array. If the last module is something else, a new image module holding only
 * this URL is appended. If the list fails the IsEmptyAndGreaterThanZero check, a new list is built
 * that contains just that single image module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class BehindAddImageInDetailProcessor : AddImageInDetailProcessor
    {
        public BehindAddImageInDetailProcessor(OnlineShop currentShop, Func<string> selectOnlineImage)
            : base(currentShop, selectOnlineImage)
        {
        }

        public override string Title
        {
            get { return lang.BehindAddImageInDetailProcessorTitle; }
        }

        /// <summary>
        /// The default argument object is a new ImageInDetailProcessor.
        /// </summary>
        protected override ImageInDetailProcessor GetArgumentDefault()
        {
            return new ImageInDetailProcessor();
        }
        protected override List<ProductDetailNew> _process(List<ProductDetailNew> value, string argument)
        {
            if (value.IsEmptyAndGreaterThanZero())
            {
                // Only the last module is inspected. Image modules earlier in the list are never
                // extended.
                if (value[value.Count() - 1] is ProductDetailNewForImge)
                {
                    var img = value[value.Count() - 1] as ProductDetailNewForImge;
                    // The existing images are copied into a list. When there are none, a new list
                    // is started, so the URL always ends up in the array.
                    List<MobileDetailForImageItem> images = (img.Images == null) ? null : img.Images.ToList();
                    if (!images.IsEmptyAndGreaterThanZero())
                    {
                        images = new List<MobileDetailForImageItem>();
                    }
                    images.Add(new MobileDetailForImageItem() { ImgUrl = argument });
                    // The module gets a new array instead of being changed in place, because
                    // arrays cannot grow.
                    img.Images = images.ToArray();
                }
                else
                {
                    var imgmodel = new ProductDetailNewForImge();
                    var images = new List<MobileDetailForImageItem>();
                    images.Add(new MobileDetailForImageItem() { ImgUrl = argument });
                    imgmodel.Images = images.ToArray();
                    value.Add(imgmodel);
                }
            }
            else
            {
                // The caller's list is replaced, not filled. The returned list is then a different
                // object from the one passed in.
                value = new List<ProductDetailNew>();
                var imgmodel = new ProductDetailNewForImge();
                var images = new List<MobileDetailForImageItem>();
                images.Add(new MobileDetailForImageItem() { ImgUrl = argument });
                imgmodel.Images = images.ToArray();
                value.Add(imgmodel);
            }
            return value;
        }
    }
}
