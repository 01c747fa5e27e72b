using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 旧版营销模块（MarketingModuleDetail：标题与关联产品列表）：生成插入详描的 HTML，
    /// 更新或移出本地、线上产品详描中的模块。模块以外层 div（moduleMark）的第一个无标题 p（内容为模块编号）识别
    /// </summary>
    public partial class MarketingModuleBLL
    {
        /// <summary>
        /// 模块的 HTML：模块编号标记、标题（IsShowTitle）与每行 RowShowNumber 个产品；isReplace 时不含外层 div（替换已有模块的内容）
        /// </summary>
        public string CreateModuleHtml(MarketingModuleDetail detail, bool isReplace = false, bool isMobilePhoneDescription = false)
        {
            if (detail == null)
                throw new ArgumentNullException("detail");
            var html = new System.Text.StringBuilder();
            html.AppendFormat("<p style='overflow:hidden;height:1.0px;padding:0;margin:0;'>{0}</p>", detail.MarketingID);
            if (detail.IsShowTitle)
            {
                html.AppendFormat("<div style='color:{0};background-color:{1};font-size:14.0px;font-weight:700;padding:6.0px 10.0px;'>{2}</div>",
                    string.IsNullOrWhiteSpace(detail.TitleColor) ? "#333333" : detail.TitleColor,
                    string.IsNullOrWhiteSpace(detail.TitleBackgroundColor) ? "#ffffff" : detail.TitleBackgroundColor,
                    System.Net.WebUtility.HtmlEncode(detail.TitleName ?? detail.ModuleNmae ?? string.Empty));
            }
            int columns = isMobilePhoneDescription ? 1 : Math.Max(1, detail.RowShowNumber ?? 4);
            string products = CreateProductHtml(detail.Products, columns);
            html.Append(string.IsNullOrWhiteSpace(detail.ContentBackgroundColor) ? products
                : string.Format("<div style='background-color:{0};'>{1}</div>", detail.ContentBackgroundColor, products));
            if (isReplace)
                return html.ToString();
            return "<div style='margin:0px auto;'>" + html + "</div><div style='clear: both;'></div>";
        }

        /// <summary>
        /// 预览用的模块 HTML
        /// </summary>
        public string CreateHtml(MarketingModuleDetail detail)
        {
            return CreateModuleHtml(detail, false, false);
        }

        /// <summary>
        /// 本地产品（关联的线上产品）详描中的这个模块更新为当前内容，或移出（isDel）
        /// </summary>
        public void LoacalProductMarketingModule(MarketingModuleDetail markting, MarketingModuleProductRelation item, bool isDel = false)
        {
            var productBLL = Product.EnsureInstance(_shop);
            AliProduct product = productBLL.GetLocalProductByOnlineId(item.ProductID);
            if (product == null || product.ID <= 0)
                return;
            if (ReplaceModule(product, markting, isDel))
                productBLL.EnsureLocalLatest(product, false, false);
        }

        /// <summary>
        /// 从线上产品的详描移出这个模块（isMultilin 时各语种的描述逐个提交），成功后取消关联
        /// </summary>
        public bool DelOnlineProductMarketingModule(MarketingModuleDetail markting, MarketingModuleProductRelation productRelation, bool isMultilin = false)
        {
            IProductAPI api = ProductQmApi.EnsureInstance(_shop);
            AliProduct product = api.GetProductInfo(productRelation.ProductID, true);
            if (product == null || !ReplaceModule(product, markting, true))
                return false;
            bool result;
            if (isMultilin && product.DetailSourceList != null)
            {
                foreach (var locale in product.DetailSourceList)
                    api.EditMultilingual(locale, null, locale.LocaleType, productRelation.ProductID);
                result = true;
            }
            else
            {
                result = api.EditSimpleProductFiled(productRelation.ProductID, "detail", product.Detail);
            }
            if (result)
                DelProductRelation(markting.MarketingID, productRelation.ProductID);
            return result;
        }

        /// <summary>
        /// 线上产品详描中的这个模块更新为当前内容（isMultilin 时各语种的描述逐个提交）
        /// </summary>
        public bool SyncOnlineProduct(MarketingModuleDetail markting, MarketingModuleProductRelation item, bool isMultilin)
        {
            IProductAPI api = ProductQmApi.EnsureInstance(_shop);
            AliProduct product = api.GetProductInfo(item.ProductID, true);
            if (product == null || !ReplaceModule(product, markting, false))
                return false;
            if (isMultilin && product.DetailSourceList != null)
            {
                foreach (var locale in product.DetailSourceList)
                    api.EditMultilingual(locale, null, locale.LocaleType, item.ProductID);
                return true;
            }
            return api.EditSimpleProductFiled(item.ProductID, "detail", product.Detail);
        }

        /// <summary>
        /// 生成的产品图（本地文件） -> 它所取的产品原图
        /// </summary>
        private static readonly Dictionary<string, string> _tileSources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 模块中一个产品的展示图：按样式与每行产品数，由产品图生成方图（纯图片样式只缩放，其他样式在下方加价格条，
        /// 图片加文字样式另加标题），存为本地文件并作为产品的图片；alwaysNew 为假时已生成过的保持不变
        /// </summary>
        public void SetProductImageUrl(MarketingProductStyleType style, int rowShowNumber, MarketingProduct product, bool alwaysNew = true)
        {
            if (product == null || string.IsNullOrWhiteSpace(product.ImageUrl))
                return;
            string source;
            lock (_tileSources)
            {
                bool isTile = _tileSources.TryGetValue(product.ImageUrl, out source);
                if (isTile && !alwaysNew)
                    return;
                if (!isTile)
                    source = product.ImageUrl;
            }
            int width = rowShowNumber > 0 ? Math.Max(60, (945 - rowShowNumber * 45) / rowShowNumber) : 200;
            int band = style == MarketingProductStyleType.ProductImage ? 0 : (style == MarketingProductStyleType.ProductImageAndTitle ? 44 : 24);
            Directory.CreateDirectory(filePath);
            string tile = Path.Combine(filePath, string.Format("{0}_{1}_{2}.jpg", product.ProductID, (int)style, width));
            using (Image picture = File.Exists(source) ? Image.FromFile(source) : GetPictureImage(source))
            using (var bitmap = new Bitmap(width, width + band))
            using (var g = Graphics.FromImage(bitmap))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.Clear(Color.White);
                g.DrawImage(picture, 0, 0, width, width);
                if (band > 0)
                {
                    using (var brush = new SolidBrush(StyleColor(style)))
                        g.FillRectangle(brush, 0, width, width, band);
                    double? price = product.IsCustomPrice ? product.Price : (product.MinPrice ?? product.Price);
                    using (var font = new Font(FontFamily.GenericSansSerif, 10f))
                    using (var text = new SolidBrush(style == MarketingProductStyleType.Simple ? Color.FromArgb(0xbd, 0x1a, 0x1d) : Color.White))
                    {
                        if (style == MarketingProductStyleType.ProductImageAndTitle)
                            g.DrawString(product.Title ?? string.Empty, font, text, new RectangleF(2, width + 2, width - 4, 20));
                        g.DrawString("USD " + price, font, text, 2, width + band - 20);
                    }
                }
                bitmap.Save(tile, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            lock (_tileSources)
                _tileSources[tile] = source;
            product.ImageUrl = tile;
        }

        /// <summary>
        /// 模块所有产品的展示图
        /// </summary>
        public void SetProductImageSource(MarketingProductStyleType style, IEnumerable<MarketingProduct> products, int rowShowNumber, bool alwaysNew = true)
        {
            foreach (var product in (products ?? Enumerable.Empty<MarketingProduct>()).ToArray())
                SetProductImageUrl(style, rowShowNumber, product, alwaysNew);
        }

        /// <summary>
        /// 保存模块前把产品的本地展示图上传到图片银行的分组，产品图片换成图片银行的地址
        /// </summary>
        public void UploadMarketingProductImage(MarketingModuleDetail module, ImageBLL imageBLL, long groupId, JSON.GTA.Entity.OnlineShop shop)
        {
            foreach (var product in module.Products ?? new MarketingProduct[0])
            {
                if (string.IsNullOrWhiteSpace(product.ImageUrl) || !File.Exists(product.ImageUrl))
                    continue;
                UploadImageResult result = imageBLL.UploadImage(product.ImageUrl, Path.GetFileNameWithoutExtension(product.ImageUrl), groupId > 0 ? groupId : (long?)null);
                if (result.Status == UploadImageStatus.NOCAPACITY)
                    throw new JSON.GTA.Ali.Exceptions.ImageBankFullException(result.PhotobankTotalSize, result.PhotobankUsedSize);
                if (result.Status != UploadImageStatus.SUCCESS && result.Status != UploadImageStatus.DUPLICATE)
                    throw new JSON.GTA.Ali.Exceptions.ImageUploadFailException("上传营销模块图片到图片银行失败。");
                product.ImageUrl = result.PhotobankUrl;
            }
        }

        private static Color StyleColor(MarketingProductStyleType style)
        {
            switch (style)
            {
                case MarketingProductStyleType.Brown: return Color.FromArgb(0x8b, 0x45, 0x13);
                case MarketingProductStyleType.Pink: return Color.FromArgb(0xff, 0x69, 0xb4);
                case MarketingProductStyleType.Green: return Color.FromArgb(0x2e, 0x8b, 0x57);
                case MarketingProductStyleType.Simple: return Color.FromArgb(0xf5, 0xf5, 0xf5);
                default: return Color.FromArgb(0xbd, 0x1a, 0x1d);
            }
        }

        /// <summary>
        /// 把详描中这个模块的内容换成当前内容，或清空（isDel）；有改动时返回真
        /// </summary>
        public string ReplaceModuleHtml(string detail, MarketingModuleDetail markting, bool isDel, out bool changed)
        {
            changed = false;
            if (string.IsNullOrWhiteSpace(detail))
                return detail;
            var html = new HtmlDocument();
            html.LoadHtml(detail);
            var nodes = (html.DocumentNode.SelectNodes(moduleMark) ?? Enumerable.Empty<HtmlNode>())
                .Concat(html.DocumentNode.SelectNodes(moduleMark1) ?? Enumerable.Empty<HtmlNode>()).ToArray();
            foreach (var node in nodes.Where(n => MatchingModuleID(n) == markting.MarketingID))
            {
                node.InnerHtml = isDel ? string.Empty : CreateModuleHtml(markting, true);
                changed = true;
            }
            return changed ? html.DocumentNode.InnerHtml : detail;
        }

        private bool ReplaceModule(AliProduct product, MarketingModuleDetail markting, bool isDel)
        {
            bool changed = false, one;
            product.Detail = ReplaceModuleHtml(product.Detail, markting, isDel, out one);
            changed |= one;
            foreach (var locale in product.DetailSourceList ?? Enumerable.Empty<DeTailLocale>())
            {
                foreach (var html in (locale.WebDetail ?? new List<ProductDetailNew>()).OfType<ProductDetailNewForHtml>())
                {
                    html.Contents = ReplaceModuleHtml(html.Contents, markting, isDel, out one);
                    changed |= one;
                }
            }
            return changed;
        }
    }
}
