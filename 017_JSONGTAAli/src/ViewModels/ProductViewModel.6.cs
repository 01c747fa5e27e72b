/*
 * Swaps a product's image URLs for translated ones that the user picks in a dialog.
 * TranslateImages gathers the product's image URLs through GetAllImage, groups them by target
 * language, and opens an Images dialog on the UI thread. If the dialog is confirmed, it walks the
 * main images, the SKU custom images and each locale's mobile and web detail blocks. Each URL with
 * a checked entry holding a non-blank TranslatedImagesUrl is replaced by that URL. Main and SKU
 * images are looked up under the English entry, and detail images under their locale's language.
 * The product is changed in place, and URLs without a usable translation stay as they were.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MelroDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Controls;
using JSON.GTA.Ali.API;
using System.IO;
using System.Web;
using System.Text.RegularExpressions;
using System.Windows;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 阿里产品视图模型
    /// </summary>
    public partial class ProductViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Nothing is changed unless the dialog returns true, so cancelling leaves Value as it was.
        /// Every lookup below follows the same two steps: find the dialog's data for a language,
        /// then the first checked entry of Main type whose InitialImagesUrl equals the current URL.
        /// If no entry matches, the null-conditional yields a null TranslatedImagesUrl, and the
        /// blank test skips that URL.
        /// </summary>
        public void TranslateImages(AliProduct Value) 
        {
            Dictionary<LanguagesEnum, string[]> Dictionaryimages;
            List<string> images;
            // GetAllImage fills both out values from Value. The flat list is filed under English
            // below, next to whatever per-language arrays the dictionary already holds.
            GetAllImage(Value,out images, out Dictionaryimages);
            if (images.IsEmptyAndGreaterThanZero())
            {
                
                // Dictionary.Add throws if English is already a key. GetAllImage must therefore
                // not return an English entry in the dictionary when it also returns a non-empty
                // list.
                Dictionaryimages.Add(LanguagesEnum.English, images.ToArray());
            }
            if (Dictionaryimages.IsEmptyAndGreaterThanZero() )
            {
                // Invoke runs the dialog synchronously on the UI thread, where WPF windows must be
                // created. The method returns only after the dialog has closed and every
                // replacement is done.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var imagesQueren = new Images(Dictionaryimages,ShopType.Ali);
                    if (imagesQueren.ShowDialog() == true)
                    {
                        // Main images and SKU images are matched only against the English data,
                        // whatever locale the product has.
                        if (Value.Images.IsEmptyAndGreaterThanZero())
                        {
                            // The array is copied to a list so that elements can be swapped, and
                            // the whole property is then reassigned. For example, with [a.jpg,
                            // b.jpg] where only b.jpg has a checked translation t.jpg, the result
                            // is [a.jpg, t.jpg].
                            var imagesList = Value.Images.ToList();
                            var i = 0;
                            while (i < imagesList.Count)
                            {
                                // Blank URLs are left alone and never looked up.
                                if (!string.IsNullOrWhiteSpace(imagesList[i].ImageUri))
                                {
                                    if (!string.IsNullOrWhiteSpace(imagesQueren.datas.FirstOrDefault(o => o.TargetLang==LanguagesEnum.English).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == imagesList[i].ImageUri && o.Type == ImagesDataType.Main)?.TranslatedImagesUrl))
                                    {
                                        // A new AliProductImage is built from the translated URL
                                        // instead of editing the existing one, so only the copied
                                        // list sees the change.
                                        imagesList[i] = AliProductImage.Create(imagesQueren.datas.FirstOrDefault(o => o.TargetLang == LanguagesEnum.English).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == imagesList[i].ImageUri && o.Type == ImagesDataType.Main).TranslatedImagesUrl);
                                    }
                                }
                                i++;
                            }
                            Value.Images = imagesList.ToArray();

        
                        }
                        if (Value.SkuPropertyList.IsEmptyAndGreaterThanZero())
                        {
                            var skuPropertyList = Value.SkuPropertyList.ToList();
                            // Assigning item.CustomImage sets a property on the element and does
                            // not modify the list, so the foreach stays valid while it runs.
                            foreach (var item in skuPropertyList)
                            {
                                if (!string.IsNullOrWhiteSpace(item.CustomImage?.ImageUri))
                                {
                                    if (!string.IsNullOrWhiteSpace(imagesQueren.datas.FirstOrDefault(o => o.TargetLang == LanguagesEnum.English).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == item.CustomImage.ImageUri && o.Type == ImagesDataType.Main)?.TranslatedImagesUrl))
                                    {
                                        item.CustomImage = AliProductImage.Create(imagesQueren.datas.FirstOrDefault(o => o.TargetLang == LanguagesEnum.English).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == item.CustomImage.ImageUri && o.Type == ImagesDataType.Main)?.TranslatedImagesUrl);
                                    }
                                }
                            }
                            // The copied list is wrapped in a fresh ReadOnlyCollection and set
                            // back on the product.
                            Value.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(skuPropertyList);
                        }
                        if (Value.DetailSourceList.IsEmptyAndGreaterThanZero())
                        {
                            var deTailLocaleList = Value.DetailSourceList.ToList();
                            foreach (var item in deTailLocaleList)
                            {
                                // The locale's language is worked out once and then used for every
                                // lookup in both the mobile and the web blocks of this locale.
                                LanguagesEnum TargelianData = DeTailLocale.LanguagesConvert(item.LocaleType);

                                // Mobile detail handles only the two image-bearing block types.
                                // HTML blocks are rewritten only in the web detail.
                                if (item?.MobileDetail != null && item.MobileDetail.IsEmptyAndGreaterThanZero())
                                {

                                    for (int i = 0; i < item.MobileDetail.Count(); i++)
                                    {
                                        // Image blocks are edited in place: ImgUrl is set on the
                                        // existing image objects, and no new list is built.
                                        if (item.MobileDetail[i] is ProductDetailNewForImge)
                                        {
                                            var ddd = item.MobileDetail[i] as ProductDetailNewForImge;

                                            if (ddd.Images.IsEmptyAndGreaterThanZero())
                                            {
                                                foreach (var image in ddd.Images)
                                                {

                                                    if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(imagesQueren.datas.FirstOrDefault(o => o.TargetLang == TargelianData).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Main)?.TranslatedImagesUrl))
                                                        {
                                                            image.ImgUrl = imagesQueren.datas.FirstOrDefault(o => o.TargetLang == TargelianData).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Main)?.TranslatedImagesUrl;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (item.MobileDetail[i] is ProductDetailNewFroTextImage)
                                        {
                                            // Text-and-image blocks carry an Images collection
                                            // like pure image blocks, so they get the same URL
                                            // swap.
                                            var ddd = item.MobileDetail[i] as ProductDetailNewFroTextImage;

                                            if (ddd.Images.IsEmptyAndGreaterThanZero())
                                            {
                                                foreach (var image in ddd.Images)
                                                {

                                                    if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(imagesQueren.datas.FirstOrDefault(o => o.TargetLang == TargelianData).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Main)?.TranslatedImagesUrl))
                                                        {
                                                            image.ImgUrl = imagesQueren.datas.FirstOrDefault(o => o.TargetLang == TargelianData).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Main)?.TranslatedImagesUrl;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                                // Web detail repeats the mobile handling and adds a branch for raw
                                // HTML blocks.
                                if (item?.WebDetail!=null && item.WebDetail.IsEmptyAndGreaterThanZero())
                                {
                                    for (int i = 0; i < item.WebDetail.Count(); i++)
                                    {

                                        if (item.WebDetail[i] is ProductDetailNewForImge)
                                        {
                                            var ddd = item.WebDetail[i] as ProductDetailNewForImge;

                                            if (ddd.Images.IsEmptyAndGreaterThanZero())
                                            {
                                                foreach (var image in ddd.Images)
                                                {

                                                    if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(imagesQueren.datas.FirstOrDefault(o => o.TargetLang == TargelianData).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Main)?.TranslatedImagesUrl))
                                                        {
                                                            image.ImgUrl = imagesQueren.datas.FirstOrDefault(o => o.TargetLang == TargelianData).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Main)?.TranslatedImagesUrl;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (item.WebDetail[i] is ProductDetailNewFroTextImage)
                                        {
                                            var ddd = item.WebDetail[i] as ProductDetailNewFroTextImage;

                                            if (ddd.Images.IsEmptyAndGreaterThanZero())
                                            {
                                                foreach (var image in ddd.Images)
                                                {

                                                    if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(imagesQueren.datas.FirstOrDefault(o => o.TargetLang == TargelianData).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Main)?.TranslatedImagesUrl))
                                                        {
                                                            image.ImgUrl = imagesQueren.datas.FirstOrDefault(o => o.TargetLang == TargelianData).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Main)?.TranslatedImagesUrl;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (item.WebDetail[i] is ProductDetailNewForHtml)
                                        {
                                            // For HTML blocks the URLs exist only inside markup,
                                            // so they are found with a regex instead of through an
                                            // Images collection.
                                            var ddd = item.WebDetail[i] as ProductDetailNewForHtml;

                                            if (ddd != null &&!string.IsNullOrWhiteSpace(ddd.Contents))
                                            {
                                                // Group 1 captures the quoted src value of an img
                                                // tag. The lazy .*? stops at the first src after the
                                                // tag name. For example, <IMG class="x"
                                                // src="a/1.jpg"> gives a/1.jpg.
                                                string strRegex = "<img.*?src=\"([^\"]+)\"";
                                                // Singleline lets .*? run across line breaks inside
                                                // a tag, and IgnoreCase accepts IMG or SRC in any
                                                // case.
                                                Regex regex = new Regex(strRegex, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase);
                                                // Matches works on the string that Contents held
                                                // when it was called. Reassigning Contents inside
                                                // the loop therefore does not change which matches
                                                // are visited.
                                                foreach (Match match in regex.Matches(ddd.Contents))
                                                {


                                                    if (!string.IsNullOrWhiteSpace(match.Groups[1].Value))
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(imagesQueren.datas.FirstOrDefault(o=>o.TargetLang==TargelianData).SelectChecked.FirstOrDefault(o=>o.InitialImagesUrl==match.Groups[1].Value&&o.Type==ImagesDataType.Main)?.TranslatedImagesUrl))
                                                        {
                                                            // String.Replace swaps every occurrence of that URL
                                                            // text in Contents, not just this match. When the
                                                            // same URL appears again later, the later match
                                                            // finds nothing left to replace.
                                                            ddd.Contents = ddd.Contents.Replace(match.Groups[1].Value, imagesQueren.datas.FirstOrDefault(o => o.TargetLang == TargelianData).SelectChecked.FirstOrDefault(o => o.InitialImagesUrl == match.Groups[1].Value && o.Type == ImagesDataType.Main)?.TranslatedImagesUrl);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                           
                            // The locale list is reassigned as a new ReadOnlyCollection, like the
                            // SKU list. Detail blocks were already changed in place inside it.
                            Value.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(deTailLocaleList);
                        }
                    }
                }));

            }
            else
            {
                // Shown when neither the flat list nor the per-language dictionary yielded any
                // image, so the dialog is never opened. The message says the images to translate
                // are empty.
                MessageBoxHelper.ShowMessage("所需要翻译图片为空");
            }
        }
    }
}
