/*
 * Event handlers for a product editing view. They send description images to an image dialog and
 * write translated URLs back, swap or clear SKU property images, and apply a chosen category. Slow
 * work goes through ThreadProxy.Execute, which takes a work delegate and a completion delegate;
 * the completion delegate clears the view model's IsShowProgress and Message. The image flow makes
 * two passes over one detail list: the first rewrites each image URL through ALiImages and
 * collects the distinct results, and the second shows PrettyPictures and swaps in translated URLs
 * matched against those rewritten ones.
 */
namespace JSON.GTA.Ali.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using JSON.GTA.Ali.ViewModels;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.ControlLibrary.MelroDex;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.CaptureData.AIMapping;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    using AppContext = JSON.GTA.AppContext;

    /// <summary>
    /// Interaction logic for Product.xaml
    /// </summary>
    public partial class Product
    {
        /// <summary>
        /// Works on the description for the current LocaleType only. A Tag of "1" picks WebDetail,
        /// and any other Tag picks MobileDetail. The list is captured by both delegates below, so
        /// the first pass edits its items in place and the second pass reads those edited items.
        /// </summary>
        private void PrettyPictures_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;

            var isPc = true;

            // Tag is compared as text, so only the exact string "1" counts as the web variant.
            if (button.Tag.ToString()!="1") { isPc = false; }

            // If DetailSourceList fails IsEmptyAndGreaterThanZero, a message is shown and no
            // background work or dialog starts.
            if (!_viewModel.Value.DetailSourceList.IsEmptyAndGreaterThanZero())
            {

                MessageBoxHelper.ShowMessage("描述为空");
                return;
            }

            List<ProductDetailNew> datas;

            // Takes the first DetailSourceList entry whose LocaleType matches the view model's
            // current LocaleType.
            if (isPc)
              datas  =_viewModel.Value.DetailSourceList.FirstOrDefault(s => s.LocaleType == _viewModel.Value.LocaleType)
                    .WebDetail;
            else
                datas = _viewModel.Value.DetailSourceList.FirstOrDefault(s => s.LocaleType == _viewModel.Value.LocaleType)
                  .MobileDetail;



            // The chosen web or mobile list gets the same check as the locale list, with the same
            // message and early return.
            if (!datas.IsEmptyAndGreaterThanZero())
            {

                MessageBoxHelper.ShowMessage("描述为空");
                return;
            }
            // Progress is switched on before the work is queued; only the completion delegate
            // switches it off again.
            _viewModel.IsShowProgress = true;
            _viewModel.Message = "正在加载图片....";




            ThreadProxy.Execute(() =>
            {

                // Collects each returned URL once; the list becomes the work result and is what
                // PrettyPictures is shown.
                List<string> initial = new List<string>();



                for (int i = 0; i < datas.Count(); i++)
                {
                  // Each detail item is handled by its runtime type: image blocks and
                  // text-with-image blocks walk their Images, and HTML blocks have img sources
                  // pulled from Contents. Items of any other type add nothing.
                  if(datas[i] is ProductDetailNewForImge)
                    {
                        var item = datas[i] as ProductDetailNewForImge;
                        if (item.Images.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var image in item.Images)
                            {
                                if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                {
                                    // The returned URL overwrites ImgUrl in place, so the second
                                    // pass must match on this new value and not on the URL the
                                    // item held before.
                                    image.ImgUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);

                                    // Adds the URL only if it is not already in the list. For
                                    // example, two images that come back as the same URL give one
                                    // entry.
                                    if (initial.FirstOrDefault(o => o == image.ImgUrl) == null)
                                    {
                                        initial.Add(image.ImgUrl);
                                    }
                                    
                                }
                            }
                        }

                    }

                else if (datas[i] is ProductDetailNewFroTextImage)
                    {
                        var item = datas[i] as ProductDetailNewFroTextImage;

                        if (item.Images.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var image in item.Images)
                            {
                                if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                {
                                    image.ImgUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);

                                    if (initial.FirstOrDefault(o => o == image.ImgUrl) == null)
                                    {
                                        initial.Add(image.ImgUrl);
                                    }
                                }
                            }
                        }

                    }

                else if (datas[i] is ProductDetailNewForHtml)
                    {
                        var item = datas[i] as ProductDetailNewForHtml;
                        if(item!=null && !string.IsNullOrWhiteSpace(item.Contents))
                        {
                            // StaticConfiguration.HtmlImgSrc must define a named group "imgsrc",
                            // because only that group is read from each match.
                            Regex re = new Regex(StaticConfiguration.HtmlImgSrc, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase);
                            foreach (Match m in re.Matches(item.Contents))
                            {
                                var imgSrc = m.Groups["imgsrc"].Value;
                                if (!string.IsNullOrWhiteSpace(imgSrc))
                                {
                                    // Contents is changed only when the returned URL differs.
                                    // Replace swaps every occurrence of the old source, so
                                    // repeated sources are all rewritten in one step.
                                    var TargetUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(imgSrc);
                                    if (TargetUrl != imgSrc)
                                        item.Contents = item.Contents.Replace(imgSrc, TargetUrl);

                                    // The returned URL is recorded even when it equals imgSrc, so
                                    // unchanged sources still reach the dialog.
                                    if (initial.FirstOrDefault(o => o == TargetUrl) == null)
                                    {
                                        initial.Add(TargetUrl);
                                    }
                                }
                            }
                        }
                    }
                    
                }
                // Becomes obj.Result in the completion delegate.
                return initial;
            }, (obj) =>
            {
                _viewModel.IsShowProgress = false;

                _viewModel.Message = "";


                // Read back with an as-cast to List<string>, the type returned by the work
                // delegate.
                var lates = obj.Result as List<string>;


                if (lates.IsEmptyAndGreaterThanZero())
                {
                    // The dialog is created and shown inside Dispatcher.Invoke, so the window
                    // belongs to the application's dispatcher thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        

                        // The dialog receives the distinct rewritten URLs. Its Data entries link
                        // each InitialImagesUrl to a TranslatedImagesUrl and a Type.
                        PrettyPictures prettyPictures = new PrettyPictures(lates.ToArray());

                        // Nothing is written back unless the dialog returns true.
                        if (prettyPictures.ShowDialog() == true)
                        {

                           

                            // Second pass over the same items and types as the first. A URL is
                            // replaced only when Data holds an entry of Type Translate for it with
                            // a non-blank TranslatedImagesUrl; URLs with no such entry keep the
                            // value set in the first pass.
                            for (int i = 0; i < datas.Count(); i++)
                            {
                                if (datas[i] is ProductDetailNewForImge)
                                {
                                    var item = datas[i] as ProductDetailNewForImge;
                                   
                                    if (item.Images.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var image in item.Images)
                                        {
                                            if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                            {
                                                if (!string.IsNullOrWhiteSpace(prettyPictures.Data.FirstOrDefault(o=>o.InitialImagesUrl==image.ImgUrl&&o.Type==ImagesDataType.Translate)?.TranslatedImagesUrl))
                                                {
                                                    image.ImgUrl = prettyPictures.Data.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                                                   
                                                }
                                                


                                            }
                                        }
                                    }

                                }

                                else  if (datas[i] is ProductDetailNewFroTextImage)
                                {
                                    var item = datas[i] as ProductDetailNewFroTextImage;

                                 
                                    if (item.Images.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var image in item.Images)
                                        {
                                            if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                            {
                                                if (!string.IsNullOrWhiteSpace(prettyPictures.Data.FirstOrDefault(o=>o.InitialImagesUrl==image.ImgUrl&&o.Type==ImagesDataType.Translate)?.TranslatedImagesUrl))
                                                    {
                                                    image.ImgUrl = prettyPictures.Data.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate).TranslatedImagesUrl;
                                                    }
                                                 
                                            }
                                        }
                                    }

                                }

                                else  if (datas[i] is ProductDetailNewForHtml)
                                {
                                    var item = datas[i] as ProductDetailNewForHtml;
                                    if (item != null && !string.IsNullOrWhiteSpace(item.Contents))
                                    {
                                        // Regex matching runs again on Contents as rewritten in
                                        // the first pass, so each imgSrc here is already a
                                        // returned URL and can match InitialImagesUrl.
                                        Regex re = new Regex(StaticConfiguration.HtmlImgSrc, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase);
                                        foreach (Match m in re.Matches(item.Contents))
                                        {
                                            var imgSrc = m.Groups["imgsrc"].Value;
                                            if (!string.IsNullOrWhiteSpace(imgSrc))
                                            {
                                                if (!string.IsNullOrWhiteSpace(prettyPictures.Data.FirstOrDefault(o => o.InitialImagesUrl == imgSrc && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                                    {
                                                    // Replace swaps every occurrence of this source in
                                                    // Contents for its translated URL.
                                                    item.Contents = item.Contents.Replace(imgSrc, prettyPictures.Data.FirstOrDefault(o => o.InitialImagesUrl == imgSrc && o.Type == ImagesDataType.Translate).TranslatedImagesUrl);
                                                    }
                                                    
                                                }
                                        }
                                    }
                                }

                            }

                            // The items were changed in place, so DetailSourceList is given a new
                            // ReadOnlyCollection that wraps the current list. The property then
                            // holds a new reference rather than the same one.
                            _viewModel.Value.DetailSourceList = new System.Collections.ObjectModel.ReadOnlyCollection<DeTailLocale>(_viewModel.Value.DetailSourceList);

                        }


                    }));

                }
                else
                {
                    // Reached when the work produced no URLs; no dialog opens.
                    MessageBoxHelper.ShowMessage("所需要翻译图片为空");
                }
            }, null);




        }

        /// <summary>
        /// Clears the custom image of the SKU property carried in the hyperlink's Tag.
        /// </summary>
        private void DeleteImage_Click(object sender, RoutedEventArgs e)
        {
            (((Hyperlink)sender).Tag as AliProductSkuProperty).CustomImage = null;
        }

        /// <summary>
        /// Opens NewAddImages for the SKU property in the hyperlink's Tag. On OK, the first chosen
        /// URL becomes the property's CustomImage through AliProductImage.Create.
        /// </summary>
        private void ReplaceImage_Click(object sender, RoutedEventArgs e)
        {
            var data = ((Hyperlink)sender).Tag as AliProductSkuProperty;

            NewAddImages add = new NewAddImages(_viewModel.Value.GetImages, this.CurrentShop, 1);


            if (add.ShowDialog() == true)
            {

                data.CustomImage = AliProductImage.Create(add.ImageUrls.FirstOrDefault());

            }
        }

        /// <summary>
        /// Same flow as ReplaceImage_Click, started by clicking the image; the SKU property comes
        /// from the Image's Tag.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {


            var data = (sender as Image).Tag as AliProductSkuProperty;

            NewAddImages add = new NewAddImages(_viewModel.Value.GetImages, this.CurrentShop, 1);


            if (add.ShowDialog() == true)
            {

                data.CustomImage = AliProductImage.Create(add.ImageUrls.FirstOrDefault());

            }
        }

        /// <summary>
        /// Tag must hold a boxed long above zero; anything else shows a message. If a category map
        /// record has that MapPlatformId, its property mapping is applied in the background.
        /// Otherwise only CategoryId is set.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            var selectCategoryId = (sender as Button).Tag;
            long categoryId;
            // The is-check runs before the cast, so a non-long Tag never reaches the unboxing. The
            // assignment inside the condition both stores the id and tests it.
            if ((selectCategoryId is long) && ((categoryId = (long)selectCategoryId) > 0))
            {
                if (_viewModel.Value.CaptureMappingInfo.CategoryMapRecords.IsEmptyAndGreaterThanZero()
                                  && _viewModel.Value.CaptureMappingInfo.CategoryMapRecords.Contains(
                                            s => s.MapPlatformId == categoryId))
                {
                    var selectCategory = _viewModel.Value.CaptureMappingInfo.CategoryMapRecords
                                              .FirstOrDefault(
                                                  s => s.MapPlatformId == categoryId);
                    _viewModel.IsShowProgress = true;
                    _viewModel.Message = "正在加载类目匹配记录，请稍后...";
                    ThreadProxy.Execute(() =>
                          {

                              // Mapping runs in this order: attach the GetProperty lookup, map
                              // property values for the record, store the model back, copy
                              // attributes onto the product, then call UpdateCurrency with 0.
                              MappingModel model = _viewModel.Value.CaptureMappingInfo;
                              model.GetTargetProperties = GetProperty;
                              MappingManager.GetPropertyValueMap(model, selectCategory);
                              _viewModel.Value.CaptureMappingInfo = model;
                              ProductImport.SetProductAttr(_viewModel.Value,
                                                                                    _viewModel.Value.CaptureMappingInfo,
                                                                                    _viewModel._bll);
                              _viewModel._bll.UpdateCurrency(_viewModel.Value, 0);
                          }, (result) =>
                          {
                              _viewModel.IsShowProgress = false;
                              _viewModel.Message = string.Empty;
                              // Errors thrown in the work delegate reach the user through
                              // result.Error here; no other handling is done.
                              if (result.HasError)
                              {
                                  MessageBoxHelper.ShowMessage(result.Error);
                              }
                          }, null);



                }
                else
                {
                    _viewModel.Value.CategoryId = categoryId;
                }


            }
            else
                MessageBoxHelper.ShowMessage("请选择一个有效的类目");
        }

        /// <summary>
        /// Supplied to the mapping model as GetTargetProperties. The category id arrives as a
        /// string and goes through long.Parse, so non-numeric text throws FormatException before
        /// GetAttrs is called.
        /// </summary>
        private TargetPropertyInfo GetProperty(string categoryId)
        {
            return
                JSON.GTA.Ali.ViewModels.ProductImport.GetPropertyConvert(
                    (_viewModel._bll.GetAttrs(long.Parse(categoryId))));
        }

        /// <summary>
        /// Pushes the hyperlink's category id into the ProductCategoryControl passed as
        /// CommandParameter.
        /// </summary>
        private void SelectCategory_Click(object sender, RoutedEventArgs e)
        {
            var target = (Hyperlink)sender;
            // The as long? cast gives null for any Tag that is not a boxed long, and the handler
            // then does nothing.
            var categoryId = target.Tag as long?;
             var control = target.CommandParameter as ProductCategoryControl;
            if (control != null && categoryId != null)
            {
                control.SelectedCategoryId = categoryId.Value;
            }
        }
    }
}
