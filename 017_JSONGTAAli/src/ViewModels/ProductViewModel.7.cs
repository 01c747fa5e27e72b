/*
 * Declares the shared RelayCommand objects of the product view model, three category forecast
 * lists, and helpers that turn a product into a new draft and rewrite its image addresses. When
 * CategoryForecastVisible changes, all three forecast lists are cleared. If the new value is true,
 * CategoryForecast runs through ThreadProxy and splits the result into a list that fits a width
 * budget and an overflow list. ProductConvert strips identity, online state and reference costs
 * from a product, rebuilds its SKU objects, blanks non-English text, and assigns the product to
 * Value. GetAllImage sends every image URL through ALiImages.AliimageUploadTempImage in place and
 * returns the resulting URLs grouped by language.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using GTA.AliTranslate.SdkModel;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Controls;
using System.IO;
using GTA.Collect.Model;
using JSON.GTA.API.Contract;
using System.Collections.ObjectModel;
using System.Windows;
using HtmlAgilityPack;
using JSON.GTA.Utilities;
using WebSocket4Net;
using System.Windows.Documents;

namespace JSON.GTA.Ali.ViewModels
{
    public partial class ProductViewModel : INotifyPropertyChanged, IDisposable
    {
        public static int a = 22;

        #region Command

        #region 保存商品
        /// <summary>
        /// The three save commands all use CanProcessProduct as their can-execute check, so the
        /// same condition enables or disables them together. Being static readonly, one command
        /// instance is shared by every ProductViewModel and is typed to receive a ProductViewModel
        /// parameter.
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> ProductSave =
            new RelayCommand<ProductViewModel>(ProductSaveExecuted, CanProcessProduct);

        public static readonly RelayCommand<ProductViewModel> ProductSaveDraft =
            new RelayCommand<ProductViewModel>(ProductSaveDraftExecuted, CanProcessProduct);

        public static readonly RelayCommand<ProductViewModel> ProductSaveAndPublish =
            new RelayCommand<ProductViewModel>(ProductSaveAndPublishExecuted, CanProcessProduct);
        #endregion

        #region 从主页另存为
        /// <summary>
        /// Save-as uses the same CanProcessProduct check as the save commands.
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> ProductSaveAs =
            new RelayCommand<ProductViewModel>(ProductSaveAsExecuted, CanProcessProduct);
        #endregion

        #region 产品重置
        /// <summary>
        /// Reset has its own can-execute check, ProductResetCanExecute, rather than
        /// CanProcessProduct.
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> ProductReset
            = new RelayCommand<ProductViewModel>(ProductResetExecuted, ProductResetCanExecute);
        #endregion

        #region 刷新汇率
        /// <summary>
        /// RefreshCurrency, SelectAll and Inverse are built with only an executed handler; no
        /// can-execute delegate is passed.
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> RefreshCurrency = new RelayCommand<ProductViewModel>(RefreshCurrencyExecuted);
        #endregion

        #region SelectAll
        public static readonly RelayCommand<ProductViewModel> SelectAll = new RelayCommand<ProductViewModel>(SelectAllExecuted);
        #endregion

        #region Inverse
        public static readonly RelayCommand<ProductViewModel> Inverse = new RelayCommand<ProductViewModel>(InverseExecuted);
        #endregion

        #region 产品同步
        /// <summary>
        /// Unlike most commands here, this field is static but not readonly, so the shared instance
        /// can be reassigned; OpenImageFolder below is declared the same way.
        /// </summary>
        public static RelayCommand<ProductViewModel> ProductSynchronization = new RelayCommand<ProductViewModel>(ProductSynchronizationExecuted, CanProductSynchronizationExecute);
        #endregion
        #region 用谷歌翻译 And  百度翻译
        /// <summary>
        /// 用谷歌翻译
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> Translate = new RelayCommand<ProductViewModel>(TranslateExecuted, CanProcessProduct);
        /// <summary>
        /// Static, so one value is shared across every ProductViewModel instance rather than kept
        /// per product.
        /// </summary>
        private static bool isMultilin = false;
        #endregion
        #region 打开图片目录
        public static RelayCommand<ProductViewModel> OpenImageFolder = new RelayCommand<ProductViewModel>(OpenImageFolderExecuted, OpenImageFolderCanExceute);
        #endregion

        #region 更新图片
        /// <summary>
        /// Updating images and the prohibited-goods check both use CanProcessProduct, like the save
        /// commands.
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> UpdateImages = new RelayCommand<ProductViewModel>(UpdateImagesExecuted, CanProcessProduct);
        #endregion

        #region 禁售商品检测
        public static readonly RelayCommand<ProductViewModel> QueryProhibited =
            new RelayCommand<ProductViewModel>(QueryProhibitedExecuted, CanProcessProduct);
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Holds every forecast entry in the order returned. The setter compares by reference, so
        /// reassigning the same list instance raises no PropertyChanged, and changes made inside an
        /// existing list are not announced.
        /// </summary>
        public List<AliProductCategory> AllCategoryForecasts
        {
            get { return _allCategoryForecasts; }
            set
            {
                if (_allCategoryForecasts != value)
                {
                    _allCategoryForecasts = value;
                    OnPropertyChanged("AllCategoryForecasts");
                }
            }
        }

        /// <summary>
        /// Holds the forecast entries that fit within the width budget computed in
        /// CategoryForecast.
        /// </summary>
        public List<AliProductCategory> CategoryForecasts
        {
            get { return _categoryForecasts; }
            set
            {
                if (_categoryForecasts != value)
                {
                    _categoryForecasts = value;
                    OnPropertyChanged("CategoryForecasts");
                }
            }
        }

        /// <summary>
        /// Holds the forecast entries that did not fit within the width budget of
        /// CategoryForecasts.
        /// </summary>
        public List<AliProductCategory> MoreCategoryForecasts
        {
            get { return _moreCategoryForecasts; }
            set
            {
                if (_moreCategoryForecasts != value)
                {
                    _moreCategoryForecasts = value;
                    OnPropertyChanged("MoreCategoryForecasts");
                }
            }
        }

        /// <summary>
        /// Changing this flag, in either direction, reruns CategoryForecast. Assigning the value it
        /// already has does nothing.
        /// </summary>
        public bool CategoryForecastVisible
        {
            get { return _categoryForecastVisible; }
            set
            {
                if (_categoryForecastVisible != value)
                {
                    _categoryForecastVisible = value;
                    OnPropertyChanged("CategoryForecastVisible");
                    // Runs after the field is stored at the line above, because CategoryForecast
                    // reads CategoryForecastVisible to decide whether to query; switching it off
                    // only clears the lists.
                    CategoryForecast();
                }
            }
        }
        /// <summary>
        /// 来文类目预测
        /// </summary>
        public void CategoryForecast()
        {
            // The lists are cleared first so results from an earlier product do not linger. When
            // the panel is hidden, this clearing is the whole effect.
            CategoryForecasts = null;
            MoreCategoryForecasts = null;
            AllCategoryForecasts = null;
            // The work is handed to ThreadProxy.Execute as a delegate plus a completion callback;
            // any error reported in that callback's result is shown in a message box.
            if (CategoryForecastVisible)
                ThreadProxy.Execute(() =>
                {
                    // With no current product, nothing is queried and all three lists stay null.
                    if (Value != null)
                    {
                        #region 获取待预测类目的产品名称
                        string productName = Value.Subject;
                        #endregion
                        #region 获取待预测类目的产品图片
                        // Takes the first image with a non-blank ImageUri. The null-conditional
                        // chain yields null when Images is null or no entry qualifies, and that
                        // null is passed on to the forecast.
                        string productPictures = Value.Images?.Where(s =>
                            s != null && !string.IsNullOrWhiteSpace(s.ImageUri))?.FirstOrDefault()?.ImageUri; ;
                        #endregion
                        #region 类目预测
                        // productCategory performs the forecast from the subject and the picture
                        // URL; the split below runs only when ret passes
                        // IsEmptyAndGreaterThanZero.
                        List<AliProductCategory> ret = productCategory.CategoryForecast(productName, productPictures);
                        if (ret.IsEmptyAndGreaterThanZero())
                        {
                            List<AliProductCategory> aliProductCategory0 = new List<AliProductCategory>();
                            List<AliProductCategory> aliProductCategory1 = new List<AliProductCategory>();
                            List<AliProductCategory> aliProductCategory2 = new List<AliProductCategory>();
                            ///权重计算
                            foreach (var item in ret)
                            {
                                // Every entry goes into the full list unchanged; the next lines
                                // decide between the visible list and the overflow list.
                                aliProductCategory2.Add(item);
                                aliProductCategory0.Add(item);
                                // Each entry is tried in the visible list, and it moves to
                                // overflow if the total CnName length times 13.5 exceeds 440. For
                                // name lengths 10, 12, 11 and 5, the totals are 135 and 297, then
                                // 33 characters give 445.5, so the third entry overflows; the
                                // fourth gives 27 characters, 364.5, so it still fits. A later
                                // short name can therefore land before an overflowed longer one.
                                if (aliProductCategory0.Sum(s => s.CnName.Length) * 13.5 > 440)
                                {
                                    aliProductCategory0.Remove(item);
                                    aliProductCategory1.Add(item);
                                }
                            }
                            // Each list is assigned only if it passed the guard; otherwise that
                            // property keeps the null set at the start.
                            if (aliProductCategory0.IsEmptyAndGreaterThanZero())
                            {
                                CategoryForecasts = aliProductCategory0;
                            }
                            if (aliProductCategory1.IsEmptyAndGreaterThanZero())
                            {
                                MoreCategoryForecasts = aliProductCategory1;
                            }
                            if (aliProductCategory2.IsEmptyAndGreaterThanZero())
                            {
                                AllCategoryForecasts = aliProductCategory2;
                            }
                        }
                        #endregion
                    }
                }, result =>
                {
                    // Errors from the forecast are reported to the user; the lists stay as they
                    // were when the failure happened.
                    if (result.HasError)
                    {
                        JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage($"类目预测获取失败：{result.Error.Message}");
                    }
                });
        }
        #endregion

        /// <summary>
        /// 简易保存
        /// </summary>
        /// <param name="sourceProduct"></param>
        public void ProductConvert(AliProduct sourceProduct)
        {
            // Mutates the passed product itself rather than a copy, and that same object becomes
            // Value at the end. Clearing ID, ProductId and OnlineState and setting Draft detaches
            // it from its stored and online identity.
            sourceProduct.ID = 0;
            sourceProduct.ProductId = null;
            sourceProduct.LocalState = LocalState.Draft;
            sourceProduct.OnlineState = null;
            sourceProduct.IsTaobao = false;
            sourceProduct.Diagnosis = null;

            // Only the first source entry survives, rebuilt from its Title and Uri alone; a null
            // or empty list is left as it is.
            if (sourceProduct.SourceList != null && sourceProduct.SourceList.Length > 0)
            {
                sourceProduct.SourceList = new AliProductSource[] { new AliProductSource { Title = sourceProduct.SourceList[0].Title, Uri = sourceProduct.SourceList[0].Uri } };
            }

            // Clears cost and declaration data. This step assumes ProductRefrence is not null.
            sourceProduct.ProductRefrence.TradeNameCN = null;
            sourceProduct.ProductRefrence.CostPrice = null;
            sourceProduct.ProductRefrence.DeclarePrice = null;
            sourceProduct.ProductRefrence.DeclareWeight = null;

            // Each SKU property is recreated with just AttrId, AttrValueId, CustomAttrValue and
            // CustomImage; any other state on the old objects is dropped.
            if (sourceProduct.SkuPropertyList != null)
            {
                var skuPropertyList = new List<AliProductSkuProperty>();
                foreach (var item in sourceProduct.SkuPropertyList)
                {
                    skuPropertyList.Add(new AliProductSkuProperty(item.AttrId, item.AttrValueId)
                    {
                        CustomAttrValue = item.CustomAttrValue,
                        CustomImage = item.CustomImage
                    });
                }
                sourceProduct.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(skuPropertyList);
                // Prices are rebuilt so they reference the new property objects rather than the
                // old ones. Each price property is matched on AttrId and AttrValueId with First,
                // which throws InvalidOperationException if a price names a property missing from
                // the rebuilt list.
                var skuPriceList = new List<AliProductSkuPrice>();
                foreach (var skPrice in sourceProduct.SkuPriceList)
                {
                    // A fresh list is created for each price instead of clearing the old one,
                    // because ReadOnlyCollection wraps the list passed to it. Reusing the old list
                    // would empty the property collection built above.
                    skuPropertyList = new List<AliProductSkuProperty>();
                    foreach (var skuProperty in skPrice.SkuPropertyList)
                    {
                        skuPropertyList.Add(sourceProduct.SkuPropertyList.First(pro => pro.AttrId == skuProperty.AttrId && pro.AttrValueId == skuProperty.AttrValueId));
                    }
                    // Only SkuCode, SkuPrice and IpmSkuStock are carried over to the new price
                    // object.
                    skuPriceList.Add(new AliProductSkuPrice(skuPropertyList)
                    {
                        SkuCode = skPrice.SkuCode,
                        SkuPrice = skPrice.SkuPrice,
                        IpmSkuStock = skPrice.IpmSkuStock,
                    });
                }
                sourceProduct.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(skuPriceList);
            }
            // Subjects whose Name differs from the en_US enum name are set to an empty string, so
            // only the English title remains.
            if (sourceProduct.SubjectList.IsEmptyAndGreaterThanZero())
            {
                foreach (var loc in sourceProduct.SubjectList)
                {
                    if (loc.Name != Locale.en_US.ToString())
                    {
                        loc.Value = "";
                    }
                }
            }

            // For every locale other than en_US, both the web and mobile detail are set to null,
            // leaving only the English description.
            if (sourceProduct.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                foreach (var loc in sourceProduct.DetailSourceList)
                {
                    if (loc.LocaleType != Locale.en_US)
                    {
                        loc.WebDetail = null;
                        loc.MobileDetail = null;
                    }
                }
            }

            // Assigned last, so Value receives the product only after every field has been
            // converted.
            Value = sourceProduct;
        }
        /// <summary>
        /// 获取所有图片
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        private static void GetAllImage(AliProduct Value, out List<string> lates, out Dictionary<LanguagesEnum, string[]> Dictionaryimages)
        {
            // Both outputs are created before any check, so callers always get non-null
            // containers, even for a product without images. In this static method, Value is the
            // parameter, not the instance property.
            lates = new List<string>();
            Dictionaryimages = new Dictionary<LanguagesEnum, string[]>();
            #region Image
            if (Value.Images.IsEmptyAndGreaterThanZero())
            {
                // The array is copied to a list, entries are replaced by index, and the list is
                // written back as an array at the end of the block.
                var imagesList = Value.Images.ToList();
                for (int i = 0; i < imagesList.Count(); i++)
                {
                    if (!string.IsNullOrWhiteSpace(imagesList[i].ImageUri))
                    {
                        // Each non-blank image is replaced by a new AliProductImage built from the
                        // URL returned by AliimageUploadTempImage; a new ALiImages for
                        // AppContext.CurrentShop is built for each image. Entries with blank URIs
                        // are kept unchanged.
                        imagesList[i] = AliProductImage.Create(new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(imagesList[i].ImageUri));
                        // lates records the rewritten URL, keeps only the first occurrence of
                        // each, and preserves the order in which URLs were met.
                        if (lates.FirstOrDefault(o => o == imagesList[i].ImageUri) == null)
                        {
                            lates.Add(imagesList[i].ImageUri);
                        }

                    }
                }
                Value.Images = imagesList.ToArray();
            }
            #endregion
            #region 子SKU images
            if (Value.SkuPropertyList.IsEmptyAndGreaterThanZero())
            {
                // The SKU property objects are changed in place through item.CustomImage; the list
                // is then wrapped in a new ReadOnlyCollection.
                var skuProList = Value.SkuPropertyList.ToList();
                foreach (var item in skuProList)
                {
                    if (!string.IsNullOrWhiteSpace(item?.CustomImage?.ImageUri))
                    {
                        item.CustomImage = AliProductImage.Create(new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(item.CustomImage.ImageUri));
                        if (lates.FirstOrDefault(o => o == item.CustomImage.ImageUri) == null)
                        {
                            lates.Add(item.CustomImage.ImageUri);
                        }
                    }
                }
                Value.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(skuProList);
            }
            #endregion
            #region DetailSourceList
            if (Value.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                var detailSourceList = Value.DetailSourceList.ToList();
                foreach (var item in detailSourceList)
                {
                    // Collects non-English detail URLs for this one locale entry; it is restarted
                    // for each entry of DetailSourceList.
                    List<string> templates = new List<string>();
                    // The mobile detail handles two module types, ProductDetailNewForImge and
                    // ProductDetailNewFroTextImage; for both, each ImgUrl is overwritten with the
                    // rewritten URL.
                    if (item?.MobileDetail != null && item?.MobileDetail.Count() > 0)
                    {
                        for (int i = 0; i < item?.MobileDetail.Count(); i++)
                        {
                            if (item.MobileDetail[i] is ProductDetailNewForImge)
                            {
                                var detailImg = item.MobileDetail[i] as ProductDetailNewForImge;
                                if (detailImg.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var image in detailImg.Images)
                                    {
                                        if (image != null)
                                        {
                                            if (!string.IsNullOrWhiteSpace(image.ImgUrl))
                                            {
                                                image.ImgUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);
                                                // For detail images, the locale decides the
                                                // destination: English URLs join lates, and URLs
                                                // from other languages go into templates for this
                                                // locale.
                                                if (DeTailLocale.LanguagesConvert(item.LocaleType) == LanguagesEnum.English)
                                                {
                                                    if (lates.FirstOrDefault(o => o == image.ImgUrl) == null)
                                                    {
                                                        lates.Add(image.ImgUrl);
                                                    }
                                                }
                                                else
                                                {
                                                    if (templates.FirstOrDefault(o => o == image.ImgUrl) == null)
                                                    {
                                                        templates.Add(image.ImgUrl);
                                                    }
                                                }

                                            }
                                        }
                                    }

                                }
                            }
                            else if (item.MobileDetail[i] is ProductDetailNewFroTextImage)
                            {
                                var detailImg = item.MobileDetail[i] as ProductDetailNewFroTextImage;

                                if (detailImg.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var image in detailImg.Images)
                                    {
                                        if (image != null)
                                        {
                                            if (!string.IsNullOrWhiteSpace(image.ImgUrl))
                                            {
                                                image.ImgUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);
                                                if (DeTailLocale.LanguagesConvert(item.LocaleType) == LanguagesEnum.English)
                                                {
                                                    if (lates.FirstOrDefault(o => o == image.ImgUrl) == null)
                                                    {
                                                        lates.Add(image.ImgUrl);
                                                    }
                                                }
                                                else
                                                {
                                                    if (templates.FirstOrDefault(o => o == image.ImgUrl) == null)
                                                    {
                                                        templates.Add(image.ImgUrl);
                                                    }
                                                }
                                            }

                                        }
                                    }

                                }
                            }
                        }
                    }
                    // The web detail handles the same two image module types plus
                    // ProductDetailNewForHtml, whose img tags are rewritten inside the HTML text.
                    if (item?.WebDetail != null && item.WebDetail.Count() > 0)
                    {
                        for (int i = 0; i < item?.WebDetail.Count(); i++)
                        {
                            if (item.WebDetail[i] is ProductDetailNewForImge)
                            {
                                var detailImg = item.WebDetail[i] as ProductDetailNewForImge;
                                if (detailImg.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var image in detailImg.Images)
                                    {
                                        if (image != null)
                                        {
                                            if (!string.IsNullOrWhiteSpace(image.ImgUrl))
                                            {
                                                image.ImgUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);
                                                if (DeTailLocale.LanguagesConvert(item.LocaleType) == LanguagesEnum.English)
                                                {
                                                    if (lates.FirstOrDefault(o => o == image.ImgUrl) == null)
                                                    {
                                                        lates.Add(image.ImgUrl);
                                                    }
                                                }
                                                else
                                                {
                                                    if (templates.FirstOrDefault(o => o == image.ImgUrl) == null)
                                                    {
                                                        templates.Add(image.ImgUrl);
                                                    }
                                                }
                                            }

                                        }
                                    }

                                }
                            }
                            else if (item.WebDetail[i] is ProductDetailNewFroTextImage)
                            {
                                var detailImg = item.WebDetail[i] as ProductDetailNewFroTextImage;

                                if (detailImg.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var image in detailImg.Images)
                                    {
                                        if (image != null)
                                        {
                                            if (!string.IsNullOrWhiteSpace(image.ImgUrl))
                                            {
                                                image.ImgUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);
                                                if (DeTailLocale.LanguagesConvert(item.LocaleType) == LanguagesEnum.English)
                                                {
                                                    if (lates.FirstOrDefault(o => o == image.ImgUrl) == null)
                                                    {
                                                        lates.Add(image.ImgUrl);
                                                    }
                                                }
                                                else
                                                {
                                                    if (templates.FirstOrDefault(o => o == image.ImgUrl) == null)
                                                    {
                                                        templates.Add(image.ImgUrl);
                                                    }
                                                }
                                            }

                                        }
                                    }

                                }
                            }
                            else if (item.WebDetail[i] is ProductDetailNewForHtml)
                            {
                                var detailHtml = item.WebDetail[i] as ProductDetailNewForHtml;
                                if (detailHtml != null && !string.IsNullOrWhiteSpace(detailHtml.Contents))
                                {
                                    #region query html  完整的匹配的URL        
                                    Regex r = new Regex("<img.*?src=\"([^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                    MatchCollection matches = r.Matches(detailHtml.Contents);
                                    foreach (Match match in matches)
                                    {
                                        if (!string.IsNullOrWhiteSpace(match.Groups[1].Value))
                                        {
                                            var TargetUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(match.Groups[1].Value);
                                            // Replace swaps every occurrence of the old URL in
                                            // Contents, not just this match; when the rewritten
                                            // URL is unchanged, the text is left alone.
                                            if (TargetUrl != match.Groups[1].Value)
                                            {
                                                detailHtml.Contents = detailHtml.Contents.Replace(match.Groups[1].Value, TargetUrl);
                                            }
                                            // The rewritten URL is recorded by language, just as
                                            // for the image modules, whether or not the text
                                            // changed.
                                            if (DeTailLocale.LanguagesConvert(item.LocaleType) == LanguagesEnum.English)
                                            {
                                                if (lates.FirstOrDefault(o => o == TargetUrl) == null)
                                                {
                                                    lates.Add(TargetUrl);
                                                }
                                            }
                                            else
                                            {
                                                if (templates.FirstOrDefault(o => o == TargetUrl) == null)
                                                {
                                                    templates.Add(TargetUrl);
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                }

                            }
                        }
                    }
                    // Only locales that produced URLs get an entry. Dictionary.Add throws
                    // ArgumentException if two detail entries map to the same LanguagesEnum.
                    if (templates.IsEmptyAndGreaterThanZero())
                        Dictionaryimages.Add(DeTailLocale.LanguagesConvert(item.LocaleType), templates.ToArray());
                }
                // The detail entries were modified in place; the list is re-wrapped and assigned
                // back to the product.
                Value.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(detailSourceList);
            }
            #endregion
        }
    }
}
