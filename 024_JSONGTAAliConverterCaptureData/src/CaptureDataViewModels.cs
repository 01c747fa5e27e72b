/*
 * Turns a captured product into an Ali product and backs the screens that edit it: images, detail
 * HTML, attribute mapping and SKU matching. The constructor converts the product, builds image
 * collections from its main, detail and SKU images, resets a temporary download folder and
 * restores the watermark setting from a text file. Image methods download remote images into that
 * folder with retries and watermark local copies. The detail HTML is kept as header, centre and
 * tail parts, with EditorHtml rebuilt from them and copied into the product on save. InitDatas
 * must run before execute and the SKU methods, which write choices back through MappingBLL while
 * rebuilding the product's property and SKU price lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.CaptureData;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BLL;
using JSON.GTA.CaptureData;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Plugins;
using JSON.GTA.Utilities;
using IOPath = System.IO.Path;
using System.Xml;
using System.Text.RegularExpressions;
using JSON.GTA.Plugins.Translate;
using System.Text;
using System.Net.NetworkInformation;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>商品数据捕获视图模型。</summary>
    public class CaptureDataViewModels : CaptureBaseViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Folder under aliFilePath that receives downloaded images; the constructor deletes and
        /// recreates it, so files from an earlier instance do not survive.
        /// </summary>
        private readonly string imageTemporaryPath;
        /// <summary>
        /// Path of the detail template XML read by every template method; each read loads the whole
        /// file again, so edits made elsewhere are picked up on the next call.
        /// </summary>
        private string xmlFile;
        private ImageBLL imageBLL;
        private readonly ProductCategory2BLL _categoryBLL;
        private CaptureProduct _oldProduct;
        private AliProduct _aliProductConvert;
        private ObservableCollection<ImageInfo> _allImages;
        private ObservableCollection<ImageInfo> _mainImages;
        private ObservableCollection<ImageInfo> _detailsImages;
        private bool _isPlusWaterImage;
        private DetailTemplateEntity _selectDetailMoudlName;
        private ObservableCollection<DetailTemplateEntity> _detailMoudlNameList;
        private string _editorHtml;
        private string _headerHtml;
        private string _centreHtml;
        private string _tailHtml;
        private int _widthImage;
        private bool _isWaterMarkDetail;
        /// <summary>
        /// Name/value pairs taken from the captured category properties by InitDatas; execute walks
        /// this list, not the product's current CustomPropertyList, so it sees the captured values
        /// as they were before execute replaced them.
        /// </summary>
        private List<AliProductCustomProperty> productPropertyList;
        private List<AttributeOption> _attributeOptions;
        private List<PropertyOption> _propertyOptions;
        private MatchSkuPropertyData[] _matchPropertys;

        #region 构造函数
        /// <summary>
        /// Throws ArgumentNullException on a null product before anything else runs, so the later
        /// steps can read product.ProductImg, DeteilImage and PriceSkuList without checks.
        /// </summary>
        public CaptureDataViewModels(CaptureProduct product, OnlineShop[] toShops)
            : base(toShops)
        {
            if (product == null)
                throw new ArgumentNullException("product");

            OldProduct = product;
            // The conversion uses SelectMarketImageIndex from the base class as it stands at
            // construction time; changing it later does not redo the conversion.
            AliProductConvert = ConvertData(product, SelectMarketImageIndex);
            imageBLL = new ImageBLL(AppContext.CurrentShop);
            // Main and detail collections are built straight from the captured URL arrays, one
            // ImageInfo per entry, duplicates included.
            MainImages = new ObservableCollection<ImageInfo>(GetImageImage(product.ProductImg));
            DetailsImages = new ObservableCollection<ImageInfo>(GetImageImage(product.DeteilImage));
            // Needs OldProduct to be set already, which is why it comes after the assignment
            // above.
            GetAllImage();

            // The path must be assigned before DeleteImageTempporary, which deletes and recreates
            // exactly this folder.
            imageTemporaryPath = IOPath.Combine(aliFilePath, "TemporaryPath");
            DeleteImageTempporary();

            // Subscribing here keeps this view model referenced by FreightBLL and PromiseBLL for
            // as long as those event sources live.
            FreightBLL.DatasChanged += FreightTemplateBLL_DatasChanged;
            PromiseBLL.DatasChanged += PromiseBLL_DatasChanged;

            //默认详情模板
            xmlFile = IOPath.Combine(AppContext.ExecPath, @"Capture", @"CaptureXml", @"DetailMoudl.xml");
            // The file holds the text written by the IsPlusWaterImage setter ("True" or "False");
            // Convert.ToBoolean throws FormatException on any other content, which aborts
            // construction. Assigning the property also writes the same value back to the file.
            if (File.Exists(FilePath()))
            {
                IsPlusWaterImage = Convert.ToBoolean(File.ReadAllText(FilePath(), Encoding.UTF8));
            }
            // Assigned last; MainImageOperation and InitDatas depend on it, so neither may be
            // called from within the constructor.
            _categoryBLL = ProductCategory2BLL.CreateInstance(CurrentShop);
        }
        #endregion

        #region 公开方法
        /// <summary>保存商品到草稿箱，返回保存是否成功。</summary>
        public bool SaveAliProductDraft()
        {
            // Copies the current EditorHtml into the product first, so the draft holds whatever
            // detail HTML was last assembled.
            SetProductDetail();
            // The draft is always saved with ID 0, whatever ID the converted product carried.
            if (AliProductConvert.ID != 0) AliProductConvert.ID = 0;
            return bllProduct.SaveDraft(AliProductConvert);
        }

        /// <summary>
        /// Translation runs on a worker thread through ThreadProxy; info comes back to
        /// translateSingleCallback, which hands it to info.Callback.
        /// </summary>
        public void TranslateSingle(ProductViewModel.TranslateInfo info)
        {
            ThreadProxy.Execute(translateSingle, info, translateSingleCallback);
        }

        /// <summary>
        /// Sets IsSucceed to false first, so a disabled plugin or any exception from the translator
        /// leaves the text unchanged and reports failure.
        /// </summary>
        private ProductViewModel.TranslateInfo translateSingle(ProductViewModel.TranslateInfo info)
        {
            TranslateHelper tr = TranslateHelper.EnsureInstance();
            info.IsSucceed = false;
            try
            {
                if (tr.CheckPlugin(false, true, false))//启用插件
                {
                    info.Text = tr.Translate(info.Text, info.Type);//翻译
                    info.IsSucceed = true;
                }
            }
            catch  { }
            finally
            {
                // Runs whether or not translation succeeded, refreshing the shared plugin record
                // from the helper's DownloadInfo.
                PluginObject mgr = PluginObject.Instance;
                mgr.TranslatePlugin = new PluginInfo(tr.DownloadInfo);
            }
            return info;
        }


        /// <summary>
        /// Expects result.Result to be the TranslateInfo returned by translateSingle. The failure
        /// message is shown first, then the caller's callback runs in both cases, so callers must
        /// check IsSucceed themselves.
        /// </summary>
        private void translateSingleCallback(ThreadProxyCallbackResult result)
        {
            ProductViewModel.TranslateInfo r = result.Result as ProductViewModel.TranslateInfo;
            if (!r.IsSucceed)
            {
                MessageBoxHelper.ShowMessage(Lang.TranslateFailMessage);
            }
            // On failure the callback receives the original, untranslated text.
            r.Callback(r);
        }
        #endregion

        #region 事件

        #region 物流模板发生改变
        /// <summary>
        /// Both handlers assign each template id to itself, so whatever the AliProduct setter does
        /// on assignment runs again when the template data changes.
        /// </summary>
        void FreightTemplateBLL_DatasChanged(object sender, EventArgs e)
        {
            if (AliProductConvert != null) AliProductConvert.FreightTemplateId = AliProductConvert.FreightTemplateId;
        }

        void PromiseBLL_DatasChanged(object sender, EventArgs e)
        {
            if (AliProductConvert != null) AliProductConvert.PromiseTemplateID = AliProductConvert.PromiseTemplateID;
        }
        #endregion

        #endregion

        #region 属性
        /// <summary>
        /// Example: ProductImg [a, b], DeteilImage [b] and SKU images [a, c] give [a, b, b, c].
        /// Main and detail URLs are appended as they are, but a SKU image is added only when the
        /// list does not yet hold it.
        /// </summary>
        private void GetAllImage()
        {
            var allImage = new List<string>();
            allImage.AddRange(OldProduct.ProductImg);
            allImage.AddRange(OldProduct.DeteilImage);
            foreach (SkuPriceProperty skuItem in OldProduct.PriceSkuList)
            {
                if (skuItem.SkuPropertyList != null && skuItem.SkuPropertyList.Count() > 0)
                {
                    foreach (SkuProperty sku in skuItem.SkuPropertyList)
                    {
                        if (sku != null)
                        {
                            if (!string.IsNullOrWhiteSpace(sku.AttrValueImage))
                            {
                                // The Contains check also covers SKU images already added, so a
                                // colour image shared by several price rows appears once.
                                if (!allImage.Contains(sku.AttrValueImage))
                                {
                                    allImage.Add(sku.AttrValueImage);
                                }
                            }
                        }
                    }
                }
            }
            // Replacing the collection, rather than filling the old one, raises a single AllImages
            // change notification.
            AllImages = new ObservableCollection<ImageInfo>(GetImageImage(allImage.ToArray()));
        }

        /// <summary>获取或设置捕获的旧商品。</summary>
        public CaptureProduct OldProduct
        {
            get { return _oldProduct; }
            set
            {
                if (_oldProduct != value)
                {
                    _oldProduct = value;
                    OnPropertyChanged("OldProduct");
                }
            }
        }

        /// <summary>获取或设置捕获转化后的商品。</summary>
        public AliProduct AliProductConvert
        {
            get { return _aliProductConvert; }
            set
            {
                if (_aliProductConvert != value)
                {
                    _aliProductConvert = value;
                    OnPropertyChanged("AliProductConvert");
                }
            }
        }

        /// <summary>获取或设置属性下的所有图片。</summary>
        public ObservableCollection<ImageInfo> AllImages
        {
            get { return _allImages; }
            set
            {
                if (_allImages != value)
                {
                    _allImages = value;
                    OnPropertyChanged("AllImages");
                }
            }
        }

        /// <summary>获取或设置捕获转化的商品橱窗数据源。</summary>
        public ObservableCollection<ImageInfo> MainImages
        {
            get { return _mainImages; }
            set
            {
                if (_mainImages != value)
                {
                    _mainImages = value;
                    OnPropertyChanged("MainImages");
                }
            }
        }


        /// <summary>获取或设置捕获转化的商品详情数据源。</summary>
        public ObservableCollection<ImageInfo> DetailsImages
        {
            get { return _detailsImages; }
            set
            {
                if (_detailsImages != value)
                {
                    _detailsImages = value;
                    OnPropertyChanged("DetailsImages");
                }
            }
        }
      
        /// <summary>
        /// The setter writes the new value to CaptureIsPlusWaterImage.txt, and the constructor
        /// reads it back from there, so the choice persists across sessions.
        /// </summary>
        public bool IsPlusWaterImage
        {
            get { return _isPlusWaterImage; }
            set
            {
                if (_isPlusWaterImage != value)
                {
                    _isPlusWaterImage = value;
                    OnPropertyChanged("IsPlusWaterImage");
                    File.WriteAllText(FilePath(), value.ToString());
                }
            }
        }

        private string FilePath()
        {
            return System.IO.Path.Combine(AliCaptureSettingPath, @"CaptureIsPlusWaterImage.txt");
        }
        #endregion

        #region 翻译
        /// <summary>
        /// Translates the whole converted product from zh to en on a worker thread; the wait state
        /// is cleared in the completion callback whatever the outcome.
        /// </summary>
        public void TranslateAli()
        {
            IsWaiting = true;
            this.WaitMessage = "正在翻译...";
            ThreadProxy.Execute(() =>
            {
                AliProductConvert.Translate("zh", "en");
            }, result =>
            {
                IsWaiting = false;
                this.WaitMessage = string.Empty;
            });
        }
        #endregion

        #region 图片操作
        /// <summary>获取图片信息。</summary>
        private List<ImageInfo> GetImageImage(string[] images)
        {
            List<ImageInfo> listImg = new List<ImageInfo>();
            // Wraps each URL string in an ImageInfo with only ImageUri set; order and duplicates
            // are kept, and a null array throws.
            foreach (var item in images)
            {
                listImg.Add(new ImageInfo { ImageUri = item });
            }
            return listImg;
        }

        /// <summary>删除图片。</summary>
        public void RemoveImage(ImageInfo[] images)
        {
            // Removes only from MainImages; the same images stay in AllImages and DetailsImages.
            foreach (var image in images)
            {
                MainImages.RemoveForThread(image);
            }
        }

        /// <summary>设置抓取的图片为主图。</summary>
        public void SetMianImage(ImageInfo[] images)
        {
            try
            {

                foreach (var img in images)
                {
                    // Compared by ImageUri rather than by reference, and checked again after each
                    // add, so duplicates within the input array are also skipped.
                    if (!MainImages.Contains(m => m.ImageUri == img.ImageUri))
                    {
                        MainImages.AddForThread(img);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>下载</summary>
        /// <param name="images">需要下载的图片</param>
        /// <returns>执行下载后需要执行转换验证的图片</returns>
        public ImageInfo[] DownLoadImage(ImageInfo[] images)
        {
            try
            {
                // One Random serves the whole batch, so the random part of the file names differs
                // between images downloaded within the same millisecond.
                Random random = new Random();
                for (int i = 0, length = images.Length; i < length; i++)
                {
                    // j counts retries for the current image and restarts at 0 for each image.
                    var j = 0;
                    while (true)
                    {
                        try
                        {
                            WaitMessage = string.Format(CaptureLang.DownLocalImageToLocal, i + 1, length);//正在下载第{0}张图片，共{1}张。
                            Uri uri = new Uri(images[i].ImageUri);
                            // URIs that Uri reports as loopback are not downloaded; the loop
                            // breaks with ImageUri and IsDownloadSuccess left unchanged.
                            if (!uri.IsLoopback)
                            {
                                using (WebClient client = new WebClient())
                                {
                                    // The name joins the current minute, millisecond and a random
                                    // number from 1000 to 9999 as text, for example minute 5,
                                    // millisecond 120 and 4321 give "51204321.jpg".
                                    var path = IOPath.Combine(imageTemporaryPath, DateTime.Now.Minute.ToString() + DateTime.Now.Millisecond.ToString() + random.Next(1000, 10000) + ".jpg");
                                    client.DownloadFile(images[i].ImageUri, path);
                                    images[i].ImageUri = path;
                                    images[i].IsDownloadSuccess = true;
                                }
                            }
                            break;
                        }
                        catch (WebException ex)
                        {
                            // A WebException is retried up to three times, so each image gets at
                            // most four attempts. After that the image is marked failed, its
                            // message recorded, and the loop goes on to the next image.
                            if (j < 3)
                            {
                                j++;
                                continue;
                            }
                            images[i].IsDownloadSuccess = false;
                            images[i].Message = ex.Message;
                            break;
                        }
                    }
                }
                return images;
            }
            catch (Exception e)
            {
                // Errors other than WebException, such as a URI that cannot be parsed, end the
                // whole batch: a message is shown and the exception is rethrown to the caller.
                MessageBoxHelper.ShowMessage(CaptureLang.DetailInvalidURL);//图片地址无效。
                throw e;
            }
        }

        /// <summary>
        /// Downloads one image into the temporary folder with the same four-attempt retry as
        /// DownLoadImage. Unlike that method it has no loopback check and rethrows the last
        /// WebException instead of recording it on the image.
        /// </summary>
        private void DownOneImage(ImageInfo image)
        {
            Random random = new Random();
            var j = 0;
            while (true)
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        // Here minute, millisecond and the random number are added as integers
                        // before ".jpg" is appended; for example 5 + 120 + 4321 gives "4446.jpg".
                        var path = IOPath.Combine(imageTemporaryPath, DateTime.Now.Minute + DateTime.Now.Millisecond + random.Next(1000, 10000) + ".jpg");
                        client.DownloadFile(image.ImageUri, path);
                        image.ImageUri = path;
                        image.IsDownloadSuccess = true;
                    }
                    break;
                }
                catch (WebException ex)
                {
                    if (j < 3)
                    {
                        j++;
                        continue;
                    }
                    else throw ex;
                }
            }
        }

        /// <summary>获取图片名字。</summary>
        public string GetImageName(Uri image)
        {
            // Uses the URI's LocalPath, so for a file URI such as C:\img\a.jpg the result is "a".
            return IOPath.GetFileNameWithoutExtension(image.LocalPath);
        }

        /// <summary>给图片加水印</summary>
        public void WatermarkImages(ImageInfo image)
        {
            try
            {
                // Already watermarked images are skipped, so calling this twice on the same
                // ImageInfo does not stack watermarks.
                if (!image.IsWatermark)
                {
                    ImageWaterMark imarkInfo = ImageWaterMark.EnsureInstance(AppContext.CurrentShop);
                    Uri uri = new Uri(image.ImageUri);
                    // The watermark settings come from the current shop. The returned URI's
                    // LocalPath replaces ImageUri, so later steps work on the watermarked copy.
                    Uri newUri = imageBLL.WatermarkImages(uri, imarkInfo, GetImageName(uri), 999);
                    image.ImageUri = newUri.LocalPath;
                    image.IsWatermark = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Calls InputProductBasisData on the converted product every time, then watermarks only
        /// when isPlusWater is set. In that case each remote image is first downloaded to a local
        /// file.
        /// </summary>
        public void MainImageOperation(ImageInfo[] images, bool isPlusWater)
        {
            InputProductBasisData(AliProductConvert, _categoryBLL);
            if (isPlusWater)
                for (int i = 0, length = images.Length; i < length; i++)
                {
                    WaitMessage = string.Format(CaptureLang.PlusWaterIng, i + 1, length);
                    try
                    {
                        Uri u = new Uri(images[i].ImageUri);
                        // Remote images are downloaded first because WatermarkImages works on the
                        // local copy; DownOneImage rewrites ImageUri to that file.
                        if (!u.IsLoopback)
                        {
                            DownOneImage(images[i]);
                        }
                        Uri tempUri;
                        Uri.TryCreate(images[i].ImageUri, UriKind.Absolute, out tempUri);
                        // Only file URIs are watermarked, so an image whose ImageUri is still
                        // remote is left as it is.
                        if (tempUri.IsFile)
                        {
                            WatermarkImages(images[i]);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure is recorded on that image and the loop continues, so one bad
                        // image does not stop the others.
                        images[i].IsUploadSuccess = false;
                        images[i].Message = ex.Message;
                    }
                }
        }

        /// <summary>删除过程中的生成图片</summary>
        public void DeleteImageTempporary()
        {
            try
            {
                // Deleting recursively and then recreating leaves an empty temporary folder for
                // the downloads that follow.
                if (Directory.Exists(imageTemporaryPath))
                {
                    Directory.Delete(imageTemporaryPath, true);
                }
                Directory.CreateDirectory(imageTemporaryPath);

                //删除文件夹
                var imagetemporarypath = IOPath.Combine(AppContext.ExecPath, "Platforms", "Ali", "WatermarkImages");
                // Also clears the WatermarkImages folder under the application's Platforms\Ali
                // path. Any IO error in either step is swallowed, so the folders may be left as
                // they were.
                if (Directory.Exists(imagetemporarypath))
                {
                    Directory.Delete(imagetemporarypath, true);
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion

        /// <summary>添加本地图片。</summary>
        public void AddLocalImage(string imagePath, bool isMainImage)
        {
            // new Uri requires an absolute path and throws on a relative one. The image goes only
            // into AllImages, with ImageName set from the file name without extension.
            ImageInfo imageInfo = new ImageInfo { ImageUri = imagePath, ImageName = GetImageName(new Uri(imagePath)) };
            this.AllImages.AddForThread(imageInfo);
        }

        #region 生成详情

        /// <summary>选择的模板</summary>
        public DetailTemplateEntity SelectDetailMoudlName
        {
            get { return _selectDetailMoudlName; }
            set
            {
                if (_selectDetailMoudlName != value)
                {
                    _selectDetailMoudlName = value;
                    OnPropertyChanged("SelectDetailMoudlName");
                }
            }
        }

        /// <summary>模板名</summary>
        public ObservableCollection<DetailTemplateEntity> DetailMoudlNameList
        {
            get { return _detailMoudlNameList; }
            set
            {
                if (_detailMoudlNameList != value)
                {
                    _detailMoudlNameList = value;
                    OnPropertyChanged("DetailMoudlNameList");
                }
            }
        }

        /// <summary>总编辑HTML</summary>
        public string EditorHtml
        {
            get { return _editorHtml; }
            set
            {
                if (_editorHtml != value)
                {
                    _editorHtml = value;
                    OnPropertyChanged("EditorHtml");
                }
            }
        }

        /// <summary>头部HTML</summary>
        public string HeaderHtml
        {
            get { return _headerHtml; }
            set
            {
                if (_headerHtml != value)
                {
                    _headerHtml = value;
                    OnPropertyChanged("HeaderHtml");
                    // Each HTML part setter calls HtmlChange after storing its value, so
                    // EditorHtml always holds header + centre + tail.
                    HtmlChange("HeaderHtml", value);
                }
            }
        }

        /// <summary>商品HTML</summary>
        public string CentreHtml
        {
            get { return _centreHtml; }
            set
            {
                if (_centreHtml != value)
                {
                    _centreHtml = value;
                    OnPropertyChanged("CentreHtml");
                    HtmlChange("CentreHtml", value);
                }
            }
        }

        /// <summary>尾部HTML</summary>
        public string TailHtml
        {
            get { return _tailHtml; }
            set
            {
                if (_tailHtml != value)
                {
                    _tailHtml = value;
                    OnPropertyChanged("TailHtml");
                    HtmlChange("TailHtml", value);
                }
            }
        }

        /// <summary>图片宽</summary>
        public int WidthImage
        {
            get { return _widthImage; }
            set
            {
                if (_widthImage != value)
                {
                    _widthImage = value;
                    OnPropertyChanged("WidthImage");
                    // The new width is written to Width.txt under AliCaptureSettingPath every time
                    // the value changes.
                    File.WriteAllText(FileWidthPath(), value.ToString());
                }
            }
        }

        /// <summary>
        /// 是否开启详情添加水印
        /// </summary>
        public bool IsWaterMarkDetail
        {
            get { return _isWaterMarkDetail; }
            set
            {
                if (_isWaterMarkDetail != value)
                {
                    _isWaterMarkDetail = value;
                    OnPropertyChanged("IsWaterMarkDetail");
                    // The new flag is written to IsWaterMarkDetail.txt; SetDetailImageHtml reads
                    // the property to decide whether to watermark detail images.
                    File.WriteAllText(FileIsWaterMarkPath(), value.ToString());
                }
            }
        }

        /// <summary>详情模板回调</summary>
        public JSON.GTA.CaptureData.CaptureDelegate.CallBackDetailTemplates DetailTemplateCallBack { get; set; }


        /// <summary>打开生成窗体时加载详情数据</summary>
        public void LoadDetails()
        {
            // Takes header and tail from the first template whose Default element is "true". If
            // the file is missing or no template is marked default, both parts are set to empty
            // strings.
            string headHtml = string.Empty;
            string tailHtml = string.Empty;
            string templateName = string.Empty;
            if (File.Exists(xmlFile))
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(xmlFile);
                XmlNode rootNode = xdoc.SelectSingleNode("Templates");
                foreach (XmlNode node in rootNode.ChildNodes)
                {
                    XmlElement xe = (XmlElement)node;
                    // Each template element must have Default, Header and Tail children; the [0]
                    // lookups expect them to exist.
                    if (xe.GetElementsByTagName("Default")[0].InnerText == "true")
                    {
                        headHtml = xe.GetElementsByTagName("Header")[0].InnerText;
                        tailHtml = xe.GetElementsByTagName("Tail")[0].InnerText;
                        break;
                    }
                }
            }
            // Header and tail are set before the centre is rebuilt from DetailsImages; each step
            // rebuilds EditorHtml from the parts current at that moment.
            HeaderHtml = headHtml;
            TailHtml = tailHtml;
            SetDetailHtml(DetailsImages.ToList());
        }

        /// <summary>模板选择改变事件方法</summary>
        public void SelectTemplateChange()
        {
            // With no template file nothing changes. With no selection, header and tail are
            // cleared.
            if (File.Exists(xmlFile))
            {
                string headHtml = string.Empty;
                string tailHtml = string.Empty;
                string templateName = string.Empty;
                if (SelectDetailMoudlName != null)
                {
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.Load(xmlFile);
                    XmlNode rootNode = xdoc.SelectSingleNode("Templates");
                    foreach (XmlNode node in rootNode.ChildNodes)
                    {
                        XmlElement xe = (XmlElement)node;
                        // Templates are matched on the Guid element against the selected entity's
                        // Guid, and the loop stops at the first match.
                        if (xe.GetElementsByTagName("Guid")[0].InnerText == SelectDetailMoudlName.Guid)
                        {
                            headHtml = xe.GetElementsByTagName("Header")[0].InnerText;
                            tailHtml = xe.GetElementsByTagName("Tail")[0].InnerText;

                            if (SelectDetailMoudlName != null)
                            {
                                break;
                            }
                            else
                            {
                                DetailTemplateEntity item = new DetailTemplateEntity();
                                item.TemplateName = xe.GetElementsByTagName("Name")[0].InnerText;
                                item.Guid = xe.GetElementsByTagName("Header")[0].InnerText;
                                item.IsEmpty = true;
                                SelectDetailMoudlName = item;
                                break;
                            }
                        }
                    }
                }
                // If no template matched the selected Guid, both parts become empty strings.
                HeaderHtml = headHtml;
                TailHtml = tailHtml;
            }
        }

        /// <summary>编辑模板方法</summary>
        public void UpdateTemplate(DetailTemplateEntity template)
        {
            // Requires DetailTemplateCallBack to be set and the template file to exist, because
            // both are used without checks.
            DetailTemplateCallBack(false, null, template);
            // Refreshes the list and keeps the current selection by Guid, or falls back to the
            // default template, before header and tail are re-read.
            LoadTemplatesList();
            string headHtml = string.Empty;
            string tailHtml = string.Empty;
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(xmlFile);
            XmlNode rootNode = xdoc.SelectSingleNode("Templates");
            foreach (XmlNode node in rootNode.ChildNodes)
            {
                XmlElement xe = (XmlElement)node;
                // Matched on Guid. If the selection is null or no longer in the file, header and
                // tail are cleared.
                if (SelectDetailMoudlName != null && xe.GetElementsByTagName("Guid")[0].InnerText == SelectDetailMoudlName.Guid)
                {
                    headHtml = xe.GetElementsByTagName("Header")[0].InnerText;
                    tailHtml = xe.GetElementsByTagName("Tail")[0].InnerText;
                    break;
                }
            }
            HeaderHtml = headHtml;
            TailHtml = tailHtml;
        }

        /// <summary>生成捕获商品的详情</summary>
        public void SetProductDetail()
        {
            // Must run after the detail HTML is assembled, since it copies EditorHtml as it
            // stands.
            AliProductConvert.Detail = EditorHtml;
        }

        /// <summary>
        /// 编辑详情
        /// </summary>
        /// <param name="listChooseWidth">编辑详情图片</param>
        public void SetDetailImageHtml(List<ImageInfo> listChooseWidth)
        {
            #region 加水印
            // With watermarking on, the detail images are downloaded, watermarked and the method
            // returns; otherwise only the wait message is set.
            if (IsWaterMarkDetail)
            {
                AddWaterMarkDetailImage();
                return;
            }
            #endregion
            WaitMessage = "正在保存图片...";
        }

        /// <summary>
        /// 详情添加水印
        /// </summary>
        public void AddWaterMarkDetailImage()
        {
            #region 详情添加水印
            // Works on a snapshot list, so the foreach is unaffected by DetailsImages being
            // replaced at the end.
            List<ImageInfo> listDetail = DetailsImages.ToList();
            int p = 0;
            foreach (ImageInfo item in listDetail)
            {
                WaitMessage = string.Format(CaptureLang.PlusWaterIng, p + 1, DetailsImages.Count());
                // A separate ImageInfo is downloaded and watermarked so the original item changes
                // only after both steps succeed. Exceptions from either step propagate and stop
                // the loop.
                ImageInfo info = new ImageInfo();
                info.ImageUri = item.ImageUri.ToString();
                DownOneImage(info);
                WatermarkImages(info);
                // The original item receives the local path of the watermarked copy.
                item.ImageUri = info.ImageUri;
                ++p;
            }
            // Replacing the collection raises DetailsImages change notification even though only
            // the items' URIs changed.
            DetailsImages = new ObservableCollection<ImageInfo>(listDetail);
            #endregion
        }


        /// <summary>宽度路径</summary>
        public string FileWidthPath()
        {
            return System.IO.Path.Combine(AliCaptureSettingPath, "Width.txt");
        }

        public string FileIsWaterMarkPath()
        {
            return System.IO.Path.Combine(AliCaptureSettingPath, "IsWaterMarkDetail.txt");
        }

        /// <summary>拼接详情HTML</summary>
        public void SetDetailHtml(List<ImageInfo> list)
        {

            StringBuilder strView = new StringBuilder();

            // A non-zero WidthImage overrides the template: every img gets that width. Otherwise
            // the selected template's Width is used, and when that is also 0 no width attribute is
            // written.
            if (WidthImage !=0)
            {
                if (list != null)
                {
                    foreach (ImageInfo item in list)
                    {
                        strView.Append("<div style=\"text-align:center;\"><img title=\"aeProduct.getSubject()\" alt=\"" + item.ImageUri + "\" src=\"");
                        strView.Append(item.ImageUri + "\"");
                        strView.Append(" Width=\"" + WidthImage + "\"");
                        strView.Append(" /></div></br>");
                    }
                    // A null list leaves CentreHtml unchanged, while an empty list sets it to an
                    // empty string.
                    CentreHtml = strView.ToString();
                }
            }
            else
            {
                if (list != null)
                {
                    // Read once before the loop, so every image gets the same template width.
                    int selectwidth = GetImageWidth();

                    foreach (ImageInfo item in list)
                    {
                        strView.Append("<div style=\"text-align:center;\"><img title=\"aeProduct.getSubject()\" alt=\"" + item.ImageUri + "\" src=\"");
                        strView.Append(item.ImageUri + "\"");
                        // Example: template width 750 gives ' Width="750"' on each img; a width of
                        // 0 omits the attribute.
                        if (selectwidth != 0)
                        {
                            strView.Append(" Width=\"" + selectwidth + "\"");
                        }
                        strView.Append(" /></div></br>");
                    }
                    CentreHtml = strView.ToString();
                }

            }

        }


        /// <summary>当设置限制宽度的时候，获得宽度值</summary>
        public int GetImageWidth()
        {
            // Returns 0 when the file is missing, no template is selected, or no Name matches.
            int width = 0;
            if (File.Exists(xmlFile))
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(xmlFile);
                XmlNode rootNode = xdoc.SelectSingleNode("Templates");
                foreach (XmlNode node in rootNode.ChildNodes)
                {
                    XmlElement xe = (XmlElement)node;
                    if (SelectDetailMoudlName != null)
                    {
                        // Matched by Name, not Guid. Every template is scanned, so when several
                        // share the selected name the last one's width wins.
                        if (xe.GetElementsByTagName("Name")[0].InnerText == SelectDetailMoudlName.TemplateName)
                        {
                            // Convert.ToInt16 throws on non-numeric text or values above 32767.
                            width = Convert.ToInt16(xe.GetElementsByTagName("Width")[0].InnerText);
                        }
                    }
                    else
                    {
                        width = 0;
                    }
                }
            }
            return width;
        }

        /// <summary>
        /// Never throws: any parse failure returns 0.
        /// </summary>
        public int GetRightWidth(string width)
        {
            int hight = 0;
            try
            {
                // Strips every character that is not a digit or a dot, for example "750.5px"
                // becomes "750.5".
                Regex reg = new Regex(@"[^\d\.]");
                width = reg.Replace(width, "");
                // Rounds up, so "750.5" gives 751. Text with two dots such as "1.2.3", or nothing
                // left after stripping, fails to parse and returns 0.
                hight = int.Parse(Math.Ceiling(double.Parse(width)).ToString());
                return hight;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>改变详情拼接HTML便于详情预览。</summary>
        public void HtmlChange(string name, string html)
        {
            switch (name)
            {
                // Each setter stores its field before calling here, so the html argument equals
                // that property's value. For example header "<p>H</p>", centre "<img/>" and tail
                // "<p>T</p>" give "<p>H</p><img/><p>T</p>".
                case "HeaderHtml": EditorHtml = html + this.CentreHtml + this.TailHtml; break;
                case "TailHtml": EditorHtml = this.HeaderHtml + this.CentreHtml + html; break;
                case "CentreHtml": EditorHtml = this.HeaderHtml + html + this.TailHtml; break;
                default: EditorHtml = this.HeaderHtml + this.CentreHtml + this.TailHtml; break;
            }
        }

        /// <summary>加载模板。</summary>
        public void LoadTemplatesList(bool isLoad = false)
        {
            // The list always starts with a "请选择" entry marked IsEmpty and with no Guid, which is
            // never matched against a template.
            List<DetailTemplateEntity> list = new List<DetailTemplateEntity>();
            DetailTemplateEntity item = new DetailTemplateEntity() { TemplateName = "请选择", IsEmpty = true };
            list.Add(item);
            if (File.Exists(xmlFile))
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(xmlFile);
                XmlNode rootNode = xdoc.SelectSingleNode("Templates");
                // When isLoad is true the selection always moves to the template marked default.
                // If several are marked, the last one wins.
                if (isLoad)
                {
                    foreach (XmlNode node in rootNode.ChildNodes)
                    {
                        item = new DetailTemplateEntity();
                        XmlElement xe = (XmlElement)node;
                        item.TemplateName = xe.GetElementsByTagName("Name")[0].InnerText;
                        item.Guid = xe.GetElementsByTagName("Guid")[0].InnerText;
                        item.IsEmpty = false;
                        list.Add(item);
                        if (xe.GetElementsByTagName("Default")[0].InnerText == "true")
                        {
                            SelectDetailMoudlName = item;
                        }
                    }
                }
                else
                {
                    // With no current selection the rule is the same: the default template is
                    // selected.
                    if (SelectDetailMoudlName == null)
                    {
                        foreach (XmlNode node in rootNode.ChildNodes)
                        {
                            XmlElement xe = (XmlElement)node;
                            item = new DetailTemplateEntity();
                            item.TemplateName = xe.GetElementsByTagName("Name")[0].InnerText;
                            item.Guid = xe.GetElementsByTagName("Guid")[0].InnerText;
                            item.IsEmpty = false;
                            list.Add(item);
                            if (xe.GetElementsByTagName("Default")[0].InnerText == "true")
                            {
                                SelectDetailMoudlName = item;
                            }
                        }
                    }
                    else
                    {
                        // A first pass only checks whether the selected Guid still exists in the
                        // file.
                        bool isHave = false;
                        foreach (XmlNode node in rootNode.ChildNodes)
                        {
                            XmlElement xe = (XmlElement)node;
                            if (xe.GetElementsByTagName("Guid")[0].InnerText == SelectDetailMoudlName.Guid)
                            {
                                isHave = true;
                            }
                        }
                        // Every branch builds the same list; they differ only in which entry
                        // becomes selected. Here the selection is replaced by the new entity with
                        // the same Guid, so it is an item of the rebuilt list.
                        if (isHave)
                        {
                            foreach (XmlNode node in rootNode.ChildNodes)
                            {
                                XmlElement xe = (XmlElement)node;
                                item = new DetailTemplateEntity();
                                item.TemplateName = xe.GetElementsByTagName("Name")[0].InnerText;
                                item.Guid = xe.GetElementsByTagName("Guid")[0].InnerText;
                                item.IsEmpty = false;
                                list.Add(item);
                                if (xe.GetElementsByTagName("Guid")[0].InnerText == SelectDetailMoudlName.Guid)
                                {
                                    SelectDetailMoudlName = item;
                                }
                            }
                        }
                        else
                        {
                            // The selected template is gone from the file, so the default is
                            // chosen. If none is marked default, the old entity stays selected.
                            foreach (XmlNode node in rootNode.ChildNodes)
                            {
                                XmlElement xe = (XmlElement)node;
                                item = new DetailTemplateEntity();
                                item.TemplateName = xe.GetElementsByTagName("Name")[0].InnerText;
                                item.Guid = xe.GetElementsByTagName("Guid")[0].InnerText;
                                item.IsEmpty = false;
                                list.Add(item);
                                if (xe.GetElementsByTagName("Default")[0].InnerText == "true")
                                {
                                    SelectDetailMoudlName = item;
                                }
                            }
                        }
                    }
                }
                // The list and the centre HTML are refreshed only when the template file exists;
                // otherwise both stay as they were.
                DetailMoudlNameList = new ObservableCollection<DetailTemplateEntity>(list);
                SetDetailHtml(DetailsImages.ToList());
            }
        }
        #endregion
        /// <summary>
        /// Runs synchronously on the caller's thread. Must run before execute, InidSkuData and
        /// SetAliProductSkuProper, because it sets Category, SkuAttributes and PropertyOptions. Any
        /// exception is shown in a message box and the wait state is cleared in finally.
        /// </summary>
        public void InitDatas()
        {
            IsWaiting = true;
            WaitMessage = CaptureLang.InitializingDatas;
            try
            {
                productPropertyList = new System.Collections.Generic.List<AliProductCustomProperty>();
                if (OldProduct.CagegoryProperty != null)
                {
                    foreach (var item in OldProduct.CagegoryProperty)
                    {
                        // The match panel is collapsed as soon as at least one category property
                        // was captured; with none it keeps its previous value, which starts as
                        // "Visible".
                        IsShowMatch = "Collapsed";
                        productPropertyList.Add(new AliProductCustomProperty { Name = item.PropertyName, Value = item.PropertyValueName });
                    }
                }
                this.AliProductConvert.CustomPropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>(productPropertyList);
                // Category is looked up from the converted product's CategoryId. initDatas needs
                // it, because GetProductProperty reads Category.ID.
                this.Category = _categoryBLL.GetLocalLeafCategoryById(this.AliProductConvert.CategoryId);
                initDatas();
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
            finally
            {
                IsWaiting = false;
                WaitMessage = String.Empty;
            }
        }

        private void GetProductProperty()
        {
            // Loads the category's attributes and builds the option list, in which SKU attributes
            // do not appear. SKU attributes are then collected separately and sorted by Spec.
            this.productAttributes = _categoryBLL.GetProductAttributes(this.Category.ID);
            System.Collections.Generic.List<AttributeOption> attrs = AttributeOption.Create(this.productAttributes);
            this.AttributeOptions = attrs;
            System.Collections.Generic.List<AliProductAttribute2ForSku> skuAttrs = new System.Collections.Generic.List<AliProductAttribute2ForSku>();

            foreach (AliProductAttribute2 item in productAttributes)
            {
                AliProductAttribute2ForSku productAttribute = item as AliProductAttribute2ForSku;
                if (productAttribute != null)
                {
                    // An insertion sort that breaks only on a strictly smaller Spec, so equal
                    // Specs keep their input order. Example Specs 2, 1, 2' give [1, 2, 2'].
                    int index = 0;
                    for (; index < skuAttrs.Count; index++)
                    {
                        if (productAttribute.Spec < skuAttrs[index].Spec)
                            break;
                    }
                    skuAttrs.Insert(index, productAttribute);
                }
            }

            SkuAttributes = new ReadOnlyCollection<AliProductAttribute2ForSku>(skuAttrs.ToArray());
        }

        private AliProductAttribute2[] productAttributes { get; set; }

        private void initDatas()
        {
            try
            {
                GetProductProperty();
                // Groups the custom properties by name with distinct values, for example
                // Color=Red, Color=Blue, Color=Red gives Color -> [Red, Blue].
                var map = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
                if (this.AliProductConvert.CustomPropertyList != null)
                {
                    foreach (AliProductCustomProperty customProperty in this.AliProductConvert.CustomPropertyList)
                    {
                        System.Collections.Generic.List<string> values;
                        if (!map.TryGetValue(customProperty.Name, out values))
                        {
                            values = new System.Collections.Generic.List<string>();
                            map.Add(customProperty.Name, values);
                        }
                        if (!values.Contains(customProperty.Value))
                            values.Add(customProperty.Value);
                    }
                }
                var mapping = new MappingBLL();
                var list = new System.Collections.Generic.List<PropertyOption>();
                foreach (var item in map)
                {
                    // AttributeOption.Create always puts the Custom option first, so a name with
                    // no stored mapping defaults to Custom.
                    AttributeOption selectedAttributeOption = this.AttributeOptions[0];
                    // A positive stored id selects the system option with that attribute id, or
                    // stays Custom when the category no longer has it.
                    long attrId = mapping.ReadAttributeName(this.Category.ID, item.Key);
                    if (attrId > 0)
                    {
                        var attributeOption = this.AttributeOptions.FirstOrDefault(o => o.OptionType == AttributeOptionType.System && o.ProductAttribute.Id == attrId);
                        if (attributeOption != null)
                            selectedAttributeOption = attributeOption;
                    }
                    else if (attrId == PropertyOption.INVALID_ID)
                    {
                        // INVALID_ID (-1) selects the Invalid option; any other non-positive id
                        // keeps Custom.
                        selectedAttributeOption = this.AttributeOptions.FirstOrDefault(o => o.OptionType == AttributeOptionType.Invalid);
                    }
                    // Setting SelectedAttributeOption in the initializer builds ValueOptions at
                    // once for System selections.
                    list.Add(new PropertyOption(this.AliProductConvert.CategoryId, item.Key, item.Value) { SelectedAttributeOption = selectedAttributeOption });
                }
                this.PropertyOptions = list;
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        public void execute()
        {
            var mapping = new MappingBLL();
            // Does nothing when no properties were captured. Otherwise PropertyOptions must hold
            // an entry for every captured name, or First throws.
            if (productPropertyList != null && productPropertyList.Count > 0)
            {
                var propertyList = new System.Collections.Generic.List<AliProductProperty>();
                if (this.AliProductConvert.PropertyList != null && this.AliProductConvert.PropertyList.Count > 0)
                    propertyList.AddRange(this.AliProductConvert.PropertyList);
                var customPropertyList = new System.Collections.Generic.List<AliProductCustomProperty>();
                foreach (AliProductCustomProperty customProperty in productPropertyList)
                {
                    // Duplicate name/value pairs in the captured list are each handled again; for
                    // System, the first value option with that value is used.
                    PropertyOption option = this.PropertyOptions.First(p => p.Name == customProperty.Name);
                    switch (option.SelectedAttributeOption.OptionType)
                    {
                        case AttributeOptionType.Custom:
                            // 3从非关键属性中选择了自定义属性(用户编辑属性)
                            customPropertyList.Add(customProperty);
                            break;
                        case AttributeOptionType.Invalid:
                            // 2选择了非关键属性(标记属性为否)
                            mapping.SaveAttribute(this.Category.ID, customProperty.Name, customProperty.Value, PropertyOption.INVALID_ID, null);
                            break;
                        case AttributeOptionType.System:
                            // 1从非关键属性中选择了系统属性(粗略标记属性为是)
                            PropertyValueOption valueOption = option.ValueOptions.First(v => v.Value == customProperty.Value);
                            System.Collections.Generic.IList<AliProductProperty> list = valueOption.ProductAttribute.Read();
                            //如果不是sku属性，就从自定义属性里移除，并加到系统属性里,sku属性暂不加入，保存商品时再加
                            if (!option.SelectedAttributeOption.IsSku)
                            {
                                // The attribute's read values replace any existing properties with
                                // the same AttrId rather than being added alongside them. The
                                // mapping is then saved with the attribute id and values, so
                                // initDatas and PropertyValueOption propose them next time.
                                propertyList.RemoveAll(p => list.Contains(l => l.AttrId == p.AttrId));
                                propertyList.AddRange(list);
                            }
                            //将刚才的暂时标记改变为现在的标记
                            mapping.SaveAttribute(this.Category.ID, customProperty.Name, customProperty.Value, option.SelectedAttributeOption.ProductAttribute.Id, list.ToList());
                            break;
                    }
                }
                // Only Custom selections stay as custom properties; the system list keeps the
                // product's earlier properties plus the mapped ones.
                this.AliProductConvert.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(customPropertyList);
                this.AliProductConvert.PropertyList = new ReadOnlyCollection<AliProductProperty>(propertyList);
            }
        }

        /// <summary>
        /// Set by InitDatas; null until then.
        /// </summary>
        public AliProductCategory Category { get; private set; }

        public System.Collections.Generic.List<AttributeOption> AttributeOptions
        {
            get { return _attributeOptions; }
            set
            {
                if (_attributeOptions != value)
                {
                    _attributeOptions = value;
                    OnPropertyChanged("AttributeOptions");
                }
            }
        }

        public System.Collections.Generic.List<PropertyOption> PropertyOptions
        {
            get { return _propertyOptions; }
            private set
            {
                if (_propertyOptions != value)
                {
                    _propertyOptions = value;
                    OnPropertyChanged("PropertyOptions");
                }
            }
        }

        /// <summary>
        /// The Display names are what AttributeOption.ToString shows for the Custom and Invalid
        /// choices.
        /// </summary>
        public enum AttributeOptionType
        {
            [Display(Name = "系统属性")]
            System,
            [Display(Name = "自定义属性")]
            Custom,
            [Display(Name = "无效属性")]
            Invalid,
        }

        /// <summary>
        /// The constructors are private, so options come only from Create: one Custom, one Invalid,
        /// and one System option per attribute.
        /// </summary>
        public class AttributeOption
        {
            private AttributeOption(AttributeOptionType type)
            {
                this.OptionType = type;
            }

            private AttributeOption(AliProductAttribute2 productAttribute)
                : this(AttributeOptionType.System)
            {
                this.ProductAttribute = productAttribute;
                this.IsSku = this.ProductAttribute is AliProductAttribute2ForSku;
            }

            public static System.Collections.Generic.List<AttributeOption> Create(AliProductAttribute2[] productAttributeList)
            {
                System.Collections.Generic.List<AttributeOption> result = new System.Collections.Generic.List<AttributeOption>();
                // Custom is inserted at index 0 and Invalid at index 1; initDatas relies on index
                // 0 being Custom.
                result.Add(new AttributeOption(AttributeOptionType.Custom));
                result.Add(new AttributeOption(AttributeOptionType.Invalid));
                if (productAttributeList != null)
                {
                    foreach (AliProductAttribute2 item in productAttributeList)
                    {
                        AttributeOption attrOption = new AttributeOption(item);
                        // SKU attributes are excluded, so they cannot be picked for an ordinary
                        // property; they are matched through the SKU rows instead.
                        if (!attrOption.IsSku)
                            result.Add(attrOption);
                    }
                }
                return result;
            }

            /// <summary>
            /// System options show the attribute's Names; Custom and Invalid show the enum's
            /// Display name through GetDisplayName.
            /// </summary>
            public override string ToString()
            {
                if (this.OptionType == AttributeOptionType.System)
                    return this.ProductAttribute.Names.ToString();
                else
                    return this.OptionType.GetDisplayName();
            }

            public AliProductAttribute2 ProductAttribute { get; private set; }

            /// <summary>(只读属性)是否为SKU属性。</summary>
            public bool IsSku { get; private set; }

            public AttributeOptionType OptionType { get; private set; }
        }

        /// <summary>
        /// One row per distinct captured property name, holding its values and the chosen option.
        /// Changing the option rebuilds ValueOptions.
        /// </summary>
        public class PropertyOption : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>表示标记属性为无效属性的编号。</summary>
            public const long INVALID_ID = -1;

            public PropertyOption(long categoryID, string name, System.Collections.Generic.List<string> values)
            {
                this.CategoryID = categoryID;
                this.Name = name;
                this.Values = values;
            }
            public long CategoryID { get; private set; }

            /// <summary>
            /// 获取或设置捕获的商品属性名称。
            /// </summary>
            public string Name { get; private set; }

            /// <summary>
            /// (只读属性)采集属性值的列表。
            /// </summary>
            public System.Collections.Generic.List<string> Values { get; private set; }

            /// <summary>
            /// 获取或设置所有属性值选项相关联集合。
            /// </summary>
            public System.Collections.Generic.List<PropertyValueOption> ValueOptions
            {
                get { return _valueOptions; }
                set
                {
                    if (_valueOptions != value)
                    {
                        _valueOptions = value;
                        this.OnPropertyChanged("ValueOptions");
                    }
                }
            }

            /// <summary>
            /// 获取或设置对应属性选项。
            /// </summary>
            public AttributeOption SelectedAttributeOption
            {
                get { return _selectedAttributeOption; }
                set
                {
                    if (_selectedAttributeOption != value)
                    {
                        _selectedAttributeOption = value;
                        this.OnPropertyChanged("SelectedAttributeOption");
                        // Create returns null for Custom or Invalid, so ValueOptions is null for
                        // every option except System.
                        this.ValueOptions = PropertyValueOption.Create(this, this.SelectedAttributeOption, this.Values);
                    }
                }
            }

            /// <summary>
            /// Explicit accessors store handlers in a private delegate field, which allows that
            /// field to carry the NonSerialized attribute.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private System.Collections.Generic.List<PropertyValueOption> _valueOptions;
            private AttributeOption _selectedAttributeOption;
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
        }

        public class PropertyValueOption
        {
            /// <summary>
            /// Each value gets its own attribute, cloned in Create, so binding stored mapping
            /// values to one value does not affect the others.
            /// </summary>
            private PropertyValueOption(PropertyOption owner, string value, AliProductAttribute2 productAttribute)
            {
                this.Owner = owner;
                this.Value = value;
                this.ProductAttribute = productAttribute;
                var mapping = new MappingBLL();
                var list = mapping.ReadAttributeValue(this.Owner.CategoryID, this.Owner.Name, this.Value);
                // A stored mapping for this category, name and value is bound to the attribute.
                // With none, an input-type attribute is pre-filled with the captured text.
                if (list != null)
                    this.ProductAttribute.Bind(list);
                else if (this.ProductAttribute is AliProductAttribute2ForInput)
                {
                    AliProductAttribute2ForInput tmp = (AliProductAttribute2ForInput)this.ProductAttribute;
                    tmp.Value = value;
                }
            }

            public static System.Collections.Generic.List<PropertyValueOption> Create(PropertyOption owner, AttributeOption attrbuteOption, System.Collections.Generic.List<string> valueList)
            {
                if (attrbuteOption != null && attrbuteOption.OptionType == AttributeOptionType.System)
                {
                    System.Collections.Generic.List<PropertyValueOption> result = new System.Collections.Generic.List<PropertyValueOption>();
                    foreach (string value in valueList)
                    {
                        // Clone gives each captured value its own copy of the attribute.
                        result.Add(new PropertyValueOption(owner, value, attrbuteOption.ProductAttribute.Clone()));
                    }
                    return result;
                }
                return null;
            }

            public PropertyOption Owner { get; private set; }

            /// <summary>
            /// (只读属性)获取属性值。
            /// </summary>
            public string Value { get; private set; }

            public AliProductAttribute2 ProductAttribute { get; private set; }
        }

        #region Sku属性
        /// <summary>
        /// Holds visibility text, "Visible" or "Collapsed", and starts as "Visible".
        /// </summary>
        public string IsShowMatch
        {
            get { return _isShowMatch; }
            set
            {
                if (_isShowMatch != value)
                {
                    _isShowMatch = value;
                    OnPropertyChanged("IsShowMatch");
                }
            }
        }

        public MatchSkuPropertyData[] MatchPropertys
        {
            get { return _matchPropertys; }
            set
            {
                if (_matchPropertys != value)
                {
                    _matchPropertys = value;
                    OnPropertyChanged("MatchPropertys");
                }
            }
        }

        private string _isShowMatch = "Visible";

        /// <summary>
        /// Runs initData on a worker thread and clears the wait state in DefaultCallBack. Needs
        /// SkuAttributes from InitDatas, since setSkuProperty iterates it.
        /// </summary>
        public void InidSkuData()
        {
            IsWaiting = true;
            WaitMessage = CaptureLang.InitializingDatas;
            ThreadProxy.Execute(initData, DefaultCallBack);
        }

        /// <summary>
        /// A null result is tolerated; only an error reported by ThreadProxy is shown.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            WaitMessage = string.Empty;
            if (result != null && result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }

        }

        /// <summary>
        /// Builds one match row per SKU attribute in Spec order. Every row receives the same
        /// captured choices and the same captured price list.
        /// </summary>
        private void setSkuProperty()
        {
            List<MatchSkuPropertyData> list = new List<MatchSkuPropertyData>();
            foreach (AliProductAttribute2ForSku sku in SkuAttributes)
            {
                MatchSkuPropertyData item = new MatchSkuPropertyData();
                ProductProperty firstproperty = new ProductProperty();
                //第一个的采集属性
                firstproperty.PropertyName = "请选择";
                // The "请选择" placeholder is always the first choice, followed by the product's
                // filtered SKU properties when there are any.
                List<ProductProperty> plist = new List<ProductProperty>();
                plist.Add(firstproperty);
                if (OldProduct.FilterSkuPropertys != null && OldProduct.FilterSkuPropertys.Length > 0)
                {
                    plist.AddRange(OldProduct.FilterSkuPropertys);
                }
                item.CapturePropertyList = plist.ToArray();
                item.SkuAttribute = sku;
                item.CaptureSkuPricePro = OldProduct.PriceSkuList;
                list.Add(item);
            }
            MatchPropertys = list.ToArray();
        }

        /// <summary>
        /// Errors are caught here and shown in a message box, so DefaultCallBack sees no error from
        /// this step.
        /// </summary>
        private void initData()
        {
            try
            {
                setSkuProperty();
                if (MatchPropertys != null && MatchPropertys.Length > 0)
                {
                    MappingBLL mBLL = new MappingBLL();
                    // All rows share the same capture list, so the first row's list stands for
                    // every row.
                    List<ProductProperty> properlist = MatchPropertys.FirstOrDefault().CapturePropertyList.ToList();
                    foreach (ProductProperty pitem in properlist)
                    {
                        long attrid = mBLL.ReadAttributeName(this.AliProductConvert.CategoryId, pitem.PropertyName);
                        // A captured property name is preselected only when its stored mapping
                        // points at one of this category's SKU attributes. The row for that
                        // attribute then gets the property as its selection.
                        if (SkuAttributes.FirstOrDefault(s => s.Id == attrid) != null)
                        {
                            MatchSkuPropertyData model = MatchPropertys.FirstOrDefault(p => p.SkuAttribute.Id == attrid);
                            model.SelectProperty = model.CapturePropertyList.Where(c => c.PropertyName == pitem.PropertyName).Take(1).ToArray();
                            // Captured values are comma-separated, for example "Red,Blue" is
                            // looked up as "Red" and "Blue" separately.
                            string[] CaptureValueArray = pitem.PropertyValueName.Split(',');
                            for (int i = 0; i < CaptureValueArray.Length; i++)
                            {
                                string captureValue = CaptureValueArray[i];
                                List<AliProductProperty> propertyList = mBLL.ReadAttributeValue(this.AliProductConvert.CategoryId, pitem.PropertyName, captureValue);
                                if (propertyList != null)
                                {
                                    CaptureValues model2 = model.MatchAttributeValue.FirstOrDefault(v => v.CaptureAttributeValue == captureValue);
                                    // The Ali value whose Id equals the first stored mapping
                                    // entry's AttrValueId is preselected; values without a stored
                                    // mapping are left alone.
                                    model2.SelectAliAttributeValue = model2.AliAttributeValue.FirstOrDefault(a => a.Id == propertyList.First().AttrValueId);
                                }
                            }
                        }
                    }
                    if (File.Exists(Route()))
                    {
                        // Restores the saved IsCustom flag onto the row whose SKU attribute has
                        // CustomizedName set, using the file written by RecordIsOrNoPreservation.
                        MatchSkuPropertyData model = MatchPropertys.Where(m => m.SkuAttribute.CustomizedName == true).FirstOrDefault();
                        model.IsCustom = Convert.ToBoolean(File.ReadAllText(Route(), Encoding.UTF8));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>保存是否自定义记录的文件的文件路径</summary>
        private string Route()
        {
            return System.IO.Path.Combine(AliCaptureSettingPath, "RecordIsOrNoPreservation.txt");
        }

        /// <summary>记录当前自定义属性自定义的状态</summary>
        public void RecordIsOrNoPreservation()
        {
            // Writes the IsCustom flag of the row whose attribute has CustomizedName set, so
            // initData can restore it next time.
            MatchSkuPropertyData model = MatchPropertys.Where(m => m.SkuAttribute.CustomizedName == true).FirstOrDefault();
            File.WriteAllText(Route(), model.IsCustom.ToString());
        }

        /// <summary>
        /// Does nothing until MatchPropertys has been built. Otherwise it saves the custom flag,
        /// validates the rows, and either rebuilds the product's SKU lists or throws an Exception
        /// carrying every error message.
        /// </summary>
        public void SetAliProductSkuProper()
        {
            if (MatchPropertys != null)
            {
                //保存当前自定义属性的状态
                RecordIsOrNoPreservation();
                string errormessage = string.Empty;
                // Joins each row's non-blank Error, one per line, into a single message.
                errormessage = MatchPropertys.Where(m => !string.IsNullOrWhiteSpace(m.Error)).Aggregate(string.Empty,
                       (current, item) => current + item.Error + Environment.NewLine);

                List<string> list = new List<string>();

                foreach (MatchSkuPropertyData mitem in MatchPropertys)
                {
                    // Rows without a selection are skipped; a selection without a value list adds
                    // null. The list therefore only lines up with the rows when every row has a
                    // selection.
                    if (mitem.SelectProperty != null && mitem.SelectProperty.Length > 0)
                    {
                        if (mitem.SelectProperty[0].PropertyValueName == null)
                        {
                            list.Add(null);
                            continue;
                        }
                        list.Add(mitem.SelectProperty[0].PropertyName);
                    }
                }
                // Only the first two entries are compared: for example ["Color", "Color"] adds
                // "Color" followed by the RepeatSelection text.
                if (list.Count > 1)
                {
                    if (!string.IsNullOrWhiteSpace(list[0]))
                    {
                        if (list[0] == list[1]) errormessage = errormessage + (list[0]) + CaptureLang.RepeatSelection + Environment.NewLine;
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(list[1]))
                        {
                            if (list[0] == list[1]) errormessage = errormessage + (list[0]) + CaptureLang.RepeatSelection + Environment.NewLine;
                        }
                    }
                }

                if (string.IsNullOrWhiteSpace(errormessage))
                {
                    try
                    {
                        MappingBLL mBLL = new MappingBLL();
                        List<AliProductSkuProperty> skuSpecCode = new List<AliProductSkuProperty>();
                        //记录多规格属性的SPECCODE
                        foreach (var item in SkuAttributes)
                        {

                            // For the SKU attribute with the fixed id 200007763, every selected
                            // item goes straight into the SKU list, without a captured match.
                            if (item.Id == 200007763)
                            {
                                if (item.SelectedItems != null)
                                {
                                    foreach (var _curItem in item.SelectedItems)
                                    {
                                        skuSpecCode.Add(new AliProductSkuProperty(item.Id, _curItem.Id));
                                    }
                                }
                            }
                        }

                        foreach (MatchSkuPropertyData mitem in MatchPropertys)
                        {
                            if (mitem.MatchAttributeValue != null)
                            {
                                foreach (CaptureValues aitem in mitem.MatchAttributeValue)
                                {
                                    if (aitem.SelectAliAttributeValue != null)
                                    {
                                        // Each matched Ali value becomes a SKU property carrying
                                        // the custom name and image. The pairing is saved against
                                        // the row's selected captured name and value, so initData
                                        // can preselect it next time.
                                        AliProductSkuProperty skuPro = new AliProductSkuProperty(mitem.SkuAttribute.Id, aitem.SelectAliAttributeValue.Id);
                                        skuPro.CustomAttrValue = aitem.CustomAttrValName;
                                        skuPro.CustomImage = aitem.CustomImage;
                                        skuSpecCode.Add(skuPro);
                                        List<AliProductProperty> templist = new List<AliProductProperty>();
                                        templist.Add(new AliProductProperty(mitem.SkuAttribute.Id, aitem.SelectAliAttributeValue.Id));
                                        mBLL.SaveAttribute(this.AliProductConvert.CategoryId, mitem.SelectProperty[0].PropertyName,
                                            aitem.CaptureAttributeValue, mitem.SkuAttribute.Id, templist.ToList());
                                    }
                                }
                            }
                        }

                        //将内存中保存的属性进行排序，主要针对多规格属性顺序的改变
                        AliProductAttribute2ForSku[] productAttributes = SkuAttributes.ToArray();
                        //父子sku属性，设置子属性已入多规格
                        List<AliProductSkuProperty> skuPropertyList = new List<AliProductSkuProperty>(skuSpecCode.Count);
                        List<List<AliProductSkuProperty>> fatSonProperty = new List<List<AliProductSkuProperty>>();
                        // Reorders the collected SKU properties by attribute order (Spec) and then
                        // by each attribute's value order. Each attribute with at least one
                        // selected value forms one group.
                        foreach (AliProductAttribute2ForSku attribute in productAttributes)
                        {
                            List<AliProductSkuProperty> fatSonTempList = new List<AliProductSkuProperty>();
                            foreach (AliProductAttributeValue2 attrValue in attribute.Values)
                            {
                                AliProductSkuProperty item = skuSpecCode.FirstOrDefault(s => s.AttrId == attribute.Id && s.AttrValueId == attrValue.Id);
                                if (item != null) fatSonTempList.Add(item);
                            }
                            if (fatSonTempList.Count > 0)
                            {
                                skuPropertyList.AddRange(fatSonTempList);
                                fatSonProperty.Add(fatSonTempList);
                            }
                        }
                        var propertyList = AliProductConvert.SkuPriceList;
                        #region 父子sku转换
                        List<AliProductSkuPrice> listPrice = new List<AliProductSkuPrice>();
                        if (fatSonProperty.Count > 0)
                        {
                            // combinationCounts[i] is the number of combinations from group i
                            // onward. For group sizes [2, 3] it is [6, 3, 1].
                            int[] combinationCounts = new int[fatSonProperty.Count + 1];
                            combinationCounts[fatSonProperty.Count] = 1;
                            for (int i = fatSonProperty.Count - 1; i >= 0; --i)
                            {
                                combinationCounts[i] = combinationCounts[i + 1] * fatSonProperty[i].Count;
                            }
                            // Index i is decoded as mixed-radix digits: for sizes [2, 3], i = 4
                            // gives group 0 index 4 % 6 / 3 = 1 and group 1 index 4 % 3 / 1 = 1.
                            // All 6 pairs come out in order.
                            for (int i = 0; i < combinationCounts[0]; ++i)
                            {
                                AliProductSkuProperty[] combination = new AliProductSkuProperty[fatSonProperty.Count];
                                for (int j = 0; j < fatSonProperty.Count; ++j)
                                {
                                    combination[j] = fatSonProperty[j][i % combinationCounts[j] / combinationCounts[j + 1]];
                                }
                                // Every combination starts at the product's single price.
                                AliProductSkuPrice skuPrice = new AliProductSkuPrice(combination) { SkuPrice = AliProductConvert.ProductPrice };
                                listPrice.Add(skuPrice);
                            }
                            AliProductConvert.SkuPropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuProperty>(skuPropertyList);
                            // The SKU lists are replaced only when at least one group exists; with
                            // no selections the product keeps its earlier SKU lists.
                            AliProductConvert.SkuPriceList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuPrice>(listPrice);
                        }

                        #endregion

                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                else
                {
                    // Validation errors abort before any mapping is saved or the product is
                    // changed.
                    throw new Exception(errormessage);
                }
            }
        }

        /// <summary>翻译一个采集属性的属性值（MatchingProduct 每行的“翻译”）</summary>
        public void Translate(MatchSkuPropertyData property)
        {
            IsWaiting = true;
            this.WaitMessage = "正在翻译...";
            // Translates one match row from zh to en on a worker thread and clears the wait state
            // when done.
            ThreadProxy.Execute(() => property.Translate("zh", "en"), result =>
            {
                IsWaiting = false;
                this.WaitMessage = string.Empty;
            });
        }

        /// <summary>采集属性有多个属性值时，自动点击翻译后，再进行sku配对</summary>
        public void Translate()
        {
            IsWaiting = true;
            this.WaitMessage = "正在翻译...";
            ThreadProxy.Execute(() =>
            {
                //只翻译自定义属性
                MatchSkuPropertyData model = this.MatchPropertys.Where(m => m.IsCustom == true).FirstOrDefault();
                // Only the first row with IsCustom set is translated.
                model.Translate("zh", "en");
            }, result =>
            {
                IsWaiting = false;
                this.WaitMessage = string.Empty;
            });
        }
        #endregion
    }
}
