/*
 * Removes the first image from a product's detail description: the web detail, the mobile detail
 * or both, as the ImageInDetailProcessor argument chooses. The per-locale Convert finds the
 * DeTailLocale for the locale, runs the list-level Convert on its detail, and then writes the
 * result back or adds a new entry. The list-level Convert walks the detail blocks in order and
 * removes a single image across the whole list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.Entity;


namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 批量编辑详情描述，清除图片处理器
    /// </summary>
    class RemoveImageInDetailFirst:DetailMultilingual<ImageInDetailProcessor>
    {

        public RemoveImageInDetailFirst()
            : base()
        { 
        
        }

        public override string DataTemplateKey
        {
            get { return "RemoveImageInDetailFirst"; }
        }

        public override string Title
        {
            get { return "仅移除第一张图片"; }
        }
        protected override ImageInDetailProcessor GetArgumentDefault()
        {
            return new ImageInDetailProcessor();
        }

        public override void Convert(List<DeTailLocale> values, Locale locale, ImageInDetailProcessor argument)
        {

            if (argument.IsWebDetail)
            {
                // Looks up the entry for the locale; if none exists, the inner Convert gets null
                // and returns an empty list.
                var result = this.Convert((values?.FirstOrDefault(o => o.LocaleType == locale))?.WebDetail, argument);

                if (values.FirstOrDefault(o => o.LocaleType == locale) != null)
                {
                    values.FirstOrDefault(o => o.LocaleType == locale).WebDetail = result;
                }
                else
                {
                    // A missing entry is created here. When both flags are set, the mobile branch
                    // below finds this new entry and sets its MobileDetail, so only one entry is
                    // added.
                    values.Add(new DeTailLocale() { LocaleType = locale, WebDetail = result });
                }
            }

            if (argument.IsMobileDetail)
            {
                var result = Convert((values?.FirstOrDefault(o => o.LocaleType == locale))?.MobileDetail, argument);
                if (values.FirstOrDefault(o => o.LocaleType == locale) != null)
                {
                    values.FirstOrDefault(o => o.LocaleType == locale).MobileDetail = result;
                }
                else
                {
                    values.Add(new DeTailLocale() { LocaleType = locale, MobileDetail = result });
                }
            }
        }

        protected override List<ProductDetailNew> Convert(List<ProductDetailNew> value, ImageInDetailProcessor argument)
        {
            List<ProductDetailNew> list = new List<ProductDetailNew>();
            // Cleared after the first removal, so later blocks keep their images: with two HTML
            // blocks that each hold an img tag, only the first block loses one.
            bool isEnabled = true;
            if (value.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in value)
                {
                    if (item is ProductDetailNewForHtml)
                    {
                        ProductDetailNewForHtml data = item as ProductDetailNewForHtml;
                        // Matches an img tag with a src attribute, quoted or unquoted, with an
                        // optional self-closing slash.
                        Regex regImg = new Regex(@"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>");
                        var ds = regImg.Matches(data.Contents);
                        if (ds.Count > 0 & isEnabled)
                        {
                            // string.Replace removes every identical copy of the first tag's text
                            // within Contents, not just the first occurrence.
                            data.Contents = data.Contents.Replace(ds[0].Value, "");
                            isEnabled = false;
                        }
                        list.Add(data);
                    }
                    else if (item is ProductDetailNewFroTextImage)
                    {
                        ProductDetailNewFroTextImage data = item as ProductDetailNewFroTextImage;
                        if (data.Images.Any() & isEnabled)
                        {
                            // For image-array blocks the first element is dropped; the same object
                            // goes into the result list with its Images replaced.
                            data.Images = data.Images.Skip(1).ToArray();
                            isEnabled = false;
                        }
                        list.Add(data);
                    }

                    else if (item is ProductDetailNewForImge)
                    {
                        ProductDetailNewForImge data = item as ProductDetailNewForImge;
                        if (data.Images.Any() & isEnabled)
                        {
                            data.Images = data.Images.Skip(1).ToArray();
                            isEnabled = false;
                        }
                        list.Add(data);
                    }

                    else
                    {
                        // Other block types pass through unchanged and keep their place in the
                        // order.
                        list.Add(item);
                    }
                }
            }
            return list;
        }

        protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, ImageInDetailProcessor argument)
        {
            // Delegates to the base class's overload for the locale pair.
            return this.Convert(value, argument);
        }
    }
}
