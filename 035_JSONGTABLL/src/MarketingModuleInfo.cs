/*
 * Builds, renders and places marketing modules, which are blocks of promoted products shown inside
 * a shop's product description HTML. Module templates and saved modules come from a
 * MarketingClient and are deserialized into MarketingModuleData objects. CreateOneProductHtmlNew,
 * GetTitleImageUrl and GetProductBackgroundImageUrl draw them with System.Drawing into PNG files
 * in a local cache folder, and subclasses push those files out through the abstract UploadImage.
 * CreateModuleHtmlNew turns a saved module into HTML that carries a tiny hidden div holding the
 * module ID, and the HtmlAgilityPack scanners later find modules in a description by wrapper-div
 * style and that ID to list, clear or replace them. StyleDatas and NewDatas are shared caches read
 * by CompatibleWithTheOldVersion and ReplaceAllContenNew, so LoadNewStyleDatas and LoadNewData
 * must run before those.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using HtmlAgilityPack;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using DrawingGraphics = System.Drawing.Graphics;
using DrawingColor = System.Drawing.Color;


namespace JSON.GTA.BLL
{
    /// <summary>
    /// Base for a shop-specific marketing-module service. It holds the data-access client, the
    /// shop, two change-notifying caches and all rendering and HTML logic, while uploads and online
    /// product sync are left to subclasses. Change notification uses a hand-written event over
    /// _propertyChanged so that field can carry the NonSerialized attribute.
    /// </summary>
    public abstract class MarketingModuleInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Obtained once per instance in the constructor; every load, save, delete and relation
        /// call in this class goes through it.
        /// </summary>
        public readonly MarketingClient _marketingDal;
        public OnlineShop _shop;
        /// <summary>
        /// Cache folder for rendered PNGs, created on demand by GetFileName. It is computed from
        /// AppContext.CurrentShop when the instance is created, not from the shop passed to the
        /// constructor.
        /// </summary>
        public readonly string filePath = Path.Combine(AppContext.CurrentShop.GetPlatformTempPath(), "_MarketingImageCach");
        /// <summary>
        /// XPath queries that find module wrapper divs by their exact inline style string, so any
        /// change of spacing or order inside a style attribute stops a match. The readers try
        /// moduleMark first.
        /// </summary>
        public const string moduleMark = @"//div[@style='margin:0px auto;']";
        public const string moduleMark1 = @"//div[@style='position:relative;margin:0px auto;']";
        /// <summary>
        /// Matches the wrapper that CreateModuleHtmlNew writes when isReplace is false, which lets
        /// ReplaceRemoveModule4 find modules this class inserted.
        /// </summary>
        public const string moduleMark3 = @"//div[@style='margin:0px auto;position:relative;']";
        /// <summary>
        /// Fallback that selects every div, nested ones included; the ID matchers then decide which
        /// of them are module wrappers.
        /// </summary>
        public const string moduleMark2 = @"//div";
        /// <summary>
        /// Path of the IsFilerOffline.txt setting file, resolved under the executable's Platforms
        /// folder for the Ali shop type.
        /// </summary>
        public static string _fileUrl = Path.Combine(AppUtility.ExecPath, "Platforms", ShopType.Ali.ToString(), "Setting", "IsFilerOffline.txt");
        /// <summary>
        /// Backing delegate for PropertyChanged, kept as a named field so it can be marked
        /// NonSerialized and subscribers are not serialized with the instance.
        /// </summary>
        [field: NonSerialized]
        public PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Cached style templates, filled once by LoadNewStyleDatas and searched by
        /// CompatibleWithTheOldVersion.
        /// </summary>
        public List<MarketingModuleStyle> _styleDatas;
        /// <summary>
        /// Saved modules of the current shop, replaced as a whole by LoadNewData and looked up by
        /// ID in ReplaceAllContenNew.
        /// </summary>
        public List<MarketingModuleNew> _newDatas;
        /// <summary>
        /// Format for a query value appended to description links; CreateModuleHtmlNew fills it
        /// with an MD5 hash of the module ID.
        /// </summary>
        public static string NewMatchingMobilePhoneDdentify = "s={0}";
        public const string moduleMarkNew = @"//div[@style='margin:0px auto;']";

        public const string moduleMarkNew2 = @"//div";

        /// <summary>
        /// Stores the shop whose ShopId scopes module lists and new saves, and fetches the
        /// marketing client; no data is loaded until LoadNewStyleDatas or LoadNewData is called.
        /// </summary>
        public MarketingModuleInfo(OnlineShop shop)
        {
            _shop = shop;
            _marketingDal = ApiClient.GetMarketingClient();

        }

        /// <summary>
        /// Explicit accessors route subscriptions to _propertyChanged, so OnPropertyChanged and the
        /// event share one delegate.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Raises PropertyChanged with the given name; when no handler is attached nothing happens.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Strips old-format modules from description HTML: each candidate div that
        /// MatchingModuleID recognises keeps its tag but loses all inner HTML. Divs matching
        /// moduleMark are tried first, and every div only when none match. The modified HTML is
        /// returned when candidates exist; otherwise the input comes back as given, including empty
        /// or whitespace input.
        /// </summary>
        public string ReaderAllConten(string detail)
        {
            if (!string.IsNullOrWhiteSpace(detail))
            {
                var html = new HtmlDocument();
                html.LoadHtml(detail);
                var nodes = html.DocumentNode.SelectNodes(moduleMark);
                if (nodes == null)
                {
                    nodes = html.DocumentNode.SelectNodes(moduleMark2);
                }
                if (nodes.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in nodes)
                    {
                        // A zero ID means no marker was found or its text did not parse, so such
                        // divs are left untouched.
                        if (MatchingModuleID(item) != 0)
                        {
                            item.InnerHtml = "";
                        }
                    }
                    return html.DocumentNode.InnerHtml;
                }
            }
            return detail;
        }

       
        /// <summary>
        /// Implemented per platform. Callers pass a local or remote image path and store the
        /// returned string in its place, for example in PreviewImage or TitleImage. ModuleName
        /// receives a fixed prefix plus the module name, the group ID may be 0 as
        /// CompatibleWithTheOldVersion passes it, and the last argument is true for freshly
        /// rendered files and false for template backgrounds.
        /// </summary>
        public abstract string UploadImage(string previewImage, string ModuleName, long? imageGroupId, bool isDel);

        /// <summary>
        /// Finds the wrapper of oldModule in a description and clears it when newmodule is null, or
        /// refills it with newmodule's HTML; the tuple holds whether any wrapper matched and the
        /// resulting HTML. Wrappers styled as moduleMark are preferred, moduleMark1 or moduleMark3
        /// wrappers are scanned only when none exist, and every div only when neither query finds
        /// anything. When oldModule is null or detail is empty or whitespace, false is returned
        /// with the HTML as parsed.
        /// </summary>
        public Tuple<bool, string> ReplaceRemoveModule4(long? productId, string detail, MarketingModuleNew oldModule,
            MarketingModuleNew newmodule, bool isUpdateOnline = true)
        {
            var def5 = false;
            var html = new HtmlDocument();
            html.LoadHtml(detail);
            if (oldModule != null && !string.IsNullOrWhiteSpace(detail))
            {
                HtmlNodeCollection nodes = null;
                
                    nodes = html.DocumentNode.SelectNodes(moduleMark);
                // moduleMark1 is tried before moduleMark3; the latter matches wrappers that
                // CreateModuleHtmlNew adds itself.
                var node1 = html.DocumentNode.SelectNodes(moduleMark1);
                if (node1 == null)
                {
                    node1 = html.DocumentNode.SelectNodes(moduleMark3);
                }
                // Only when neither wrapper style exists does the catch-all query run, and its
                // result goes into nodes so the first loop handles it.
                if (nodes == null && node1 == null)
                {
                    nodes = html.DocumentNode.SelectNodes(moduleMark2);
                }
                if (nodes != null && nodes.Count > 0)
                {
                    foreach (var item in nodes)
                    {
                        var id = MatchingModuleIDNew(item);
                        // Every matching wrapper is rewritten, so a module placed twice is
                        // replaced in both places.
                        if (id != 0 && id == oldModule.MarketingID)
                        {
                            def5 = true;
                            if (newmodule == null)
                            {
                                item.InnerHtml = "";
                            }
                            else
                            {
                                // isReplace is true because the node being filled is already the
                                // wrapper; without it a second wrapper would be nested inside.
                                item.InnerHtml = CreateModuleHtmlNew(newmodule, true);
                            }
                        }

                        // This relation delete runs once for each scanned node, matched or not, as
                        // long as a positive product ID is given and online updating is on. It
                        // always removes the old module's relation, also when a new module takes
                        // its place.
                        if (productId!=null&&productId>0&&isUpdateOnline)
                        {
                            DelProductRelationNew(oldModule.MarketingID,productId.Value );
                        }
                    }
                }
                else if( node1 != null && node1.Count > 0)
                {
                    foreach (var item in node1)
                    {
                        var id = MatchingModuleIDNew(item);
                        if (id != 0 && id == oldModule.MarketingID)
                        {
                            def5 = true;
                            if (newmodule == null)
                            {
                                item.InnerHtml = "";
                            }
                            else
                            {
                                item.InnerHtml = CreateModuleHtmlNew(newmodule, true);
                            }
                        }

                        if (productId != null && productId > 0&&isUpdateOnline)
                        {
                            DelProductRelationNew(oldModule.MarketingID, productId.Value);
                        }
                    }
                }
               
            }
            return Tuple.Create(def5, html.DocumentNode.InnerHtml);
        }


      

      
        /// <summary>
        /// Setting a different list reference raises PropertyChanged; changing items inside the
        /// same list does not.
        /// </summary>
        public List<MarketingModuleStyle> StyleDatas
        {
            get { return _styleDatas; }
            set
            {
                if (_styleDatas != value)
                {
                    _styleDatas = value;
                    OnPropertyChanged("StyleDatas");
                }
            }
        }

        /// <summary>
        /// Fetches style templates from the client only while the cache is empty, so later calls
        /// reuse the first result. Each style's JSON strings are deserialized into its main,
        /// first-row and first-row description objects before the list is published, so listeners
        /// receive prepared items.
        /// </summary>
        public void LoadNewStyleDatas()
        {

            if (!StyleDatas.IsEmptyAndGreaterThanZero())
            {
                var result = _marketingDal.GetModuleStyleList();
                foreach (var moduleStyle in result)
                {
                    if (!string.IsNullOrWhiteSpace(moduleStyle.Content))
                    {
                        moduleStyle.JsonContent = MarketingModuleData.ToDeserializeObject(moduleStyle.Content);
                    }
                    if (!string.IsNullOrWhiteSpace(moduleStyle.Content))
                    {
                        moduleStyle.FirstRowJsonContent = MarketingModuleData.ToDeserializeObject(moduleStyle.FirstContent);
                    }
                    if (!string.IsNullOrWhiteSpace(moduleStyle.FirstDescribeJsonContent))
                    {
                        moduleStyle.FirstRowDescribeJsonContent = MarketingModuleData.ToDeserializeObject(moduleStyle.FirstDescribeJsonContent);
                    }
                }
                StyleDatas = result;
            }
        }

        #region 第二版营销

        /// <summary>
        /// Uses the same reference-based change check as StyleDatas.
        /// </summary>
        public List<MarketingModuleNew> NewDatas
        {
            get { return _newDatas; }
            set
            {
                if (_newDatas != value)
                {
                    _newDatas = value;
                    OnPropertyChanged("NewDatas");
                }
            }
        }

        /// <summary>
        /// Always refetches the shop's modules, unlike LoadNewStyleDatas, and deserializes each
        /// module's main, first-row and first-row description JSON.
        /// </summary>
        public void LoadNewData()
        {
            // NewDatas is assigned, and PropertyChanged raised, before the loop below fills
            // JsonContent, so a handler reading the items at that moment sees them without
            // deserialized content.
            NewDatas = _marketingDal.GetModuleListNew(_shop.ShopId);
            if (NewDatas.IsEmptyAndGreaterThanZero())
            {
                foreach (var newData in NewDatas)
                {
                    newData.JsonContent = MarketingModuleData.ToDeserializeObject(newData.Content);
                    newData.FirstRowJsonContent = MarketingModuleData.ToDeserializeObject(newData.FirstContent);
                    newData.FirstRowDescribeJsonContent = MarketingModuleData.ToDeserializeObject(newData.FirstDescribeContent);
                }

            }
        }

        /// <summary>
        /// Renders one product card at the given width and returns the path of the PNG written to
        /// the cache folder.
        /// </summary>
        public string SetProductImageUrlNew(MarketingModuleData moduleData, MarketingProductNew product,
            double width)
        {
            var newmap = CreateOneProductHtmlNew(moduleData, product, width);
            return GetFileName(newmap);
        }

        /// <summary>
        /// Writes the bitmap as a PNG under a new GUID name in filePath and returns that full path.
        /// The bitmap is disposed here, so callers must not use it afterwards, and each call adds a
        /// new file.
        /// </summary>
        public string GetFileName(Bitmap bitmap)
        {
            var fileName = Path.Combine(filePath, Guid.NewGuid() + ".png");
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            bitmap.Save(fileName, ImageFormat.Png);
            bitmap.Dispose();
            return fileName;
        }

        /// <summary>
        /// Draws one product card: background, product image, template decorations, title, price,
        /// discount price and discount, in that order, so later items paint over earlier ones.
        /// Every template coordinate and size is multiplied by rate, which maps the template's
        /// background width onto the requested width. The text fields of moduleData are overwritten
        /// with this product's values, so the template object keeps the values of the last product
        /// rendered.
        /// </summary>
        public Bitmap CreateOneProductHtmlNew(MarketingModuleData moduleData, MarketingProductNew product,
            double width)
        {
            // Example: a template background 300 wide and 400 high with width 150 gives rate 0.5
            // and a 150 by 200 bitmap, keeping the template's aspect ratio.
            var rate = width / moduleData.ProductBackground.Width.ToDouble().GetValueOrDefault();
            var newmap =
                new Bitmap((int)(rate * moduleData.ProductBackground.Width.ToDouble().GetValueOrDefault()),
                    (int)(rate * moduleData.ProductBackground.Height.ToDouble().GetValueOrDefault()));
            var gp = DrawingGraphics.FromImage(newmap);
            gp.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            gp.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            gp.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            gp.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            gp.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            DrawingColor backcolor = DrawingColor.White;
            // With no background string the card is only cleared to white. A colour background
            // fills the whole bitmap; an image background is drawn at the scaled margin offset and
            // stretched to the scaled size.
            if (!string.IsNullOrWhiteSpace(moduleData.ProductBackground.Background))
            {
                if (moduleData.ProductBackground.BackgroundType == BackgroundType.Color)
                {
                    backcolor = moduleData.ProductBackground.Background.ToDrawFromHtml();
                    gp.Clear(backcolor);
                }
                else
                {
                    var img = MarketingModuleInfo.GetPictureImage(moduleData.ProductBackground.Background);
                    gp.DrawImage(img, (float)(rate * moduleData.ProductBackground.Margin.Left), (float)(rate * moduleData.ProductBackground.Margin.Top), (float)(int)(rate * moduleData.ProductBackground.Width.ToDouble().GetValueOrDefault()), (float)(int)(rate * moduleData.ProductBackground.Height.ToDouble().GetValueOrDefault()));
                }
                var item = moduleData.ProductBackground;
                var index = 0;
                // The frame spans the whole bitmap with corner radius 0, and its pen width is the
                // bottom thickness.
                if (!string.IsNullOrWhiteSpace(item.BorderBrush))
                {
                    if (item.BorderThickness.Bottom > 0 || item.BorderThickness.Left > 0 || item.BorderThickness.Top > 0 || item.BorderThickness.Bottom > 0)
                    {
                        var newRect = new System.Drawing.Rectangle(0, 0, (int)(rate * moduleData.ProductBackground.Width.ToDouble().GetValueOrDefault()), (int)(rate * moduleData.ProductBackground.Height.ToDouble().GetValueOrDefault()));
                        MarketingModuleInfo.DrawRoundRectangle(gp, new System.Drawing.Pen(item.BorderBrush.ToDrawFromHtml(), (float)item.BorderThickness.Bottom), newRect, index, item.BorderThickness);
                    }
                }
            }
            else
            {
                gp.Clear(backcolor);
            }
            // The product image sits at the background padding plus the image margin, both scaled;
            // ImageUrl is downloaded again on every call.
            var drawImage = GetPictureImage(product.ImageUrl);

            gp.DrawImage(drawImage, (int)(rate * (moduleData.ProductBackground.Padding.Left + moduleData.ProductImage.Margin.Left)), (int)(rate * (moduleData.ProductBackground.Padding.Top + moduleData.ProductImage.Margin.Top)), (float)(rate * moduleData.ProductImage.Width), (float)(rate * moduleData.ProductImage.Height));

            // A decoration flagged for discount, discount price or price is drawn only when the
            // module also shows at least one of the values it is flagged for; a decoration with
            // none of the three flags is always drawn.
            if (moduleData.ProductDatas.IsEmptyAndGreaterThanZero())
            {
                foreach (var data in moduleData.ProductDatas)
                {
                    if (data.IsDisplayDiscount && moduleData.IsDisplayDiscount)
                    {
                        GraphicsConvert(data, gp, moduleData.ProductBackground, rate);
                    }
                    else if (data.IsDisplayDiscountPrice && moduleData.IsDisplayDiscountPrice)
                    {
                        GraphicsConvert(data, gp, moduleData.ProductBackground, rate);
                    }
                    else if (data.IsDisplayPrice && moduleData.IsDisplayPrice)
                    {
                        GraphicsConvert(data, gp, moduleData.ProductBackground, rate);
                    }
                    else if (!data.IsDisplayPrice && !data.IsDisplayDiscountPrice && !data.IsDisplayDiscount)
                    {
                        GraphicsConvert(data, gp, moduleData.ProductBackground, rate);
                    }
                }
            }
            if (moduleData.ProductTitle != null && !string.IsNullOrWhiteSpace(product.Title))
            {
                // With more than one product per row, titles longer than 20 characters are cut to
                // their first 20, so a 25-character title keeps characters 0 to 19. Single-column
                // cards keep the full title, which GraphicsConvert may wrap because lineFeed is
                // true.
                if (moduleData.RowShowNumber > 1)
                {
                    if (!string.IsNullOrWhiteSpace(product.Title) && product.Title.Length > 20)
                    {
                        moduleData.ProductTitle.Text = product.Title.Substring(0, 20);
                    }
                    else
                    {
                        moduleData.ProductTitle.Text = product.Title;
                    }
                }
                else
                {
                    moduleData.ProductTitle.Text = product.Title;
                }

                GraphicsConvert(moduleData.ProductTitle, gp, moduleData.ProductBackground, rate, true);
            }
            // The plain price is drawn only when the product has one and the module shows prices.
            if (moduleData.ProductPrice != null)
            {
                if (product.Price != null && moduleData.IsDisplayPrice)
                {
                    moduleData.ProductPrice.Text = product.Price.ToString();
                    GraphicsConvert(moduleData.ProductPrice, gp, moduleData.ProductBackground, rate);
                }
            }
            // The discount price block is drawn whenever the product has a discount price; when
            // the module hides it, its own text is blanked but its left and right pieces are still
            // drawn.
            if (moduleData.ProductDiscountPrice != null)
            {
                if (product.DiscountPrice != null)
                {
                    if (moduleData.IsDisplayDiscountPrice)
                    {
                        moduleData.ProductDiscountPrice.Text = product.DiscountPrice.ToString();
                    }
                    else
                    {
                        moduleData.ProductDiscountPrice.Text = "";
                    }

                    // A left or right piece flagged IsDisplayPrice temporarily shows the product's
                    // regular price. The template's own text is saved first and restored after
                    // drawing, so the shared template keeps its label for the next product.
                    string leftText = string.Empty;
                    if (moduleData.ProductDiscountPrice.LeftText != null && moduleData.ProductDiscountPrice.LeftText.IsDisplayPrice && moduleData.IsDisplayPrice)
                    {
                        leftText = moduleData.ProductDiscountPrice.LeftText.Text;
                        moduleData.ProductDiscountPrice.LeftText.Text = product.Price.ToString();
                    }
                    string rightText = string.Empty;
                    if (moduleData.ProductDiscountPrice.RightText != null && moduleData.ProductDiscountPrice.RightText.IsDisplayPrice && moduleData.IsDisplayPrice)
                    {
                        rightText = moduleData.ProductDiscountPrice.RightText.Text;
                        moduleData.ProductDiscountPrice.RightText.Text = product.Price.ToString();
                    }

                    GraphicsConvert(moduleData.ProductDiscountPrice, gp, moduleData.ProductBackground, rate);

                    if (moduleData.ProductDiscountPrice.LeftText != null && moduleData.ProductDiscountPrice.LeftText.IsDisplayPrice && moduleData.IsDisplayPrice)
                    {
                        moduleData.ProductDiscountPrice.LeftText.Text = leftText;
                    }

                    if (moduleData.ProductDiscountPrice.RightText != null && moduleData.ProductDiscountPrice.RightText.IsDisplayPrice && moduleData.IsDisplayPrice)
                    {
                        moduleData.ProductDiscountPrice.RightText.Text = rightText;
                    }
                }
            }
            // The discount is drawn only when the module shows discounts.
            if (moduleData.ProducDiscount != null && moduleData.IsDisplayDiscount)
            {
                moduleData.ProducDiscount.Text = product.Discount.ToString();
                GraphicsConvert(moduleData.ProducDiscount, gp, moduleData.ProductBackground, rate);
            }
            // The caller owns the returned bitmap; GetFileName saves and disposes it.
            return newmap;
        }

        /// <summary>
        /// Maps the string properties to System.Drawing font style flags and scales the size by
        /// rate, in pixel units. Example: FontSize 14 at rate 0.5 gives a 7 px font, and FontWeight
        /// Bold with FontStyle Italic gives Bold and Italic together. TextDecorations holds one
        /// value, so strikeout and underline are never combined, and other values, including other
        /// casing, add no flag.
        /// </summary>
        public Font GetFont(TextBlockProperties textBlock, double rate)
        {
            var style = System.Drawing.FontStyle.Regular;
            if (textBlock.FontWeight == "Bold")
            {
                style |= System.Drawing.FontStyle.Bold;
            }
            if (textBlock.FontStyle == "Italic")
            {
                style |= System.Drawing.FontStyle.Italic;
            }
            if (textBlock.TextDecorations == "Strikethrough")
            {
                style |= System.Drawing.FontStyle.Strikeout;
            }
            if (textBlock.TextDecorations == "Underline")
            {
                style |= System.Drawing.FontStyle.Underline;
            }
            return new Font(textBlock.FontFamily, (float)(rate * textBlock.FontSize), style, GraphicsUnit.Pixel);
        }
        /// <summary>
        /// Paints one template element onto g. TextBlock elements draw a main text with optional
        /// left and right pieces, Image elements draw a downloaded picture, and Backgroud elements
        /// fill and outline a rounded rectangle. All positions are offset by the container's
        /// padding and scaled by rate; other element types are ignored.
        /// </summary>
        public void GraphicsConvert(ComponentBasicProperties data, DrawingGraphics g,
            BorderProperties borderProperties, double rate, bool lineFeed = false)
        {
            switch (data.Type)
            {
                case PropertiesType.TextBlock:
                    var textBlock = data as TextBlockProperties;
                    var font = GetFont(textBlock, rate);
                    var text = textBlock.Text;
                    // top stays unscaled here and is multiplied by rate when drawing, while the
                    // side pieces add their own Margin.Top as given on top of that.
                    var top = (float)(textBlock.Margin.Top + borderProperties.Padding.Top);
                    var fbru = new SolidBrush(textBlock.Color.ToDrawFromHtml());
                    // StringFormat is a composite format applied to the text, so a format of "{0}
                    // off" turns "20" into "20 off".
                    if (!string.IsNullOrWhiteSpace(textBlock.StringFormat))
                    {
                        text = string.Format(textBlock.StringFormat, text);
                    }

                    // Sizes come from MeasureString with the already scaled font, so they are in
                    // output pixels and are not multiplied by rate again below.
                    var textSize = g.MeasureString(text, font);


                    Font leftFont = null;
                    string leftText = null;
                    SizeF leftTextSize = new SizeF();
                    Thickness leftMargin = new Thickness(0, 0, 0, 0);
                    SolidBrush lftBrush = null;
                    // Each side piece gets its own font, format, size, brush and margin; when a
                    // piece is absent its width and margins stay zero, so the layout formulas
                    // below ignore it.
                    if (textBlock.LeftText != null)
                    {
                        leftFont = GetFont(textBlock.LeftText, rate);
                        leftText = textBlock.LeftText.Text;
                        if (!string.IsNullOrWhiteSpace(textBlock.LeftText.StringFormat))
                        {
                            leftText = string.Format(textBlock.LeftText.StringFormat, leftText);
                        }
                        leftTextSize = g.MeasureString(leftText, leftFont);
                        lftBrush = new SolidBrush(textBlock.LeftText.Color.ToDrawFromHtml());
                        leftMargin = textBlock.LeftText.Margin;
                    }


                    Font rightFont = null;
                    string rightText = null;
                    SizeF rightTextSize = new SizeF();
                    Thickness rightMargin = new Thickness(0, 0, 0, 0);
                    SolidBrush ritBrush = null;
                    if (textBlock.RightText != null)
                    {
                        rightFont = GetFont(textBlock.RightText, rate);
                        rightText = textBlock.RightText.Text;
                        if (!string.IsNullOrWhiteSpace(textBlock.RightText.StringFormat))
                        {
                            rightText = string.Format(textBlock.RightText.StringFormat, rightText);
                        }
                        rightTextSize = g.MeasureString(rightText, rightFont);
                        ritBrush = new SolidBrush(textBlock.RightText.Color.ToDrawFromHtml());
                        rightMargin = textBlock.RightText.Margin;
                    }


                    // Left alignment: the main text starts after the scaled margin and padding
                    // plus the left piece's measured width.
                    var left = Convert.ToInt32(rate * textBlock.Margin.Left + rate * borderProperties.Padding.Left + leftTextSize.Width);
                    if (textBlock.HorizontalAlignment == "Center")
                    {
                        // Center alignment centres the whole group, meaning left piece with its
                        // margins, main text with its margins and right piece with its margins,
                        // inside the padded width, then steps past the left padding, the left
                        // piece and the main margin. Example at rate 1: width 300, padding 10 on
                        // each side, no margins, main text 80 wide, left piece 20 wide gives (280
                        // - 100) / 2 + 10 + 20 = 120, so the group spans 100 to 200, centred on
                        // 150.
                        left = Convert.ToInt32((rate * (borderProperties.Width.ToDouble().GetValueOrDefault() - borderProperties.Padding.Left - borderProperties.Padding.Right) - (rate * textBlock.Margin.Right + textSize.Width + rate * textBlock.Margin.Left + (leftTextSize.Width + rate * leftMargin.Left + rate * leftMargin.Right) + (rightTextSize.Width + rate * rightMargin.Left + rate * rightMargin.Right))) / 2 + rate * borderProperties.Padding.Left + (leftTextSize.Width + rate * leftMargin.Left + rate * leftMargin.Right) + rate * textBlock.Margin.Left);
                    }
                    else if (textBlock.HorizontalAlignment == "Right")
                    {
                        // Right alignment ends the main text before the right piece with its
                        // margins, the main right margin and the padding. Example at rate 1: width
                        // 300, right padding 10, main text 80 wide and no right piece give 300 -
                        // 90 = 210.
                        left = Convert.ToInt32(rate * borderProperties.Width.ToDouble().GetValueOrDefault() - (rate * textBlock.Margin.Right + textSize.Width + (rate * rightMargin.Left + rightTextSize.Width + rate * rightMargin.Right) + rate * borderProperties.Padding.Right));
                    }
                    // Negative positions, from content wider than the space, are clamped to the
                    // left edge.
                    if (left < 0)
                    {
                        left = 0;
                    }
                    var isLineFeedDrawn = false;
                    // Wrapping happens only when the caller asks for it, as the product title
                    // does, and the text does not fit between left and the scaled right margin.
                    if (lineFeed)
                    {
                        if (textSize.Width > rate * borderProperties.Width.ToDouble().GetValueOrDefault() - left - rate * textBlock.Margin.Right)
                        {
                            List<string> strs = new List<string>();
                            var isSplit = true;
                            // Greedy split: prefixes are measured one character longer at a time,
                            // and when a prefix overflows, the characters before it become a line
                            // and the rest is split again. Example: if the first 13 characters
                            // overflow, characters 0 to 11 form line one and the loop restarts on
                            // the remainder. The last remaining piece is added whole once the scan
                            // reaches its final character.
                            while (isSplit)
                            {
                                isSplit = false;
                                for (var i = 0; i < text.Length; i++)
                                {
                                    var nameSize = g.MeasureString(text.Substring(0, i + 1), font);
                                    if (i == text.Length - 1)
                                    {
                                        strs.Add(text);
                                    }
                                    else if (nameSize.Width > rate * borderProperties.Width.ToDouble().GetValueOrDefault() - left - rate * textBlock.Margin.Right)
                                    {
                                        strs.Add(text.Substring(0, i));
                                        text = text.Substring(i);
                                        isSplit = true;
                                        break;
                                    }
                                }
                            }
                            if (strs.IsEmptyAndGreaterThanZero())
                            {
                                var frm = (float)(rate * top);
                                foreach (var str in strs)
                                {
                                    g.DrawString(str, font, fbru, left, frm);
                                    // Each following line moves down by the single-line height of
                                    // the unsplit text, less one pixel.
                                    frm = frm - 1 + textSize.Height;
                                }
                            }
                            isLineFeedDrawn = true;
                        }
                    }



                    // Unwrapped text is drawn once at its computed position.
                    if (!isLineFeedDrawn)
                    {
                        g.DrawString(text, font, fbru, left, (float)(rate * top));
                    }

                    // The left piece is positioned separately; with left alignment it starts at
                    // the scaled margin and padding, in front of the main text.
                    if (textBlock.LeftText != null && !string.IsNullOrWhiteSpace(leftText))
                    {
                        left = Convert.ToInt32(rate * (textBlock.Margin.Left + borderProperties.Padding.Left));
                        if (textBlock.HorizontalAlignment == "Center")
                        {
                            // Center alignment reuses the group width from the main text and
                            // starts the left piece at the group's left edge plus its own left
                            // margin; with the numbers from the main text example it lands at 100.
                            left = Convert.ToInt32((rate * borderProperties.Width.ToDouble().GetValueOrDefault() - rate * borderProperties.Padding.Left - rate * borderProperties.Padding.Right - (rate * textBlock.Margin.Right + textSize.Width + rate * textBlock.Margin.Left + (rate * leftMargin.Left + leftTextSize.Width + rate * leftMargin.Right) + (rate * rightMargin.Left + rightTextSize.Width + rate * rightMargin.Right))) / 2 + rate * borderProperties.Padding.Left + rate * leftMargin.Left);
                        }
                        else if (textBlock.HorizontalAlignment == "Right")
                        {
                            left = Convert.ToInt32(rate * borderProperties.Width.ToDouble().GetValueOrDefault() - (rate * (leftTextSize.Width + leftMargin.Right) + (rate * textBlock.Margin.Right + textSize.Width + rate * textBlock.Margin.Left) + (rate * rightMargin.Left + rightTextSize.Width + rate * rightMargin.Right) + rate * borderProperties.Padding.Right));
                        }
                        if (left < 0)
                        {
                            left = 0;
                        }
                        g.DrawString(leftText, leftFont, lftBrush, left, (float)(rate * top + leftMargin.Top));
                    }
                    // The right piece follows the main text and left piece under left alignment,
                    // and under right alignment it ends at the width minus its right margin and
                    // the padding.
                    if (textBlock.RightText != null && !string.IsNullOrWhiteSpace(rightText))
                    {
                        left = Convert.ToInt32(rate * textBlock.Margin.Left + textSize.Width + leftTextSize.Width + rate * borderProperties.Padding.Left);
                        if (textBlock.HorizontalAlignment == "Center")
                        {
                            left = Convert.ToInt32((rate * borderProperties.Width.ToDouble().GetValueOrDefault() - rate * borderProperties.Padding.Left - rate * borderProperties.Padding.Right - (textSize.Width + (rate * textBlock.Margin.Right + textBlock.Margin.Left) + (leftTextSize.Width + (rate * leftMargin.Left + leftMargin.Right)) + (rightTextSize.Width + (rate * rightMargin.Left + rightMargin.Right)))) / 2 + rate * borderProperties.Padding.Left + (rate * leftMargin.Left + leftTextSize.Width + rate * leftMargin.Right + (rate * textBlock.Margin.Right + textSize.Width + rate * textBlock.Margin.Left) + rate * rightMargin.Left));
                        }
                        else if (textBlock.HorizontalAlignment == "Right")
                        {
                            left = Convert.ToInt32((rate * borderProperties.Width.ToDouble().GetValueOrDefault() - rightTextSize.Width - rate * rightMargin.Right - rate * borderProperties.Padding.Right));
                        }
                        if (left < 0)
                        {
                            left = 0;
                        }
                        g.DrawString(rightText, rightFont, ritBrush, left, (float)(rate * top + textBlock.RightText.Margin.Top));
                    }

                    break;
                // Image elements are downloaded and stretched to their scaled width and height.
                case PropertiesType.Image:
                    var imageData = data as ImageProperties;
                    var drawImage = GetPictureImage(imageData.Source);
                    g.DrawImage(drawImage, (float)(rate * (imageData.Margin.Left + borderProperties.Padding.Left)), (float)(rate * (imageData.Margin.Top + borderProperties.Padding.Top)), (float)(rate * imageData.Width), (float)(rate * imageData.Height));
                    break;
                // Rectangle position and size are scaled, and only CornerRadius.TopLeft is used,
                // so all four corners share one radius. The colour fill and the outline are
                // independent; the outline needs a brush and a positive bottom thickness, which
                // also sets the pen width.
                case PropertiesType.Backgroud:
                    var backgroud = data as BorderProperties;

                    var newRect = new System.Drawing.Rectangle((int)(rate * (backgroud.Margin.Left + borderProperties.Padding.Left)), (int)(rate * (backgroud.Margin.Top + borderProperties.Padding.Top)), (int)(rate * backgroud.Width.ToDouble().GetValueOrDefault()), (int)(rate * backgroud.Height.ToDouble().GetValueOrDefault()));

                    int r = (int)(rate * backgroud.CornerRadius.TopLeft);


                    if (backgroud.BackgroundType == BackgroundType.Color && !string.IsNullOrWhiteSpace(backgroud.Background))
                    {
                        FillRoundRectangle(g, new SolidBrush(backgroud.Background.ToDrawFromHtml()), newRect, r, backgroud.BorderThickness);
                    }
                    if (!string.IsNullOrWhiteSpace(backgroud.BorderBrush))
                    {
                        if (backgroud.BorderThickness.Bottom > 0)
                        {
                            DrawRoundRectangle(g, new System.Drawing.Pen(backgroud.BorderBrush.ToDrawFromHtml(), (float)backgroud.BorderThickness.Bottom), newRect, r, backgroud.BorderThickness);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the outline of a rounded rectangle from quarter arcs of diameter 2 * cornerRadius
        /// and straight edges, adding each edge call only when that side's thickness is positive.
        /// GraphicsPath joins consecutive segments of one figure, so in an outline only the gap
        /// between the path's start and end stays open. A zero top therefore starts the path at the
        /// top-right corner and a zero bottom starts it at the bottom-left, putting the missing
        /// edge in that gap. With radius 5 each corner arc fills a 10 by 10 box.
        /// </summary>
        internal static System.Drawing.Drawing2D.GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius, Thickness BorderThickness, bool isBorderThickness)
        {
            System.Drawing.Drawing2D.GraphicsPath roundedRect = new System.Drawing.Drawing2D.GraphicsPath();
            if ((BorderThickness.Top == 0) && isBorderThickness)
            {
                if (cornerRadius > 0)
                {
                    roundedRect.AddArc(rect.X + rect.Width - (cornerRadius * 2), rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
                }
                if (BorderThickness.Right > 0)
                {
                    roundedRect.AddLine(rect.Right, rect.Y + (cornerRadius * 2), rect.Right, (rect.Y + rect.Height) - (cornerRadius * 2));
                }
                if (cornerRadius > 0)
                {
                    roundedRect.AddArc(rect.X + rect.Width - (cornerRadius * 2), (rect.Y + rect.Height) - (cornerRadius * 2), cornerRadius * 2, cornerRadius * 2, 0, 90);
                }
                if (BorderThickness.Bottom > 0)
                {
                    roundedRect.AddLine(rect.Right - (cornerRadius * 2), rect.Bottom, rect.X + (cornerRadius * 2), rect.Bottom);
                }
                if (cornerRadius > 0)
                {
                    roundedRect.AddArc(rect.X, rect.Bottom - (cornerRadius * 2), cornerRadius * 2, cornerRadius * 2, 90, 90);
                }
                if (BorderThickness.Left > 0)
                {
                    roundedRect.AddLine(rect.X, (rect.Bottom - (cornerRadius * 2)), rect.X, (rect.Y + (cornerRadius * 2)));
                }
            }
            else if ((BorderThickness.Bottom == 0) && isBorderThickness)
            {
                if (cornerRadius > 0)
                {
                    roundedRect.AddArc(rect.X, rect.Bottom - (cornerRadius * 2), cornerRadius * 2, cornerRadius * 2, 90, 90);
                }
                if (BorderThickness.Left > 0)
                {
                    roundedRect.AddLine(rect.X, (rect.Bottom - (cornerRadius * 2)), rect.X, (rect.Y + (cornerRadius * 2)));
                }
                if (cornerRadius > 0)
                {
                    roundedRect.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
                }
                if (BorderThickness.Top > 0)
                {
                    roundedRect.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - (cornerRadius * 2), rect.Y);
                }
                if (cornerRadius > 0)
                {
                    roundedRect.AddArc(rect.X + rect.Width - (cornerRadius * 2), rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
                }
                if (BorderThickness.Right > 0)
                {
                    roundedRect.AddLine(rect.Right, rect.Y + (cornerRadius * 2), rect.Right, (rect.Y + rect.Height) - (cornerRadius * 2));
                }

            }
            else
            {
                if (cornerRadius > 0)
                {
                    roundedRect.AddArc(rect.X, rect.Bottom - (cornerRadius * 2), cornerRadius * 2, cornerRadius * 2, 90, 90);
                }
                if (BorderThickness.Left > 0)
                {
                    roundedRect.AddLine(rect.X, (rect.Bottom - (cornerRadius * 2)), rect.X, (rect.Y + (cornerRadius * 2)));
                }

                if (cornerRadius > 0)
                {
                    roundedRect.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
                }

                if (BorderThickness.Top > 0)
                {
                    roundedRect.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - (cornerRadius * 2), rect.Y);
                }

                if (cornerRadius > 0)
                {
                    roundedRect.AddArc(rect.X + rect.Width - (cornerRadius * 2), rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
                }

                if (BorderThickness.Right > 0)
                {
                    roundedRect.AddLine(rect.Right, rect.Y + (cornerRadius * 2), rect.Right, (rect.Y + rect.Height) - (cornerRadius * 2));
                }

                if (cornerRadius > 0)
                {
                    roundedRect.AddArc(rect.X + rect.Width - (cornerRadius * 2), (rect.Y + rect.Height) - (cornerRadius * 2), cornerRadius * 2, cornerRadius * 2, 0, 90);
                }

                if (BorderThickness.Bottom > 0)
                {
                    roundedRect.AddLine(rect.Right - (cornerRadius * 2), rect.Bottom, rect.X + (cornerRadius * 2), rect.Bottom);
                }
            }
            // Outlines stay open so an omitted top or bottom is not drawn by a closing segment;
            // fills always take the last branch and are closed so FillPath covers the whole shape.
            if (isBorderThickness)
            {
                roundedRect.StartFigure();
            }
            else
            {
                roundedRect.CloseFigure();
            }
            return roundedRect;
        }

        /// <summary>
        /// Strokes the open outline variant of the path; the path is disposed after drawing, while
        /// the pen and graphics remain the caller's.
        /// </summary>
        public static void DrawRoundRectangle(DrawingGraphics g, System.Drawing.Pen pen, Rectangle rect, int cornerRadius, Thickness BorderThickness)
        {

            using (System.Drawing.Drawing2D.GraphicsPath roundedRect = MarketingModuleInfo.CreateRoundedRectanglePath(rect, cornerRadius, BorderThickness, true))
            {
                roundedRect.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
                g.DrawPath(pen, roundedRect);
            }
        }

        /// <summary>
        /// Fills the closed variant, so the whole shape is covered even when some border
        /// thicknesses are zero.
        /// </summary>
        public static void FillRoundRectangle(DrawingGraphics g, System.Drawing.Brush brush, Rectangle rect, int cornerRadius, Thickness BorderThickness)
        {

            using (System.Drawing.Drawing2D.GraphicsPath roundedRect = MarketingModuleInfo.CreateRoundedRectanglePath(rect, cornerRadius, BorderThickness, false))
            {
                g.FillPath(brush, roundedRect);
            }
        }

        /// <summary>
        /// Downloads the bytes behind Url, which callers pass either as a web address or as the
        /// local path of a rendered file, and decodes them. When System.Drawing cannot decode them,
        /// the same bytes go to Watermarker.WebpConvrtJpg instead. The MemoryStream is left open
        /// because an Image made by Image.FromStream needs its stream for as long as the image is
        /// used; download errors are not caught.
        /// </summary>
        public static Image GetPictureImage(string Url)
        {
            using (WebClient wc = new WebClient())
            {

                var result = wc.DownloadData(Url);
                try
                {
                    return Image.FromStream(new MemoryStream(result, false));
                }
                catch (Exception ex)//不兼容webp  和gif等 则将当前的url 转换
                {
                    return Watermarker.WebpConvrtJpg(result);
                }

            }
        }

        /// <summary>
        /// 样式转换
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isAdd"></param>
        /// <param name="isPosition"></param>
        public string StyleConvert(ComponentBasicProperties data, bool isAdd = false, bool isPosition = false)
        {
            // Turns a template element into inline CSS, and for text and image elements into the
            // finished HTML tag. Padding is always written first, and position:absolute is added
            // unless isPosition is true. Text and image elements without content return null, so
            // callers must expect null; background elements return bare CSS unless isAdd wraps it
            // in an empty div that also carries the margin.
            var style = "";
            // padding: 8px 55px 0px 56px;
            style += MarginConvert(data.Padding, "Padding");
            if (!isPosition)
            {
                style += string.Format("position:{0};", "absolute");
            }
            switch (data.Type)
            {
                case PropertiesType.TextBlock:

                    var text = data as TextBlockProperties;
                    if (text != null && !string.IsNullOrWhiteSpace(text.Text))
                    {
                        style += MarginConvert(data.Margin, "margin");
                        style += string.Format("font-size:{0};", text.FontSize);
                        if (!string.IsNullOrWhiteSpace(text.Color))
                        {
                            style += string.Format("color:{0};", text.Color);
                        }
                        if (text.HorizontalAlignment == "Center")
                        {
                            style += string.Format("text-align: center;");
                        }
                        if (!string.IsNullOrWhiteSpace(text.FontWeight))
                        {
                            style += string.Format("font-weight:{0};", text.FontWeight);
                        }
                        if (!string.IsNullOrWhiteSpace(text.FontStyle))
                        {
                            style += string.Format("font-style:{0};", text.FontStyle);
                        }
                        // TextDecorations is matched without regard to case: strikethrough becomes
                        // the CSS value line-through, and any other value is copied through
                        // unchanged.
                        if (!string.IsNullOrWhiteSpace(text.TextDecorations))
                        {
                            if (text.TextDecorations.ToLower() == "strikethrough")
                            {
                                style += string.Format("text-decoration:{0};", "line-through");
                            }
                            else
                            {
                                style += string.Format("text-decoration:{0};", text.TextDecorations);
                            }
                        }
                        style = string.Format("<p style='{0}'>{1}</p>", style, text.Text);
                    }
                    else
                    {
                        style = null;
                    }
                    break;
                case PropertiesType.Image:

                    var image = data as ImageProperties;
                    // For images the CSS becomes the style attribute, and width and height are
                    // written as plain attributes from the template.
                    style += MarginConvert(data.Margin, "margin");
                    if (image != null && !string.IsNullOrWhiteSpace(image.Source))
                    {
                        style = string.Format("<img  src='{0}' alt='....' width='{1}' height='{2}' style='{3}' />", image.Source, image.Width, image.Height, style);
                    }
                    else
                    {
                        style = null;
                    }
                    break;
                case PropertiesType.Backgroud:

                    var backgroud = data as BorderProperties;
                    if (isAdd)
                    {
                        style += MarginConvert(data.Margin, "margin");
                    }
                    // Any type other than colour is treated as an image address for
                    // background-image.
                    if (backgroud.BackgroundType == BackgroundType.Color)
                    {
                        style += string.Format("background-color:{0};", backgroud.Background);
                    }
                    else
                    {
                        style += string.Format("background-image:url({0});", backgroud.Background);
                    }
                    style += MarginConvert(backgroud.BorderThickness, "border-width");
                    // CSS border-radius takes top-left, top-right, bottom-right, bottom-left,
                    // which is the order written here.
                    if (backgroud.CornerRadius.TopLeft > 0 || backgroud.CornerRadius.TopRight > 0 || backgroud.CornerRadius.BottomLeft > 0 || backgroud.CornerRadius.BottomRight > 0)
                    {
                        style += string.Format("border-radius:{0}px {1}px {2}px {3}px;", backgroud.CornerRadius.TopLeft, backgroud.CornerRadius.TopRight, backgroud.CornerRadius.BottomRight, backgroud.CornerRadius.BottomLeft);
                    }
                    if (!string.IsNullOrWhiteSpace(backgroud.BorderBrush))
                    {
                        style += string.Format("border-color:{0};", backgroud.BorderBrush);
                    }

                    // Width and Height are strings; "auto" is skipped and any other value gets px
                    // appended, so "220" becomes 220px.
                    if (backgroud.Width != "auto")
                    {
                        style += string.Format("Width:{0}px;", backgroud.Width);
                    }
                    if (backgroud.Height != "auto")
                    {
                        style += string.Format("Height:{0}px;", backgroud.Height);
                    }

                    if (isAdd)
                    {
                        style = string.Format("<div style='{0}'></div>", style);
                    }
                    break;
                default:
                    break;
            }
            return style;

        }

        /// <summary>
        /// Produces one CSS shorthand declaration in top, right, bottom, left order with px units,
        /// or an empty string when no side is positive. Example: Thickness(1, 2, 3, 4), whose
        /// constructor takes left, top, right, bottom, gives "margin:2px 3px 4px 1px;". For
        /// border-width, border-style:solid is put in front so the width is visible.
        /// </summary>
        public string MarginConvert(Thickness thickness, string name)
        {
            var style = "";
            if (thickness.Left > 0 || thickness.Right > 0 || thickness.Top > 0 || thickness.Bottom > 0)
            {
                if (name == "border-width")
                {
                    style += "border-style:solid;";
                }
                return style + string.Format("{4}:{0}px {1}px {2}px {3}px;", thickness.Top, thickness.Right, thickness.Bottom, thickness.Left, name);
            }
            return "";
        }

        /// <summary>
        /// Uploads every image of a module and replaces the module's paths with the returned
        /// values, then handles the description images. For several products per row, each preview,
        /// the title image and a rendered whole-product backdrop are uploaded. For one per row,
        /// each preview is first reframed by FristProductConvert, and the title comes from the
        /// first-row template instead.
        /// </summary>
        public void UploadMarketingProductImageNew(MarketingModuleNew marketing, long imageGroupId)
        {
            if (marketing.JsonContent.RowShowNumber != 1)
            {
                foreach (var item in marketing.MarketingProduct)
                {
                    // The loop stops at the first product without a preview, so products after it
                    // are not uploaded even if they have one.
                    if (string.IsNullOrEmpty(item.PreviewImage))
                        break;
                    item.PreviewImage = UploadImage(item.PreviewImage, "营销模块_" + marketing.ModuleName, imageGroupId, true);
                }
                if (marketing.JsonContent.TitleProperties != null)
                {
                    // An image background is uploaded first so the template refers to the uploaded
                    // copy before the title is rendered from it.
                    if (marketing.JsonContent.TitleProperties.Properties.BackgroundType == BackgroundType.Image && !string.IsNullOrWhiteSpace(marketing.JsonContent.TitleProperties.Properties.Background))
                    {
                        marketing.JsonContent.TitleProperties.Properties.Background = UploadImage(marketing.JsonContent.TitleProperties.Properties.Background, "营销模块_" + marketing.ModuleName, imageGroupId, false);
                    }
                    // The title banner is rendered 920 wide from the template and uploaded, and
                    // TitleImage receives the returned value.
                    var newmap = GetTitleImageUrl(marketing.JsonContent.TitleProperties, 920);
                    marketing.TitleImage = UploadImage(newmap, "营销模块_" + marketing.ModuleName, imageGroupId, true);

                }
                if (marketing.JsonContent.WholeProductProperties != null)
                {
                    if (marketing.JsonContent.WholeProductProperties.BackgroundType == BackgroundType.Image && !string.IsNullOrWhiteSpace(marketing.JsonContent.WholeProductProperties.Background))
                    {
                        marketing.JsonContent.WholeProductProperties.Background = UploadImage(marketing.JsonContent.WholeProductProperties.Background, "营销模块_" + marketing.ModuleName, imageGroupId, false);
                    }
                    // The backdrop's height depends on the product count, so it is rendered here
                    // from the current product list.
                    var newmap = GetProductBackgroundImageUrl(marketing);
                    marketing.ProductBackgroundImage = UploadImage(newmap, "营销模块_" + marketing.ModuleName, imageGroupId, true);
                }
            }
            else
            {

                if (marketing.FirstRowJsonContent.TitleProperties != null)
                {
                    if (marketing.FirstRowJsonContent.TitleProperties.Properties.BackgroundType == BackgroundType.Image && !string.IsNullOrWhiteSpace(marketing.FirstRowJsonContent.TitleProperties.Properties.Background))
                    {
                        marketing.FirstRowJsonContent.TitleProperties.Properties.Background = UploadImage(marketing.FirstRowJsonContent.TitleProperties.Properties.Background, "营销模块_" + marketing.ModuleName, imageGroupId, false);
                    }
                    var newmap = GetTitleImageUrl(marketing.FirstRowJsonContent.TitleProperties, 920);
                    marketing.TitleImage = UploadImage(newmap, "营销模块_" + marketing.ModuleName, imageGroupId, true);

                }
                foreach (var item in marketing.MarketingProduct)
                {
                    if (string.IsNullOrEmpty(item.PreviewImage))
                        break;
                    // The last element of MarketingProduct is found by reference, so only the last
                    // product's image gets a bottom edge on its frame.
                    FristProductConvert(item.PreviewImage, marketing.FirstRowJsonContent.WholeProductProperties, marketing.FirstRowJsonContent.ProductBackground, item == marketing.MarketingProduct[marketing.MarketingProduct.Length - 1]);
                    item.PreviewImage = UploadImage(item.PreviewImage, "营销模块_" + marketing.ModuleName, imageGroupId, true);
                }
            }
            // Description images are processed for both layouts.
            UploadDescribeMarketingProductImageNew(marketing, imageGroupId);

        }

        /// <summary>
        /// Renders the description banner 500 wide from the description template, uploads it as
        /// DescriptionTitleImage, then reframes and uploads each product's description preview as
        /// first-row previews are handled, stopping at the first product without one.
        /// </summary>
        public void UploadDescribeMarketingProductImageNew(MarketingModuleNew marketing, long imageGroupId)
        {
            if (marketing.FirstRowDescribeJsonContent.TitleProperties != null)
            {
                if (marketing.FirstRowDescribeJsonContent.TitleProperties.Properties.BackgroundType == BackgroundType.Image && !string.IsNullOrWhiteSpace(marketing.FirstRowDescribeJsonContent.TitleProperties.Properties.Background))
                {
                    marketing.FirstRowDescribeJsonContent.TitleProperties.Properties.Background = UploadImage(marketing.FirstRowDescribeJsonContent.TitleProperties.Properties.Background, "营销模块_" + marketing.ModuleName, imageGroupId, false);
                }
                var newmap = GetTitleImageUrl(marketing.FirstRowDescribeJsonContent.TitleProperties, 500);
                marketing.DescriptionTitleImage = UploadImage(newmap, "营销模块_" + marketing.ModuleName, imageGroupId, true);
            }
            foreach (var item in marketing.MarketingProduct)
            {
                if (string.IsNullOrEmpty(item.DescriptionPreviewImage))
                    break;
                FristProductConvert(item.DescriptionPreviewImage, marketing.FirstRowDescribeJsonContent.WholeProductProperties, marketing.FirstRowDescribeJsonContent.ProductBackground, item == marketing.MarketingProduct[marketing.MarketingProduct.Length - 1]);
                var fileStr = item.DescriptionPreviewImage;
                item.DescriptionPreviewImage = UploadImage(fileStr, "营销模块_" + marketing.ModuleName, imageGroupId, true);
            }
        }
        /// <summary>
        /// 将首行产品和首行描述产品首行转换缩进
        /// </summary>
        /// <param name="previewImage"></param>
        /// <param name="wholeProductProperties"></param>
        /// <param name="ProductBackground"></param>
        /// <param name="isEndRow"></param>
        public void FristProductConvert(string previewImage, BorderProperties wholeProductProperties, BorderProperties ProductBackground, bool isEndRow)
        {
            // Reframes one rendered card in place: the image is copied onto a larger canvas padded
            // by ProductBackground's margins, filled with the whole-product colour and outlined,
            // and the result overwrites the file at previewImage. Example: a 200 by 300 image with
            // margins of 10 on every side becomes 220 by 320 with the image at (10, 10).
            Image image = MarketingModuleInfo.GetPictureImage(previewImage);
            // Sizes go through ToInt32 and GetValueOrDefault, so a null conversion becomes 0.
            var newmap = new Bitmap((image.Width + ProductBackground.Margin.Right + ProductBackground.Margin.Left).ToInt32().GetValueOrDefault(), (image.Height + ProductBackground.Margin.Top + ProductBackground.Margin.Bottom).ToInt32().GetValueOrDefault());
            var gp = DrawingGraphics.FromImage(newmap);

            gp.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            gp.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            gp.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            gp.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            gp.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            var backcolor = wholeProductProperties.Background.ToDrawFromHtml();
            gp.Clear(backcolor);
            var item = wholeProductProperties;
            var index = 0;
            if (!string.IsNullOrWhiteSpace(item.BorderBrush))
            {
                if (item.BorderThickness.Bottom > 0 || item.BorderThickness.Left > 0 || item.BorderThickness.Top > 0 || item.BorderThickness.Bottom > 0)
                {
                    var newRect = new System.Drawing.Rectangle(0, 0, (image.Width + ProductBackground.Margin.Right + ProductBackground.Margin.Left).ToInt32().GetValueOrDefault(), (image.Height + ProductBackground.Margin.Top + ProductBackground.Margin.Bottom).ToInt32().GetValueOrDefault());
                    var BorderThickness = new Thickness(item.BorderThickness.Left, item.BorderThickness.Top, item.BorderThickness.Right, item.BorderThickness.Bottom);
                    // For all rows but the last the outline is drawn in two passes with the bottom
                    // thickness zeroed, so the path stays open along the bottom: first without the
                    // left edge, then with the left edge restored and the right removed, together
                    // giving left, top and right. The last row gets the full outline.
                    if (!isEndRow)
                    {
                        BorderThickness.Bottom = 0;
                        BorderThickness.Left = 0;
                        MarketingModuleInfo.DrawRoundRectangle(gp, new System.Drawing.Pen(item.BorderBrush.ToDrawFromHtml(), (float)BorderThickness.Bottom), newRect, index, BorderThickness);
                        BorderThickness.Bottom = 0;
                        BorderThickness.Right = 0;
                        BorderThickness.Left = item.BorderThickness.Left;
                        MarketingModuleInfo.DrawRoundRectangle(gp, new System.Drawing.Pen(item.BorderBrush.ToDrawFromHtml(), (float)BorderThickness.Bottom), newRect, index, BorderThickness);
                    }
                    else
                    {
                        MarketingModuleInfo.DrawRoundRectangle(gp, new System.Drawing.Pen(item.BorderBrush.ToDrawFromHtml(), (float)BorderThickness.Bottom), newRect, index, BorderThickness);
                    }
                }
            }

            // The image is drawn at its native size, offset by the left and top margins.
            gp.DrawImage(image, (float)ProductBackground.Margin.Left, (float)ProductBackground.Margin.Top);
            // Overwriting the source path works because GetPictureImage decoded the image from an
            // in-memory copy of the bytes.
            newmap.Save(previewImage, ImageFormat.Png);
            newmap.Dispose();
        }

        /// <summary>
        /// 产品背景转图片
        /// </summary>
        /// <param name="marketing"></param>
        /// <returns></returns>
        public string GetProductBackgroundImageUrl(MarketingModuleNew marketing)
        {
            // Renders the backdrop behind the product grid, 920 wide, for layouts with several
            // products per row. Each cell is (920 - (n + 1) * 5) / n wide, leaving 5 px gutters,
            // and as tall as the template background scaled to that width plus 5. Example: n = 4
            // gives 223.75, and a 300 by 400 template gives 400 * 223.75 / 300 + 5, about 303.3
            // per cell.
            var width = 920;
            //求宽度
            var newWidth = (double)(920 - (marketing.JsonContent.RowShowNumber + 1) * 5) / (double)marketing.JsonContent.RowShowNumber;
            //求高度
            var newHeigth = marketing.JsonContent.ProductBackground.Height.ToDouble().GetValueOrDefault() * newWidth / marketing.JsonContent.ProductBackground.Width.ToDouble().GetValueOrDefault() + 5;
            //求行数量
            var newRow = marketing.MarketingProduct.Count() / marketing.JsonContent.RowShowNumber;
            // The row count rounds up: 10 products at 4 per row give 2 full rows plus 1 partial,
            // so 3.
            if (marketing.MarketingProduct.Count() % marketing.JsonContent.RowShowNumber > 0)
            {
                newRow++;
            }
            //求高度
            newHeigth = marketing.JsonContent.WholeProductProperties.Padding.Top + marketing.JsonContent.WholeProductProperties.Padding.Bottom + (marketing.JsonContent.ProductBackground.Margin.Top + marketing.JsonContent.ProductBackground.Margin.Bottom + newHeigth) * newRow;
            // Total height is the vertical padding plus, per row, the product margins and cell
            // height; with padding 10 and 10, margins 0 and 3 rows of 303.3 that is about 929.9,
            // cut to 929.
            Bitmap map = new Bitmap(width, (int)newHeigth);
            DrawingGraphics g = DrawingGraphics.FromImage(map);

            // An image background is stretched over the whole canvas; otherwise a rounded
            // rectangle reduced by the border thicknesses is filled and outlined, with the radius
            // taken from the top-left corner.
            if (marketing.JsonContent.WholeProductProperties.BackgroundType == BackgroundType.Image && !string.IsNullOrWhiteSpace(marketing.JsonContent.WholeProductProperties.Background))
            {
                var image = MarketingModuleInfo.GetPictureImage(marketing.JsonContent.WholeProductProperties.Background);
                g.DrawImage(image, 0, 0, width, (int)newHeigth);
            }
            else
            {
                var backgroud = marketing.JsonContent.WholeProductProperties;

                var newRect = new System.Drawing.Rectangle(0, 0, width - (int)(backgroud.BorderThickness.Left + backgroud.BorderThickness.Right), (int)newHeigth - (int)(backgroud.BorderThickness.Top + backgroud.BorderThickness.Bottom));
                int r = (int)backgroud.CornerRadius.TopLeft;
                if (backgroud.BackgroundType == BackgroundType.Color && !string.IsNullOrWhiteSpace(backgroud.Background))
                {
                    MarketingModuleInfo.FillRoundRectangle(g, new SolidBrush(backgroud.Background.ToDrawFromHtml()), newRect, r, backgroud.BorderThickness);
                }
                if (!string.IsNullOrWhiteSpace(backgroud.BorderBrush))
                {
                    if (backgroud.BorderThickness.Bottom > 0 || backgroud.BorderThickness.Left > 0 || backgroud.BorderThickness.Top > 0 || backgroud.BorderThickness.Bottom > 0)
                    {
                        MarketingModuleInfo.DrawRoundRectangle(g, new System.Drawing.Pen(backgroud.BorderBrush.ToDrawFromHtml(), (float)backgroud.BorderThickness.Bottom), newRect, r, backgroud.BorderThickness);
                    }
                }
            }


            return GetFileName(map);
        }

        /// <summary>
        /// 标题图
        /// </summary>
        /// <param name="titleProperties"></param>
        /// <returns></returns>
        /// <summary>
        /// 模块的横幅图存到本地（MarketingBannerImg）：已上传的标题图（isDescription 为真时为详情描述的标题图），
        /// 没有时按标题样式画出
        /// </summary>
        public void DownloadMarketingBannerImgNew(MarketingModuleNew module, bool isDescription)
        {
            // Prefers an already uploaded image, downloaded and copied into a new Bitmap so
            // GetFileName can save and dispose it; without one it renders the title template at
            // the default width. When neither exists MarketingBannerImg keeps its value.
            var url = isDescription ? module.DescriptionTitleImage : module.TitleImage;
            if (!string.IsNullOrWhiteSpace(url))
            {
                module.MarketingBannerImg = GetFileName(new Bitmap(GetPictureImage(url)));
            }
            else if (module.JsonContent?.TitleProperties != null)
            {
                module.MarketingBannerImg = GetTitleImageUrl(module.JsonContent.TitleProperties);
            }
        }

        /// <summary>
        /// Renders a title banner of the given width and the template height: a stretched
        /// background image, or a filled and outlined rounded rectangle, with the title text
        /// centred on both axes. The text uses rate 1, so the template font size is used as is
        /// whatever the width.
        /// </summary>
        public string GetTitleImageUrl(TitleProperties titleProperties, int Width = 920)
        {
            // Height is the template's Height string converted to int, and a null result becomes
            // 0.
            var newHeigth = titleProperties.Properties.Height.ToInt32();
            Bitmap map = new Bitmap(Width, newHeigth.GetValueOrDefault());
            DrawingGraphics g = DrawingGraphics.FromImage(map);


            if (titleProperties.Properties.BackgroundType == BackgroundType.Image && !string.IsNullOrWhiteSpace(titleProperties.Properties.Background))
            {
                var image = MarketingModuleInfo.GetPictureImage(titleProperties.Properties.Background);
                g.DrawImage(image, 0, 0, Width, newHeigth.GetValueOrDefault());
            }
            else
            {
                var backgroud = titleProperties.Properties;

                var newRect = new System.Drawing.Rectangle(0, 0, Width, newHeigth.GetValueOrDefault());
                int r = (int)backgroud.CornerRadius.TopLeft;
                if (backgroud.BackgroundType == BackgroundType.Color && !string.IsNullOrWhiteSpace(backgroud.Background))
                {
                    MarketingModuleInfo.FillRoundRectangle(g, new SolidBrush(backgroud.Background.ToDrawFromHtml()), newRect, r, backgroud.BorderThickness);
                }
                if (!string.IsNullOrWhiteSpace(backgroud.BorderBrush))
                {
                    if (backgroud.BorderThickness.Bottom > 0 || backgroud.BorderThickness.Left > 0 || backgroud.BorderThickness.Top > 0 || backgroud.BorderThickness.Bottom > 0)
                    {
                        // The outline rectangle is shrunk by the left plus right and top plus
                        // bottom thicknesses, while the fill above used the full size.
                        newRect = new System.Drawing.Rectangle(0, 0, Width - (int)(backgroud.BorderThickness.Left + backgroud.BorderThickness.Right), newHeigth.GetValueOrDefault() - (int)(backgroud.BorderThickness.Top + backgroud.BorderThickness.Bottom));
                        MarketingModuleInfo.DrawRoundRectangle(g, new System.Drawing.Pen(backgroud.BorderBrush.ToDrawFromHtml(), (float)backgroud.BorderThickness.Bottom), newRect, r, backgroud.BorderThickness);
                    }
                }
            }
            if (titleProperties.TextBlock != null)
            {
                var titleFont = GetFont(titleProperties.TextBlock, 1);
                var titleNametextSize = g.MeasureString(titleProperties.TextBlock.Text, titleFont);
                // Example: width 920, text 200 wide and 30 high in an 80-high banner give a
                // position of (360, 25).
                g.DrawString(titleProperties.TextBlock.Text, titleFont, new SolidBrush(titleProperties.TextBlock.Color.ToDrawFromHtml()), (Width - titleNametextSize.Width) / 2, (newHeigth.GetValueOrDefault() - titleNametextSize.Height) / 2);
            }

            return GetFileName(map);
        }

      


        #region 模块操作方法


        /// <summary>
        /// 保存模块
        /// </summary>
        /// <param name="module"></param>
        /// <returns>保存成功时返回true 否则返回false</returns>
        public bool SaveMarketingModuleNew(MarketingModuleNew module)
        {
            // Serializes the edited main and first-row templates back into their JSON strings
            // before saving; FirstDescribeContent is stored as it is. A MarketingID of 0 marks a
            // new module, which is stamped with this shop's ID and added, and success means the
            // client returned a positive value. Any other ID is an update whose boolean result is
            // returned.
            try
            {
                module.Content = module.JsonContent.ToSerializeObject();
                module.FirstContent = module.FirstRowJsonContent.ToSerializeObject();
                if (module.MarketingID == 0)
                {
                    module.ShopId = _shop.ShopId;
                    return _marketingDal.AddModuleNew(module) > 0;
                }
                else
                {
                    return _marketingDal.UpdateModuleNew(module);
                }
            }
            catch (Exception ex)
            {
                // Failures are rethrown as a plain Exception carrying only the original message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds the HTML block for one module in one of three layouts. It first reloads
        /// JsonContent from the stored Content and the product list from the client, so unsaved
        /// edits to JsonContent or MarketingProduct are replaced. The two non-mobile layouts start
        /// with a 1 px high hidden div whose title is set and whose text is the module ID, which
        /// MatchingModuleIDNew reads back later.
        /// </summary>
        public string CreateModuleHtmlNew(MarketingModuleNew module, bool isReplace = false, bool IsMobilePhoneDescription = false)
        {
            module.JsonContent = MarketingModuleData.ToDeserializeObject(module.Content);
            module.MarketingProduct = _marketingDal.GetProductListNew(module.MarketingID)?.ToArray();
            string html = string.Empty;
            if (!IsMobilePhoneDescription)
            {
                var titleImage = "<img  src=\"" + module.TitleImage + "\"/>";

                // With several products per row, the title image is followed by the uploaded grid
                // backdrop and an absolutely positioned, padded overlay holding the product table;
                // CreateProductHtmlNew closes that overlay div.
                if (module.JsonContent.RowShowNumber != 1)
                {
                    if (module != null)
                    {
                        // top:-1px pulls the backdrop up by one pixel against the title image.
                        var productHeadImage = string.Format("<div style='position:relative;top:-1px'><img style=\"position:relative;top:0px;left: 0px;\" src=\"{0}\"/> <div style='{1}position:absolute;top:0px;left: 0px;'>", module.ProductBackgroundImage, MarginConvert(module.JsonContent.WholeProductProperties.Padding, "Padding"));

                        html = @"<div style='overflow:hidden;height: 1.0px;padding: 0;margin: 0;' title='New' >" + module.MarketingID + @"</div>
                            " + titleImage +
                               @"
                            " + productHeadImage
                               + @"
                            " + CreateProductHtmlNew(module) + @"
                            </div>";
                    }
                }
                else
                {
                    if (module != null)
                    {
                        // With one product per row, each uploaded preview becomes its own
                        // paragraph linking to the product page built from ProductID.
                        html = @"<div style='overflow:hidden;height: 1.0px;padding: 0;margin: 0;' title='New' >" + module.MarketingID + "</div>";

                        html += titleImage;

                        foreach (var product in module.MarketingProduct)
                        {
                            string url = $"http://www.aliexpress.com/item/anywhere/{product.ProductID}.html";
                            html += string.Format("<p style=\"margin:0px;\"> <a href='" + url + "' target='_blank' ><img  src='" + product.PreviewImage + "' /></a></p>");
                        }

                    }
                }
            }
            else {
                // The mobile description layout first backfills first-row templates for old
                // modules, then links a title image to the first product's page and each
                // description preview to its own product page, so it needs at least one product.
                // The query values carry an MD5 hash of the module ID, with title appended for the
                // banner link.
                CompatibleWithTheOldVersion(module);


                var titleurl = $"http://www.aliexpress.com/item/anywhere/{module.MarketingProduct[0].ProductID}.html?{string.Format(NewMatchingMobilePhoneDdentify, LinqExtension.GetMD5Hash(module.MarketingID.ToString())+"title")}";
                var titleHtml = $"<a href='" + titleurl + "' target='_blank' ><img  src=\"" + module.DescriptionTitleImage + "\"/></a>";

                html += titleHtml;
                foreach (var product in module.MarketingProduct)
                {
                    string url = $"http://www.aliexpress.com/item/anywhere/{product.ProductID}.html?s={ string.Format(NewMatchingMobilePhoneDdentify, LinqExtension.GetMD5Hash(module.MarketingID.ToString()))}";
                    html += string.Format("<p style=\"margin:0px;\" > <a href='" + url + "' target='_blank' ><img  src='" + product.DescriptionPreviewImage + "' /></a></p>");
                }
            }

            //模块包含数据源占据位置
            if (!isReplace)
            {
                // Unless the caller is filling an existing wrapper, the block is wrapped in the
                // div that moduleMark3 matches and followed by a clearing div.
                html = "<div style='margin:0px auto;position:relative;'>" + html + "</div><div style='clear: both;'></div>";
            }


            return html;
        }
        /// <summary>
        /// 兼容老版本
        /// </summary>
        /// <param name="module"></param>
        public void CompatibleWithTheOldVersion(MarketingModuleNew module)
        {
            // Backfills the first-row and first-row description templates of a module whose two
            // content strings are both empty. It needs StyleDatas loaded by LoadNewStyleDatas, and
            // acts only when exactly one template matches the module's discount margin and title
            // height; with no match or several, the module is left as it is.
            if (string.IsNullOrWhiteSpace(module.FirstContent) && string.IsNullOrWhiteSpace(module.FirstDescribeContent))
            {
                //在这里之前 首行产品已经没了相关数据就要从原来的产品背景数据里找到对应的数据 侵入式的检查写法
                var styles = StyleDatas.Where(i => i.JsonContent.ProducDiscount.Margin.Left == module.JsonContent.ProducDiscount.Margin.Left && i.JsonContent.ProducDiscount.Margin.Top == module.JsonContent.ProducDiscount.Margin.Top && i.JsonContent.TitleProperties.Properties.Height == module.JsonContent.TitleProperties.Properties.Height);
                if (styles.Count() == 1)
                {
                    module.FirstDescribeContent = styles.FirstOrDefault().FirstDescribeJsonContent;
                    module.FirstContent = styles.FirstOrDefault().FirstContent;
                    if (!string.IsNullOrWhiteSpace(module.FirstContent))
                    {
                        module.FirstRowJsonContent = MarketingModuleData.ToDeserializeObject(module.FirstContent);
                    }
                    if (!string.IsNullOrWhiteSpace(module.FirstDescribeContent))
                    {
                        module.FirstRowDescribeJsonContent = MarketingModuleData.ToDeserializeObject(module.FirstDescribeContent);
                    }

                    // Title text and price and discount visibility are copied from the main
                    // template into both first-row templates so they agree with the module's main
                    // settings.
                    module.FirstRowDescribeJsonContent.TitleProperties.TextBlock.Text = module.FirstRowJsonContent.TitleProperties.TextBlock.Text = module.JsonContent.TitleProperties.TextBlock.Text;
                    module.FirstRowDescribeJsonContent.IsDisplayPrice = module.FirstRowJsonContent.IsDisplayPrice = module.JsonContent.IsDisplayPrice;
                    module.FirstRowDescribeJsonContent.IsDisplayDiscount = module.FirstRowJsonContent.IsDisplayDiscount = module.JsonContent.IsDisplayDiscount;
                    // Every description preview is re-rendered at the template's background width,
                    // replacing any earlier value, then uploaded with image group 0, and the
                    // module is saved.
                    foreach (var item in module.MarketingProduct)
                    {
                        item.DescriptionPreviewImage = null;
                        item.DescriptionPreviewImage = SetProductImageUrlNew(module.FirstRowDescribeJsonContent, item, module.FirstRowDescribeJsonContent.ProductBackground.Width.ToDouble().GetValueOrDefault());
                    }
                    UploadDescribeMarketingProductImageNew(module, 0);
                    SaveMarketingModuleNew(module);
                }
            }
        }
        /// <summary>
        /// Builds the product table for the multi-column layout in row-major order, ending with the
        /// extra closing div for the overlay opened in CreateModuleHtmlNew. Each image is (915 - (n
        /// + 1) * 5) / n wide, so n = 3 gives 298.33 px, and carries the template product margin.
        /// </summary>
        public string CreateProductHtmlNew(MarketingModuleNew module)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" style=\"padding: 0;margin: 0;\"> <tbody>");
            //数据总量
            var newRow = module.MarketingProduct.Length;
            var newRealRow = module.JsonContent.RowShowNumber;
            // Rows round up and the final row holds only the remainder: 7 products at 3 per row
            // give rows of 3, 3 and 1.
            var newIntinue = newRow % newRealRow;
            var newLine = newRow / newRealRow;
            var newWidth = (double)(915 - (newRealRow + 1) * 5) / (double)newRealRow;
            if (newIntinue > 0)
            {
                newLine++;
            }
            for (int i = 1; i <= newLine; i++)
            {
                // Shortening newRealRow on the last row only changes the column count; the index
                // below still uses RowShowNumber.
                if (newIntinue > 0 && i == newLine)
                {
                    newRealRow = newIntinue;
                }
                sb.Append("<tr>");
                for (int j = 0; j < newRealRow; j++)
                {
                    int itemIndex;
                   


                    // For rows after the first, i * j + (n - j) * (i - 1) simplifies to (i - 1) *
                    // n + j; with n = 3, row i = 3 and column j = 0 it gives 6, the seventh
                    // product.
                    if (i > 1)
                    {
                        itemIndex = i * j + (module.JsonContent.RowShowNumber - j) * (i - 1);
                    }
                    else
                    {
                        itemIndex = i * j;
                    }
                    sb.Append("<td>");
                    string url = string.Format("http://www.aliexpress.com/item/anywhere/{0}.html", module.MarketingProduct[itemIndex].ProductID);
                    sb.Append(string.Format(" <a href='{0}' target='_blank' ><img style='border:0px currentColor;{1}width:{2}px;' src='{3}' /></a>", url, MarginConvert(module.JsonContent.ProductBackground.Margin, "margin"), newWidth, module.MarketingProduct[itemIndex].PreviewImage));
                    sb.Append("</td>");
                }
                sb.Append("</tr>");
            }
            sb.Append(" </tbody></table> ");
            sb.Append("</div>");
            return sb.ToString();
        }
        /// <summary>
        /// Passes the relation straight to the client and returns its result.
        /// </summary>
        public bool UpdateProductRelation(MarketingModuleProductRelation productRelation)
        {
            return _marketingDal.UpdateProductRelation(productRelation);
        }


        #endregion



        /// <summary>
        /// 匹配模块ID
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static long MatchingModuleIDNew(HtmlNode item)
        {
            // Reads the new-format module ID from a wrapper: the first or second child must be a
            // div or p with a non-blank title attribute, and its inner text is parsed as a long.
            // Looking at the second child lets a whitespace text node come before the marker. When
            // both qualify the second wins; no marker or unparseable text gives 0.
            long moduleID = 0;
            var readText = string.Empty;
            if (item.ChildNodes != null && item.ChildNodes.Count > 0)
            {
                if (item.ChildNodes[0].Name == "div" || item.ChildNodes[0].Name == "p")
                {
                    if (!string.IsNullOrWhiteSpace(item.ChildNodes[0].GetAttributeValue("title", "")))
                    {
                        readText = item.ChildNodes[0].InnerText;
                    }
                }
            }
            if (item.ChildNodes != null && item.ChildNodes.Count > 1)
            {
                if (item.ChildNodes[1].Name == "div" || item.ChildNodes[1].Name == "p")
                {
                    if (!string.IsNullOrWhiteSpace(item.ChildNodes[1].GetAttributeValue("title", "")))
                    {
                        readText = item.ChildNodes[1].InnerText;
                    }
                }
            }
            if (!string.IsNullOrWhiteSpace(readText))
            {
                long.TryParse(readText, out moduleID);
            }
            return moduleID;
        }


        /// <summary>
        /// Same scan as ReaderAllConten but recognises new-format markers, and it returns the
        /// reserialised HTML even when no candidate divs exist.
        /// </summary>
        public string ReaderAllContenNew(string detail)
        {
            if (!string.IsNullOrWhiteSpace(detail))
            {
                var html = new HtmlDocument();
                html.LoadHtml(detail);
                var nodes = html.DocumentNode.SelectNodes(moduleMark);
                if (nodes == null)
                {
                    nodes = html.DocumentNode.SelectNodes(moduleMark2);
                }
                if (nodes.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in nodes)
                    {
                        if (MatchingModuleIDNew(item) != 0)
                        {
                            item.InnerHtml = "";
                        }
                    }

                }
                return html.DocumentNode.InnerHtml;
            }
            return detail;
        }

        /// <summary>
        /// Regenerates every moduleMark1 wrapper whose ID is in NewDatas with the mobile
        /// description layout, after backfilling old modules; unknown IDs and other wrappers are
        /// left alone. NewDatas must be loaded by LoadNewData once any wrapper carries an ID. The
        /// result is the reserialised HTML, or the input when it is blank.
        /// </summary>
        public string ReplaceAllContenNew(string detail)
        {
            if (!string.IsNullOrWhiteSpace(detail))
            {
                var html = new HtmlDocument();
                html.LoadHtml(detail);
                var nodes = html.DocumentNode.SelectNodes(moduleMark1);
                if (nodes == null)
                {
                    nodes = html.DocumentNode.SelectNodes(moduleMark1);
                }
                if (nodes.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in nodes)
                    {
                        var moduleID = MarketingModuleInfo.MatchingModuleIDNew(item);
                        if (moduleID != 0 && NewDatas.FirstOrDefault(i => i.MarketingID == moduleID) != null)
                        {
                            //兼容处理
                            CompatibleWithTheOldVersion(NewDatas.FirstOrDefault(i => i.MarketingID == moduleID));
                            // isReplace true keeps the existing wrapper as the only one around the
                            // new content.
                            var newhtml = CreateModuleHtmlNew(NewDatas.FirstOrDefault(i => i.MarketingID == moduleID), true,true);
                            item.InnerHtml = newhtml;
                        }
                    }

                }
                return html.DocumentNode.InnerHtml;
            }
            return detail;
        }


        /// <summary>
        /// 获取源代码中所有的模块ID
        /// </summary>
        /// <param name="detail"></param>
        /// <returns></returns>
        public List<long> ReaderAllModuleIDNew(string detail)
        {
            // Lists new-format module IDs in document order without de-duplication, so a module
            // placed twice appears twice. Returns an empty list for blank input or when no
            // candidate div exists.
            List<long> moduleIDs = new List<long>();

            if (!string.IsNullOrWhiteSpace(detail))
            {
                var html = new HtmlDocument();

                html.LoadHtml(detail);
                var nodes = html.DocumentNode.SelectNodes(moduleMark);
                if (nodes == null)
                {
                    nodes = html.DocumentNode.SelectNodes(moduleMark2);
                }
                if (nodes.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in nodes)
                    {
                        var def1 = MatchingModuleIDNew(item);
                        if (def1 != 0)
                        {
                            moduleIDs.Add(def1);
                        }
                    }
                }

            }

            return moduleIDs;
        }

        /// <summary>
        /// 获取源代码中所有的模块ID
        /// </summary>
        /// <param name="detail"></param>
        /// <returns></returns>
        public List<long> ReaderAllModuleID(string detail)
        {
            // Lists old-format module IDs from moduleMark wrappers, or every div when there are
            // none, and then from moduleMark1 wrappers. Nothing is de-duplicated, so when the
            // catch-all query ran, a moduleMark1 wrapper is visited by both queries and its ID is
            // listed twice.
            List<long> moduleIDs = new List<long>();

            if (!string.IsNullOrWhiteSpace(detail))
            {
                var html = new HtmlDocument();

                html.LoadHtml(detail);
                var nodes = html.DocumentNode.SelectNodes(moduleMark);
                var nodes1 = html.DocumentNode.SelectNodes(moduleMark1);
                if (nodes == null)
                {
                    nodes = html.DocumentNode.SelectNodes(moduleMark2);
                }
                if (nodes.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in nodes)
                    {
                        var def1 = MatchingModuleID(item);
                        if (def1 != 0)
                        {
                            moduleIDs.Add(def1);
                        }
                    }
                }
                if (nodes1.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in nodes1)
                    {
                        var def1 = MatchingModuleID(item);
                        if (def1 != 0)
                        {
                            moduleIDs.Add(def1);
                        }
                    }
                }

            }

            return moduleIDs;
        }
        /// <summary>
        /// 匹配模块ID
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static long MatchingModuleID(HtmlNode item)
        {
            // Old-format counterpart of MatchingModuleIDNew: it takes a p element as the first or
            // second child and parses its inner text as the ID, returning 0 when nothing parses. A
            // first-child p that carries a title is not read.
            long moduleID = 0;
            var readText = string.Empty;
            if (item.ChildNodes != null && item.ChildNodes.Count > 0)
            {
                if (item.ChildNodes[0].Name == "p" && string.IsNullOrWhiteSpace(item.ChildNodes[0].GetAttributeValue("title", "")))
                {
                    readText = item.ChildNodes[0].InnerText;
                }
            }
            if (item.ChildNodes != null && item.ChildNodes.Count > 1)
            {
                if (item.ChildNodes[1].Name == "p" && string.IsNullOrWhiteSpace(item.ChildNodes[0].GetAttributeValue("title", "")))
                {
                    readText = item.ChildNodes[1].InnerText;
                }
            }
            if (!string.IsNullOrWhiteSpace(readText))
            {
                long.TryParse(readText, out moduleID);
            }
            return moduleID;
        }

       

        /// <summary>
        /// 获取营销模块ID和名称对应的信息
        /// </summary>
        public List<MarketingModuleBaseInfo> GetMarketingModuleBaseInfoList()
        {
            // Returns this shop's module IDs and names from the client, copied into a new list by
            // ToList.
            return _marketingDal.GetMarketingModuleList2(_shop.ShopId).ToList();
        }

        public List<MarketingModuleNew> GetMarketingModuleNewList()
        {
            // Unlike LoadNewData, returns the modules without deserializing their JSON and leaves
            // NewDatas untouched.
            return _marketingDal.GetModuleListNew(_shop.ShopId).ToList();
        }

        public MarketingModuleDetail GetMarketingModuleDetail(long moduleId)
        {
            return _marketingDal.GetMarketingModuleDetail(moduleId);
        }

        /// <summary>
        /// 获取营销模块和产品的ID对应的信息
        /// </summary>
        /// <param name="moduleId"></param>
        public List<MarketingModuleProductRelation> GetProductRelationList(long moduleId)
        {
            return _marketingDal.GetProductRelation(moduleId);
        }

        /// <summary>
        /// 删除营销模块
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public bool DelMarketingModule(long moduleId)
        {
            return _marketingDal.DelModule(moduleId);
        }

        public bool SaveMarketingModule(MarketingModuleDetail module)
        {
            // A MarketingID of 0 selects an add, any other value an update; the client's boolean
            // result is returned.
            return module.MarketingID == 0 ? _marketingDal.AddMarketingModuleDetail(module) : _marketingDal.UpdateMarketingModuleDetail(module);
        }

        /// <summary>
        /// 删除产品对应营销模块
        /// </summary>
        /// <param name="marketingId"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        public bool DelProductRelation(long marketingId, long productId)
        {
            return _marketingDal.DelProductRelation(marketingId, productId);
        }

        /// <summary>
        /// 删除产品对应营销模块
        /// </summary>
        /// <param name="marketingId"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        public bool DelProductRelationNew(long marketingId, long productId)
        {
            // Old- and new-format relation deletes go to separate client calls;
            // ReplaceRemoveModule4 uses this one.
            return _marketingDal.DelProductRelationNew(marketingId, productId);
        }

        /// <summary>
        /// Platform-specific product sync, removal and lookup that subclasses supply.
        /// </summary>
        public abstract void LoacalProductMarketingModuleNew(MarketingModuleNew markting, MarketingModuleProductRelation item, bool isDel);
        public abstract bool SyncOnlineProductNew(MarketingModuleNew markting, MarketingModuleProductRelation item, bool isMultilin);
        public abstract bool DelOnlineProductMarketingModuleNew(MarketingModuleNew markting, MarketingModuleProductRelation productRelation, bool isMultilin = false);
        public abstract void GetProductInfo(MarketingProductNew marketing, List<MarketingProductNew> marketings);

        #endregion
    }
}
