/*
 * Holds the state and local-store helpers shared by the partial Product class. Static collections
 * such as savingProduct, _productRefrences, productCache and _categories are shared by every
 * Product instance. The API, image, video and category helpers are obtained again from CurrentShop
 * on each access, so they follow the current shop. The helpers read products from _productDAL by
 * local or online ID, allocate local IDs, delete local image folders, upload images to cloud
 * storage through a per-call cache, look for the shop's prohibited words, map import source shops
 * to collect platforms, and add up diagnosis results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 产品业务对象各部分共用、而没有一部分声明的状态与本地存取（Product.cs、Product.2 至 .11、ProductBLL、Productdbo 调用）
    /// </summary>
    public partial class Product
    {
        /// <summary>
        /// 产地属性的编号（类目属性“Origin”）
        /// </summary>
        public const long ProductPlaceId = 219;

        /// <summary>
        /// 详描中上传失败的图片所加的 class
        /// </summary>
        public const string DetailUploadFailClassName = "gta-upload-fail";

        /// <summary>
        /// 已在速卖通上的图片地址（产品图片、图片银行）
        /// </summary>
        private const string ProductImagePattern = @"^https?://[^/]*(alicdn\.com|aliexpress\.com|aliexpress-media\.com)/";

        /// <summary>
        /// 阿里巴巴（1688）货源的地址
        /// </summary>
        private const string regex = @"^https?://[^/]*(1688\.com|alibaba\.com)/";

        /// <summary>
        /// 整词匹配时算作词内的字符
        /// </summary>
        private const string Characters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        /// <summary>
        /// 类目不在店铺类目中时的提示
        /// </summary>
        public static readonly string CategoryError = "产品类目已失效或不在本店铺的类目中，请重新选择类目！";

        /// <summary>
        /// 正在保存的线上产品（同一产品不同时保存两次）
        /// </summary>
        private static readonly List<long> savingProduct = new List<long>();

        /// <summary>
        /// 线上产品编号对应的报关备注（GetRefrence 先查这里）
        /// </summary>
        private static readonly Dictionary<long, AliProductRefrence> _productRefrences = new Dictionary<long, AliProductRefrence>();

        /// <summary>
        /// 取过 SKU 的线上产品
        /// </summary>
        private static readonly Dictionary<long, AliProduct> productCache = new Dictionary<long, AliProduct>();

        /// <summary>
        /// 报关备注用到的类目
        /// </summary>
        private static readonly List<AliProductCategory> _categories = new List<AliProductCategory>();

        /// <summary>
        /// Created once per instance with the tag names script, iframe, link and meta.
        /// </summary>
        private readonly HtmlFormat _htmlFormat = new HtmlFormat(new[] { "script", "iframe", "link", "meta" }, new string[0]);

        /// <summary>
        /// A new VideoBLL is built for the current shop on every access.
        /// </summary>
        private VideoBLL _videoBLL
        {
            get { return new VideoBLL(CurrentShop); }
        }

        private readonly GtaWebClient _webClient = new GtaWebClient();

        private bool isLoadingData;

        /// <summary>
        /// 店铺的产品分组（发布时为空才从线上取）
        /// </summary>
        private IList<AliProductGroup> Groups = new List<AliProductGroup>();

        /// <summary>
        /// Resolved on every access, so calls always go to the API instance for the shop that is
        /// current at that moment.
        /// </summary>
        private IProductAPI _productAPI
        {
            get { return ProductQmApi.EnsureInstance(CurrentShop); }
        }

        private IImageAPI _imageAPI
        {
            get { return ImageQmAPI.Current(CurrentShop); }
        }

        public ProductCategory2BLL CategoryBLL
        {
            get { return ProductCategory2BLL.CreateInstance(CurrentShop); }
        }

        /// <summary>
        /// A direct cast: it throws if the current shop's setting is not an AliShopSetting.
        /// </summary>
        public AliShopSetting ShopSetting
        {
            get { return (AliShopSetting)CurrentShop.Setting; }
        }

        /// <summary>
        /// 店铺产品图片的根目录
        /// </summary>
        private string _imageRootPath
        {
            get { return CurrentShop.GetPlatformImagePath(); }
        }

        /// <summary>
        /// Returns the first match or null. isSummary chooses between summary and full reads.
        /// </summary>
        private AliProduct GetProductByLocalIdForDAL(int localId, bool isSummary)
        {
            return _productDAL.GetProductList(isSummary, new[] { localId }).FirstOrDefault();
        }

        private AliProduct GetProductByOnlineIDForDAL(long productId, bool isSummary)
        {
            return _productDAL.GetProductList(isSummary, null, productId).FirstOrDefault();
        }

        private AliProduct[] GetDetailProductListForDAL(int[] localIds)
        {
            return _productDAL.GetProductList(false, localIds).ToArray();
        }

        /// <summary>
        /// 列表中的一行，从商品库重新读出（isDetail 时带详情读）
        /// </summary>
        public AliProductItem GetProductItemByID(int localId, bool isDetail = false)
        {
            // isDetail is inverted into the DAL's isSummary flag. Null means no local product has
            // this ID.
            AliProduct product = GetProductByLocalIdForDAL(localId, !isDetail);
            if (product == null)
                return null;
            return ToItem(product);
        }

        /// <summary>
        /// 下一个本地编号
        /// </summary>
        private int GetNextProductLoaclId()
        {
            // Locks on the shared savingProduct list, so concurrent callers of this method get
            // their numbers one at a time.
            lock (savingProduct)
            {
                // Takes the highest ID in both the local store and the in-memory SummaryProducts,
                // so that rows not yet saved are also counted. When both are empty this gives 1;
                // store max 7 and list max 9 give 10.
                int max = _productDAL.GetProductList(true).Select(p => p.ID).DefaultIfEmpty(0).Max();
                int inList = SummaryProducts.Select(p => p.ID).DefaultIfEmpty(0).Max();
                return Math.Max(max, inList) + 1;
            }
        }

        /// <summary>
        /// 删除产品的本地图片
        /// </summary>
        private void DeleteLocalImage(int localId)
        {
            // The product's image folder is removed recursively; a missing folder is a no-op.
            string path = GetProductImagePath(localId);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        /// <summary>
        /// 上传到云存储，同一图片（imageKey）只传一次
        /// </summary>
        private void ImageUploadToOss(Dictionary<string, string> imageDicy, ref bool isHasError, string[] aeImageUris, ref string imageURL, string folder, bool isUploadWebImgByOss, OssBucketName bucketName)
        {
            try
            {
                // imageDicy maps an image key to the URL it was uploaded to, so repeated images
                // within one call reuse the first upload.
                var imageKey = GetImageKey(imageURL);
                string uploadImageUrl;
                if (!imageDicy.TryGetValue(imageKey, out uploadImageUrl))
                {
                    // Only real uploads are cached: an image already on AliExpress returns false
                    // and keeps its URL, so it is checked again next time.
                    if (TryUploadImageToOSS(ref imageURL, aeImageUris, folder, isUploadWebImgByOss, bucketName))
                        imageDicy.Add(imageKey, imageURL);
                }
                else
                    imageURL = uploadImageUrl;
            }
            catch (Exception)
            {
                // The error flag goes back through the ref before rethrowing, so the caller sees
                // it even though the exception propagates.
                isHasError = true;
                throw;
            }
        }

        /// <summary>
        /// 上传图片到云存储；已在速卖通上的图片不传，返回 false
        /// </summary>
        public bool TryUploadImageToOSS(ref string imageURL, string[] aeImageUris, string folder, bool isUploadWebImgByOss, OssBucketName bucketName)
        {
            // This is an exact string match against the known AliExpress URIs; any other URL is
            // uploaded and replaced with the returned address.
            if (aeImageUris != null && aeImageUris.Contains(imageURL))
                return false;
            imageURL = _imageAPI.UploadImageByOss(imageURL, folder, isUploadWebImgByOss, bucketName);
            return true;
        }

        /// <summary>
        /// 本店的违禁词（我的侵权词）在标题、属性、详描中出现的那些
        /// </summary>
        private List<ProhibitedInfo> Localprohibitedwords(string subject, string[] productProperties, string detail)
        {
            var result = new List<ProhibitedInfo>();
            // A null reply from the service counts as no words.
            List<ProhibitedWords> words = ApiClient.GetProhibitedClient().GetProhibitedWords(ProhibitedWordsType.record, null) ?? new List<ProhibitedWords>();
            // Deleted and blank entries are dropped, and words are trimmed and de-duplicated, so
            // each word is checked once.
            foreach (var word in words.Where(w => !w.IsDelete && !string.IsNullOrWhiteSpace(w.ProhibitedWord)).Select(w => w.ProhibitedWord.Trim()).Distinct())
            {
                // Each word can add up to three entries, one each for title, properties and
                // detail. Title and properties are checked with the IndexOf helper.
                if (!string.IsNullOrEmpty(subject) && IndexOf(subject, word))
                    result.Add(new ProhibitedInfo(ProhibitedKind.Title, word, new[] { ProhibitedType.FORBIDEN_TYPE }));
                if (productProperties != null && productProperties.Any(p => !string.IsNullOrEmpty(p) && IndexOf(p, word)))
                    result.Add(new ProhibitedInfo(ProhibitedKind.ProductProperties, word, new[] { ProhibitedType.FORBIDEN_TYPE }));
                // The detail is checked with a plain case-insensitive substring search.
                if (!string.IsNullOrEmpty(detail) && detail.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
                    result.Add(new ProhibitedInfo(ProhibitedKind.Detail, word, new[] { ProhibitedType.FORBIDEN_TYPE }));
            }
            return result;
        }
    

        /// <summary>
        /// 导入商品的来源平台对应的采集平台
        /// </summary>
        private static global::GTA.Collect.Model.PlatFormType ShopTypeToPlatFormType(ShopType shopType)
        {
            switch (shopType)
            {
                case ShopType.Ali: return global::GTA.Collect.Model.PlatFormType.AliExpress;
                case ShopType.TaoBao: return global::GTA.Collect.Model.PlatFormType.Taobao;
                case ShopType.CNAlibaba: return global::GTA.Collect.Model.PlatFormType.Alibaba;
                case ShopType.DhGate: return global::GTA.Collect.Model.PlatFormType.DHGate;
                case ShopType.Ebay: return global::GTA.Collect.Model.PlatFormType.Ebay;
                case ShopType.Amazon: return global::GTA.Collect.Model.PlatFormType.Amazon;
                case ShopType.Lazada: return global::GTA.Collect.Model.PlatFormType.Lazada;
                case ShopType.Jindong: return global::GTA.Collect.Model.PlatFormType.JD;
                // Shop types with no case here map to None.
                default: return global::GTA.Collect.Model.PlatFormType.None;
            }
        }
    

        /// <summary>
        /// 重新诊断产品，按诊断结果累计各项计数
        /// </summary>
        private void retrieveProduct(AliDiagnosisType type, ref int fregintTotalCount, ref int noPassedTotalCount, ref int noRemindTotalCount,
            ref int passedTotalCount, ref int frequentOperationCount, ref int productIdentifyCount, AliProduct product)
        {
            // Null products and products without an online ID leave every counter unchanged.
            if (product == null || product.ProductId == null)
                return;
            foreach (string result in _productAPI.GetProductDiagnosis(product.ProductId.Value, type))
            {
                // Each result string bumps its own counter; any other value is ignored.
                switch (result)
                {
                    case "freight": fregintTotalCount++; break;
                    case "noPassed": noPassedTotalCount++; break;
                    case "noRemind": noRemindTotalCount++; break;
                    case "passed": passedTotalCount++; break;
                    case "frequentOperation": frequentOperationCount++; break;
                    case "productIdentify": productIdentifyCount++; break;
                }
            }
        }
    }
}
