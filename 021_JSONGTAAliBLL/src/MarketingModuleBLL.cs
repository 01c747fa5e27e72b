using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 速卖通的关联营销模块（035 MarketingModuleInfo 的速卖通实现）：模块图片传到图片银行，
    /// 模块与产品的关联记在服务器，模块插入或移出本地产品与线上产品的详描
    /// </summary>
    public partial class MarketingModuleBLL : MarketingModuleInfo
    {
        private static readonly Dictionary<int, MarketingModuleBLL> _instances = new Dictionary<int, MarketingModuleBLL>();

        private MarketingModuleBLL(OnlineShop shop)
            : base(shop)
        {
        }

        public static MarketingModuleBLL CreateInstances(OnlineShop shop)
        {
            lock (_instances)
            {
                MarketingModuleBLL instance;
                if (!_instances.TryGetValue(shop.ShopId, out instance) || instance._shop != shop)
                    _instances[shop.ShopId] = instance = new MarketingModuleBLL(shop);
                return instance;
            }
        }

        /// <summary>
        /// 产品的全部网页详描（单一详描与各语种的网页描述）
        /// </summary>
        private static IEnumerable<string> Details(AliProduct product)
        {
            if (!string.IsNullOrWhiteSpace(product.Detail))
                yield return product.Detail;
            foreach (var locale in product.DetailSourceList ?? Enumerable.Empty<DeTailLocale>())
                foreach (var html in (locale.WebDetail ?? new List<ProductDetailNew>()).OfType<ProductDetailNewForHtml>())
                    if (!string.IsNullOrWhiteSpace(html.Contents))
                        yield return html.Contents;
        }

        private bool AddRelations(AliProduct product, IEnumerable<long> moduleIds)
        {
            if (product.ProductId == null || product.ProductId <= 0)
                return true;
            bool result = true;
            foreach (var id in moduleIds.Where(i => i > 0).Distinct())
                result &= _marketingDal.UpdateProductRelation(new MarketingModuleProductRelation { MarketingID = id, ProductID = product.ProductId.Value, Title = product.Subject });
            return result;
        }

        /// <summary>
        /// 把产品详描中的（旧式）营销模块与产品关联
        /// </summary>
        public bool AddProductRelation(AliProduct product)
        {
            return AddRelations(product, Details(product).SelectMany(ReaderAllModuleID));
        }

        /// <summary>
        /// 把产品详描中的新式营销模块与产品关联
        /// </summary>
        public bool AddProductRelationNew(AliProduct product)
        {
            return AddRelations(product, Details(product).SelectMany(ReaderAllModuleIDNew));
        }

        /// <summary>
        /// 模块的预览图传到图片银行，返回图片银行中的地址；isDel 时传后删去本地图片
        /// </summary>
        public override string UploadImage(string previewImage, string ModuleName, long? imageGroupId, bool isDel)
        {
            UploadImageResult result = ImageQmAPI.Current(_shop).UploadImage(previewImage, ModuleName, imageGroupId);
            if (result.Status == UploadImageStatus.NOCAPACITY)
                throw new JSON.GTA.Ali.Exceptions.ImageBankFullException(result.PhotobankTotalSize, result.PhotobankUsedSize);
            if (result.Status != UploadImageStatus.SUCCESS && result.Status != UploadImageStatus.DUPLICATE)
                throw new JSON.GTA.Ali.Exceptions.ImageUploadFailException("上传营销模块图片到图片银行失败。");
            if (isDel && File.Exists(previewImage))
                File.Delete(previewImage);
            return result.PhotobankUrl;
        }

        /// <summary>
        /// 替换或移出（isDel）详描各处的这个模块；有改动时返回真
        /// </summary>
        private bool ReplaceModule(AliProduct product, MarketingModuleNew markting, bool isDel)
        {
            bool changed = false;
            if (!string.IsNullOrWhiteSpace(product.Detail))
            {
                var result = ReplaceRemoveModule4(null, product.Detail, markting, isDel ? null : markting, false);
                if (result.Item1)
                {
                    product.Detail = result.Item2;
                    changed = true;
                }
            }
            foreach (var locale in product.DetailSourceList ?? Enumerable.Empty<DeTailLocale>())
            {
                foreach (var html in (locale.WebDetail ?? new List<ProductDetailNew>()).OfType<ProductDetailNewForHtml>())
                {
                    if (string.IsNullOrWhiteSpace(html.Contents))
                        continue;
                    var result = ReplaceRemoveModule4(null, html.Contents, markting, isDel ? null : markting, false);
                    if (result.Item1)
                    {
                        html.Contents = result.Item2;
                        changed = true;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// 本地产品（关联的线上产品）详描中的模块更新为当前内容，或移出（isDel）
        /// </summary>
        public override void LoacalProductMarketingModuleNew(MarketingModuleNew markting, MarketingModuleProductRelation item, bool isDel)
        {
            var productBLL = Product.EnsureInstance(_shop);
            AliProduct product = productBLL.GetLocalProductByOnlineId(item.ProductID);
            if (product == null || product.ID <= 0)
                return;
            if (ReplaceModule(product, markting, isDel))
                productBLL.EnsureLocalLatest(product, false, false);
        }

        /// <summary>
        /// 线上产品详描中的模块更新为当前内容；isMultilin 时各语种的描述逐个提交
        /// </summary>
        public override bool SyncOnlineProductNew(MarketingModuleNew markting, MarketingModuleProductRelation item, bool isMultilin)
        {
            return SyncOnline(markting, item, isMultilin, false);
        }

        /// <summary>
        /// 从线上产品的详描移出这个模块，并取消关联
        /// </summary>
        public override bool DelOnlineProductMarketingModuleNew(MarketingModuleNew markting, MarketingModuleProductRelation productRelation, bool isMultilin = false)
        {
            bool result = SyncOnline(markting, productRelation, isMultilin, true);
            if (result)
                DelProductRelationNew(markting.MarketingID, productRelation.ProductID);
            return result;
        }

        private bool SyncOnline(MarketingModuleNew markting, MarketingModuleProductRelation item, bool isMultilin, bool isDel)
        {
            IProductAPI api = ProductQmApi.EnsureInstance(_shop);
            AliProduct product = api.GetProductInfo(item.ProductID, true);
            if (product == null || !ReplaceModule(product, markting, isDel))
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
        /// 营销产品的标题、主图与价格取自线上产品
        /// </summary>
        public override void GetProductInfo(MarketingProductNew marketing, List<MarketingProductNew> marketings)
        {
            AliProduct product = ProductQmApi.EnsureInstance(_shop).GetProductInfo(marketing.ProductID, false);
            if (product == null)
                return;
            marketing.Title = product.Subject;
            marketing.ImageUrl = product.Images == null ? null : product.Images.Where(i => i != null).Select(i => i.ImageUri).FirstOrDefault();
            marketing.Price = product.MaxPrice > 0 ? product.MaxPrice : product.ProductPrice;
            marketing.DiscountPrice = product.MinPrice > 0 ? product.MinPrice : marketing.Price;
            if (marketings != null && !marketings.Contains(marketing))
                marketings.Add(marketing);
        }

        /// <summary>
        /// 关联产品（已发布的）转为营销模块的产品；marketingId 为已有模块时，模块中已有的产品保持其价格设置
        /// </summary>
        public MarketingProduct[] ConvterToMarketingProduct(AliProductItem[] items, long marketingId = 0)
        {
            if (items == null)
                return null;
            MarketingProduct[] existing = marketingId > 0 ? GetMarketingModuleDetail(marketingId)?.Products : null;
            return items.Where(i => i.ProductId != null).Select(i =>
                existing?.FirstOrDefault(p => p.ProductID == i.ProductId.Value) ?? new MarketingProduct
                {
                    ProductID = i.ProductId.Value,
                    Title = i.Subject,
                    ImageUrl = i.Image,
                    Price = i.MaxPrice,
                    MinPrice = i.MinPrice,
                }).ToArray();
        }

        /// <summary>
        /// 插入详描的关联产品：每行 columns 个产品，图片与标题链接到产品页，价格为自定义价或最低价
        /// </summary>
        public string CreateProductHtml(MarketingProduct[] products, int columns)
        {
            int imgWidth = (945 - columns * 45) / columns;
            var html = new System.Text.StringBuilder();
            html.Append("<div style='height:auto;clear:both;padding:5px 0px 5px 5px;overflow:visible;max-width:960px; display: inline-block;'>");
            foreach (var product in products ?? new MarketingProduct[0])
            {
                string url = string.Format("http://www.aliexpress.com/item/anywhere/{0}.html", product.ProductID);
                double? price = product.IsCustomPrice ? product.Price : (product.MinPrice ?? product.Price);
                html.AppendFormat("<div style='border:1.0px solid #dedede;vertical-align:top;text-align:left;color:#666666;width:{0}px;padding:10.0px 15.0px;margin:10.0px 10.0px 0 0;word-break: break-all;display:inline-block;float:left;max-width:945px'>", imgWidth);
                html.AppendFormat("<a href='{0}'> <img src='{1}' style='vertical-align:middle;width:{2}px;height:{2}px;border:0 none;' alt='{3}'/></a>", url, product.ImageUrl, imgWidth, product.Title);
                html.AppendFormat("<span style='display:block;line-height:14.0px;height:28.0px;width:100.0%;overflow:hidden;margin:4.0px 0;font-size:11.0px;'> <a href='{0}'>{1}</a> </span> ", url, product.Title);
                html.AppendFormat("<span style='color:#999999;font-size:12.0px;line-height:1;'><span style='color:#bd1a1d;font-style:normal;font-weight:700;'>USD {0}</span></span>", price);
                html.Append("</div>");
            }
            html.Append("</div>");
            return html.ToString();
        }
    }
}
