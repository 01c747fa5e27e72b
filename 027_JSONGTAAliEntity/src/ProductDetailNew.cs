/*
 * Maps the platform's version 2.0.0 detail description, a JSON object whose moduleList holds typed
 * modules, to one editable subclass per module type and back again. CreateInstance parses the text
 * and dispatches each module through FromJson on its type string, and ToConvertString calls each
 * module's ToJson and wraps the array again. Subclasses share static helpers that write images and
 * texts and build the preview HTML returned by ConvertHtml. Their string setters raise
 * PropertyChanged only on a real change, while the Images setters raise it on every assignment.
 * Copy reuses the same JSON round trip, so a copy holds only what ToJson writes and FromJson reads
 * back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 新版详情描述的一个模块（web_detail / mobile_detail 的 moduleList 中的一项）。
    /// 文本格式：{"version":"2.0.0","moduleList":[{"type":"html","html":{"content":...}}, {"type":"text","texts":[...]}, {"type":"image","images":[...]}, ...]}
    /// </summary>
    public abstract class ProductDetailNew : INotifyPropertyChanged
    {
        /// <summary>
        /// 模块类型
        /// </summary>
        public abstract NewMobileDetailType Type { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber that removes itself between
            // the null check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 转为预览用的 HTML
        /// </summary>
        public abstract string ConvertHtml();

        /// <summary>
        /// 是否没有内容
        /// </summary>
        public abstract bool IsEmpty { get; }

        /// <summary>
        /// 复制一份（图片项一并复制）
        /// </summary>
        public ProductDetailNew Copy()
        {
            // Serialising and parsing again creates fresh image item objects and normalises the
            // module the way a save and reload would. Images without a URL are dropped, and a
            // text-image copy gets IsHasMargin recomputed from its images.
            return FromJson(this.ToJson());
        }

        /// <summary>
        /// 模块的 JSON
        /// </summary>
        protected abstract JObject ToJson();

        /// <summary>
        /// 把模块列表转为平台的描述文本；isUpload 为 true 时（提交平台前）略去没有内容的模块；列表为空时为 null
        /// </summary>
        public static string ToConvertString(List<ProductDetailNew> details, bool isUpload)
        {
            // A null or empty list gives null. A list whose modules are all filtered out below
            // still gives an object with an empty moduleList.
            if (details == null || details.Count == 0)
                return null;
            // Null entries are always dropped, but empty modules are dropped only on upload, so
            // the editor keeps its blank modules. Example: for [Html with blank Contents, Text
            // titled A], isUpload true yields only the text module and false yields both.
            JArray modules = new JArray(details.Where(d => d != null && !(isUpload && d.IsEmpty)).Select(d => d.ToJson()));
            // Formatting.None writes compact JSON with no indentation or line breaks.
            return new JObject(new JProperty("version", "2.0.0"), new JProperty("moduleList", modules)).ToString(Formatting.None);
        }

        /// <summary>
        /// 由平台的描述文本读出模块列表；空文本得到空列表
        /// </summary>
        public static List<ProductDetailNew> CreateInstance(string str)
        {
            List<ProductDetailNew> list = new List<ProductDetailNew>();
            // Blank text returns the empty list without parsing; non-blank text that is not valid
            // JSON makes JToken.Parse throw.
            if (string.IsNullOrWhiteSpace(str))
                return list;
            JToken token = JToken.Parse(str);
            // Accepts either a bare array of modules or an object carrying moduleList; an object
            // without moduleList gives an empty list.
            JArray modules = token is JArray ? (JArray)token : token.Value<JArray>("moduleList");
            if (modules == null)
                return list;
            // Entries that are not JSON objects are skipped. Modules whose type FromJson does not
            // recognise come back null and are left out, so they are gone from the next
            // ToConvertString.
            foreach (JObject module in modules.OfType<JObject>())
            {
                ProductDetailNew detail = FromJson(module);
                if (detail != null)
                    list.Add(detail);
            }
            return list;
        }

        /// <summary>
        /// Each case reads exactly the keys that the matching subclass's ToJson writes. A missing,
        /// null or unknown type string falls through to null.
        /// </summary>
        private static ProductDetailNew FromJson(JObject module)
        {
            switch (module.Value<string>("type"))
            {
                case "html":
                    // A missing html object leaves Contents null, which IsEmpty treats as empty.
                    return new ProductDetailNewForHtml { Contents = module["html"]?.Value<string>("content") };
                case "text":
                    {
                        ProductDetailNewForText text = new ProductDetailNewForText();
                        // The callback runs once, after all texts are read, and assigns the title,
                        // the body and both styles.
                        ReadTexts(module, (title, titleStyle, body, bodyStyle) =>
                        {
                            text.ContentTitle = title;
                            text.TitleStyle = titleStyle;
                            text.Content = body;
                            text.ContentStyle = bodyStyle;
                        });
                        return text;
                    }
                case "image":
                    return new ProductDetailNewForImge { Images = ReadImages(module) };
                case "text-image":
                    {
                        ProductDetailNewFroTextImage textImage = new ProductDetailNewFroTextImage { Images = ReadImages(module) };
                        // Only the strings are taken here; any styles on the texts are ignored,
                        // and the text-image ToJson writes none.
                        ReadTexts(module, (title, titleStyle, body, bodyStyle) =>
                        {
                            textImage.ContentTitle = title;
                            textImage.Content = body;
                        });
                        // This is set after Images so the setter's propagation reaches the parsed
                        // items. Example: items with hasMargin true and false give true, the
                        // setter sees a change from false and sets both items to true. If no item
                        // has a margin, the value stays false and the items are left untouched.
                        textImage.IsHasMargin = textImage.Images != null && textImage.Images.Any(i => i.IsHasMargin);
                        return textImage;
                    }
                case "media":
                    {
                        // Only the first object in medias is read. A missing array yields an empty
                        // object, so all three fields are null and the module counts as empty.
                        JObject media = module.Value<JArray>("medias")?.OfType<JObject>().FirstOrDefault() ?? new JObject();
                        return new ProductDetailNewForMedia
                        {
                            MediaId = media.Value<string>("mediaId"),
                            MediaSrc = media.Value<string>("mediaSrc"),
                            PreviewImage = media.Value<string>("previewImage")
                        };
                    }
                case "dynamic":
                    {
                        JObject dynamic = module.Value<JObject>("dynamic") ?? new JObject();
                        ModuleType type;
                        // Parsing ignores case, which matches the lower-cased name ToJson writes.
                        // A missing or unknown name makes TryParse fail and leaves type at the
                        // enum's default value.
                        Enum.TryParse(dynamic.Value<string>("type"), true, out type);
                        return new ProductDetailNewForDynamic
                        {
                            ModuleId = dynamic.Value<long?>("moduleId") ?? 0,
                            ModuleName = dynamic.Value<string>("name"),
                            MarketingType = type
                        };
                    }
            }
            return null;
        }

        /// <summary>
        /// Walks the texts array once. An entry whose class is title sets the title and its style,
        /// and every other entry, whatever its class, sets the body. A later entry of the same kind
        /// overwrites an earlier one, so the last one wins.
        /// </summary>
        private static void ReadTexts(JObject module, Action<string, ProdocutDetailNewStyle, string, ProdocutDetailNewStyle> read)
        {
            string title = null, body = null;
            ProdocutDetailNewStyle titleStyle = null, bodyStyle = null;
            foreach (JObject text in (module.Value<JArray>("texts") ?? new JArray()).OfType<JObject>())
            {
                // A style is deserialised only when the key is present; otherwise the style passed
                // on is null.
                ProdocutDetailNewStyle style = text["style"] == null ? null : text["style"].ToObject<ProdocutDetailNewStyle>();
                if (text.Value<string>("class") == "title")
                {
                    title = text.Value<string>("content");
                    titleStyle = style;
                }
                else
                {
                    body = text.Value<string>("content");
                    bodyStyle = style;
                }
            }
            read(title, titleStyle, body, bodyStyle);
        }

        private static MobileDetailForImageItem[] ReadImages(JObject module)
        {
            // A missing images array gives an empty array. An image with no style object gets no
            // margin and a width and height of 0.
            return (module.Value<JArray>("images") ?? new JArray()).OfType<JObject>().Select(i => new MobileDetailForImageItem
            {
                ImgUrl = i.Value<string>("url"),
                TargetUrl = i.Value<string>("targetUrl"),
                IsHasMargin = i["style"]?.Value<bool?>("hasMargin") ?? false,
                Width = i["style"]?.Value<int?>("width") ?? 0,
                Height = i["style"]?.Value<int?>("height") ?? 0
            }).ToArray();
        }

        protected static JArray WriteImages(MobileDetailForImageItem[] images)
        {
            // Null items and items with a blank URL are dropped, so they never reach the platform
            // and are gone from a Copy.
            return new JArray((images ?? new MobileDetailForImageItem[0]).Where(i => i != null && !string.IsNullOrWhiteSpace(i.ImgUrl)).Select(i =>
            {
                // The style object is always written, even when the margin is false and both sizes
                // are 0. targetUrl is added only when it is non-blank.
                JObject image = new JObject(new JProperty("url", i.ImgUrl),
                    new JProperty("style", new JObject(new JProperty("hasMargin", i.IsHasMargin), new JProperty("width", i.Width), new JProperty("height", i.Height))));
                if (!string.IsNullOrWhiteSpace(i.TargetUrl))
                    image.Add("targetUrl", i.TargetUrl);
                return image;
            }));
        }

        protected static JArray WriteTexts(string title, ProdocutDetailNewStyle titleStyle, string body, ProdocutDetailNewStyle bodyStyle)
        {
            JArray texts = new JArray();
            // Null or empty strings are skipped, but whitespace-only ones are written. Such a
            // module still reports IsEmpty, so it survives ToConvertString only when isUpload is
            // false.
            if (!string.IsNullOrEmpty(title))
                texts.Add(WriteText("title", title, titleStyle));
            if (!string.IsNullOrEmpty(body))
                texts.Add(WriteText("body", body, bodyStyle));
            return texts;
        }

        private static JObject WriteText(string cls, string content, ProdocutDetailNewStyle style)
        {
            // class is title or body, and ReadTexts treats any value other than title as body.
            JObject text = new JObject(new JProperty("class", cls), new JProperty("content", content));
            // The style is serialised with JObject.FromObject. A null style omits the key, so
            // reading it back yields null again.
            if (style != null)
                text.Add("style", JObject.FromObject(style));
            return text;
        }

        protected static string TextHtml(string title, string body)
        {
            StringBuilder builder = new StringBuilder();
            // The title is HTML-encoded, so markup typed by the user shows as text: a<b> becomes
            // a&lt;b&gt;.
            if (!string.IsNullOrEmpty(title))
                builder.AppendFormat("<div class=\"detail-desc-decorate-title\">{0}</div>", HttpUtility.HtmlEncode(title));
            // Encoding happens before newlines turn into <br/>, so the inserted tags stay live; a
            // \r\n pair keeps its \r.
            if (!string.IsNullOrEmpty(body))
                builder.AppendFormat("<div class=\"detail-desc-decorate-content\">{0}</div>", HttpUtility.HtmlEncode(body).Replace("\n", "<br/>"));
            return builder.ToString();
        }

        protected static string ImagesHtml(MobileDetailForImageItem[] images)
        {
            // Uses the same filter as WriteImages, so the preview shows exactly the images that
            // would be saved. Each URL is attribute-encoded inside its quotes.
            return string.Concat((images ?? new MobileDetailForImageItem[0]).Where(i => i != null && !string.IsNullOrWhiteSpace(i.ImgUrl))
                .Select(i => string.Format("<img src=\"{0}\" />", HttpUtility.HtmlAttributeEncode(i.ImgUrl))));
        }
    }

    /// <summary>
    /// HTML 模块
    /// </summary>
    public class ProductDetailNewForHtml : ProductDetailNew
    {
        private string _contents;

        public override NewMobileDetailType Type
        {
            get { return NewMobileDetailType.Html; }
        }

        public string Contents
        {
            get { return this._contents; }
            set
            {
                // PropertyChanged is raised only when the value actually changes; assigning the
                // same string raises nothing.
                if (this._contents != value)
                {
                    this._contents = value;
                    this.OnPropertyChanged("Contents");
                }
            }
        }

        public override bool IsEmpty
        {
            get { return string.IsNullOrWhiteSpace(this.Contents); }
        }

        public override string ConvertHtml()
        {
            // Contents is returned without encoding because the module's content is itself HTML;
            // null becomes an empty string.
            return this.Contents ?? string.Empty;
        }

        protected override JObject ToJson()
        {
            // A null Contents is written as an empty string, so reading it back gives an empty
            // string, not null.
            return new JObject(new JProperty("type", "html"), new JProperty("html", new JObject(new JProperty("content", this.Contents ?? string.Empty))));
        }
    }

    /// <summary>
    /// 文字模块（标题与正文）
    /// </summary>
    public class ProductDetailNewForText : ProductDetailNew
    {
        private string _content;
        private string _contentTitle;

        public override NewMobileDetailType Type
        {
            get { return NewMobileDetailType.Text; }
        }

        public string ContentTitle
        {
            get { return this._contentTitle; }
            set
            {
                if (this._contentTitle != value)
                {
                    this._contentTitle = value;
                    this.OnPropertyChanged("ContentTitle");
                }
            }
        }

        public string Content
        {
            get { return this._content; }
            set
            {
                if (this._content != value)
                {
                    this._content = value;
                    this.OnPropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// 标题样式
        /// </summary>
        public ProdocutDetailNewStyle TitleStyle { get; set; }

        /// <summary>
        /// 正文样式
        /// </summary>
        public ProdocutDetailNewStyle ContentStyle { get; set; }

        public override bool IsEmpty
        {
            // The module is empty only when both the title and the body are null, empty or
            // whitespace.
            get { return string.IsNullOrWhiteSpace(this.ContentTitle) && string.IsNullOrWhiteSpace(this.Content); }
        }

        public override string ConvertHtml()
        {
            // Wraps the shared title and body markup; when both are blank the wrapper div is still
            // returned, empty.
            return "<div class=\"detailmodule_text\">" + TextHtml(this.ContentTitle, this.Content) + "</div>";
        }

        protected override JObject ToJson()
        {
            return new JObject(new JProperty("type", "text"), new JProperty("texts", WriteTexts(this.ContentTitle, this.TitleStyle, this.Content, this.ContentStyle)));
        }
    }

    /// <summary>
    /// 图片模块
    /// </summary>
    public class ProductDetailNewForImge : ProductDetailNew
    {
        /// <summary>
        /// Starts as an empty array, and the setter turns null into one, so Images is never null,
        /// which IsEmpty and the helpers rely on.
        /// </summary>
        private MobileDetailForImageItem[] _images = new MobileDetailForImageItem[0];

        public override NewMobileDetailType Type
        {
            get { return NewMobileDetailType.Image; }
        }

        /// <summary>
        /// 图片之间留白
        /// </summary>
        public bool IsHasMargin { get; set; }

        public MobileDetailForImageItem[] Images
        {
            get { return this._images; }
            set
            {
                // There is no equality check, so PropertyChanged fires on every assignment, even
                // of the same array. Changing an item inside the array raises nothing.
                this._images = value ?? new MobileDetailForImageItem[0];
                this.OnPropertyChanged("Images");
            }
        }

        public override bool IsEmpty
        {
            // The module is empty when no item is non-null with a non-blank URL, the same filter
            // that WriteImages and ImagesHtml use.
            get { return !this.Images.Any(i => i != null && !string.IsNullOrWhiteSpace(i.ImgUrl)); }
        }

        public override string ConvertHtml()
        {
            return "<div class=\"detailmodule_image\">" + ImagesHtml(this.Images) + "</div>";
        }

        protected override JObject ToJson()
        {
            return new JObject(new JProperty("type", "image"), new JProperty("images", WriteImages(this.Images)));
        }
    }

    /// <summary>
    /// 图文模块
    /// </summary>
    public class ProductDetailNewFroTextImage : ProductDetailNew
    {
        private MobileDetailForImageItem[] _images = new MobileDetailForImageItem[0];
        private string _content;
        private string _contentTitle;
        private bool _isHasMargin;

        public override NewMobileDetailType Type
        {
            get { return NewMobileDetailType.TextImage; }
        }

        public MobileDetailForImageItem[] Images
        {
            get { return this._images; }
            set
            {
                this._images = value ?? new MobileDetailForImageItem[0];
                this.OnPropertyChanged("Images");
            }
        }

        public string ContentTitle
        {
            get { return this._contentTitle; }
            set
            {
                if (this._contentTitle != value)
                {
                    this._contentTitle = value;
                    this.OnPropertyChanged("ContentTitle");
                }
            }
        }

        public string Content
        {
            get { return this._content; }
            set
            {
                if (this._content != value)
                {
                    this._content = value;
                    this.OnPropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// 图片是否留边
        /// </summary>
        public bool IsHasMargin
        {
            get { return this._isHasMargin; }
            set
            {
                if (this._isHasMargin != value)
                {
                    this._isHasMargin = value;
                    // Setting the flag pushes the value into every non-null current item, and
                    // WriteImages then writes that per-item margin. Items assigned to Images later
                    // are not updated.
                    foreach (MobileDetailForImageItem image in this.Images.Where(i => i != null))
                        image.IsHasMargin = value;
                    this.OnPropertyChanged("IsHasMargin");
                }
            }
        }

        public override bool IsEmpty
        {
            // The module is empty only when the title, the body and every image URL are blank.
            get { return string.IsNullOrWhiteSpace(this.ContentTitle) && string.IsNullOrWhiteSpace(this.Content) && !this.Images.Any(i => i != null && !string.IsNullOrWhiteSpace(i.ImgUrl)); }
        }

        public override string ConvertHtml()
        {
            // In the preview, the images come before the title and body.
            return "<div class=\"detailmodule_text_image\">" + ImagesHtml(this.Images) + TextHtml(this.ContentTitle, this.Content) + "</div>";
        }

        protected override JObject ToJson()
        {
            // Styles are passed as null, so the text entries carry no style key.
            return new JObject(new JProperty("type", "text-image"), new JProperty("images", WriteImages(this.Images)),
                new JProperty("texts", WriteTexts(this.ContentTitle, null, this.Content, null)));
        }
    }

    /// <summary>
    /// 视频模块
    /// </summary>
    public class ProductDetailNewForMedia : ProductDetailNew
    {
        public override NewMobileDetailType Type
        {
            get { return NewMobileDetailType.Media; }
        }

        public string MediaId { get; set; }

        public string MediaSrc { get; set; }

        /// <summary>
        /// 封面图
        /// </summary>
        public string PreviewImage { get; set; }

        public override bool IsEmpty
        {
            // PreviewImage alone does not count as content; the module is empty when both the id
            // and the source are blank.
            get { return string.IsNullOrWhiteSpace(this.MediaId) && string.IsNullOrWhiteSpace(this.MediaSrc); }
        }

        public override string ConvertHtml()
        {
            return string.Format("<div class=\"detailmodule_media\"><video src=\"{0}\" poster=\"{1}\" controls></video></div>",
                HttpUtility.HtmlAttributeEncode(this.MediaSrc ?? string.Empty), HttpUtility.HtmlAttributeEncode(this.PreviewImage ?? string.Empty));
        }

        protected override JObject ToJson()
        {
            // Exactly one media object is written. Null fields are written as JSON nulls, which
            // FromJson reads back as null.
            return new JObject(new JProperty("type", "media"), new JProperty("medias", new JArray(new JObject(
                new JProperty("mediaId", this.MediaId), new JProperty("mediaSrc", this.MediaSrc), new JProperty("previewImage", this.PreviewImage)))));
        }
    }

    /// <summary>
    /// 营销模块（关联产品或自定义产品模块）
    /// </summary>
    public class ProductDetailNewForDynamic : ProductDetailNew
    {
        public override NewMobileDetailType Type
        {
            get { return NewMobileDetailType.Dynamic; }
        }

        public long ModuleId { get; set; }

        public string ModuleName { get; set; }

        public ModuleType MarketingType { get; set; }

        public override bool IsEmpty
        {
            // Zero or negative ids count as empty, which covers the 0 that FromJson assigns when
            // moduleId is missing.
            get { return this.ModuleId <= 0; }
        }

        public override string ConvertHtml()
        {
            // The preview shows only the encoded module name, not the module's contents.
            return string.Format("<div class=\"detailmodule_dynamic\">{0}</div>", HttpUtility.HtmlEncode(this.ModuleName ?? string.Empty));
        }

        protected override JObject ToJson()
        {
            return new JObject(new JProperty("type", "dynamic"), new JProperty("dynamic", new JObject(
                new JProperty("moduleId", this.ModuleId), new JProperty("name", this.ModuleName), new JProperty("type", this.MarketingType.ToString().ToLower()))));
        }
    }
}
