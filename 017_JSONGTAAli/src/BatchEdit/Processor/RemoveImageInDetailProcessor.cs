/*
 * Strips chosen images from the PC and/or mobile detail of one locale. The HTML blocks lose their
 * matching img tags, image modules lose their matching images and are dropped once empty, and
 * text-image modules lose matching images but are always kept. Any other block type passes through
 * untouched. Whether a URL counts as removed is decided once per call from the argument's image
 * list, by the image's own Compare or by membership in its ImageMergeList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 移除详描中的指定图片（从所选产品详描的图片中勾选，MainWindow 的选图窗口）：PC 和/或手机描述的富文本中的
    /// img 标签、图片和图文模块中的图片；图片模块的图片全部移除后模块也去掉
    /// </summary>
    internal class RemoveImageInDetailProcessor : DetailMultilingual<DetailImageInfoImageInDetailProcessor>
    {
        /// <summary>
        /// Captures the src value, quoted or not, up to the first whitespace, quote or angle
        /// bracket, in a group named imgUrl; a tag with no src does not match and is left as is.
        /// </summary>
        private static readonly Regex ImgTag = new Regex(@"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>", RegexOptions.IgnoreCase);

        public RemoveImageInDetailProcessor(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        public override string Title
        {
            get { return lang.RemoveImageInDetailProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "RemoveImageInDetailProcessor"; }
        }

        protected override DetailImageInfoImageInDetailProcessor GetArgumentDefault()
        {
            return new DetailImageInfoImageInDetailProcessor();
        }

        public override void Convert(List<DeTailLocale> values, Locale locale, DetailImageInfoImageInDetailProcessor argument)
        {
            // Only the first detail entry for the locale is edited, and a missing locale leaves
            // the list unchanged.
            var detail = values.FirstOrDefault(o => o.LocaleType == locale);
            if (detail == null)
                return;
            if (argument.IsWebDetail)
                detail.WebDetail = Convert(detail.WebDetail, argument);
            if (argument.IsMobileDetail)
                detail.MobileDetail = Convert(detail.MobileDetail, argument);
        }

        protected override List<ProductDetailNew> Convert(List<ProductDetailNew> value, DetailImageInfoImageInDetailProcessor argument)
        {
            // Null entries in imageUrls are ignored; if nothing remains, or there is no detail
            // list, the same list instance comes back unchanged.
            var removes = argument.imageUrls.Where(o => o != null).ToList();
            if (value == null || removes.Count == 0)
                return value;
            // Blank URLs are never removed, so images without an address always survive.
            Func<string, bool> isRemoved = url => !string.IsNullOrWhiteSpace(url)
                && removes.Any(o => o.Compare(url) || (o.ImageMergeList != null && o.ImageMergeList.Contains(url)));
            var result = new List<ProductDetailNew>();
            foreach (var block in value)
            {
                if (block is ProductDetailNewForHtml)
                {
                    var html = (ProductDetailNewForHtml)block;
                    if (!string.IsNullOrEmpty(html.Contents))
                        html.Contents = ImgTag.Replace(html.Contents, m => isRemoved(m.Groups["imgUrl"].Value) ? string.Empty : m.Value);
                }
                else if (block is ProductDetailNewForImge)
                {
                    var image = (ProductDetailNewForImge)block;
                    if (image.Images != null)
                    {
                        // If every image is filtered out, continue skips the Add below and the
                        // whole image module disappears from the result; a module whose Images is
                        // null is kept.
                        image.Images = image.Images.Where(i => !isRemoved(i.ImgUrl)).ToArray();
                        if (image.Images.Length == 0)
                            continue;
                    }
                }
                else if (block is ProductDetailNewFroTextImage)
                {
                    var textImage = (ProductDetailNewFroTextImage)block;
                    if (textImage.Images != null)
                        textImage.Images = textImage.Images.Where(i => !isRemoved(i.ImgUrl)).ToArray();
                }
                // The result is a new list, but the surviving blocks are the same objects, edited
                // in place.
                result.Add(block);
            }
            return result;
        }

        protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, DetailImageInfoImageInDetailProcessor argument)
        {
            // Hands the whole locale collection to the inherited Convert overload that takes the
            // pair.
            return Convert(value, argument);
        }
    }
}
