/*
 * Manages one eBay shop's products. It keeps an in-memory observable list of basic product records
 * loaded from the data layer. That list, the database and a per-product image folder are kept in
 * step as products are saved locally, imported, downloaded from eBay, verified, listed, revised,
 * relisted or ended through the API wrapper. CreateInstance hands out one instance per shop, and
 * BeginInitialize must fill Data before the methods that search or change it run. Most writes
 * follow one path: images are built in a temporary folder and moved into place, the full product
 * is written by the DAL, then a basic copy is written and put into Data. Before each API call,
 * pictures and description images are uploaded and description punctuation is normalized. Shipping
 * templates and an XML file of default listing settings are kept alongside.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Xml.Serialization;
using System.ComponentModel;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using JSON.GTA.Ebay.API;
using JSON.GTA.Ebay.DAL;
using JSON.GTA.Ebay.IDAL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Security;
using JSON.GTA.BLL;
namespace JSON.GTA.Ebay.BLL
{
    /// <summary>
    /// Bindable product service for one shop. Its fields are shared by every operation on that
    /// shop, so background tasks and the UI read and change the same Data collection, which is
    /// reached through the ForThread extension helpers.
    /// </summary>
    public class ProductBLL : BaseBLL
    {
        private ProductAPI _productAPI;
        private IEbayProductDAL _productDAL;
        private ImageBLL _imageBll;
        private CategoryBLL _categoryBLL;
        /// <summary>
        /// Highest local sequence ID handed out so far. The constructor seeds it from the database
        /// maximum, and GetNextProductLoaclId advances it.
        /// </summary>
        private int _productLocalId;
        /// <summary>
        /// Root folder for product images. SaveProductImage, SaveImage and DeleteProductData all
        /// build paths under it, and SaveImage uses it to tell the shop's own stored images from
        /// other local files.
        /// </summary>
        private readonly string _imageRootPath;
        private bool _isWaiting;
        private string _message;
        private ObservableCollection<EbayProductBasicInfo> _data;
        private List<string> _containsSite;
        private ObservableCollection<ShipPingTemplate> _shippingTemplateData;
        /// <summary>
        /// Static callback shared by all shop instances. It is invoked after the shipping template
        /// collection is replaced or edited so a view model can refresh, and it is skipped when
        /// nobody has assigned it.
        /// </summary>
        public static Action UpDataViewModelShippingTemplate;
        /// <summary>
        /// Cache of instances keyed by ShopId. It is also the lock object in CreateInstance.
        /// </summary>
        static readonly Dictionary<long, ProductBLL> _instance = new Dictionary<long, ProductBLL>();
        private ProductBLL(GTA.Entity.OnlineShop currentShop)
            : base(currentShop)
        {
            // The base constructor has already received the shop by now; this check stops the
            // member setup below from running with a null shop.
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }
            _productAPI = new ProductAPI(currentShop);
            // The DAL is created before the last line of the constructor, which reads the current
            // maximum local ID through it.
            _productDAL = Ebay.DAL.DALFactory.ProductDAL((JSON.GTA.Entity.ONLINE_SHOP)currentShop);
            _imageBll = new ImageBLL(currentShop);
            _categoryBLL = CategoryBLL.EnsureInstances(currentShop);
            _imageRootPath = currentShop.GetPlatformImagePath();
            // Example: if the largest stored local ID is 57, the first new product saved in this
            // session gets 58.
            _productLocalId = _productDAL.GetMaxProductLocalID();
        }

        private int GetNextProductLoaclId()
        {
            // Interlocked.Increment makes concurrent callers receive distinct values; from a seed
            // of 57, two calls return 58 and 59. The counter only moves up, so deleted IDs are not
            // handed out again during the run.
            return Interlocked.Increment(ref _productLocalId);
        }
        #region 属性
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                // Change notification fires only when the value really changes, so setting true
                // twice raises one event.
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }
        /// <summary>
        /// 产品的基本信息
        /// </summary>
        public ObservableCollection<EbayProductBasicInfo> Data
        {
            get
            {
                return _data;
            }
            set
            {
                // Only replacing the whole collection passes through here. Additions and removals
                // inside the existing collection do not, which is why the memory helpers further
                // down call SetContainsSite themselves.
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged("Data");
                    SetContainsSite();
                }
            }
        }

        private void SetContainsSite()
        {
            // Builds the site filter from the current products. Sites US, UK, US become the
            // distinct list US, UK, and the ContainsSite setter then puts the all-sites entry in
            // front.
            ContainsSite = Data.Select(d => d.Site).Distinct().ToList();
        }
        public List<string> ContainsSite
        {
            get
            {
                return _containsSite;
            }
            set
            {
                // The all-sites entry is inserted into the incoming list object itself. Assigning
                // the very same list instance again skips the insert, so the entry is not
                // duplicated.
                if (_containsSite != value)
                {
                    value.Insert(0, "所有站点");
                }
                _containsSite = value;
                OnPropertyChanged("ContainsSite");
            }
        }

        private string GetDatasFile(string typeName)
        {
            // The settings file lives in a folder under the eBay platform path, shared by all
            // shops, and the folder is created on first use. Passing BasicData gives a file named
            // BasicData.xml in that folder.
            string fileDirectory = Path.Combine(GTA.Entity.OnlineShop.GetPlatformPath(GTA.API.Contract.ShopType.Ebay), "BacisConfiguration");
            if (!Directory.Exists(fileDirectory))
            {
                Directory.CreateDirectory(fileDirectory);
            }
            return Path.Combine(fileDirectory, typeName + ".xml");
        }
        /// <summary>
        /// 获取本地list文件
        /// </summary>
        /// <returns></returns>
        public EbayBasicConfig GetLocalList()
        {
            // A missing file and any read or deserialization error both fall through to a new
            // empty config, so callers never receive null.
            try
            {
                if (File.Exists(GetDatasFile("BasicData")))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(EbayBasicConfig));
                    using (FileStream stream = new FileStream(GetDatasFile("BasicData"), FileMode.Open))
                    {
                        return (EbayBasicConfig)serializer.Deserialize(stream);
                    }
                }
            }
            catch { }
            return new EbayBasicConfig();
        }

        private void SaveLocalList(EbayBasicConfig basic)
        {
            try
            {
                if (basic != null)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(EbayBasicConfig));
                    // FileMode.Create overwrites the previous file. A null config is skipped, and
                    // write errors are swallowed.
                    using (FileStream stream = new FileStream(GetDatasFile("BasicData"), FileMode.Create))
                    {
                        serializer.Serialize(stream, basic);
                    }
                }
            }
            catch { }
        }

        public void SaveBasic(string Location, string PostCode, string paypalEmail, string[] PaymentMethods, int? dispatchTimeMax, string country)
        {
            // A new config object is built on each call, so every stored field is replaced,
            // including ones passed as null.
            EbayBasicConfig basic = new EbayBasicConfig();
            basic.Country = country;
            basic.Location = Location;
            basic.PaymentMethods = PaymentMethods;
            basic.PaypalEmail = paypalEmail;
            basic.PostCode = PostCode;
            basic.DispatchTimeMax = dispatchTimeMax;
            SaveLocalList(basic);
        }
        #endregion
        public static ProductBLL CreateInstance(GTA.Entity.OnlineShop currentShop)
        {
            // Lookup and insert happen under one lock, so two threads asking for the same ShopId
            // get the same instance. A first request for a shop runs the whole constructor,
            // including the database read, while holding the lock.
            lock (_instance)
            {
                ProductBLL k;
                if (!_instance.TryGetValue(currentShop.ShopId, out k))
                {
                    k = new ProductBLL(currentShop);
                    _instance[currentShop.ShopId] = k;
                }
                return k;
            }
        }

        private void BeginBasicInitialize()
        {
            // Runs synchronously: it loads every product's basic record from the DAL and hands the
            // array straight to EndBasicInitialize.
            EndBasicInitialize(_productDAL.GetEbayAllProduct());
        }

        public void BeginInitialize()
        {
            try
            {
                // IsWaiting drives a busy indicator. It is cleared in the finally block, so a
                // failed load does not leave it stuck on.
                IsWaiting = true;
                Message = EbayLang.LoadDatas;
                BeginBasicInitialize();
                GetShippingTemplateAll();
            }
            finally
            {
                IsWaiting = false;
            }
        }



        public void EndBasicInitialize(EbayProductBasicInfo[] item)
        {
            // A null result from the DAL still produces an empty collection, so Data is not null
            // once initialization has run.
            if (item != null)
            {
                Data = new ObservableCollection<EbayProductBasicInfo>(item);
            }
            else
            {
                Data = new ObservableCollection<EbayProductBasicInfo>();
            }
        }

        public EbayItemBusinessProduct[] GetProduct(EbayProductBasicInfo[] products)
        {
            try
            {
                IsWaiting = true;
                Message = Lang.CategoryNotLoadNodeValue;
                List<EbayItemBusinessProduct> ebayItems = new List<EbayItemBusinessProduct>();
                // Loads the full record for each selected basic record by its SeqID, in input
                // order; a product the DAL cannot find becomes a null entry in the result.
                foreach (var product in products)
                {
                    ebayItems.Add(GetOneProduct(product.SeqID));
                }
                // Makes sure the shop's default watermark template instance exists before the
                // products are handed back for editing.
                WatermarkTemplateDefaultBLL.EnsureInstance(CurrentShop);
                return ebayItems.ToArray();
            }
            finally
            {
                IsWaiting = false;
            }
        }

        public EbayItemBusinessProduct GetOneProduct(int seqID)
        {
            EbayItemBusinessProduct ebayitem = new EbayItemBusinessProduct(CurrentShop);
            // The freshly constructed object is replaced by whatever the DAL returns. GetPicture
            // accepts a null result and simply does nothing.
            ebayitem = _productDAL.GetOneItem(seqID);
            GetPicture(ebayitem);
            return ebayitem;
        }

        private void GetPicture(EbayItemBusinessProduct item)
        {
            if (item != null)
            {
                // The main picture URL field holds an image reference that ImageBLL resolves into
                // picture records; an empty reference leaves Picture unchanged.
                if (item.PictureDetails.URL != null && item.PictureDetails.URL != "")
                {
                    item.PictureDetails.Picture = _imageBll.GetImagesByID(item.PictureDetails.URL);
                }
                if (item.VariationSpecificPicture != null && item.VariationSpecificPicture.Count() > 0)
                {
                    foreach (EbayItemVariationSpecificPicture picure in item.VariationSpecificPicture)
                    {
                        if (picure.VariationSpecificPictureSet != null && picure.VariationSpecificPictureSet.Count() > 0)
                        {
                            foreach (EbayVariationSpecificPictureSet pictureSet in picure.VariationSpecificPictureSet)
                            {
                                // Each variation picture set's reference is resolved the same way,
                                // so SKU images are ready for editing next to the main pictures.
                                pictureSet.Picture = _imageBll.GetImagesByID(pictureSet.URL);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 校验产品信息
        /// </summary>
        /// <param name="item"></param>
        /// <param name="siteID"></param>
        /// <returns></returns>
        public EbayItemBusinessProduct VerifyItem(EbayItemBusinessProduct item, int siteID)
        {
            try
            {
                // A new UUID is 32 hexadecimal characters, a GUID with its hyphens removed. An
                // existing UUID is kept, so repeated verification of one item reuses it.
                if (string.IsNullOrWhiteSpace(item.UUID))
                {
                    item.UUID = System.Guid.NewGuid().ToString().Replace("-", null);
                }
                if (item.ListingType == EbayListingTypeCode.FixedPriceItem)
                {
                    UploadImage(item);
                    // For fixed-price listings the listed quantity is the sum over variations;
                    // variations with quantities 3, 5 and 2 give a quantity of 10.
                    item.Quantity = item.Variation.Sum(v => v.Quantity);
                    // The API returns the verified item, and that object, not the one passed in,
                    // is what the caller receives.
                    item = _productAPI.VerifyAddFixedPriceItem(item, siteID);
                }
                else
                {
                    UploadImage(item);
                    item = _productAPI.VerifyAddItem(item, siteID);

                }
                return item;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 修改产品
        /// </summary>
        /// <param name="item"></param>
        /// <param name="siteID"></param>
        public EbayItemBusinessProduct ReviseProduct(EbayItemBusinessProduct item, int siteID)
        {
            try
            {
                // Both branches upload images and normalize the description before the matching
                // revise call; only the API call differs by listing type.
                if (item.ListingType == EbayListingTypeCode.FixedPriceItem)
                {
                    UploadImage(item);
                    _productAPI.ReviseFixedPriceItem(item, siteID);
                }
                else
                {
                    UploadImage(item);
                    _productAPI.ReviseItem(item, null, siteID);
                }
                // A warning from eBay counts as a successful revision. Either way the result is
                // written locally with overwrite on, matched by ItemID.
                if (item.UploadMessage == UploadMessageType.Success || item.UploadMessage == UploadMessageType.Warning)
                {
                    item.LocalStatus = ProductLocalStatus.Upload;
                    InsertOrUpdateData(item, true);
                }
                else
                {
                    item.LocalStatus = ProductLocalStatus.Failure;
                    InsertOrUpdateData(item, true);
                }
                return item;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 本地修改产品信息
        /// </summary>
        /// <param name="product"></param>
        public void LocalUpdateProduct(EbayItemBusinessProduct product)
        {
            // A product that already has an eBay ItemID is marked as changed locally but not yet
            // pushed online; unlisted products keep their status.
            if (!string.IsNullOrWhiteSpace(product.ItemID))
            {
                product.LocalStatus = ProductLocalStatus.UpdateNotOnLine;
            }
            // The local record is found by ProLoadSeqID, so the product must already have been
            // saved locally.
            UpdateLocalProduct(product);
        }

        /// <summary>
        /// 待重新上架的产品重新上架
        /// </summary>
        public void RelistItems(EbayProductBasicInfo[] products, EbayItemBusinessProduct product, GTATask task)
        {
            int successNumber = 0;
            int failureNumber = 0;
            int warmingNumber = 0;
            // A non-empty array relists each selected product, reloading the full record from the
            // DAL first. Otherwise the single product passed in is relisted on its own site.
            if (products != null && products.Count() > 0)
            {
                foreach (EbayProductBasicInfo item in products)
                {
                    EbayItemBusinessProduct relistItem = GetOneProduct(item.SeqID);
                    RelistItem(relistItem, relistItem.SiteID, task, ref successNumber, ref failureNumber, ref warmingNumber);
                }
            }
            else
            {
                RelistItem(product, product.SiteID, task, ref successNumber, ref failureNumber, ref warmingNumber);
            }
            // The final summary reports successes and failures. Warnings from eBay are counted as
            // successes inside RelistItem.
            if (task != null)
            {
                task.CheckIsPause();
                task.Message = string.Format(EbayLang.EndProductRelist, successNumber, failureNumber);
            }
        }

        private void RelistItem(EbayItemBusinessProduct item, int siteID, GTATask task, ref int success, ref int failure, ref int warming)
        {
            try
            {
                // Products still active on eBay are not relisted; they fall to the else branch,
                // which counts them as failures and tells the user.
                if (item.ListingStatus != ProductOnLineStatus.InProcess)
                {
                    if (task != null)
                    {
                        task.CheckIsPause();
                        task.Title = EbayLang.ProductRelisting;
                        task.Message = string.Format(EbayLang.ProductIsActive, item.ProLoadSeqID, success, failure);
                    }

                    //刊登产品  ListingStatus:Active 为刊登中
                    if (item.ListingStatus != ProductOnLineStatus.InProcess)
                    {
                        // Each relist gets a new UUID, so eBay sees a request distinct from the
                        // one that created the earlier listing.
                        item.UUID = System.Guid.NewGuid().ToString().Replace("-", null);
                    }
                    if (item.ListingType == EbayListingTypeCode.FixedPriceItem)
                    {
                        UploadImage(item);
                        _productAPI.RelistFixedPriceItem(item, siteID);
                    }
                    else
                    {
                        UploadImage(item);
                        _productAPI.RelistItem(item, siteID);
                    }
                    // On success the record is updated by its local sequence ID. On failure the
                    // error text is stored and the record is written through InsertOrUpdateData,
                    // matched by ItemID.
                    if (item.UploadMessage == UploadMessageType.Success || item.UploadMessage == UploadMessageType.Warning)
                    {
                        item.LocalStatus = ProductLocalStatus.Upload;
                        success++;
                        UpdateLocalProduct(item);
                    }
                    else
                    {
                        if (item.Errors != null)
                        {
                            // Error entries are joined into one text. Each entry is its short
                            // message and long message on separate lines, and entries are
                            // separated by a blank line.
                            item.ErrorMessage = string.Join("\r\n\r\n", item.Errors.Select(e => e.ShortMessage + "\r\n" + e.LongMessage));
                        }
                        item.LocalStatus = ProductLocalStatus.Failure;
                        failure++;
                        InsertOrUpdateData(item, true);
                    }
                    if (task != null)
                    {
                        task.CheckIsPause();
                        task.Title = EbayLang.ProductRelisting;
                        task.Message = string.Format(EbayLang.ProductIsActive, item.ProLoadSeqID, success, failure);
                    }
                }
                else
                {
                    failure++;
                    UserInterfaceFactory.Message.ShowMessage(string.Format(Errors.ProductIsActive, item.ItemID));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Ends listings in bulk. Each item is counted exactly once as a success, a warning or a
        /// failure, and the final message reports all three counts.
        /// </summary>
        public void EndItems(EbayProductBasicInfo[] products, EbayEndingReason reason, GTATask task)
        {
            int successNumber = 0;
            int failureNumber = 0;
            int warmingNumber = 0;
            if (task != null)
            {
                task.Message = EbayLang.ProductDiscontinued;
            }
            foreach (EbayProductBasicInfo item in products)
            {
                // Only products that are currently active online are sent to eBay; the others
                // count as failures and the user is told.
                if (item.ListingStatus == ProductOnLineStatus.InProcess)
                {
                    // Site ID 0 is passed for every item, whatever the item's own site.
                    EbayProductBasicInfo endItem = EndItem(item, reason, 0);
                    if (endItem.EndStatus == UploadMessageType.Success)
                    {
                        successNumber++;
                    }
                    else if (endItem.EndStatus == UploadMessageType.Warning)
                    {
                        warmingNumber++;
                    }
                    else
                    {
                        failureNumber++;
                    }
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage(string.Format(Errors.ProductNoEnd, item.ItemID));
                    failureNumber++;
                }
            }
            if (task != null)
            {
                task.Message = string.Format(EbayLang.SuccessAndFailure, successNumber, failureNumber, warmingNumber);
            }
        }

        private EbayProductBasicInfo EndItem(EbayProductBasicInfo product, EbayEndingReason reason, int siteID)
        {
            try
            {
                if (product.ListingType == EbayListingTypeCode.FixedPriceItem)
                {
                    _productAPI.EndFixedPriceItem(product, reason, siteID);
                }
                else
                {
                    _productAPI.EndItem(product, reason, siteID);
                }
                // The local record and Data are updated only when eBay accepted the end request. A
                // rejected request leaves local data unchanged, but EndStatus still tells the
                // caller it failed.
                if (product.EndStatus == UploadMessageType.Success || product.EndStatus == UploadMessageType.Warning)
                {
                    product.LocalStatus = ProductLocalStatus.Upload;
                    UpdateOnlyProduct(product);
                }
                return product;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Refreshes each selected product from eBay by ItemID. Results with a Fault status are
        /// counted as failures and not stored; the rest overwrite the local copy.
        /// </summary>
        public void GetOnLineProduct(EbayProductBasicInfo[] items, GTATask task)
        {
            int successNumber = 0;
            int failureNumber = 0;
            foreach (EbayProductBasicInfo product in items)
            {
                EbayItemBusinessProduct ebayProduct = GetOnLineProduct(product.ItemID);
                if (ebayProduct.UploadMessage == UploadMessageType.Fault)
                {
                    failureNumber++;
                }
                else
                {
                    InsertOrUpdateData(ebayProduct, true);
                    successNumber++;
                }
                if (task != null)
                {
                    task.CheckIsPause();
                    task.Title = EbayLang.DownLoadProduct;
                    task.Message = string.Format(EbayLang.DowmLoadPrdouctInfo, successNumber, failureNumber);
                }
            }
            if (task != null)
            {
                task.CheckIsPause();
                task.Title = EbayLang.DowmLoadPrdouctOver;
                task.Message = string.Format(EbayLang.DowmLoadPrdouctInfoOver, successNumber, failureNumber);
            }
        }
        public EbayItemBusinessProduct GetOnLineProduct(string itemID)
        {
            // Fetches with site ID 0, marks custom item specifics, then copies the local sequence
            // ID onto the fetched product so UpdateData writes over the existing local record
            // instead of creating one.
            EbayItemBusinessProduct ebayProduct = _productAPI.GetOneProduct(itemID, 0);
            FindCustom(ebayProduct);
            // The local record is looked up by the fetched product's ItemID, so a local copy with
            // that ItemID must already be in Data.
            EbayProductBasicInfo newProduct = FindForMemory(ebayProduct.ItemID);
            ebayProduct.ProLoadSeqID = newProduct.SeqID;
            UpdateData(ebayProduct, newProduct);
            return ebayProduct;
        }

        private void FindCustom(EbayItemBusinessProduct product)
        {
            if (product.ItemSpecifics != null)
            {
                // The category's recommended specifics are loaded first, because the filter below
                // compares the item's specifics against them.
                _categoryBLL.RefreshData(product.PrimaryCategoryId, product.SiteID, false);
                // Any specific whose name is not among the first recommendation set's names is
                // flagged custom. If Color is recommended and Material is not, only Material is
                // flagged. Custom EAN, ISBN and UPC values are also copied onto the product's own
                // fields.
                foreach (var item in product.ItemSpecifics.Where(item => !_categoryBLL.SpecificsData.Recommendations[0].NameRecommendation.Select(item2 => item2.Name).Contains(item.Name)))
                {
                    item.IsCustom = true;
                    if (item != null)
                    {
                        if (item.Name == "EAN")
                        {
                            product.EAN = item.CustomValue;
                        }
                        if (item.Name == "ISBN")
                        {
                            product.ISBN = item.CustomValue;
                        }
                        if (item.Name == "UPC")
                        {
                            product.UPC = item.CustomValue;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 下载产品
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="isSelling"></param>
        /// <param name="isCover"></param>
        public void DownloadProduct(DateTime? startTime, DateTime? endTime, bool isSelling, bool isCover, int siteID, GTATask task)
        {
            try
            {
                int successNumber = 0;
                int failureNumber = 0;
                int totlePage = 1;
                if (isSelling)
                {
                    // The loop bound is read again on each pass. The first page call replaces the
                    // starting value of 1 with the real page count, and a count of zero or less is
                    // treated as one page.
                    for (int i = 1; i <= totlePage; i++)
                    {
                        EbayItemBusinessProduct[] ebayProducts = _productAPI.GetBusinessProduct(i, out totlePage, siteID, false);
                        totlePage = totlePage <= 0 ? 1 : totlePage;//由于Ebay提供的获取在售衣平台产品接口不能获得远程产品，故解决方法为获取该接口下的产品SKU，并再次获取单个产品。
                        if (ebayProducts != null)
                        {
                            foreach (EbayItemBusinessProduct item in ebayProducts)
                            {
                                var temp = _productAPI.GetOneProduct(item.ItemID, siteID);
                                // The full product is fetched separately for each listed summary,
                                // but the available quantity is taken from the summary, which is
                                // kept over the full fetch's value.
                                temp.QuantityAvailable = item.QuantityAvailable;
                                if (temp.UploadMessage == UploadMessageType.Fault)
                                {
                                    failureNumber++;
                                }
                                else
                                {
                                    FindCustom(temp);
                                    InsertOrUpdateData(temp, isCover);
                                    successNumber++;
                                }
                                if (task != null)
                                {
                                    task.CheckIsPause();
                                    task.Title = EbayLang.DownLoadProduct;
                                    task.Message = string.Format(EbayLang.DowmLoadPrdouctInfo, successNumber, failureNumber);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The span is converted to whole days, rounding to the nearest day. A span of
                    // 10.6 days gives 11. Both dates must be present for the parse to succeed.
                    int day = Convert.ToInt32((DateTime.Parse( endTime.ToString()) - DateTime.Parse(startTime.ToString())).TotalDays);
                    // Spans over 115 days are split into windows of at most 115 days, each fetched
                    // separately.
                    if (day > 115)
                    {
                        DateTime start = Convert.ToDateTime(startTime);
                        int cutNumber = 0;
                        // The window count rounds up. 300 days gives 300 % 115 = 70, so 300 / 115
                        // + 1 = 3 windows; 230 days divides evenly into 2.
                        if (day % 115 > 0)
                        {
                            cutNumber = day / 115 + 1;
                        }
                        else
                        {
                            cutNumber = day / 115;
                        }

                        // Each window starts where the previous one ended. Windows run 115 days
                        // each, except the last, which ends exactly at endTime. For 300 days this
                        // gives 0–115, 115–230 and 230–300.
                        for (int j = 1; j <= cutNumber; j++)
                        {
                            DateTime startTime1 = start;
                            if (j == cutNumber)
                            {
                                start = Convert.ToDateTime(endTime);
                            }
                            else
                            {
                                start = start.AddDays(115);
                            }
                            // The page count is passed by reference and carries over between
                            // windows. Each window's first page call overwrites it before the loop
                            // needs it again.
                            GetAllProduct(startTime1, start, siteID, ref successNumber, ref failureNumber, ref totlePage, isCover, task);
                        }
                    }
                    else
                    {
                        GetAllProduct(startTime, endTime, siteID, ref successNumber, ref failureNumber, ref totlePage, isCover, task);
                    }
                }
                if (task != null)
                {
                    task.CheckIsPause();
                    task.Title = EbayLang.DowmLoadPrdouctOver;
                    task.Message = string.Format(EbayLang.DowmLoadPrdouctInfoOver, successNumber, failureNumber);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Pages through every product in one time window. Each summary's ItemID is used to fetch
        /// the full product, and the running success and failure counts are shared with the caller.
        /// </summary>
        private void GetAllProduct(DateTime? startTime, DateTime? endTime, int siteID, ref int successNumber, ref int failureNumber, ref int totalPage, bool isCover, GTATask task)
        {
            for (int i = 1; i <= totalPage; i++)
            {
                EbayItemBusinessProduct[] ebayProducts = _productAPI.GetAllProduct(startTime, endTime, i, out totalPage, siteID);
                totalPage = totalPage <= 0 ? 1 : totalPage;//由于Ebay提供的获取在售衣平台产品接口不能获得远程产品，故解决方法为获取该接口下的产品SKU，并再次获取单个产品。
                if (ebayProducts != null)
                {
                    foreach (EbayItemBusinessProduct item in ebayProducts)
                    {
                        EbayItemBusinessProduct temp = _productAPI.GetOneProduct(item.ItemID, siteID);//该方法获得的ebay产品没有SeqId
                        if (temp.UploadMessage == UploadMessageType.Fault)
                        {
                            failureNumber++;
                        }
                        else
                        {
                            FindCustom(temp);
                            InsertOrUpdateData(temp, isCover);
                            successNumber++;
                        }
                        if (task != null)
                        {
                            task.CheckIsPause();
                            task.Title = EbayLang.DownLoadProduct;
                           
                            task.Message = string.Format(EbayLang.DowmLoadPrdouctInfo, successNumber, failureNumber);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// An ItemID not found in Data is saved as a new local product with a new sequence ID. A
        /// known ItemID is overwritten, keeping its sequence ID, only when isCover is true;
        /// otherwise the incoming product is dropped.
        /// </summary>
        private void InsertOrUpdateData(EbayItemBusinessProduct product, bool isCover)
        {
            EbayProductBasicInfo currenItem = FindForMemory(product.ItemID);
            if (currenItem == null)
            {
                SaveProduct(product);
                // SaveProduct adds straight to Data without refreshing the site list, so the
                // refresh is done here.
                SetContainsSite();
            }
            else
            {
                if (isCover)
                {
                    product.ProLoadSeqID = currenItem.SeqID;
                    UpdateData(product, currenItem);
                }
            }
        }
       
        /// <summary>
        /// 更新产品（仅限于本地数据）
        /// </summary>
        /// <param name="item"></param>
        private void UpdateLocalProduct(EbayItemBusinessProduct item)
        {
            // The product's ProLoadSeqID picks which basic record in Data receives the copied
            // fields.
            EbayProductBasicInfo currenItem = FindForMemory(item.ProLoadSeqID);
            UpdateData(item, currenItem);
        }

        /// <summary>
        /// 更新产品状态：定时任务时间到激活产品和结束产品需要更改本地数据库产品状态
        /// </summary>
        /// <param name="product"></param>
        private void UpdateOnlyProduct(EbayProductBasicInfo item)
        {
            EbayProductBasicInfo currenItem = FindForMemory(item.ItemID);
            // Only the basic record is written to the database before the in-memory entry is
            // replaced; the full product row is not touched.
            _productDAL.UpdateEbayOnlyProduct(item);
            UpdateForMenory(item);
        }

        /// <summary>
        /// 保存产品
        /// 从远程倒入保存产品时
        /// seqId为零 否则输入时报错
        /// </summary>
        /// <param name="product"></param>
        private void SaveProduct(EbayItemBusinessProduct product, bool isCover, bool isSeqId)
        {
            // Import dispatch. Without overwrite, every product is saved as new. With overwrite,
            // an existing record is matched by local sequence ID or by ItemID, and a product with
            // no match is saved as new.
            if (isCover)
            {
                if (isSeqId)
                {
                    //1.根据ProLoadSeqId覆盖,如果seqId==0 代表添加产品
                    CoverProductBySeqId(product);
                }
                else
                {
                    //2.根据ItemId覆盖,如果ItemId=0 代表添加产品
                    CoverProductByItemId(product);
                }
            }
            else
            {
                SaveProduct(product);
            }
        }
        /// <summary>
        /// 按itemanId覆盖
        /// </summary>
        /// <param name="product"></param>
        private void CoverProductByItemId(EbayItemBusinessProduct product)
        {
            EbayProductBasicInfo basicProduct = new EbayProductBasicInfo();
            product.LocalUpdateTime = DateTime.Now;
            //已经存储过的产品
            EbayProductBasicInfo item = Data.FirstOrDefaultForThread(t => t.ItemID == product.ItemID);
            if (item == null)
            {
                SaveProduct(product);
            }
            else
            {
                SaveProductImage(product, false);
                // The incoming product takes over the existing record's sequence ID, so the DAL
                // update below hits that record's row.
                product.ProLoadSeqID = item.SeqID;
                _productDAL.UpdateEbayProduct(product);
                EbayProductBasicInfo.Copy(product, basicProduct);
                _productDAL.UpdateEbayOnlyProduct(basicProduct);
                // The new basic record replaces the old entry in Data, using
                // EbayProductBasicInfo.Compare to find it.
                Data.InsertOrReplaceForThread(basicProduct, EbayProductBasicInfo.Compare);
            }
        }
        /// <summary>
        /// 按ProLoadSeqId覆盖
        /// </summary>
        /// <param name="product"></param>
        private void CoverProductBySeqId(EbayItemBusinessProduct product)
        {
            EbayProductBasicInfo basicProduct = new EbayProductBasicInfo();
            product.LocalUpdateTime = DateTime.Now;
            //已经存储过的产品
            EbayProductBasicInfo item = Data.FirstOrDefaultForThread(t => t.SeqID == product.ProLoadSeqID);
            if (item == null)
            {
                SaveProduct(product);
            }
            else
            {
                SaveProductImage(product, false);
                _productDAL.UpdateEbayProduct(product);
                EbayProductBasicInfo.Copy(product, basicProduct);
                _productDAL.UpdateEbayOnlyProduct(basicProduct);
                Data.InsertOrReplaceForThread(basicProduct, EbayProductBasicInfo.Compare);
            }
        }

        /// <summary>
        /// 保存产品
        /// </summary>
        /// <param name="product"></param>
        private void SaveProduct(EbayItemBusinessProduct product)
        {
            EbayProductBasicInfo basicProduct = new EbayProductBasicInfo();
            product.LocalUpdateTime = DateTime.Now;
            // The sequence ID is assigned before the images are saved, because SaveProductImage
            // rejects IDs of zero or less and names the image folder after the ID.
            product.ProLoadSeqID = GetNextProductLoaclId();
            SaveProductImage(product, false);
            _productDAL.SaveEbayProduct(product);
            EbayProductBasicInfo.Copy(product, basicProduct);
            // The full product row is saved first. Its basic fields are then copied into a new
            // summary record, written, and added to Data.
            _productDAL.UpdateEbayOnlyProduct(basicProduct);
            Data.AddForThread(basicProduct);
        }

        /// <summary>
        /// 上传产品时候需要将图片保存到本地，并删除发布前保存图片的内存
        /// </summary>
        /// <remarks>
        /// 将下载的临时图片放入临时文件夹
        /// -----------------------------------------------------------------------
        /// 图片服务器存储目录规则：千为单位的文件夹/产品id/
        /// 示例： 匹配1234567的文件夹目录为 1234/1234567/
        /// 示例： 匹配2345678的文件夹目录为 2345/2345678/
        /// </remarks>
        private void SaveProductImage(EbayItemBusinessProduct product, bool isUpdate = false)
        {
            // Only products that already have a local sequence ID can store images, because the
            // folder is named after it.
            if (product.ProLoadSeqID <= 0) throw new ArgumentOutOfRangeException("product.ProLoadSeqID");
            ImageWaterMark watermark = ImageWaterMark.EnsureInstance(CurrentShop);
            // Folders group IDs by thousands. ID 999 goes to folder 0, giving image root/0/999,
            // with the work folder at image root/0/Temp999.
            int folderNumber = product.ProLoadSeqID / 1000;
            string folder = folderNumber.ToString();
            string newFolder = Path.Combine(_imageRootPath, folder, product.ProLoadSeqID.ToString());
            // All images are written to this work folder first and swapped in at the end. A
            // failure part way through leaves the product's existing folder untouched.
            string tempFolder = Path.Combine(_imageRootPath, folder, "Temp" + product.ProLoadSeqID.ToString());
            if (Directory.Exists(tempFolder))
            {
                // A work folder left over from an earlier failed run is removed, so stale files
                // cannot be mixed in.
                Directory.Delete(tempFolder, true);
            }
            Directory.CreateDirectory(tempFolder);
            string template;
            EbayPictures[] images;
            if (product.PictureDetails != null && product.PictureDetails.Picture != null && product.PictureDetails.Picture.Length > 0)
            {
                // Main images are renamed by position with a one-based number, keeping each file's
                // extension.
                template = "主图{0}";
                images = new EbayPictures[product.PictureDetails.Picture.Length];
                for (int i = 0; i < images.Length; i++)
                {
                    EbayPictures image = product.PictureDetails.Picture[i];
                    string FullURL = SaveImage(image.FullURL, image.AddWatermark, watermark, string.Format(template, i + 1), newFolder, tempFolder, "主图");
                    // The rebuilt picture record carries only the new FullURL. Other fields of the
                    // original record are not copied over.
                    images[i] = new EbayPictures { FullURL = FullURL };
                }
            }
            else
            {
                images = new EbayPictures[0];
            }
            if (product.VariationSpecificPicture != null)
            {
                foreach (EbayItemVariationSpecificPicture variationSpecificPicture in product.VariationSpecificPicture)
                {
                    if (variationSpecificPicture.VariationSpecificPictureSet != null)
                    {
                        foreach (EbayVariationSpecificPictureSet set in variationSpecificPicture.VariationSpecificPictureSet)
                        {
                            // SKU image names combine the variation value in brackets with a
                            // one-based index; the second image for value Red gets [Red] and 2 in
                            // its name.
                            template = "价格图片{0}{1}";
                            if (set.Picture != null && set.Picture.Count() > 0)
                            {
                                EbayPictures[] setImages = new EbayPictures[set.Picture.Length];//由于支持一个SKU属性多个图片，故新建一个EbayPicures[],主要用于获取图片
                                for (int i = 0; i < setImages.Length; i++)
                                {
                                    EbayPictures image = set.Picture[i];
                                    // SKU images never pass a per-image watermark request. The
                                    // automatic watermark for the SKU image type can still apply
                                    // inside SaveImage.
                                    string FullURL = SaveImage(image.FullURL, false, watermark, string.Format(template, "[" + set.VariationSpecificValue + "]", i + 1), newFolder, tempFolder, "SKU图片");
                                    setImages[i] = new EbayPictures { FullURL = FullURL };
                                }
                                set.Picture = setImages;
                                // New products register their images with ImageBLL, while updates
                                // refresh the existing registrations.
                                if (!isUpdate)
                                {
                                    set.Picture = _imageBll.SaveImage(set.Picture);
                                }
                                else
                                {
                                    set.Picture = _imageBll.UpdateImage(set.Picture);
                                }
                            }
                        }
                    }
                }
            }
            // A blank description is written back as an empty string.
            string HTMLDescription = string.Empty;
            if (!String.IsNullOrWhiteSpace(product.Description))
            {
                template = "描述图片{0}";
                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(product.Description);
                HtmlAgilityPack.HtmlNodeCollection imgnode = doc.DocumentNode.SelectNodes("//img");
                if (imgnode != null)
                {
                    int seq = 0;
                    foreach (HtmlAgilityPack.HtmlNode node in imgnode)
                    {
                        // The src value is HTML-decoded before use and the new path is
                        // HTML-encoded when written back, so entity-escaped paths round-trip.
                        string value = HttpUtility.HtmlDecode(node.GetAttributeValue("src", string.Empty));
                        if (!String.IsNullOrWhiteSpace(value))
                        {
                            // An img element can ask for a watermark through a custom watermark
                            // attribute. The attribute is removed once the image has been saved.
                            bool addWatermark = node.GetAttributeValue("watermark", false);
                            seq++;
                            string decString = SaveImage(value, addWatermark, watermark, string.Format(template, seq), newFolder, tempFolder, "描述图片");
                            node.SetAttributeValue("src", HttpUtility.HtmlEncode(decString));
                            if (addWatermark)
                            {
                                node.Attributes.Remove("watermark");
                            }
                        }
                    }
                }
                HTMLDescription = doc.DocumentNode.InnerHtml;
            }
            // The old folder is deleted first because Directory.Move fails when the target exists.
            // The returned paths already point into newFolder and become valid after the move.
            if (Directory.Exists(newFolder))
            {
                Directory.Delete(newFolder, true);
            }
            Directory.Move(tempFolder, newFolder);
            product.Description = HTMLDescription;
            // Main pictures are replaced even when the product had none, which leaves an empty
            // array.
            if (product.PictureDetails != null)
            {
                product.PictureDetails.Picture = images;
               
                //如果是新添加产品，则直接保存图片
                if (!isUpdate)
                {                  
                    product.PictureDetails.Picture = _imageBll.SaveImage(product.PictureDetails.Picture);
                }
                else
                {
                    product.PictureDetails.Picture = _imageBll.UpdateImage(product.PictureDetails.Picture);
                }
            }
        }

        /// <summary>
        /// Copies a local image into the work folder under a new name and returns the path it will
        /// have in the final folder. Non-file URIs, and any error, return the original URI
        /// unchanged.
        /// </summary>
        private string SaveImage(string imageUri, bool isWatermark, ImageWaterMark watermark, string fileNameWithoutExtension, string folder, string tempFolder, string ImageType = "")
        {
            try
            {
                Uri uri = new Uri(imageUri);
                // Only local file URIs are copied. Web URLs skip straight to the final return.
                if (uri.IsFile && uri.IsLoopback)
                {
                    if (File.Exists(uri.LocalPath))
                    {
                        string newFileName = fileNameWithoutExtension + Path.GetExtension(uri.LocalPath);
                        string newPath = Path.Combine(folder, newFileName);
                        string newTempPath = Path.Combine(tempFolder, newFileName);
                        // Decides whether the file already sits under the shop's image root, using
                        // a case-insensitive prefix match. Such files are watermarked only on
                        // explicit request; other local files can also get the automatic watermark
                        // for their image type.
                        if (uri.LocalPath.Length > _imageRootPath.Length && string.Compare(uri.LocalPath.Substring(0, _imageRootPath.Length), _imageRootPath, true) == 0)
                        {
                            if (watermark.Setting != null && isWatermark)
                            {
                                try
                                {
                                    using (JSON.GTA.Utilities.Watermarker impress = new JSON.GTA.Utilities.Watermarker(uri.LocalPath, watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting()))
                                    {
                                        impress.DrawWatermark(watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting(), newTempPath);
                                    }
                                    // The watermarked copy is written to the work folder, but the
                                    // returned path is in the final folder, because
                                    // SaveProductImage moves the work folder there afterwards.
                                    return newPath;
                                }
                                catch
                                {

                                }
                            }
                        }
                        else if (watermark.Setting != null && (isWatermark || (watermark.AutoWatermark && watermark.ImagePecies != null && watermark.ImagePecies.Contains(ImageType)))) //如果是已下载的临时图片，则检查水印标记
                        {
                            // A failed watermark is not reported. Execution falls through to the
                            // plain copy below, so the image is kept without a watermark.
                            try
                            {
                                using (JSON.GTA.Utilities.Watermarker impress = new JSON.GTA.Utilities.Watermarker(uri.LocalPath, watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting()))
                                {
                                    impress.DrawWatermark(watermark.GetWatermarkPromotion(), watermark.GetWatermarkSetting(), newTempPath);
                                }
                                return newPath;
                            }
                            catch
                            {
                            }
                        }
                            // The plain copy is the fallback for every local file that was not
                            // watermarked. If the target name already exists, File.Copy throws and
                            // the outer catch returns the original URI.
                            File.Copy(uri.LocalPath, newTempPath);
                            return newPath;
                    }
                    else
                    {
                        // This exception is caught by the outer catch in this same method, so a
                        // missing file also ends with the original URI being returned.
                        throw new System.IO.FileNotFoundException(string.Format("“{0}”文件不存在，无法找到文件：“{1}”。", fileNameWithoutExtension, uri.LocalPath), uri.LocalPath);
                    }
                }
            }
            catch
            { }
            return imageUri;
        }
        /// <summary>
        /// 更新产品,包括产品所有图片（友好化），描述图片，问题时间
        /// </summary>
        /// <param name="product"></param>
        /// <param name="basicProduct"></param>
        private void UpdateData(EbayItemBusinessProduct product, EbayProductBasicInfo basicProduct)
        {
            // Images are moved into place first so the stored product holds the final paths. The
            // full row is then saved, the existing basic record is updated in place, and Data is
            // refreshed.
            UpdateProductImage(product);
            _productDAL.UpdateEbayProduct(product);
            EbayProductBasicInfo.Copy(product, basicProduct);
            _productDAL.UpdateEbayOnlyProduct(basicProduct);
            UpdateForMenory(basicProduct);
        }
        /// <summary>
        /// 更新产品图片,包括SKU图片，描述图片
        /// </summary>
        /// <param name="product"></param>
        public void UpdateProductImage(EbayItemBusinessProduct product)
        {
            SaveProductImage(product, true);
        }

        /// <summary>
        /// 查找是否存在，返回存在条数
        /// </summary>
        /// <param name="itemID"></param>
        /// <returns></returns>
        public int FindProductForId(string[] itemID)
        {
            // Counts products in Data whose ItemID is in the given array; with IDs A and B and
            // only A stored locally, the result is 1.
            return Data.CountForThread(i => itemID.Contains(i.ItemID));
        }

        /// <summary>
        /// 根据ID删除产品数据和图片
        /// </summary>
        /// <param name="item"></param>
        public void DeleteProductData(EbayProductBasicInfo[] item, bool isDelete)
        {
            try
            {
                IsWaiting = true;
                Message = Lang.WaitDeleteMessage;
                // A hard delete removes the database rows, each product's image folder and its
                // Data entry. A soft delete only marks the records as deleted locally but not
                // online.
                if (isDelete)
                {
                    _productDAL.DeleteEbayProduct(item);
                    foreach (EbayProductBasicInfo product in item)
                    {
                        // Uses the same thousands grouping as SaveProductImage, so ID 1234 maps to
                        // image root/1/1234.
                        string folder = (product.SeqID / 1000).ToString();
                        string newFolder = System.IO.Path.Combine(_imageRootPath, folder, product.SeqID.ToString());
                        if (System.IO.Directory.Exists(newFolder))
                        {
                            System.IO.Directory.Delete(newFolder, true);
                        }
                        RemoveForMenory(product);
                    }
                }
                else
                {
                    Modification_LocalStatus(item, ProductLocalStatus.DeleteNotOnLine, null);
                }
                IsWaiting = false;
            }
            catch (Exception ex)
            {
                // The busy flag is cleared on failure too, then the error is passed up.
                IsWaiting = false;
                throw ex;
            }
        }
        //-------------------------添加更改内存中的数据-------------------------
        private EbayProductBasicInfo FindForMemory(string itemID)
        {
            return Data.FirstOrDefaultForThread(i => i.ItemID == itemID);
        }

        private EbayProductBasicInfo FindForMemory(int seqID)
        {
            return Data.FirstOrDefaultForThread(i => i.SeqID == seqID);
        }
        /// <summary>
        /// Helpers that change Data also rebuild ContainsSite, because changes inside the
        /// collection do not pass through the Data setter.
        /// </summary>
        private void AddForMenory(EbayProductBasicInfo product)
        {
            Data.AddForThread(product);
            SetContainsSite();
        }
        private void UpdateForMenory(EbayProductBasicInfo product)
        {
            // Replaces or inserts the matching entry, then rebuilds the site list.
            Data.InsertOrReplaceForThread(product);
            SetContainsSite();
        }
        private void UpdateForMenory(EbayProductBasicInfo[] newProduct, EbayProductBasicInfo[] oldProduct)
        {
            // All old entries are removed before the new ones are appended, so replacements end up
            // at the end of the collection.
            foreach (EbayProductBasicInfo product in oldProduct)
            {
                Data.RemoveForThread(product);
            }
            foreach (EbayProductBasicInfo result in newProduct)
            {
                Data.AddForThread(result);
            }
            SetContainsSite();
        }
        private void RemoveForMenory(EbayProductBasicInfo product)
        {
            Data.RemoveForThread(product);
            SetContainsSite();
        }
        //-------------------------------------------------------------------
        /// <summary>
        /// 发布产品
        /// </summary>
        /// <param name="item"></param>
        /// <param name="siteID"></param>
        private void UploadProduct(EbayItemBusinessProduct item, int siteID)
        {
            try
            {
                // A UUID is created only if missing, so retrying the same item reuses the one it
                // already has.
                if (string.IsNullOrWhiteSpace(item.UUID))
                {
                    Guid guid = Guid.NewGuid();
                    item.UUID = guid.ToString().Replace("-", null);
                }
                UploadImage(item);
                if (item.ListingType == EbayListingTypeCode.FixedPriceItem)
                {
                    item = _productAPI.AddFixedPriceItem(item, siteID);
                }
                else
                {
                    item = _productAPI.AddProduct(item, siteID);
                }
                // Anything but Fault, including a warning, counts as listed. The error branch
                // records the error text, and both branches save or update the local record.
                if (item.UploadMessage != UploadMessageType.Fault)
                {
                    item.LocalStatus = ProductLocalStatus.Upload;
                    // A positive sequence ID means the product is already saved locally, so it is
                    // updated in place; otherwise it is stored as a new product.
                    if (item.ProLoadSeqID > 0)
                    {
                        UpdateLocalProduct(item);
                    }
                    else
                    {
                        SaveProduct(item);

                    }
                }
                else
                {
                    if (item.Errors != null)
                    {
                        item.ErrorMessage = string.Join("\r\n\r\n", item.Errors.Select(e => e.ShortMessage + "\r\n" + e.LongMessage));
                    }
                    item.LocalStatus = ProductLocalStatus.Failure;
                    if (item.ProLoadSeqID > 0)
                    {
                        UpdateLocalProduct(item);
                    }
                    else
                    {
                        SaveProduct(item);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Order matters. Pictures are uploaded first, then each variation set's pictures, then
        /// images inside the description. Punctuation is normalized last, after the description
        /// HTML has been rewritten with hosted URLs.
        /// </summary>
        private void UploadImage(EbayItemBusinessProduct item)
        {
            if (item.PictureDetails != null)
            {
                item.PictureDetails.Picture = _imageBll.UploadPicures(item.PictureDetails.Picture);
            }
            if (item.VariationSpecificPicture != null && item.VariationSpecificPicture.Count() > 0)
            {
                foreach (EbayItemVariationSpecificPicture picureSet in item.VariationSpecificPicture)
                {
                    if (picureSet.VariationSpecificPictureSet != null && picureSet.VariationSpecificPictureSet.Count() > 0)
                    {
                        foreach (EbayVariationSpecificPictureSet pictureSet in picureSet.VariationSpecificPictureSet)
                        {
                            pictureSet.Picture = _imageBll.UploadPicures(pictureSet.Picture);
                        }
                    }
                }
            }
            UploadDescriptionImages(item);
            item.Description = HandDescriptionCharts(item.Description);
        }

        /// <summary>
        /// Swaps full-width and typographic punctuation for ASCII equivalents before the
        /// description is sent to eBay; a full-width comma becomes a plain comma and a full-width
        /// question mark becomes a plain one.
        /// </summary>
        public static string HandDescriptionCharts(string description)
        {
            description = description.Replace("…", "...");
            description = description.Replace("，", ",");
            description = description.Replace("。", ".");
            description = description.Replace("、", ".");
            description = description.Replace("’", "'");
            description = description.Replace("–", "-");
            description = description.Replace("：", ":");
            description = description.Replace("；", ";");
            // Zero-width no-break spaces (U+FEFF) are removed. Ideographic spaces (U+3000) become
            // &nbsp; so the width survives in HTML.
            description = description.Replace("\uFEFF", "");
            description = description.Replace("\uFEFF　", "&nbsp;");
            description = description.Replace("　", "&nbsp;");
            description = description.Replace("（", "(");
            description = description.Replace("）", ")");
            description = description.Replace("？", "?");
            description = description.Replace("！", "!");
            return description;
        }


        /// <summary>
        /// Uploads local images found in the description HTML and writes back their hosted URLs. It
        /// returns whether any image was uploaded or newly accepted.
        /// </summary>
        private bool UploadDescriptionImages(EbayItemBusinessProduct product)
        {
            bool isUploaded = false;
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(product.Description);
            HtmlAgilityPack.HtmlNodeCollection imgnode = doc.DocumentNode.SelectNodes("//img");
            if (imgnode != null)
            {
                bool hasFailure = false;
                foreach (HtmlAgilityPack.HtmlNode node in imgnode)
                {
                    try
                    {
                        if (node.Attributes.Contains("src"))
                        {
                            string strimage = node.Attributes["src"].Value;
                            Uri uri = new Uri(strimage);
                            // Each src is checked against ImageBLL's known images. An image
                            // already marked uploaded is skipped, and an unknown or
                            // not-yet-uploaded image is processed.
                            EbayPictures existsImage = _imageBll.GetImage(strimage);
                            EbayPictures uploadImage = null;
                            if (existsImage == null)
                            {
                                EbayPictures image = new EbayPictures();
                                image.FullURL = strimage;
                                // Only loopback (local) images are uploaded. An unknown remote URL
                                // is treated as already hosted and marked uploaded without any
                                // transfer.
                                if (uri.IsLoopback)
                                {
                                    uploadImage = _imageBll.UploadAndSavePicures(image);
                                }
                                else
                                {
                                    uploadImage = image;
                                    uploadImage.IsUpload = true;
                                }
                                isUploaded = true;
                            }
                            else if (existsImage != null && !existsImage.IsUpload)
                            {
                                // A known but unsent image is uploaded using the src in the HTML
                                // as its source.
                                existsImage.FullURL = strimage;
                                uploadImage = _imageBll.UploadAndSavePicures(existsImage);
                                isUploaded = true;
                            }
                            else
                            {
                                continue;
                            }
                            // A successful upload replaces the src and removes any class
                            // attribute. A failed one tags the element with the ImageUploadFail
                            // class so the editor can show which images failed.
                            if (uploadImage != null && uploadImage.IsUpload)
                            {
                                node.SetAttributeValue("src", uploadImage.FullURL);
                                if (node.Attributes.Contains("class"))
                                {
                                    node.Attributes["class"].Remove();
                                }
                            }
                            else
                            {
                                hasFailure = true;
                                if (!node.Attributes.Contains("class"))
                                {
                                    node.Attributes.Add("class", "ImageUploadFail");
                                }
                                else
                                {
                                    node.Attributes["class"].Value = "ImageUploadFail";
                                }
                            }
                        }
                    }
                    catch(Exception eo)
                    {
                        hasFailure = true;
                        // A login failure stops processing at once. It leaves the loop before the
                        // finally block below runs, so the description is not rewritten.
                        if (eo is ShopNoLoginException)
                        {
                            throw eo;
                        }
                        if (!node.Attributes.Contains("class"))
                        {
                            node.Attributes.Add("class", "ImageUploadFail");
                        }
                        else
                        {
                            node.Attributes["class"].Value = "ImageUploadFail";
                        }
                    }
                }
                // After all images are tried, any failure raises one upload error. The finally
                // block first saves the partly rewritten HTML, keeping successful URLs and failure
                // markers.
                try
                {
                    if (hasFailure)
                    {
                        throw new Exception(EbayLang.PicturesUploadError);
                    }
                }
                catch 
                {
                    throw;
                }
                finally
                {
                     product.Description = doc.DocumentNode.InnerHtml;
                }
            }
            return isUploaded;
        }

        /// <summary>
        /// 添加一个产品。
        /// </summary>
        /// <param name="item"></param>
        public void AddProduct(EbayItemBusinessProduct item)
        {
            try
            {
                // A product is saved when it has no validation error, or when its status is
                // SaveSendCopy or Failure. The last case lets failed uploads be stored with their
                // error.
                if (string.IsNullOrWhiteSpace(item.Error) ||
                    item.LocalStatus == ProductLocalStatus.SaveSendCopy ||
                    item.LocalStatus == ProductLocalStatus.Failure)
                {
                    if (item.ProLoadSeqID > 0)
                    {
                        UpdateLocalProduct(item);
                    }
                    else
                    {
                        // Saving a new product also stores its location, postcode, PayPal address,
                        // payment methods, dispatch time and country as the default settings.
                        SaveBasic(item.Location, item.PostalCode, item.PayPalEmailAddress, item.PaymentMethods, item.DispatchTimeMax, item.Country);
                        SaveProduct(item);
                    }
                    UserInterfaceFactory.Message.ShowMessage(string.Format(Lang.SuccessSaved, DisplayHelper.GetDisplayName(item.LocalStatus)));
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage(item.Error);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 添加，验证并保存一个产品。
        /// </summary>
        /// <param name="item"></param>
        /// <param name="siteID"></param>
        /// <param name="isSave"></param>
        public EbayItemBusinessProduct AddProduct(EbayItemBusinessProduct item, int siteID, bool isSave)
        {
            if (isSave)
            {
                // Saving first gives a new product a sequence ID, so the upload that follows
                // updates that record instead of creating a second one.
                AddProduct(item);
                UploadProduct(item, siteID);
            }
            else
            {
                UploadProduct(item, siteID);
            }
            return item;
        }

        /// <summary>
        /// 批量发布产品
        /// </summary>
        /// <param name="items"></param>
        /// <param name="task"></param>
        public void PublishedProducts(EbayItemBusinessProduct[] items, GTATask task)
        {
            // Publishes items one by one and reports progress through the task, which must not be
            // null.
            int successnumber = 0;
            int failurenumber = 0;
            for (int i = 0; i < items.Length; i++)
            {
                // Progress is the share of items already started, using integer division; item
                // index 1 of 3 shows 33.
                task.Message = string.Format(EbayLang.PublishedProductsMessage, successnumber, failurenumber, i * 100 / items.Length);
                // The pause comes before every item, including the first, so 10 items take at
                // least 50 seconds.
                System.Threading.Thread.Sleep(5000);//每次发布，需要等待5S
                try
                {
                    if (string.IsNullOrWhiteSpace(items[i].Error))
                    {
                        // Merges the item's attributes before it is sent.
                        items[i].AttributesMerge();
                        ProductLocalStatus state = ProductLocalStatus.Upload;
                        // Items that already have an ItemID are revised; the rest are added as new
                        // listings without a prior local save.
                        if (!string.IsNullOrWhiteSpace(items[i].ItemID))
                        {
                            state = ReviseProduct(items[i], items[i].SiteID).LocalStatus;
                        }
                        else
                        {
                            state = AddProduct(items[i], items[i].SiteID, false).LocalStatus;
                        }
                        if (state != ProductLocalStatus.Failure)
                        {
                            successnumber++;
                        }
                        else
                        {
                            failurenumber++;
                        }
                    }
                    else
                    {
                        // Items that fail validation are not sent. They are stored locally with
                        // Failure status and their validation error, which AddProduct accepts
                        // because of that status.
                        items[i].ErrorMessage = items[i].Error;
                        items[i].LocalStatus = ProductLocalStatus.Failure;
                        AddProduct(items[i]);
                        failurenumber++;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from eBay or the image upload is recorded on the item, which is
                    // saved as failed, and the batch moves on to the next item.
                    items[i].ErrorMessage = ex.Message;
                    items[i].LocalStatus = ProductLocalStatus.Failure;
                    AddProduct(items[i]);
                    failurenumber++;
                }
            }
            // Clearing the title marks the batch as finished for the task display.
            task.Title = null;
            task.Message = string.Format(EbayLang.BatchPublishedComplete, successnumber, failurenumber);
        }

        #region 临时修改已经点击发布的产品信息
        //Modify the published of the product information temporarily~~
        /// <summary>
        /// 保存运送方式
        /// </summary>
        /// <param name="shipping"></param>
        public void SaveShippingConfig(EbayItemShippingDetails shipping)
        {
            try
            {
                // Saves a shipping configuration through the DAL; errors are passed unchanged to
                // the caller.
                _productDAL.SaveShipping(shipping);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 保存退货条例
        /// </summary>
        /// <param name="policy"></param>
        public void SaveReturnPolicy(EbayItemReturnPolicyDetails policy)
        {
            try
            {
                // Saves a return policy through the DAL; errors are passed unchanged to the
                // caller.
                _productDAL.SaveReturnPolicy(policy);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public EbayItemShippingDetails[] GetShippingDetails()
        {
            try
            {
                // Loads the stored shipping configurations from the DAL.
                return _productDAL.GetShippingDetails();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public EbayItemReturnPolicyDetails[] GetReturnPolicyDetails()
        {
            try
            {
                // Loads the stored return policies from the DAL.
                return _productDAL.GetReturnPolicyDetails();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion



        /// <summary>
        /// 批量添加修该产品状态
        /// </summary>
        /// <param name="products">产品集合</param>
        /// <param name="localStatus">本地产品状态</param>
        /// <param name="lineStatus">产品在线状态</param>
        public void Modification_LocalStatus(EbayProductBasicInfo[] products, ProductLocalStatus? localStatus, ProductOnLineStatus? lineStatus)
        {
            // The database is updated first for the whole array, then each in-memory record. A
            // null status argument leaves that status unchanged.
            _productDAL.UpdateStatus(products, localStatus, lineStatus);
            foreach (EbayProductBasicInfo item in products)
            {
                if (localStatus != null)
                {
                    // Parsing the value's own name gives back the same enum value, so this is a
                    // plain assignment of the nullable's value.
                    item.LocalStatus = (ProductLocalStatus)Enum.Parse(typeof(ProductLocalStatus), localStatus.ToString());
                }
                if (lineStatus != null)
                {
                    item.ListingStatus = (ProductOnLineStatus)Enum.Parse(typeof(ProductOnLineStatus), lineStatus.ToString());
                }
                // Each changed record is written back into Data, and the site list is rebuilt
                // after each one.
                UpdateForMenory(item);
            }
        }

        #region 调用资源存放
        /// <summary>
        /// 运输模板集合
        /// </summary>
        public ObservableCollection<ShipPingTemplate> ShippingTemplateData
        {
            get { return _shippingTemplateData; }
            set
            {
                // Replacing the collection notifies bindings and also the static view-model
                // callback.
                if (_shippingTemplateData != value)
                {
                    _shippingTemplateData = value;
                    this.OnPropertyChanged("ShippingTemplateData");
                    if (ProductBLL.UpDataViewModelShippingTemplate != null)
                    {
                        ProductBLL.UpDataViewModelShippingTemplate();
                    }
                }
            }
        }

        public void GetShippingTemplateAll()
        {
            // Loads all shipping templates and fills in their ship-to locations from each site's
            // base details before publishing them to ShippingTemplateData.
            EbayBaseDetailsBLL basedetailsBLL = EbayBaseDetailsBLL.EnsureInstances(this.CurrentShop);
            ShipPingTemplate[] templates = _productDAL.GetShipPingTemplateAll();
            foreach (ShipPingTemplate template in templates)
            {
                // Base details are refreshed per template for that template's site, so the
                // location lookup below uses the right site.
                basedetailsBLL.Refresh(this.CurrentShop, template.Site.SiteID, false);
                foreach (EbayItemInternationalShippingServiceOptions option in template.InternationalShippingServiceOption)
                {
                    // Each option's stored locations are swapped for the matching entries from the
                    // site's base details, matched by ShippingLocation. Stored locations missing
                    // from the base details are dropped.
                    option.ShipToLocation = basedetailsBLL.Data.ShippingLocationDetails.Where(s => option.ShipToLocation.Select(stl => stl.ShippingLocation).Contains(s.ShippingLocation)).ToArray();
                }
            }
            if (templates != null)
            {
                ShippingTemplateData = new ObservableCollection<ShipPingTemplate>(templates);
            }
        }
        #endregion

        public void AddProducts(EbayItemBusinessProduct[] products, string localUri)
        {
            try
            {
                // Imports products as new local copies, each with a new sequence ID and its images
                // copied into its own folder.
                IsWaiting = true;
                if (products != null && products.Count() > 0)
                {
                    try
                    {
                        Message = Lang.LoadingDatasMessage;
                        foreach (EbayItemBusinessProduct item in products)
                        {
                            // The ItemID and UUID are cleared, so imported products are not tied
                            // to any existing eBay listing and get a new UUID when published.
                            item.ItemID = null;
                            item.UUID = null;
                            SaveProduct(item);
                        }
                        UserInterfaceFactory.Message.ShowMessage("任务结束", "产品数据包导入\r\n导入产品数据包完成" + localUri);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }


        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="products"></param>
        /// <param name="localUri"></param>
        /// <param name="isCover"></param>
        /// <param name="isSeqId"></param>
        public void AddProducts(EbayItemBusinessProduct[] products, string localUri, bool isCover, bool isSeqId)
        {
            try
            {
                IsWaiting = true;
                if (products != null && products.Count() > 0)
                {
                    try
                    {
                        Message = Lang.LoadingDatasMessage;
                        foreach (EbayItemBusinessProduct item in products)
                        {
                            // Each product is saved as new or overwrites an existing record, as
                            // chosen by isCover and isSeqId; unlike the other import, ItemID and
                            // UUID are kept.
                            SaveProduct(item, isCover, isSeqId);
                        }
                        UserInterfaceFactory.Message.ShowMessage("任务结束", "产品数据包导入\r\n导入产品数据包完成" + localUri);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }
        /// <summary>
        /// 根据Item关键字列表导出
        /// </summary>
        /// <remarks>
        /// 注意下载到的页面是有层级的
        /// </remarks>
        /// <param name="templatePath">Excel模版文件路径</param>
        /// <param name="savePath">需要存储的文件名</param>
        /// <param name="downloadUri">Ebay的URL</param>
        public void Export(string templatePath, string savePath, string[] downloadUri)
        {
            // Collects product page URLs to capture. Single-product URLs are kept, and list pages
            // are expanded into the product URLs they contain.
            List<string> capturingUri = new List<string>();
            PorductForAmazonExport.AmazonBLL amazonBll = new PorductForAmazonExport.AmazonBLL();
            foreach (var uri in downloadUri)
            {
                //是列表还是单个产品
                if (!amazonBll.IsList(uri))
                {
                    capturingUri.Add(uri);
                }
                else
                {
                    capturingUri.AddRange(amazonBll.CapureList(uri));
                }
            }
        }

        #region 运输模板

        public bool AddShipPingTemplate(ShipPingTemplate template)
        {
            try
            {
                IsWaiting = true;
                Message = EbayLang.SaveTemplate;
                // The template is saved to the database before it is added to memory, so a save
                // error leaves the in-memory list unchanged.
                this._productDAL.SaveShippingTemplate(template);
                this.AddShipPingTemplateMemory(template);
                // Reports success with a message naming the shipping template.
                Message = string.Format(EbayLang.SaveSuccess, "运输模板");                        
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        public bool ModifyShipPingTemplate(ShipPingTemplate template)
        {
            try
            {
                IsWaiting = true;
                Message = EbayLang.SaveTemplate;
                // The template is saved first; the in-memory entry is replaced only after the save
                // succeeds.
                this._productDAL.SaveShippingTemplate(template);
                UpdateShipPingTemplateMemory(template);
                Message = string.Format(EbayLang.SaveSuccess, "运输模板");                       
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        public void UpdateShipPingTemplateMemory(ShipPingTemplate template)
        {
            // The entry with the same TemplateSeqID is replaced, or the template is inserted if
            // none matches; the view-model callback is then called.
            this.ShippingTemplateData.InsertOrReplaceForThread(template, (i, x) => { return i.TemplateSeqID == x.TemplateSeqID; });
            if (ProductBLL.UpDataViewModelShippingTemplate != null)
            {
                ProductBLL.UpDataViewModelShippingTemplate();
            }
        }
        public void AddShipPingTemplateMemory(ShipPingTemplate template)
        {
            // New templates are appended at the end of the list.
            this.ShippingTemplateData.InsertForThread(ShippingTemplateData.Count, template);
            if (ProductBLL.UpDataViewModelShippingTemplate != null)
            {
                ProductBLL.UpDataViewModelShippingTemplate();
            }
        }

        public void DeleteShipPingTemplateMemory(ShipPingTemplate template)
        {
            // Removes the template from the in-memory list and notifies the view model.
            this.ShippingTemplateData.RemoveForThread(template);
            if (ProductBLL.UpDataViewModelShippingTemplate != null)
            {
                ProductBLL.UpDataViewModelShippingTemplate();
            }
        }

        public void DeleteShipPingTemplate(ShipPingTemplate template)
        {
            try
            {
                IsWaiting = true;
                Message = EbayLang.PleaseWait;
                // The database row is deleted before the in-memory entry, so a failed delete keeps
                // the template visible.
                this._productDAL.DeleteServiceTemplate(template);
                this.DeleteShipPingTemplateMemory(template);
            }
            finally
            {
                IsWaiting = false;
            }
        }

        #endregion
    }
}
