/*
 * Adds the lookups and stores that the product editor and product import need to ProductBLL, using
 * state shared with the rest of the class (_dal, _shopBLL, Datas, CurrentShop). A product read can
 * also download the product's web images into its image folder. The SKU and category lookups scan
 * the local products of enabled shops. Customs-declaration templates live in one JSON file per
 * shop, and each change reads the whole file, edits the list and writes it all back.
 * ProductConvers maps products from another shop's product library to capture products, with
 * prices converted to USD.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Wish.BLL
{
    /// <summary>
    /// What the product editor (126 Product, ProductViewModel, ProductCategoryControl, CustomsClearance)
    /// and the product import (126 ProductImport) ask of the product logic.
    /// </summary>
    public partial class ProductBLL
    {
        /// <summary>
        /// 本地库中的一个产品；downloadImages 时把它的网络图片下载到产品的图片文件夹（批量下载图片）
        /// </summary>
        public WishProduct GetOneProduct(WishProduct product, bool downloadImages)
        {
            // Reads through the one-argument overload. A null result skips the download and is
            // returned as is.
            WishProduct stored = GetOneProduct(product);
            if (downloadImages && stored != null)
            {
                DownloadImages(stored);
            }
            return stored;
        }

        /// <summary>
        /// Gathers the main image, the extra images and each variant's main image, skipping null
        /// entries, then downloads them into the folder for the product's sequence id.
        /// </summary>
        private void DownloadImages(WishProduct product)
        {
            var uris = new List<string>();
            if (product.MainImage != null)
                uris.Add(product.MainImage.ImageUri);
            if (product.ExtraImage != null)
                uris.AddRange(product.ExtraImage.Where(i => i != null).Select(i => i.ImageUri));
            if (product.Variants != null)
                uris.AddRange(product.Variants.Where(v => v.MainImage != null).Select(v => v.MainImage.ImageUri));
            // The sequence id is cast to int to pick the folder.
            var folder = GetProductImagePath((int)product.ProductSeqID);
            Directory.CreateDirectory(folder);
            using (var client = new WebClient())
            {
                // Blank and repeated addresses are dropped, so an image shared by several variants
                // is fetched once.
                foreach (var uri in uris.Where(u => !string.IsNullOrWhiteSpace(u)).Distinct())
                {
                    Uri address;
                    // Only absolute, non-file addresses are downloaded. Relative paths and local
                    // file URIs are skipped.
                    if (!Uri.TryCreate(uri, UriKind.Absolute, out address) || address.IsFile)
                        continue;
                    var fileName = Path.GetFileName(address.LocalPath);
                    if (string.IsNullOrWhiteSpace(fileName))
                        fileName = Math.Abs(uri.GetHashCode()) + ".jpg";
                    // WebClient throws when a download fails, which ends the loop, so the
                    // remaining images are not fetched.
                    client.DownloadFile(address, Path.Combine(folder, fileName));
                }
            }
        }

        /// <summary>
        /// 本地产品中 SKU 为这些值的变体（保存前查 SKU 重复）
        /// </summary>
        public WishProductVariants[] GetVariantsByVarSKU(string[] skus)
        {
            // Blank and null SKUs are ignored, and a null array gives an empty set and so an empty
            // result. Matching is exact and case-sensitive.
            var wanted = new HashSet<string>((skus ?? new string[0]).Where(s => !string.IsNullOrWhiteSpace(s)));
            // Reads every product of the enabled shops on each call, so the check covers all
            // accounts and not only the current shop.
            var products = _dal.GetAllProduct(EnabledShops);
            return products.Where(p => p.Variants != null)
                .SelectMany(p => p.Variants)
                .Where(v => wanted.Contains(v.SKU))
                .ToArray();
        }

        /// <summary>
        /// 启用的账号（账号列表还没读时为空）
        /// </summary>
        private WishShop[] EnabledShops
        {
            // Gives an empty array when the shop list has not been read, so the lookups find
            // nothing instead of throwing.
            get { return _shopBLL.EnableShop == null ? new WishShop[0] : _shopBLL.EnableShop.ToArray(); }
        }

        private ObservableCollection<ProductCategory> _usedProductCategoryList;
        /// <summary>
        /// 用过的类目：本地产品的类目，加上编辑时选过的
        /// </summary>
        public ObservableCollection<ProductCategory> UsedProductCategoryList
        {
            get
            {
                // Built once and cached, so later calls return the same collection, including
                // anything callers have added to it.
                if (_usedProductCategoryList == null)
                {
                    // Uses the already loaded Datas when present, otherwise reads from the DAL.
                    var products = Datas != null ? Datas.ToArray() : _dal.GetAllProduct(EnabledShops);
                    // One entry per category id above 0, named after the first product in that
                    // group and marked as a leaf. Products without a category are left out.
                    _usedProductCategoryList = new ObservableCollection<ProductCategory>(products
                        .Where(p => p.CategoryId > 0)
                        .GroupBy(p => p.CategoryId)
                        .Select(g => new ProductCategory { CategoryId = g.Key, CategroyName = g.First().CategoryName, IsLeaf = true }));
                }
                return _usedProductCategoryList;
            }
        }

        /// <summary>
        /// 国家（代码 -> 中文名），报关信息的原产国
        /// </summary>
        public Dictionary<string, string> WishCountrys
        {
            get
            {
                // A new dictionary is built on each read. Blank codes are skipped, and for a
                // repeated code the first name wins.
                var countrys = new Dictionary<string, string>();
                foreach (var country in CountryCodeBll.EnsureInstance().CountryCodes)
                {
                    if (!string.IsNullOrWhiteSpace(country.Code) && !countrys.ContainsKey(country.Code))
                        countrys.Add(country.Code, country.CnName);
                }
                return countrys;
            }
        }

        #region 报关信息模板（每个店铺一个 JSON 文件，在 Wish 设置目录）

        private string LogisticsDetailsFile
        {
            // One file per shop, named by the shop id, in the Wish platform settings folder.
            get { return Path.Combine(OnlineShop.GetPlatformSettingPath(ShopType.Wish), "LogisticsDetails_" + CurrentShop.ShopId + ".json"); }
        }

        /// <summary>
        /// 报关信息模板
        /// </summary>
        public LogisticsDetails[] GetLogisticsDetails()
        {
            // A missing file, or one that deserialises to null, means no templates.
            if (!File.Exists(LogisticsDetailsFile))
                return new LogisticsDetails[0];
            return JsonConvert.DeserializeObject<LogisticsDetails[]>(File.ReadAllText(LogisticsDetailsFile)) ?? new LogisticsDetails[0];
        }

        private void SaveLogisticsDetails(IEnumerable<LogisticsDetails> templates)
        {
            // Writes the whole list and replaces the file's previous contents.
            File.WriteAllText(LogisticsDetailsFile, JsonConvert.SerializeObject(templates.ToArray(), Formatting.Indented));
        }

        /// <summary>
        /// 新增模板（名称不能为空、不能重复），得到新的序号
        /// </summary>
        public bool Save(LogisticsDetails template)
        {
            var templates = GetLogisticsDetails().ToList();
            // A blank name, or one already used by another template (exact, case-sensitive match),
            // is rejected with false and nothing is written.
            if (string.IsNullOrWhiteSpace(template.TemplateName) || templates.Any(t => t.TemplateName == template.TemplateName))
                return false;
            // The new number is the highest existing one plus 1: templates numbered 1 and 3 give
            // 4. Deleting the highest template lets its number be given out again.
            template.SeqID = templates.Count == 0 ? 1 : templates.Max(t => t.SeqID) + 1;
            templates.Add(template);
            SaveLogisticsDetails(templates);
            return true;
        }

        /// <summary>
        /// 按序号替换模板
        /// </summary>
        public bool UpdateData(LogisticsDetails template)
        {
            var templates = GetLogisticsDetails().ToList();
            int index = templates.FindIndex(t => t.SeqID == template.SeqID);
            // Fails when no template has this number, the name is blank, or a different template
            // already uses the name. Keeping the template's own name is allowed.
            if (index < 0 || string.IsNullOrWhiteSpace(template.TemplateName)
                || templates.Any(t => t.SeqID != template.SeqID && t.TemplateName == template.TemplateName))
                return false;
            templates[index] = template;
            SaveLogisticsDetails(templates);
            return true;
        }

        public bool DeleteData(int seqId)
        {
            var templates = GetLogisticsDetails().ToList();
            // RemoveAll returns how many entries were removed, so an unknown number returns false
            // and leaves the file untouched.
            if (templates.RemoveAll(t => t.SeqID == seqId) == 0)
                return false;
            SaveLogisticsDetails(templates);
            return true;
        }

        #endregion

        /// <summary>
        /// 产品库（另一个店铺）的产品转为采集商品，按原顺序（ProductImport 再按类目、属性映射成 Wish 产品）
        /// </summary>
        public CaptureProduct[] ProductConvers(PMSProduct[] products, OnlineShop sourceShop)
        {
            // A null array gives an empty result. Otherwise the output keeps one capture product
            // per input, in the same order.
            if (products == null)
                return new CaptureProduct[0];
            return products.Select(p =>
            {
                // Each SKU price is converted from the product's currency to USD. Null SKU and
                // property lists become empty.
                var skus = (p.PriceSkuList ?? new List<PMSSkuPriceProperty>()).Select(s => new SkuPriceProperty
                {
                    Price = (double)RateHelper.Current.GetRateConverPrice(s.Price, p.Currency, "USD", false),
                    StoreCode = s.StoreCode,
                    Stock = s.Stock,
                    SkuPropertyList = (s.SkuPropertyList ?? new List<PMSProductProperty>()).Select(ToProperty).ToArray()
                }).ToArray();
                long categoryId;
                // A category id that is not a number leaves categoryId at 0.
                long.TryParse(p.CategoryId, out categoryId);
                PlatFormType platForm;
                // The import source is matched to PlatFormType by name, ignoring case. With no
                // match, platForm keeps its default value.
                Enum.TryParse(p.ImportSoure.ToString(), true, out platForm);
                return new CaptureProduct
                {
                    ProductID = p.OnlineProductId,
                    CaptureType = global::GTA.Collect.Model.Enum.ImportType.Import,
                    CaptureUrlType = platForm,
                    CaptureUrl = "",
                    Subject = p.Subject,
                    ProductDeteil = p.Detail,
                    ProductImg = p.Images ?? new string[0],
                    ProductPrice = (double)RateHelper.Current.GetRateConverPrice(p.Price.GetValueOrDefault(), p.Currency, "USD", false),
                    PackageLength = Convert.ToDouble(p.PackageLength),
                    PackageWidth = Convert.ToDouble(p.PackageWidth),
                    PackageHeigth = Convert.ToDouble(p.PackageHeight),
                    ProductWeight = Convert.ToDouble(p.PackageWeight),
                    CategoryId = categoryId,
                    CategoryName = p.CategoryNameEn,
                    PriceSkuList = skus,
                    CagegoryProperty = (p.CagegoryProperty ?? new List<PMSProductProperty>()).Where(c => !string.IsNullOrWhiteSpace(c.PropertyName)).Select(ToProperty).ToArray(),
                    FilterSkuPropertys = skus.SelectMany(s => s.SkuPropertyList)
                        .GroupBy(s => s.PropertyName)
                        .Select(g => new ProductProperty { PropertyName = g.Key, PropertyValueName = string.Join(",", g.Select(v => v.PropertyValueName).Distinct()) })
                        .ToArray(),
                };
            }).ToArray();
        }

        /// <summary>
        /// Null property and value ids become 0. Names and the value image are copied as they are.
        /// </summary>
        private static ProductProperty ToProperty(PMSProductProperty property)
        {
            return new ProductProperty
            {
                PropertyId = property.PropertyId ?? 0,
                PropertyName = property.PropertyName,
                PropertyValueId = property.PropertyValueId ?? 0,
                PropertyValueName = property.PropertyValueName,
                AttrValueImage = property.PropertyValueImage
            };
        }
    }
}
