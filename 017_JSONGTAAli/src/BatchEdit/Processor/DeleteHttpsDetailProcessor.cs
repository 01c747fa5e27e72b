/*
 * Removes images from product descriptions for one locale. The public Convert finds the
 * DeTailLocale entry for the locale and, depending on the IsWebDetail and IsMobileDetail flags,
 * passes that entry's web and/or mobile block list through the protected Convert. It then writes
 * the result back, adding an entry when none exists for the locale. The protected Convert strips
 * img tags from HTML blocks and empties the image arrays of text-image blocks. Process hands the
 * locale collection to the inherited Convert overload for the pair.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 移除描述中图片
    /// </summary>
    internal class DeleteHttpsDetailProcessor : DetailMultilingual<ImageInDetailProcessor>
    {
        public DeleteHttpsDetailProcessor()
        {

        }

        public override string DataTemplateKey
        {
            get
            {
                return "DeleteHttpsDetailProcessor";
            }
        }

        public override string Title
        {
            get
            {
                return "移除所有图片";
            }
        }

        protected override ImageInDetailProcessor GetArgumentDefault()
        {
            return new ImageInDetailProcessor();
        }

        /// <summary>
        /// The web and mobile branches run independently; when both flags are set and no entry
        /// exists, the web branch adds one first, so the mobile branch finds it and updates that
        /// same entry instead of adding a second.
        /// </summary>
        public override void Convert(List<DeTailLocale> values, Locale locale, ImageInDetailProcessor argument)
        {
            if (argument.IsWebDetail)
            {
                var webDetail = this.Convert(values?.FirstOrDefault(o => o.LocaleType == locale)?.WebDetail, argument);

                if (values?.FirstOrDefault(o => o.LocaleType == locale) != null)
                {
                    values.FirstOrDefault(o => o.LocaleType == locale).WebDetail = webDetail;
                }
                else
                {
                    values.Add(new DeTailLocale() { LocaleType = locale, WebDetail = webDetail });
                }
            }

            if (argument.IsMobileDetail)
            {
                var mobileDetail = this.Convert(values?.FirstOrDefault(o => o.LocaleType == locale)?.MobileDetail, argument);

                if (values?.FirstOrDefault(o => o.LocaleType == locale) != null)
                {
                    values.FirstOrDefault(o => o.LocaleType == locale).MobileDetail = mobileDetail;
                }
                else
                {
                    values.Add(new DeTailLocale() { LocaleType = locale, MobileDetail = mobileDetail });
                }
            }
        }

        /// <summary>
        /// Only HTML and text-image blocks are copied to the result, so blocks of any other type
        /// are dropped from the list. Kept blocks are changed in place and the same instances are
        /// returned, so the caller's objects change too.
        /// </summary>
        protected override List<ProductDetailNew> Convert(List<ProductDetailNew> value, ImageInDetailProcessor argument)
        {
            var dts = new List<ProductDetailNew>();

            if (value.IsEmptyAndGreaterThanZero())
            {
                foreach (ProductDetailNew vl in value)
                {
                    if (vl is ProductDetailNewForHtml)
                    {
                        ProductDetailNewForHtml pforHtml = vl as ProductDetailNewForHtml;//接收html段落

                        // The backreference \1 makes the closing quote match the opening one, and
                        // the lazy patterns stop at the first '>'; for example `<p><img
                        // src="a.jpg" alt="x"></p>` becomes `<p></p>`. Without the Singleline
                        // option '.' does not cross newlines, so a tag split across lines is not
                        // matched.
                        System.Text.RegularExpressions.Regex regex2 = new System.Text.RegularExpressions.Regex("<img.*?src=(['\"])(.*?)\\1.*?>");

                        // Matches are collected from the text before any removal; Replace then
                        // deletes every occurrence of the matched text, so identical tags vanish
                        // on the first pass and later passes do nothing.
                        foreach (System.Text.RegularExpressions.Match ss in regex2.Matches(pforHtml.Contents))
                        {
                            pforHtml.Contents = pforHtml.Contents.Replace(ss.Value, "");
                        }

                        dts.Add(pforHtml);//替换html文字
                    }
                    else if (vl is ProductDetailNewFroTextImage)
                    {
                        ProductDetailNewFroTextImage pfForImage = vl as ProductDetailNewFroTextImage;

                        pfForImage.Images = new MobileDetailForImageItem[] { };

                        dts.Add(pfForImage);
                    }
                }
            }

            return dts;
        }

        /// <summary>
        /// Resolves to the inherited Convert overload that takes the whole locale/value pair.
        /// </summary>
        protected override KeyValuePair<System.Collections.ObjectModel.ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<System.Collections.ObjectModel.ReadOnlyCollection<DeTailLocale>, string> value, ImageInDetailProcessor argument)
        {
            return Convert(value, argument);
        }
    }
}
