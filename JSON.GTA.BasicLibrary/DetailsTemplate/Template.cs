/*
 * Base class for the modules of a product detail template. Each subclass renders its part as HTML,
 * reports what is missing before saving, and is saved as JSON tagged with a Type number.
 * ToJsonData turns a stored JSON array back into module objects through the Types map. Clone
 * copies modules by a JSON round trip, so only serialised properties carry over. ImagesHtml and
 * Encode are shared helpers for building subclass HTML, and ProdocutDetailNewStyle turns text
 * style choices into inline CSS.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.DetailsTemplate
{
    /// <summary>
    /// 详描模板的一个模块。模板以 JSON 数组保存（GtaTemplateInfo.TemContext），每项带 Type 区分种类。
    /// </summary>
    public abstract class Template : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns and notifies only when the value differs by EqualityComparer&lt;T&gt;.Default,
        /// so setting the same value raises nothing.
        /// </summary>
        protected void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 模块种类
        /// </summary>
        public abstract TemplateType Type { get; }

        /// <summary>
        /// 模块的 HTML
        /// </summary>
        public abstract string ConvertHtml();

        /// <summary>
        /// 保存前的检查：模块缺少的内容，没有则为空（详描模板编辑窗口逐个显示）
        /// </summary>
        public virtual string Error()
        {
            return string.Empty;
        }

        /// <summary>
        /// 编辑窗口中排出本模块的元素（FrameworkElement；选中模块时滚动到它），不保存。类型写作 object，
        /// 没有 WPF 的地方（Mono）也能载入模块
        /// </summary>
        [JsonIgnore]
        public object Element { get; set; }

        /// <summary>
        /// 复制出一个同类模块
        /// </summary>
        public Template Clone()
        {
            // Deserialising into GetType() keeps the subclass; Element is JsonIgnore and so is not
            // copied.
            return (Template)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(this), GetType());
        }

        /// <summary>
        /// 以 source 的内容覆盖本模块
        /// </summary>
        public void Clone(Template source)
        {
            // Only properties in source's JSON are written; JsonIgnore members such as Element
            // keep this module's values.
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(source), this);
        }

        /// <summary>
        /// 由 TemContext 的 JSON 读出各模块（不认识的种类略过）
        /// </summary>
        public static List<Template> ToJsonData(string json)
        {
            var templates = new List<Template>();
            // Null or blank JSON gives an empty list rather than a parse error.
            if (string.IsNullOrWhiteSpace(json))
                return templates;
            // Non-object array items are skipped. Each object's integer Type picks its subclass,
            // and objects whose Type is not in Types are dropped while the rest keep their order.
            foreach (JObject item in JArray.Parse(json).OfType<JObject>())
            {
                Type type;
                if (Types.TryGetValue((TemplateType)item.Value<int>("Type"), out type))
                    templates.Add((Template)item.ToObject(type));
            }
            return templates;
        }

        /// <summary>
        /// Maps each Type value to the class it deserialises into; a module class missing from this
        /// map cannot be loaded by ToJsonData.
        /// </summary>
        private static readonly Dictionary<TemplateType, Type> Types = new Dictionary<TemplateType, Type>
        {
            { TemplateType.ProductAttribute, typeof(TemplateProductAttribute) },
            { TemplateType.MarketingCampaign, typeof(TemplateMarketingCampaign) },
            { TemplateType.SizeImage, typeof(TemplateSizeImage) },
            { TemplateType.Html, typeof(TemplateHtml) },
            { TemplateType.Text, typeof(TemplateText) },
            { TemplateType.Image, typeof(TemplateImage) },
            { TemplateType.TextImage, typeof(TemplateTextImage) },
            { TemplateType.MasterImage, typeof(TemplateMasterImage) },
            { TemplateType.SpecificationsFigure, typeof(TemplateSpecificationsFigure) },
        };

        protected static string Encode(string text)
        {
            // Escaping comes first so the inserted <br/> tags stay unescaped, and null text gives
            // an empty string. Example: "a<b\nc" becomes "a&lt;b<br/>c".
            return WebUtility.HtmlEncode(text ?? string.Empty).Replace("\n", "<br/>");
        }

        protected static string ImagesHtml(IEnumerable<TemplateImageItem> images, bool isHasMargin)
        {
            var html = new StringBuilder();
            foreach (var image in images ?? Enumerable.Empty<TemplateImageItem>())
            {
                // Width and height attributes appear only when above 0, and the bottom margin is
                // added when either the caller's flag or the image's flag is set. Example: Width
                // 300 and Height 0 give width="300" and no height. A null list yields an empty
                // string.
                var img = string.Format("<img src=\"{0}\"{1}{2} style=\"display:block;{3}\"/>",
                    WebUtility.HtmlEncode(image.ImgUrl),
                    image.Width > 0 ? " width=\"" + image.Width + "\"" : string.Empty,
                    image.Height > 0 ? " height=\"" + image.Height + "\"" : string.Empty,
                    isHasMargin || image.IsHasMargin ? "margin:0 0 10px 0;" : string.Empty);
                // An image with a non-blank TargetUrl is wrapped in a link to it.
                html.Append(image.HasTargetUrl ? "<a href=\"" + WebUtility.HtmlEncode(image.TargetUrl) + "\">" + img + "</a>" : img);
            }
            return html.ToString();
        }
    }

    /// <summary>
    /// 图片模块中的一张图
    /// </summary>
    public class TemplateImageItem : INotifyPropertyChanged
    {
        private string _imgUrl;
        private bool _isHasMargin;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ImgUrl
        {
            get { return _imgUrl; }
            set { _imgUrl = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImgUrl")); }
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public string TargetUrl { get; set; }

        public bool IsHasMargin
        {
            get { return _isHasMargin; }
            set { _isHasMargin = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsHasMargin")); }
        }

        /// <summary>
        /// Derived from TargetUrl, so it is not saved.
        /// </summary>
        [JsonIgnore]
        public bool HasTargetUrl
        {
            get { return !string.IsNullOrWhiteSpace(TargetUrl); }
        }
    }

    /// <summary>
    /// 文字的样式
    /// </summary>
    public class ProdocutDetailNewStyle
    {
        /// <summary>
        /// Each style part may be null, which leaves that CSS property out.
        /// </summary>
        public FontSizeType? FontSize { get; set; } = FontSizeType.px12;

        public FontWeightType? FontWeight { get; set; } = FontWeightType.Normal;

        public AlignType? Align { get; set; } = AlignType.Auto;

        /// <summary>
        /// FontSize's numeric enum value is written as the pixel size and FontWeight's name in
        /// lower case. Align is written only when it is set to something other than Auto.
        /// </summary>
        public string ToCss()
        {
            var css = new StringBuilder();
            if (FontSize != null)
                css.AppendFormat("font-size:{0}px;", (int)FontSize.Value);
            if (FontWeight != null)
                css.AppendFormat("font-weight:{0};", FontWeight.Value.ToString().ToLower());
            if (Align != null && Align != AlignType.Auto)
                css.AppendFormat("text-align:{0};", Align.Value.ToString().ToLower());
            return css.ToString();
        }
    }
}
