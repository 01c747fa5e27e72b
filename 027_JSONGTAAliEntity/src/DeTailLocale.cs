/*
 * Holds one locale's product description as two lists of ProductDetailNew blocks, one for mobile
 * and one for web, and supplies static helpers over collections of such locales. ToConvertString
 * and CreateInstance form a JSON round trip under a detail_source_list array, where each entry
 * carries both lists as nested strings and the locale by its enum name. FormerDescribeConvertNew
 * and the two mobileDescribeConvert overloads build blocks from a description in HTML, from an
 * array of MobileDetail items or from mobile-layout HTML. Replace rewrites text in place across
 * all blocks, CharacterData gathers their readable text, DisplayDatasConvert renders one list as
 * an HTML page and LanguagesConvert maps a locale to a language.
 */
using HtmlAgilityPack;
using JSON.GTA.BasicLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;

namespace JSON.GTA.Ali.Entity
{
    public class DeTailLocale : INotifyPropertyChanged
    {
        [NonSerialized] 
        private PropertyChangedEventHandler _propertyChanged;
        private Locale _localeType;
        private List<ProductDetailNew> _mobileDetail;
        private List<ProductDetailNew> _webDetail;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public Locale LocaleType
        {
            get { return _localeType; }
            set
            {
                if (_localeType != value)
                {
                    _localeType = value;
                    this.OnPropertyChanged("LocaleType");
                }
            }
        }

        /// <summary>
        /// The list setters compare by reference, so adding to or editing the current list raises
        /// no PropertyChanged; only assigning a different list object does.
        /// </summary>
        public List<ProductDetailNew> MobileDetail
        {
            get { return _mobileDetail; }
            set
            {
                if (_mobileDetail != value)
                {
                    _mobileDetail = value;
                    this.OnPropertyChanged("MobileDetail");
                }
            }
        }

        public List<ProductDetailNew> WebDetail
        {
            get { return _webDetail; }
            set
            {
                if (_webDetail != value)
                {
                    _webDetail = value;
                    this.OnPropertyChanged("WebDetail");
                }
            }
        }

        public static string ToConvertString(ReadOnlyCollection<DeTailLocale> deTailLocales)
        {
            // Null or empty input gives an empty string, not JSON.
            if (deTailLocales != null && deTailLocales.Count() > 0)
            {
                var web = new
                {
                    detail_source_list = new ArrayList()
                };

                foreach (var item in deTailLocales)
                {
                    // A locale is left out only when both of its lists are null or empty; if just
                    // one holds blocks, the other is still passed to
                    // ProductDetailNew.ToConvertString as it is.
                    if ((item.MobileDetail != null && item.MobileDetail.Count() > 0) || (item.WebDetail != null && item.WebDetail.Count() > 0))
                    {
                        // web_detail and mobile_detail hold the output of
                        // ProductDetailNew.ToConvertString, which CreateInstance reads back with
                        // Value<string>() and parses again; locale is written as the enum member
                        // name, e.g. "en_US", so Enum.Parse can restore it.
                        var convert = new
                        {
                            web_detail = ProductDetailNew.ToConvertString(item.WebDetail, false),
                            mobile_detail = ProductDetailNew.ToConvertString(item.MobileDetail, false),
                            locale = item.LocaleType.ToString()
                        };
                        web.detail_source_list.Add(convert);
                    }
                }
                return JsonConvert.SerializeObject(web);
            }
            return "";
        }

        /// <summary>
        /// Collects the readable text of all blocks into one string separated by single spaces. For
        /// each locale the mobile blocks come first, then the web blocks; text and text-image
        /// blocks add Content then ContentTitle, and HTML blocks are read only from the web list.
        /// </summary>
        public static string CharacterData(ReadOnlyCollection<DeTailLocale> deTailLocales)
        {
            List<string> characters = new List<string>();
            if (deTailLocales.IsEmptyAndGreaterThanZero())
            {
                foreach (var deTail in deTailLocales)
                {
                    if (deTail.MobileDetail.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var detailInfo in deTail.MobileDetail)
                        {
                            if (detailInfo is ProductDetailNewForText)
                            {
                                ProductDetailNewForText detailText = detailInfo as ProductDetailNewForText;
                                characters.Add(detailText.Content);
                                characters.Add(detailText.ContentTitle);
                            }
                            if (detailInfo is ProductDetailNewFroTextImage)
                            {
                                ProductDetailNewFroTextImage detailTextWithPic = detailInfo as ProductDetailNewFroTextImage;
                                characters.Add(detailTextWithPic.Content);
                                characters.Add(detailTextWithPic.ContentTitle);
                            }
                        }
                    }
                    if (deTail.WebDetail.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var mobileInfo in deTail.WebDetail)
                        {
                            if (mobileInfo is ProductDetailNewForText)
                            {
                                ProductDetailNewForText detailText = mobileInfo as ProductDetailNewForText;
                                characters.Add(detailText.Content);
                                characters.Add(detailText.ContentTitle);
                            }
                            if (mobileInfo is ProductDetailNewFroTextImage)
                            {
                                ProductDetailNewFroTextImage detailTextWithPic = mobileInfo as ProductDetailNewFroTextImage;
                                characters.Add(detailTextWithPic.Content);
                                characters.Add(detailTextWithPic.ContentTitle);
                            }
                            if (mobileInfo is ProductDetailNewForHtml)
                            {
                                ProductDetailNewForHtml productDetail = mobileInfo as ProductDetailNewForHtml;
                                if (!string.IsNullOrWhiteSpace(productDetail.Contents))
                                {
                                    HtmlDocument doc = new HtmlDocument();
                                    // Each tag is swapped for a space rather than removed, so
                                    // words split by markup stay apart: "<p>Red</p><p>Blue</p>"
                                    // becomes " Red  Blue ".
                                    string dealContent = Regex.Replace(productDetail.Contents, @"<[^>]*>", " ");
                                    doc.LoadHtml(productDetail.Contents);
                                    characters.Add(dealContent);
                                }
                            }
                        }
                    }
                }
            }
            // string.Join writes a null Content or ContentTitle as an empty entry, so separators
            // can run together; nothing gathered gives an empty string.
            return string.Join(" ", characters);
        }

        /// <summary>
        /// Rewrites matching text in every block of every locale in place; the ReadOnlyCollection
        /// only fixes which locales are present, while their DeTailLocale objects and lists are
        /// still changed. input is what to find and pattern what replaces it, as in the string
        /// overload.
        /// </summary>
        public static void Replace(ReadOnlyCollection<DeTailLocale> deTailLocales, string input, string pattern, RegexOptions options)
        {
            if (deTailLocales.IsEmptyAndGreaterThanZero())
            {
                foreach (var deTail in deTailLocales)
                {
                    Replace(deTail.MobileDetail, input, pattern, options);
                    Replace(deTail.WebDetail, input, pattern, options);
                }
            }
        }

        /// <summary>
        /// True for null, empty or whitespace-only text; blank text nodes are passed over so only
        /// nodes with visible text are rewritten.
        /// </summary>
        private static bool IsNullOrEmpty(string content)
        {
            if (string.IsNullOrWhiteSpace(content)) return true;
            return Regex.IsMatch(content, @"^\s+$");
        }

        /// <summary>
        /// Walks the node tree depth first and rewrites only leaf text nodes, so tag names,
        /// attributes and comment nodes keep their text even when it contains input.
        /// </summary>
        private static void HtmlDocumentReplace(HtmlNodeCollection node, string input, string pattern, RegexOptions options)
        {
            foreach (var htmlNode in node)
            {
                if (htmlNode.HasChildNodes)
                {
                    HtmlDocumentReplace(htmlNode.ChildNodes, input, pattern, options);
                }
                else
                {
                    // The text is decoded before the emptiness test so a node holding only
                    // entities such as "&nbsp;" counts as blank and is skipped.
                    if (htmlNode.NodeType == HtmlAgilityPack.HtmlNodeType.Text && !IsNullOrEmpty(HttpUtility.HtmlDecode(htmlNode.InnerText)))
                    {
                        // The match runs on the node's raw HTML text, not on the decoded form used
                        // in the blank test above.
                        htmlNode.InnerHtml = Replace(htmlNode.InnerHtml, input, pattern, options);
                    }
                }
            }
        }

        /// <summary>
        /// Handles each block by type: an HTML block is parsed, its text nodes rewritten and the
        /// document written back into Contents; text and text-image blocks have Content and
        /// ContentTitle rewritten; any other block, such as an image-only one, is left as it is.
        /// </summary>
        private static void Replace(List<ProductDetailNew> DetailNews, string input, string pattern, RegexOptions options)
        {
            if (DetailNews.IsEmptyAndGreaterThanZero())
            {
                foreach (var detail in DetailNews)
                {
                    if (detail is ProductDetailNewForHtml)
                    {
                        var html = detail as ProductDetailNewForHtml;
                        if (!string.IsNullOrWhiteSpace(html.Contents))
                        {
                            HtmlDocument doc = new HtmlDocument();
                            doc.LoadHtml(html.Contents);
                            HtmlDocumentReplace(doc.DocumentNode.ChildNodes, input, pattern, options);
                            html.Contents = doc.DocumentNode.InnerHtml;
                        }
                    }
                    else if (detail is ProductDetailNewForText)
                    {
                        (detail as ProductDetailNewForText).Content = Replace((detail as ProductDetailNewForText).Content, input, pattern, options);
                        (detail as ProductDetailNewForText).ContentTitle = Replace((detail as ProductDetailNewForText).ContentTitle, input, pattern, options);
                    }
                    else if (detail is ProductDetailNewFroTextImage)
                    {
                        (detail as ProductDetailNewFroTextImage).Content = Replace((detail as ProductDetailNewFroTextImage).Content, input, pattern, options);
                        (detail as ProductDetailNewFroTextImage).ContentTitle = Replace((detail as ProductDetailNewFroTextImage).ContentTitle, input, pattern, options);
                    }
                }
            }
        }

        /// <summary>
        /// Treats input as a case-insensitive regular expression and pattern as its replacement,
        /// then runs an exact, case-sensitive string replace of input on that result. With Content
        /// "Red red", input "red" and pattern "blue", the regex step gives "blue blue" and the
        /// second step finds nothing more. Sequences such as $1 in pattern are read as
        /// substitutions in the regex step. Blank Content comes back unchanged.
        /// </summary>
        private static string Replace(string Content, string input, string pattern, RegexOptions options)
        {
            if (!string.IsNullOrWhiteSpace(Content))
            {
                try
                {
                    return Regex.Replace(Content, input, pattern, RegexOptions.IgnoreCase)?.Replace(input, pattern);
                }
                catch (Exception)
                {
                    // When the regex call throws, for example because input such as "(" is not a
                    // valid pattern, only the literal replace is applied.
                    return Content.Replace(input, pattern);
                }
            }
            return Content;
        }

        /// <summary>
        /// Parses the JSON written by ToConvertString; blank input gives an empty collection, never
        /// null. Each array entry must carry web_detail and mobile_detail as strings for
        /// ProductDetailNew.CreateInstance, and locale as a Locale member name, or Enum.Parse
        /// throws. Malformed JSON makes JObject.Parse throw.
        /// </summary>
        public static ReadOnlyCollection<DeTailLocale> CreateInstance(string Str)
        {
            var jsonContent = new List<DeTailLocale>();
            if (!string.IsNullOrWhiteSpace(Str))
            {
                var json = Newtonsoft.Json.Linq.JObject.Parse(Str).Value<Newtonsoft.Json.Linq.JArray>("detail_source_list");
                foreach (var item in json)
                {
                    jsonContent.Add(new DeTailLocale
                    {
                        WebDetail = ProductDetailNew.CreateInstance(item["web_detail"].Value<string>()),
                        MobileDetail = ProductDetailNew.CreateInstance(item["mobile_detail"].Value<string>()),
                        LocaleType = (Locale)Enum.Parse(typeof(Locale), item["locale"].Value<string>())
                    });
                }
            }
            return new ReadOnlyCollection<DeTailLocale>(jsonContent);
        }

        /// <summary>
        /// Turns a description kept as one HTML string plus a MobileDetail array into a single
        /// en_US locale: the HTML becomes one HTML block in WebDetail, and the array goes through
        /// mobileDescribeConvert without title splitting. Returns null, not an empty collection,
        /// when both inputs are blank; when only one is given, the other list stays null, e.g.
        /// describe alone leaves MobileDetail null.
        /// </summary>
        public static ReadOnlyCollection<DeTailLocale> FormerDescribeConvertNew(string describe, MobileDetail[] mobileDescribe)
        {
            if (!string.IsNullOrWhiteSpace(describe) || mobileDescribe.IsEmptyAndGreaterThanZero())
            {
                List<DeTailLocale> deTailLocales = new List<DeTailLocale>();
                DeTailLocale detailNew = new DeTailLocale();
                detailNew.LocaleType = Locale.en_US;

                if (!string.IsNullOrWhiteSpace(describe))
                    detailNew.WebDetail = new List<ProductDetailNew> { new ProductDetailNewForHtml { Contents = describe } };

                if (mobileDescribe.IsEmptyAndGreaterThanZero())
                    detailNew.MobileDetail = mobileDescribeConvert(mobileDescribe);

                deTailLocales.Add(detailNew);

                return new ReadOnlyCollection<DeTailLocale>(deTailLocales);
            }

            return null;
        }

        /// <summary>
        /// Maps each MobileDetail to a block, in order: an image entry becomes an image block
        /// keeping only images with a non-blank URL, and a text entry with non-blank Content
        /// becomes a text block. Text entries with blank Content and entries of any other type add
        /// nothing.
        /// </summary>
        public static List<ProductDetailNew> mobileDescribeConvert(MobileDetail[] mobileDetails, bool isSpiltTitle = false)
        {
            List<ProductDetailNew> productDetails = new List<ProductDetailNew>();
            foreach (MobileDetail mobile in mobileDetails)
            {
                if (mobile is MobileDetailForImage)
                {
                    ProductDetailNewForImge productDetailNewForImge = new ProductDetailNewForImge();
                    MobileDetailForImageItem[] MobileDetailForImages = (mobile as MobileDetailForImage).Images;
                    if (MobileDetailForImages.IsEmptyAndGreaterThanZero())
                    {
                        productDetailNewForImge.Images = MobileDetailForImages.Where(o => !string.IsNullOrWhiteSpace(o.ImgUrl)).ToArray();
                    }
                    // i counts every kept image, copied or not, so a copied file's name carries
                    // the image's position in its block.
                    int i = 0;
                    foreach (var image in productDetailNewForImge.Images)
                    {
                        i++;
                        // An image whose path contains the Temp_Images folder is copied to a new
                        // file there and the block is pointed at the copy. The name is the current
                        // time as yyyyMMddHHmmss, then i, then the original extension: a third
                        // image that is a .png gets the 14-digit timestamp followed by "3.png".
                        // File.Copy does not overwrite, so a name already taken makes it throw.
                        if (image.ImgUrl.Contains(AppUtility.Temp_Images))
                        {
                            var FileName = Path.Combine(AppUtility.Temp_Images, string.Format("{0}{1}{2}", DateTime.Now.ToString("yyyyMMddHHmmss"), i, Path.GetExtension(image.ImgUrl)));
                            File.Copy(image.ImgUrl, FileName);
                            image.ImgUrl = FileName;
                        }
                    }
                    productDetails.Add(productDetailNewForImge);
                }
                if (mobile is MobileDetailForText)
                {
                    var textDescribe = mobile as MobileDetailForText;
                    if (!string.IsNullOrWhiteSpace(textDescribe.Content))
                    {
                        string Title = string.Empty;
                        string Content = string.Empty;
                        // With title splitting, the first line becomes ContentTitle and the text
                        // after it, skipping two characters for the line break, becomes Content:
                        // "Size\r\nLarge" has length 11 and title "Size" has length 4, 11 > 6, so
                        // Content is "Large". Text made of the title alone leaves Content empty.
                        if (isSpiltTitle)
                        {
                            StringReader textReader = new StringReader(textDescribe.Content);
                            Title = textReader.ReadLine();
                            if (textDescribe.Content.Length > Title.Length + 2)
                            {
                                Content = textDescribe.Content.Substring(Title.Length + 2);
                            }
                        }
                        else
                        {
                            Content = textDescribe.Content;
                        }
                        productDetails.Add(new ProductDetailNewForText { ContentTitle = Title, Content = Content });
                    }
                }
            }
            return productDetails;
        }

        /// <summary>
        /// Rebuilds blocks from mobile-layout HTML. Every div in the document is visited, nested
        /// ones included, and blocks come out in document order. Null or empty input gives an empty
        /// list.
        /// </summary>
        public static List<ProductDetailNew> mobileDescribeConvert(string mobileDetails)
        {
            List<ProductDetailNew> productDetails = new List<ProductDetailNew>();
            if (!string.IsNullOrEmpty(mobileDetails))
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(mobileDetails);
                var mobileDesCollection = doc.DocumentNode.SelectNodes("//div");
                if (mobileDesCollection != null)
                {
                    foreach (var item in mobileDesCollection)
                    {
                        // The whole Class value must equal one of the three cases exactly; a div
                        // with another value, or with no Class attribute, adds nothing.
                        switch (item.Attributes["Class"]?.Value)
                        {
                            case "detailmodule_image":
                                var productDetailNewForImge = new ProductDetailNewForImge();
                                var nodeimgList = new List<MobileDetailForImageItem>();
                                // src is read from each img under the div at any depth, not only
                                // from direct children.
                                foreach (var imgNode in item.SelectNodes(".//img"))
                                {
                                    nodeimgList.Add(new MobileDetailForImageItem { ImgUrl = imgNode.Attributes["src"].Value });
                                }
                                productDetailNewForImge.Images = nodeimgList.ToArray();
                                productDetails.Add(productDetailNewForImge);
                                break;

                            case "detailmodule_text":
                                var productDetailNewForText = new ProductDetailNewForText();
                                // Only direct children are checked: the text of every title child
                                // is appended, in order, to ContentTitle and that of every content
                                // child to Content. A text div without such children still adds a
                                // block, with both fields left at their initial values.
                                foreach (var textNode in item.ChildNodes)
                                {
                                    switch (textNode.Attributes["Class"]?.Value)
                                    {
                                        case "detail-desc-decorate-title":
                                            productDetailNewForText.ContentTitle += textNode.InnerText;
                                            break;

                                        case "detail-desc-decorate-content":
                                            productDetailNewForText.Content += textNode.InnerText;
                                            break;
                                    }
                                }
                                productDetails.Add(productDetailNewForText);
                                break;

                            // Text-image divs combine both rules: title and content from direct
                            // children, images from any img below the div.
                            case "detailmodule_text_image":
                                var imgNodeCollection = item.SelectNodes(".//img");
                                List<MobileDetailForImageItem> nodeimg = new List<MobileDetailForImageItem>();
                                ProductDetailNewFroTextImage productDetailNewForTextAndImage = new ProductDetailNewFroTextImage();
                                foreach (var textNode in item.ChildNodes)
                                {
                                    switch (textNode.Attributes["Class"]?.Value)
                                    {
                                        case "detail-desc-decorate-title":
                                            productDetailNewForTextAndImage.ContentTitle += textNode.InnerText;
                                            break;
                                        case "detail-desc-decorate-content":
                                            productDetailNewForTextAndImage.Content += textNode.InnerText;
                                            break;
                                    }
                                }
                                foreach (var imgNode in imgNodeCollection)
                                {
                                    nodeimg.Add(new MobileDetailForImageItem { ImgUrl = imgNode.Attributes["src"].Value });
                                }
                                productDetailNewForTextAndImage.Images = nodeimg.ToArray();
                                productDetails.Add(productDetailNewForTextAndImage);
                                break;
                        }
                    }
                }
            }
            return productDetails;
        }

        /// <summary>
        /// Returns a new list holding Copy() of each block, so the returned list is separate from
        /// the input. When the IsEmptyAndGreaterThanZero check fails, the same list object is
        /// handed back without copying.
        /// </summary>
        public static List<ProductDetailNew> ObjectReferences(List<ProductDetailNew> productDetailNews)
        {
            if (productDetailNews.IsEmptyAndGreaterThanZero())
            {
                List<ProductDetailNew> datas = new List<ProductDetailNew>();
                foreach (var item in productDetailNews)
                {
                    datas.Add(item.Copy());
                }
                return datas;
            }
            return productDetailNews;
        }

        /// <summary>
        /// Renders a block list for display. A list of exactly one HTML block returns its Contents
        /// unwrapped; any other list that passes the check is wrapped in a minimal page with each
        /// block's ConvertHtml output appended in order, e.g. a text and an image block give
        /// "&lt;!DOCTYPE html&gt;&lt;html&gt;&lt;body&gt;" + both fragments +
        /// "&lt;/body&gt;&lt;/html&gt;". Returns null when the check fails.
        /// </summary>
        public static string DisplayDatasConvert(IList<ProductDetailNew> productDetailNews)
        {
            if (productDetailNews.IsEmptyAndGreaterThanZero())
            {
                if (productDetailNews.Count() == 1 && productDetailNews.FirstOrDefault().Type == NewMobileDetailType.Html)
                {
                    var html = productDetailNews.FirstOrDefault() as ProductDetailNewForHtml;
                    return html.Contents;
                }
                else
                {
                    StringBuilder Builder = new StringBuilder();
                    Builder.Append("<!DOCTYPE html>");
                    Builder.Append("<html>");
                    Builder.Append("<body>");
                    foreach (var item in productDetailNews)
                    {
                        Builder.Append(item.ConvertHtml());
                    }
                    Builder.Append("</body>");
                    Builder.Append("</html>");
                    return Builder.ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Maps the seventeen listed locales to their language; any other Locale value yields
        /// default(LanguagesEnum). LocaleTransitionMethod.Convert carries the same table.
        /// </summary>
        public static LanguagesEnum LanguagesConvert(Locale locale)
        {
            LanguagesEnum lang = default(LanguagesEnum);
            switch (locale)
            {
                case Locale.en_US:
                    lang = LanguagesEnum.English;
                    break;
                case Locale.ar_MA:
                    lang = LanguagesEnum.Arabic;
                    break;
                case Locale.de_DE:
                    lang = LanguagesEnum.German;
                    break;
                case Locale.es_ES:
                    lang = LanguagesEnum.Spanish;
                    break;
                case Locale.fr_FR:
                    lang = LanguagesEnum.French;
                    break;
                case Locale.in_ID:
                    lang = LanguagesEnum.Indonesian;
                    break;
                case Locale.it_IT:
                    lang = LanguagesEnum.Italian;
                    break;
                case Locale.iw_IL:
                    lang = LanguagesEnum.Hebrew;
                    break;
                case Locale.ja_JP:
                    lang = LanguagesEnum.Japanese;
                    break;
                case Locale.ko_KR:
                    lang = LanguagesEnum.Korean;
                    break;
                case Locale.nl_NL:
                    lang = LanguagesEnum.Dutch;
                    break;
                case Locale.pt_BR:
                    lang = LanguagesEnum.Portugese;
                    break;
                case Locale.ru_RU:
                    lang = LanguagesEnum.Russian;
                    break;
                case Locale.th_TH:
                    lang = LanguagesEnum.Thai;
                    break;
                case Locale.tr_TR:
                    lang = LanguagesEnum.Turkish;
                    break;
                case Locale.vi_VN:
                    lang = LanguagesEnum.Vietnamese;
                    break;
                case Locale.pl_PL:
                    lang = LanguagesEnum.Polish;
                    break;
            }
            return lang;
        }
    }
}
