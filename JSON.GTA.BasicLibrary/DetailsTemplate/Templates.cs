/*
 * Module classes for a product details template. Each subclass of Template reports its
 * TemplateType, gives an Error message that is empty when the module is valid, and renders itself
 * to an HTML fragment inside a div whose class names the module kind. Setters of most properties
 * go through the base Set with the property name. Text and text-image modules share
 * TemplateText.TextHtml, and the image-bearing modules share the base ImagesHtml. The three
 * placeholder modules render to an empty string.
 */
using System.Linq;
using System.Net;

namespace JSON.GTA.DetailsTemplate
{
    public class TemplateHtml : Template
    {
        private string _content;

        public override TemplateType Type { get { return TemplateType.Html; } }

        public string Content { get { return _content; } set { Set(ref _content, value, "Content"); } }

        public override string Error()
        {
            // Whitespace-only content counts as empty. Content is placed into the div unchanged,
            // so it is taken as markup.
            return string.IsNullOrWhiteSpace(Content) ? "富文本模块的内容不能为空" : string.Empty;
        }

        public override string ConvertHtml()
        {
            return "<div class=\"detailmodule_html\">" + Content + "</div>";
        }
    }

    public class TemplateMarketingCampaign : Template
    {
        private string _contents;

        public override TemplateType Type { get { return TemplateType.MarketingCampaign; } }

        /// <summary>
        /// Plain auto-property, not routed through Set, and not used by ConvertHtml.
        /// </summary>
        public string ModuleName { get; set; }

        public string Contents { get { return _contents; } set { Set(ref _contents, value, "Contents"); } }

        /// <summary>
        /// Error is not overridden here, so whatever the base Template reports applies.
        /// </summary>
        public override string ConvertHtml()
        {
            // Contents goes in unchanged, under the same detailmodule_html class as the rich text
            // module.
            return "<div class=\"detailmodule_html\">" + Contents + "</div>";
        }
    }

    public class TemplateText : Template
    {
        private string _contentTitle;
        private string _content;

        public override TemplateType Type { get { return TemplateType.Text; } }

        public string ContentTitle { get { return _contentTitle; } set { Set(ref _contentTitle, value, "ContentTitle"); } }

        public string Content { get { return _content; } set { Set(ref _content, value, "Content"); } }

        /// <summary>
        /// Either style may be null; TextHtml then writes an empty style attribute.
        /// </summary>
        public ProdocutDetailNewStyle TitleStyle { get; set; }

        public ProdocutDetailNewStyle ContentStyle { get; set; }

        public override string Error()
        {
            // The module is valid when the title or the content has text; only both blank gives
            // the message.
            return string.IsNullOrWhiteSpace(ContentTitle) && string.IsNullOrWhiteSpace(Content) ? "文字模块的标题和内容不能都为空" : string.Empty;
        }

        public override string ConvertHtml()
        {
            return "<div class=\"detailmodule_text\">" + TextHtml(ContentTitle, TitleStyle, Content, ContentStyle) + "</div>";
        }

        /// <summary>
        /// Builds an h3 title and a p body, each styled by the CSS from its style object. A null
        /// style yields style="" through the null-conditional call, and both texts pass through
        /// Encode. Both elements are emitted even when a text is blank.
        /// </summary>
        internal static string TextHtml(string title, ProdocutDetailNewStyle titleStyle, string content, ProdocutDetailNewStyle contentStyle)
        {
            return string.Format("<h3 style=\"{0}\">{1}</h3><p style=\"{2}\">{3}</p>",
                titleStyle?.ToCss(), Encode(title), contentStyle?.ToCss(), Encode(content));
        }
    }

    public class TemplateImage : Template
    {
        private TemplateImageItem[] _imageUrls;

        public override TemplateType Type { get { return TemplateType.Image; } }

        public bool IsHasMargin { get; set; }

        public TemplateImageItem[] ImageUrls { get { return _imageUrls; } set { Set(ref _imageUrls, value, "ImageUrls"); } }

        public override string Error()
        {
            // Valid when at least one item has a non-blank ImgUrl; a null array, an empty array or
            // all-blank URLs give the message.
            return ImageUrls == null || !ImageUrls.Any(i => !string.IsNullOrWhiteSpace(i.ImgUrl)) ? "图片模块至少要有一张图片" : string.Empty;
        }

        public override string ConvertHtml()
        {
            return "<div class=\"detailmodule_image\">" + ImagesHtml(ImageUrls, IsHasMargin) + "</div>";
        }
    }

    public class TemplateTextImage : Template
    {
        private TemplateImageItem[] _imageUrls;

        public override TemplateType Type { get { return TemplateType.TextImage; } }

        /// <summary>
        /// ContentTitle and Content are plain auto-properties; they are rendered without styles and
        /// are not checked by Error.
        /// </summary>
        public string ContentTitle { get; set; }

        public string Content { get; set; }

        public bool IsHasMargin { get; set; }

        public TemplateImageItem[] ImageUrls { get { return _imageUrls; } set { Set(ref _imageUrls, value, "ImageUrls"); } }

        public override string Error()
        {
            return ImageUrls == null || !ImageUrls.Any(i => !string.IsNullOrWhiteSpace(i.ImgUrl)) ? "图文模块至少要有一张图片" : string.Empty;
        }

        public override string ConvertHtml()
        {
            // Text comes before the images, both inside one div, and null styles are passed so the
            // text gets empty style attributes.
            return "<div class=\"detailmodule_text_image\">" + TemplateText.TextHtml(ContentTitle, null, Content, null) + ImagesHtml(ImageUrls, IsHasMargin) + "</div>";
        }
    }

    public class TemplateSizeImage : Template
    {
        private string _imageUrl;

        public override TemplateType Type { get { return TemplateType.SizeImage; } }

        public string ImageUrl { get { return _imageUrl; } set { Set(ref _imageUrl, value, "ImageUrl"); } }

        public override string Error()
        {
            return string.IsNullOrWhiteSpace(ImageUrl) ? "尺码表模块没有选择尺码表图片" : string.Empty;
        }

        public override string ConvertHtml()
        {
            // The URL is HTML-encoded for the src attribute and the image is made a block element.
            return "<div class=\"detailmodule_image\"><img src=\"" + WebUtility.HtmlEncode(ImageUrl) + "\" style=\"display:block;\"/></div>";
        }
    }

    /// <summary>
    /// 由产品属性生成的模块（模板中只占位置）
    /// </summary>
    public class TemplateProductAttribute : Template
    {
        public override TemplateType Type { get { return TemplateType.ProductAttribute; } }

        /// <summary>
        /// Renders to an empty string, so this module adds nothing to the converted HTML; Error is
        /// not overridden.
        /// </summary>
        public override string ConvertHtml() { return string.Empty; }
    }

    /// <summary>
    /// 由产品主图生成的模块（模板中只占位置）
    /// </summary>
    public class TemplateMasterImage : Template
    {
        public override TemplateType Type { get { return TemplateType.MasterImage; } }

        public override string ConvertHtml() { return string.Empty; }
    }

    /// <summary>
    /// 由产品规格图生成的模块（模板中只占位置）
    /// </summary>
    public class TemplateSpecificationsFigure : Template
    {
        public override TemplateType Type { get { return TemplateType.SpecificationsFigure; } }

        public override string ConvertHtml() { return string.Empty; }
    }
}
