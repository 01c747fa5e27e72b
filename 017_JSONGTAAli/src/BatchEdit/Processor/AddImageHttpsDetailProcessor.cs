/*
 * Adds or retargets a hyperlink on one chosen image inside product detail content, for one locale
 * at a time. Convert(values, locale, argument) picks the web and/or mobile detail list of that
 * locale's DeTailLocale entry, according to the argument's flags. It runs each picked list through
 * GetMobileDetails and writes the result back, adding a new entry when the locale has none.
 * GetMobileDetails parses HTML blocks with HtmlAgilityPack and hands them to EditNode, which wraps
 * matching img elements in an anchor or rewrites the anchor they already sit in. Plain image
 * blocks get their TargetUrl set instead. The argument's imageUrl carries the image to find, the
 * link and the new-window choice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using HtmlAgilityPack;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class AddImageHttpsDetailProcessor : DetailMultilingual<ImageHttpsInDetailDetailProcessor>
    {
        public AddImageHttpsDetailProcessor(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        /// <summary>
        /// Web and mobile are handled one after the other against the same list. If the web step
        /// appended a new entry for the locale, the mobile step finds that entry and fills its
        /// MobileDetail instead of adding a second one.
        /// </summary>
        public override void Convert(List<DeTailLocale> values, Locale locale, ImageHttpsInDetailDetailProcessor argument)
        {
            if (argument.IsWebDetail)
            {
                // GetMobileDetails edits the items in place and returns the same list reference,
                // so the write-back below changes something only when a new entry has to be
                // created.
                var Web = Convert(values?.FirstOrDefault(o => o.LocaleType == locale)?.WebDetail, argument);
                if (values.FirstOrDefault(o => o.LocaleType == locale) != null)
                    values.FirstOrDefault(o => o.LocaleType == locale).WebDetail = Web;
                else
                    values.Add(new DeTailLocale() { LocaleType = locale, WebDetail = Web });

            }
            if (argument.IsMobileDetail)
            {

                var Mobile = Convert(values?.FirstOrDefault(o => o.LocaleType == locale)?.MobileDetail, argument);
                if (values.FirstOrDefault(o => o.LocaleType == locale) != null)
                    values.FirstOrDefault(o => o.LocaleType == locale).MobileDetail = Mobile;
                else
                    values.Add(new DeTailLocale() { LocaleType = locale, MobileDetail = Mobile });

            }
        }


        public OnlineShop CurrentShop { get; private set; }

        public override string Title => "指定图片新增超链接";

        public override string DataTemplateKey => "AddImageHttpsDetailProcessor";

        protected override ImageHttpsInDetailDetailProcessor GetArgumentDefault()
        {
            return new ImageHttpsInDetailDetailProcessor();
        }

        /// <summary>
        /// Web and mobile lists both go through GetMobileDetails.
        /// </summary>
        protected override List<ProductDetailNew> Convert(List<ProductDetailNew> value, ImageHttpsInDetailDetailProcessor argument)
        {
            return GetMobileDetails(value, argument);
        }

        /// <summary>
        /// Always returns the list it was given, with matching items edited in place. Items of any
        /// other detail type pass through unchanged.
        /// </summary>
        public static List<ProductDetailNew> GetMobileDetails(List<ProductDetailNew> detail, ImageHttpsInDetailDetailProcessor argument)
        {
            //手机端比较特别 要分文本，图片。。。
            if (detail.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in detail)
                {
                    // HTML blocks with null or empty Contents are skipped. Otherwise the parsed
                    // DOM is edited and written back through DocumentNode.InnerHtml.
                    if (item is ProductDetailNewForHtml)
                    {
                        ProductDetailNewForHtml o = (item as ProductDetailNewForHtml);
                        if (!string.IsNullOrEmpty(o.Contents))
                        {
                            //将字符串转换为HtmlDom对象
                            HtmlDocument doc = new HtmlDocument();
                            doc.LoadHtml(o.Contents);
                            EditNode(doc, argument.imageUrl);
                            o.Contents = doc.DocumentNode.InnerHtml;
                        }
                    }

                    if (item is ProductDetailNewFroTextImage)
                    {
                        ProductDetailNewFroTextImage o = (item as ProductDetailNewFroTextImage);
                        if (o.Images.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var sitem in o.Images)
                            {

                            }
                        }
                    }

                    // Plain image blocks have no markup, so the link goes on the image's
                    // TargetUrl. Here the match is exact equality with FindValue.Src, unlike the
                    // substring test EditNode uses, and IsNewOpen plays no part.
                    if (item is ProductDetailNewForImge)
                    {
                        ProductDetailNewForImge o = (item as ProductDetailNewForImge);
                        if (o.Images.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var sitem in o.Images)
                            {
                                if (sitem.ImgUrl == argument.imageUrl.FindValue.Src)
                                {
                                    sitem.TargetUrl = argument.imageUrl.ReplaceValue;
                                }
                            }
                        }
                    }
                }
            }

            return detail;

        }

        /// <summary>
        /// For each img whose markup contains FindValue.Src as a substring, either rewrites the
        /// anchor it sits in or replaces it with a new anchor wrapping a rebuilt img. Example:
        /// &lt;p&gt;&lt;img src="x.jpg"&gt;&lt;/p&gt;, with Src "x.jpg" and IsNewOpen true, becomes
        /// a p holding an a with href ReplaceValue and target _blank, and that a holds the img with
        /// src "x.jpg".
        /// </summary>
        private static void EditNode(HtmlDocument html, ImageHttpsInDetail argument)
        {
            HtmlNodeCollection nodes = html.DocumentNode.SelectNodes("//img");

            // SelectNodes returns null when the descendant query finds nothing. A query for img
            // children of the document node is then tried before giving up.
            if (nodes == null)
            {
                nodes = html.DocumentNode.SelectNodes("img");

                if (nodes == null || nodes.Count < 1)
                {
                    return;
                }

            }

            for (var i = 0; i < nodes.Count; i++)
            {
                // ReplaceChild below changes the document, not this collection, so indexing by i
                // keeps walking the originally selected nodes.
                HtmlNode link = nodes[i];
                if (link.InnerHtml.ToString().Contains(argument.FindValue.Src) || link.OuterHtml.ToString().Contains(argument.FindValue.Src))
                {

                    if (link.Name == "img")
                    {
                        // An img already inside an anchor only gets that anchor's href and target
                        // rewritten, so no second anchor is nested.
                        if (link.ParentNode.Name == "a")
                        {
                            link.ParentNode.SetAttributeValue("href", argument.ReplaceValue);
                            if (argument.IsNewOpen)
                            {
                                link.ParentNode.SetAttributeValue("target", "_blank");
                            }
                            else
                            {
                                link.ParentNode.SetAttributeValue("target", "_self");
                            }
                            continue;
                        }

                        var nodePath = link.XPath;
                        HtmlNode nw = new HtmlNode(HtmlNodeType.Element, html, i + 1);
                        HtmlNode nw2 = new HtmlNode(HtmlNodeType.Element, html, i + 2);
                        nw.Name = "a";
                        nw.SetAttributeValue("href", argument.ReplaceValue);
                        if (argument.IsNewOpen)
                        {
                            nw.SetAttributeValue("target", "_blank");
                        }
                        else
                        {
                            nw.SetAttributeValue("target", "_self");
                        }

                        // The rebuilt img takes over the original's inner HTML, name, id and src.
                        // Other attributes of the original img are not carried over.
                        nw2.InnerHtml = link.InnerHtml;
                        nw2.Name = link.Name;
                        nw2.Id = link.Id;
                        nw2.SetAttributeValue("src", link.Attributes["src"].Value);
                        nw.AppendChild(nw2);
                        // The new anchor takes the img's place among the parent's children.
                        link.ParentNode.ReplaceChild(nw, link);
                        nw = null;
                        nw2 = null;
                    }
                    else if (link.Name == "a")
                    {
                        link.ParentNode.SetAttributeValue("href", argument.ReplaceValue);
                        if (argument.IsNewOpen)
                        {
                            link.ParentNode.SetAttributeValue("target", "_blank");
                        }
                    }
                }

            }

        }


        /// <summary>
        /// Delegates to the inherited Convert overload that takes the locale/value pair.
        /// </summary>
        protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, ImageHttpsInDetailDetailProcessor argument)
        {
            return Convert(value, argument);
        }
    }

}
