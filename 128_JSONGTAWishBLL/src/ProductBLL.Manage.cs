/*
 * Carries out the product page's requests against two stores: the local product store reached
 * through _dal and the shop's online products reached through _api. Every path that keeps a
 * product ends in SaveProduct, which picks insert or update by ProductSeqID and mirrors the result
 * into the in-memory Datas list. Online products come in through a bulk job per shop (start a
 * report, poll until its file URLs are ready, then read and merge them) or one product at a time.
 * Publishing and enable/disable call the online side first and write the local store only after
 * that call returns. The file also holds the brand list file, the gather cookie that
 * GatherWishProduct sets and GetRequestString reads, and the linked image shop settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BLL
{
    /// <summary>
    /// What the product page (132 ProductManageViewModel, 126 ProductManage/ProductViewModel) asks of the
    /// product logic: the shop's local list, downloads from the shops, delete, enable/disable, the
    /// seller's brand list.
    /// </summary>
    public partial class ProductBLL
    {
        /// <summary>
        /// 读取启用账号的本地产品（及未指定账号的产品）
        /// </summary>
        public void GetAllProduct()
        {
            // EnableShop is turned into an array because UpdateEnableProducts takes one and binds
            // each loaded product to the matching shop in it by ShopSeqID.
            UpdateEnableProducts(_shopBLL.EnableShop.ToArray());
        }

        /// <summary>
        /// 本地库中的一个产品（重置编辑时）
        /// </summary>
        public WishProduct GetOneProduct(WishProduct product)
        {
            // Reads from the store rather than from the in-memory Datas list.
            return _dal.GetOneProduct(product);
        }

        /// <summary>
        /// Downloads every product of the shops (the merchant's bulk product job), shop by shop.
        /// A product already held (same online id) is replaced only when isConver; with a start
        /// time only products updated since then are taken.
        /// </summary>
        public void DownloadProduct(WishShop[] shops, string title, bool isConver, DateTime? startTime, GTATask task)
        {
            // A null shops array downloads nothing.
            foreach (WishShop shop in shops ?? new WishShop[0])
            {
                if (task != null)
                {
                    // The task gets a pause check before each shop, and again on every poll below,
                    // so a long report wait can still be paused.
                    task.CheckIsPause();
                    task.Message = shop.ShopName;
                }
                int total = 0, processed = 0;
                // BulkGet starts the bulk job and returns the id used to poll it; total and
                // processed are passed by ref and not read afterwards here.
                string reportId = _api.BulkGet(shop, ref total, ref processed);
                string[] fileUrls = null;
                // Polls every 3 seconds until BulkGetStatus reports the job done, at which point
                // fileUrls holds the files to read; the loop has no time limit and runs as long as
                // the job does.
                while (!_api.BulkGetStatus(shop, reportId, ref fileUrls))
                {
                    if (task != null)
                        task.CheckIsPause();
                    Thread.Sleep(3000);
                }
                // The shop's stored products are read once, before the merge, so every lookup
                // below sees the state before this download.
                WishProduct[] held = _dal.GetAllProduct(new[] { shop }, false);
                foreach (WishProduct product in _api.GetProducts(fileUrls ?? new string[0], shop))
                {
                    // A product updated before startTime is skipped; with no startTime every
                    // product is taken.
                    if (startTime.HasValue && product.UpdateTime < startTime.Value)
                        continue;
                    // held is searched by online ProductID for each product; a match makes
                    // SaveOnline choose between replacing and skipping.
                    SaveOnline(product, shop, held.FirstOrDefault(p => p.ProductID == product.ProductID), isConver);
                }
            }
        }

        /// <summary>
        /// Keeps an online product: a new one is added, one held already (local) is replaced (its
        /// local number kept) only when isReplace.
        /// </summary>
        private bool SaveOnline(WishProduct product, WishShop shop, WishProduct local, bool isReplace)
        {
            // The shop is set and the local status reset to None, because a downloaded product
            // matches its online copy.
            product.Shop = shop;
            product.ProductLocaStatus = WSProductLocalStatus.None;
            if (local != null)
            {
                // Without isReplace a held product is left as it is and false is returned, so a
                // download with isConver false only adds new products.
                if (!isReplace)
                    return false;
                // Taking the held ProductSeqID makes SaveProduct update that row instead of
                // inserting a second copy.
                product.ProductSeqID = local.ProductSeqID;
            }
            return SaveProduct(product);
        }

        /// <summary>
        /// 重新下载指定的（已发布的）产品
        /// </summary>
        public void GetSpecifiedProduct(WishProduct[] products)
        {
            // Products are fetched and saved one by one; an exception from one stops the rest.
            foreach (WishProduct product in products)
            {
                GetSpecifiedProduct(product);
            }
        }

        /// <summary>
        /// 从产品所在账号读取线上产品，覆盖本地的这个产品
        /// </summary>
        public WishProduct GetSpecifiedProduct(WishProduct product)
        {
            // The online copy replaces the local one whole; ProductSeqID and Shop are carried over
            // so SaveProduct updates the same row and Datas replaces the same entry, and local
            // edits not yet sent online are lost.
            WishProduct online = _api.GetOneProduct(product, product.Shop);
            online.Shop = product.Shop;
            online.ProductSeqID = product.ProductSeqID;
            online.ProductLocaStatus = WSProductLocalStatus.None;
            SaveProduct(online);
            return online;
        }

        /// <summary>
        /// 从本地产品库删除
        /// </summary>
        public void DeleteProduct(WishProduct[] products)
        {
            // The store is changed first; Datas entries are then removed by ProductSeqID, so the
            // passed objects need not be the ones held in Datas.
            _dal.DeleteProduct(products);
            if (Datas != null)
            {
                foreach (WishProduct product in products)
                    Datas.RemoveForThread(p => p.ProductSeqID == product.ProductSeqID);
            }
        }

        /// <summary>
        /// 上架/下架：线上产品的全部变体启用或禁用，然后记入本地
        /// </summary>
        public void ProductEnableOrDisable(WishProduct product, bool isEnable, WishShop shop)
        {
            // The flags are set on the passed object before the online call; if UpdateProduct
            // throws, the object keeps the new values but the store is not written.
            product.IsEnable = isEnable;
            foreach (WishProductVariants variant in product.Variants ?? new WishProductVariants[0])
                variant.Enabled = isEnable;
            _api.UpdateProduct(product, shop);
            _dal.ProductEnableOrDisable(product, isEnable);
        }

        /// <summary>
        /// 批量刊登：未发布的产品发布到它的账号（未指定账号的发布到所选的每个账号），已发布的更新到线上。
        /// 一个产品失败时记下失败原因并继续。
        /// </summary>
        public void BatchUploadOrUpdateProducts(WishProduct[] products, WishShop[] shops, GTATask task)
        {
            foreach (WishProduct product in products)
            {
                if (task != null)
                {
                    task.CheckIsPause();
                    task.Message = product.Name;
                }
                // A product bound to a shop goes only to that shop; an unbound one goes to each
                // selected shop, and a null shops array sends it nowhere.
                WishShop[] targets = product.Shop != null ? new[] { product.Shop } : (shops ?? new WishShop[0]);
                foreach (WishShop shop in targets)
                {
                    // When an unbound product goes to two or more shops, each shop gets its own
                    // Copy, so the online id and shop set by one upload don't carry over to the
                    // next; with one target the product itself is used.
                    WishProduct item = product.Shop == null && targets.Length > 1 ? product.Copy() : product;
                    try
                    {
                        // An empty ProductID means the product was never published, so it is
                        // created; otherwise its online copy is updated.
                        if (string.IsNullOrWhiteSpace(item.ProductID))
                            UploadProduct(item, shop);
                        else
                            UpdateOnlineProduct(item, shop);
                    }
                    catch (Exception ex)
                    {
                        // The error text is kept on the product and saved with PublishFail, and
                        // the loop goes on with the next shop and product.
                        item.ProductErrorMessage = ex.Message;
                        item.ProductLocaStatus = WSProductLocalStatus.PublishFail;
                        SaveProduct(item);
                    }
                }
            }
        }

        /// <summary>
        /// 采集Wish产品：链接中的产品号（/product/{id} 或 ?cid={id}）从启用的账号读取，存为本地新产品
        /// （无产品号、无账号，新增状态）。cookie 为采集页面请求所带的 Cookie（GetRequestString）。
        /// </summary>
        public bool GatherWishProduct(string uri, string cookie)
        {
            // The cookie is kept for later GetRequestString calls even if this method then throws.
            _gatherCookie = cookie;
            // Takes the hex id after /product/ or after a cid= query parameter; for example
            // .../product/5a1b2c gives 5a1b2c.
            Match match = Regex.Match(uri, @"(?:/product/|[?&]cid=)([0-9a-fA-F]+)");
            if (!match.Success)
                throw new ArgumentException(uri);
            // The first enabled shop is only used to read the product online; the saved product is
            // not tied to it.
            WishShop shop = _shopBLL.EnableShop.FirstOrDefault();
            if (shop == null)
                throw new InvalidOperationException(Entity.WishLang.PleaseSelectShop);
            WishProduct product = _api.GetOneProduct(new WishProduct { ProductID = match.Groups[1].Value, Shop = shop }, shop);
            // Clearing the sequence number, online id, shop and variant ids turns the fetched
            // product into a new unpublished local one, so SaveProduct inserts it and a later
            // batch publish uploads it to the chosen shops.
            product.ProductSeqID = 0;
            product.ProductID = null;
            product.Shop = null;
            foreach (WishProductVariants variant in product.Variants ?? new WishProductVariants[0])
                variant.VariantsID = null;
            product.ProductLocaStatus = WSProductLocalStatus.New;
            return SaveProduct(product);
        }

        /// <summary>
        /// Shared by every caller of this per-shop instance; stays null until a gather sets it, and
        /// then no Cookie header is sent.
        /// </summary>
        private string _gatherCookie;

        /// <summary>
        /// 采集列表页：以表单提交 body（uuid 作为 uuid 字段附上），带采集的 Cookie，返回应答文本
        /// </summary>
        public string GetRequestString(string url, string body, string uuid)
        {
            // A new WebClient per call, disposed when the call ends; UploadString sends a POST and
            // throws when the request fails.
            using (var client = new System.Net.WebClient())
            {
                client.Encoding = System.Text.Encoding.UTF8;
                client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                if (!string.IsNullOrEmpty(_gatherCookie))
                    client.Headers[System.Net.HttpRequestHeader.Cookie] = _gatherCookie;
                // uuid is appended to the body as given; for example body a=1 and uuid x send
                // a=1&uuid=x.
                return client.UploadString(url, body + "&uuid=" + uuid);
            }
        }

        /// <summary>
        /// 本地产品的图片文件夹（按产品序号）
        /// </summary>
        public string GetProductImagePath(int productSeqId)
        {
            // Product 42 gets the folder 42 under the platform image path.
            return Path.Combine(CurrentShop.GetPlatformImagePath(), productSeqId.ToString());
        }

        private static string BrandFile
        {
            // Brand.txt in the Wish platform settings folder, one brand per line.
            get { return Path.Combine(OnlineShop.GetPlatformSettingPath(global::JSON.GTA.API.Contract.ShopType.Wish), "Brand.txt"); }
        }

        /// <summary>
        /// 卖家的品牌列表（每行一个）
        /// </summary>
        public static string[] GetBrandData()
        {
            // A missing file gives an empty list; blank lines are dropped.
            if (!File.Exists(BrandFile))
                return new string[0];
            return File.ReadAllLines(BrandFile).Where(b => !string.IsNullOrWhiteSpace(b)).ToArray();
        }

        public static void SaveBrandTxt(string[] brands)
        {
            // The folder is created first so the first save works; the file is then overwritten
            // whole.
            Directory.CreateDirectory(Path.GetDirectoryName(BrandFile));
            File.WriteAllLines(BrandFile, brands);
        }
    
        private OnlineShop _imgShop;
        /// <summary>
        /// 关联的速卖通店铺：产品图片放在它的图片银行
        /// </summary>
        public OnlineShop ImgShop
        {
            get { return _imgShop; }
            set
            {
                // A new ImageBLL is built only when the shop changes, so setting the same shop
                // again keeps the existing one; setting null clears it.
                if (_imgShop != value)
                {
                    _imgShop = value;
                    ImgBLL = value == null ? null : new JSON.GTA.Ali.BLL.ImageBLL(value);
                    OnPropertyChanged("ImgShop");
                }
            }
        }

        /// <summary>
        /// 关联店铺的图片银行（021 ImageBLL）；没有关联店铺时为 null
        /// </summary>
        public JSON.GTA.Ali.BLL.ImageBLL ImgBLL { get; set; }

        private string _groupName;
        /// <summary>
        /// 图片银行中存放图片的分组
        /// </summary>
        public string GroupName
        {
            get { return _groupName; }
            set { if (_groupName != value) { _groupName = value; OnPropertyChanged("GroupName"); } }
        }

        /// <summary>
        /// 读取保存的图片店铺关联
        /// </summary>
        public void GetImgShop()
        {
            WishSetting setting = WishSetting.Current;
            // A saved ImgShopId of 0 means no shop was linked.
            ImgShop = setting.ImgShopId == 0 ? null : AppContext.FindShop(setting.ImgShopId);
            GroupName = setting.ImgGroupName;
        }

        /// <summary>
        /// 已保存过图片店铺关联
        /// </summary>
        public bool IsExists()
        {
            return WishSetting.Current.ImgShopId != 0;
        }

        /// <summary>
        /// 选了店铺和分组
        /// </summary>
        public bool ValidImgShopAndGroup()
        {
            // The check to make before SaveImgShop, which reads ImgShop.ShopId and throws when no
            // shop is set.
            return ImgShop != null && !string.IsNullOrWhiteSpace(GroupName);
        }

        public void SaveImgShop()
        {
            WishSetting setting = WishSetting.Current;
            // Needs ImgShop set; the id and group name are written to the shared WishSetting and
            // saved together.
            setting.ImgShopId = ImgShop.ShopId;
            setting.ImgGroupName = GroupName;
            setting.Save();
        }
    }
}
