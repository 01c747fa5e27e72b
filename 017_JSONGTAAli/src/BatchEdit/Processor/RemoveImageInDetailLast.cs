/*
 * Removes only the last image from one locale's product detail, in the web detail, the mobile
 * detail or both, as the argument's flags select. The locale-level Convert finds that locale's
 * entry, runs the list-level Convert on the chosen detail list and writes the result back, adding
 * a new entry when the locale has none. The list-level Convert scans items from the end and trims
 * one image from the first item it reaches that has one. Process hands the pair and argument to
 * the inherited Convert overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class RemoveImageInDetailLast : DetailMultilingual<ImageInDetailProcessor>
    {
        public override string DataTemplateKey
        {
            get { return "RemoveImageInDetailLast"; }
        }

        public override string Title
        {
            get { return "仅移除最后一张图片"; }
        }

        protected override ImageInDetailProcessor GetArgumentDefault()
        {
            return new ImageInDetailProcessor();
        }

        public override void Convert(List<DeTailLocale> values, Locale locale, ImageInDetailProcessor argument)
        {
            if (argument.IsWebDetail)
            {
                // If both flags are set and the locale has no entry, this branch adds one, and the
                // mobile branch below then finds it and fills MobileDetail on that same entry.
                var webdetail = Convert(values?.FirstOrDefault(o => o.LocaleType == locale)?.WebDetail, argument);
                if (values.FirstOrDefault(o => o.LocaleType == locale) != null)
                {
                    values.FirstOrDefault(o => o.LocaleType == locale).WebDetail = webdetail;
                }
                else
                {
                    values.Add(new DeTailLocale() { LocaleType = locale, WebDetail = webdetail });
                }
            }
            if (argument.IsMobileDetail)
            {
                var mobile_detail = Convert(values?.FirstOrDefault(o => o.LocaleType == locale)?.MobileDetail, argument);
                if (values.FirstOrDefault(o => o.LocaleType == locale) != null)
                {
                    values.FirstOrDefault(o => o.LocaleType == locale).MobileDetail = mobile_detail;
                }
                else
                {
                    values.Add(new DeTailLocale() { LocaleType = locale, MobileDetail = mobile_detail });
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the check on value fails; otherwise every item is kept, and
        /// IsRun limits the trim to a single removal. Example: [Html with 2 img tags, Image with 3
        /// images, Text] is walked as Text, Image, Html; Image drops to 2 images, IsRun turns
        /// false, and Html is left with both tags.
        /// </summary>
        protected override List<ProductDetailNew> Convert(List<ProductDetailNew> value, ImageInDetailProcessor argument)
        {
            List<ProductDetailNew> value_default = new List<ProductDetailNew>();
            bool IsRun = true;
            if (value.IsEmptyAndGreaterThanZero())
            {
                // Reverses the list in place so that the first image found is the last one in
                // document order.
                value.Reverse();
                foreach (ProductDetailNew item in value)
                {
                    if (item is ProductDetailNewForHtml)
                    {
                        ProductDetailNewForHtml productDetailNewForHtml = item as ProductDetailNewForHtml;
                        // Matches whole img tags that carry a src attribute; removing the last
                        // match's Index and Length cuts that entire tag out of the HTML text.
                        Regex reg = new Regex(@"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>");
                        var m = reg.Matches(productDetailNewForHtml.Contents);
                        if (m.Count > 0 && IsRun)
                        {
                            Match last = m[m.Count - 1];
                            productDetailNewForHtml.Contents = productDetailNewForHtml.Contents.Remove(last.Index, last.Length);
                            IsRun = false;
                        }
                        value_default.Add(productDetailNewForHtml);
                    }
                    else if (item is ProductDetailNewFroTextImage)
                    {
                        ProductDetailNewFroTextImage textimage = item as ProductDetailNewFroTextImage;
                        // Take with Length minus 1 drops the final image and builds a new array
                        // for the item.
                        if (textimage.Images.Any() && IsRun) { textimage.Images = textimage.Images.Take(textimage.Images.Length - 1).ToArray(); IsRun = false; }
                        value_default.Add(textimage);
                    }
                    else if (item is ProductDetailNewForImge)
                    {
                        ProductDetailNewForImge image = item as ProductDetailNewForImge;
                        if (image.Images.Any() && IsRun) { image.Images = image.Images.Take(image.Images.Length - 1).ToArray(); IsRun = false; }
                        value_default.Add(image);
                    }
                    else
                    {
                        value_default.Add(item);
                    }
                }
                // Restores the original item order in the result after the reversed walk.
                value_default.Reverse();
            }
            return value_default;
        }

        protected override KeyValuePair<System.Collections.ObjectModel.ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<System.Collections.ObjectModel.ReadOnlyCollection<DeTailLocale>, string> value, ImageInDetailProcessor argument)
        {
            return Convert(value, argument);
        }
    }
}
