namespace JSON.GTA.Ali.Views
{
    using global::GTA.AliTranslate.SdkModel;
    using JSON.GTA.Ali;
    using JSON.GTA.Ali.API;
    using JSON.GTA.Ali.BLL;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Ali.Entity.OfflineProduct;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.ControlLibrary.MelroDex;
    using JSON.GTA.Entity;
    using JSON.GTA.Excel;
    using JSON.GTA.Tasks;
    using JSON.GTA.Utilities;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public partial class ProductsManage : Page, IComponentConnector, IStyleConnector
    {
        #region 离线发布产品

        /// <summary>
        /// Publishes the selected offline products. The products first go through a
        /// prohibited-content check on a worker thread. Only the products returned by that check
        /// are queued as a background upload task.
        /// </summary>
        private void OfflineProductsPublish_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.GetSelectedItems().Length == 0)
            {
                MessageBoxHelper.ShowMessage("请选择需要发布的产品");
            }
            else
            {
                var selectedItems = _viewModel.GetSelectedItems();
                // Multi-SKU relation products change both the check and the upload. They also get
                // a 15 interval instead of none.
                bool isMultilin = IsMultiSkuRelationProducts(selectedItems);

                // The publish options below are read from this dialog's properties as they stand
                // when the products are stamped.
                var dialog = new ConfirmPublishProduct  { Owner = Application.Current.MainWindow };
                dialog.BatchTimeSpecData = NewBatchTimeSpecData(BatchProductBLL.holesInfo);

                // The shop default category is added before the options are stamped and the check
                // runs, so both see it.
                this._viewModel.ProductBLL.AddShopDefaultCategory(selectedItems.ToArray());

                // Every selected product gets the same image and title options, so the background
                // task has no need to reach back into the dialog.
                for (int i = 0; i < selectedItems.Length; i++)
                {
                    selectedItems[i].DescAlsoWithTranslateImage = dialog.DescAlsoWithTranslateImage;
                    selectedItems[i].TranslateImageWaterMark = dialog.TranslateImageWaterMark;
                    selectedItems[i].OfflinePublishTitleModel = dialog.OfflinePublishTitleModel;
                }

                // Left null, so the task gets no scheduled time.
                DateTime? timer = null;
                
                // Multi-SKU relation gives 15; anything else passes null.
                int? intervalTime =isMultilin? 15:default(int?);


                this._viewModel.ProductBLL.IsLoadingData = true;
                this._viewModel.ProductBLL.WaitMessage = "检测发布产品是否违规";
                // 进行违规检查
                ProductSendCfg.Main.UseProxy = false;
                bool flag = true;
                if (flag)
                {
                    // The callback clears the loading state before it looks at the result, so the
                    // wait indicator is reset on error, on empty and on success alike.
                    ThreadProxy.Execute(() => this._viewModel.CheckProhibited(selectedItems, isMultilin), delegate(ThreadProxyCallbackResult result)
                    {
                        this._viewModel.ProductBLL.IsLoadingData = false;
                        this._viewModel.ProductBLL.WaitMessage = string.Empty;
                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error.Message);
                        }
                        else
                        {
                            AliProduct[] array = result.Result as AliProduct[];
                            // A null or empty result means no product passed the check. No task is
                            // queued, and the user is sent to the failure reasons.
                            if (array == null || !array.Any<AliProduct>())
                            {
                                MessageBoxHelper.ShowMessage("发布任务结束，请在失败原因中查看产品发布失败原因");
                            }
                            else
                            {
                                // The object array is bound by position to the first five
                                // parameters of OfflinePublish. Keep the order products, mode,
                                // multi-SKU flag, time, interval.
                                TaskEngine.AddTask(new GTATask(this._viewModel.CurrentShop.Nickname + "上传离线发布产品数据", new Action<AliProduct[], ProhibitedProcessModes, bool, DateTime?, int?, GTATask>(this._viewModel.ProductBLL.OfflinePublish), true, true, new object[]
								{
									array,
									dialog.ProcessMode,
                                    isMultilin,
                                    timer,intervalTime
								}));
                            }
                        }
                    }, null);
                }
            }
        }

        #endregion


        #region  图片白底图
        /// <summary>
        /// Lets the user turn main images into white-background images for the selected products.
        /// img picks all main images or only the first one; type picks which marketing images
        /// (long, square or both) are also included. Collecting the images runs on a worker thread.
        /// The user then reviews them in the PicturesOfWhite dialog, and saving runs on a second
        /// worker thread.
        /// </summary>
        public void ChangeImagesIntoPictureOfWhiteForSku(string img, MarketImageType? type = null)
        {
            this._viewModel.ProductBLL.IsLoadingData = true;
            ThreadProxy.Execute(
                () =>
                {
                    List<AliProduct> products = new List<AliProduct>();
                    var items = _viewModel.GetSelectedItems();
                    foreach (var item in items)
                    {
                        products.Add(this._viewModel.ProductBLL.GetLocalProductById(item.ID));
                    }
                    List<ImagesData> images = new List<ImagesData>();
                    foreach (var product in products)
                    {
                        if (product.MarketImages.IsEmptyAndGreaterThanZero())
                        {
                            // type is nullable, so with type null the lifted & gives null, and
                            // null > 0 is false. No marketing image is collected in that case,
                            // only main images.
                            if ((type & MarketImageType.LongImage) > 0)
                            {
                                // Marketing images are told apart by Name. "1" goes with the
                                // LongImage flag and "2" with the SquareImage flag. The save pass
                                // below uses the same mapping.
                                var mainimg = product.MarketImages?.FirstOrDefault(s => s?.Name == "1");
                                if (mainimg != null && !string.IsNullOrWhiteSpace(mainimg.Value))
                                {
                                    images.Add(new ImagesData(mainimg.Value));
                                }
                            }
                            if ((type & MarketImageType.SquareImage) > 0)
                            {
                                var mainimg = product.MarketImages?.FirstOrDefault(s => s?.Name == "2");
                                if (mainimg != null && !string.IsNullOrWhiteSpace(mainimg.Value))
                                {
                                    images.Add(new ImagesData(mainimg.Value));
                                }
                            }
                        }
                        if (img == lang.AllMainImg)
                        {
                            foreach (var item in product.Images)
                            {
                                if (!string.IsNullOrWhiteSpace(item.ImageUri))
                                {
                                    images.Add(new ImagesData(item.ImageUri));
                                }
                            }
                        }
                        if (img == lang.FirstMainImg)
                        {
                            // Images[0] needs at least one element. An empty Images array throws
                            // here, and the callback then shows the error.
                            if (!string.IsNullOrWhiteSpace(product.Images[0]?.ImageUri))
                            {
                                images.Add(new ImagesData(product.Images[0].ImageUri));
                            }
                        }
                    }
                    // The product objects are returned together with the image list, so the save
                    // pass edits and saves the same instances the images came from.
                    return new Tuple<List<AliProduct>, List<ImagesData>>(products, images);
                }, result =>
                {
                    this._viewModel.ProductBLL.IsLoadingData = false;
                    this._viewModel.ProductBLL.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                        return;
                    }
                    var datas = result.Result as Tuple<List<AliProduct>, List<ImagesData>>;
                    // With no collected image the dialog is not opened at all.
                    if (datas.Item2.IsEmptyAndGreaterThanZero())
                    {
                        var dialog = new PicturesOfWhite(datas.Item2);
                        if (dialog.ShowDialog() == true)
                        {
                            var resultDatas = dialog.Datas;
                            this._viewModel.ProductBLL.IsLoadingData = true;
                            this._viewModel.ProductBLL.WaitMessage = "正在保存数据，请稍后...";
                            ThreadProxy.Execute(
                                () =>
                                {
                                    foreach (var product in datas.Item1)
                                    {
                                        if (product.MarketImages.IsEmptyAndGreaterThanZero())
                                        {
                                            if ((type & MarketImageType.LongImage) > 0)
                                            {
                                                var markImg = product.MarketImages?.FirstOrDefault(s => s?.Name == "1");
                                                if (markImg != null)
                                                {
                                                    // A result is matched back by the original URL. It
                                                    // replaces the current value only if it was made as
                                                    // a main white-background image and has a non-empty
                                                    // OpaqueUrl. Any other result leaves the image
                                                    // unchanged.
                                                    var whiteImg = resultDatas.FirstOrDefault(o => o.ImageUrl == markImg.Value);
                                                    if (whiteImg != null && !string.IsNullOrWhiteSpace(whiteImg.OpaqueUrl)
                                                        && whiteImg.Type == ImageTpye.制作Main白底图)
                                                    {
                                                        markImg.Value = whiteImg.OpaqueUrl;
                                                    }
                                                }
                                            }
                                            if ((type & MarketImageType.SquareImage) > 0)
                                            {
                                                var markImg = product.MarketImages?.FirstOrDefault(s => s?.Name == "2");
                                                if (markImg != null)
                                                {
                                                    var whiteImg = resultDatas.FirstOrDefault(o => o.ImageUrl == markImg.Value);
                                                    if (whiteImg != null && !string.IsNullOrWhiteSpace(whiteImg.OpaqueUrl)
                                                        && whiteImg.Type == ImageTpye.制作Main白底图)
                                                    {
                                                        markImg.Value = whiteImg.OpaqueUrl;
                                                    }
                                                }
                                            }
                                        }
                                        if (img == lang.AllMainImg)
                                        {
                                            // The images are copied into a list, edited there,
                                            // then assigned back as a new array, so the change
                                            // goes through the Images setter.
                                            var imagesList = product.Images.ToList();
                                            for (int i = 0; i < imagesList.Count; i++)
                                            {
                                                if (!string.IsNullOrWhiteSpace(imagesList[i].ImageUri))
                                                {
                                                    var whiteImg = resultDatas.FirstOrDefault(o => o.ImageUrl == imagesList[i].ImageUri);
                                                    if (whiteImg != null && !string.IsNullOrWhiteSpace(whiteImg.OpaqueUrl)
                                                        && whiteImg.Type == ImageTpye.制作Main白底图)
                                                    {
                                                        imagesList[i] = AliProductImage.Create(whiteImg.OpaqueUrl);
                                                    }
                                                }
                                            }
                                            product.Images = imagesList.ToArray();
                                        }
                                        if (img == lang.FirstMainImg)
                                        {
                                            var imagesList = product.Images.ToList();
                                            if (!string.IsNullOrWhiteSpace(imagesList[0].ImageUri))
                                            {
                                                var whiteImg = resultDatas.FirstOrDefault(o => o.ImageUrl == imagesList[0].ImageUri);
                                                if (whiteImg != null && !string.IsNullOrWhiteSpace(whiteImg.OpaqueUrl)
                                                    && whiteImg.Type == ImageTpye.制作Main白底图)
                                                {
                                                    imagesList[0] = AliProductImage.Create(whiteImg.OpaqueUrl);
                                                }
                                            }
                                            product.Images = imagesList.ToArray();
                                        }
                                        // Each product is saved on its own, so products processed
                                        // before a failure stay saved.
                                        this._viewModel.ProductBLL.EnsureLocalLatest(product);
                                    }
                                }, saveResult =>
                                {
                                    this._viewModel.ProductBLL.IsLoadingData = false;
                                    this._viewModel.ProductBLL.WaitMessage = string.Empty;
                                    if (saveResult.HasError)
                                    {
                                        MessageBoxHelper.ShowMessage(saveResult.Error.Message);
                                    }
                                }, null);
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("没有需要白底的图片");
                    }
                }, null);
        }
        #endregion

        #region skus属性图定向替换
        private void BtnSkuPropPic_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.CurrentShop == null)
            {
                MessageBoxHelper.ShowMessage(lang.NoShopTip);
            }
            else
            {
                if (LinqExtension.IsEmptyAndGreaterThanZero<AliProductAttribute2>(this._viewModel.ProductAttribute2s))
                {
                    // Only SKU attributes whose CustomizedPic is set are offered for replacement.
                    var Attribute = this._viewModel.ProductAttribute2s?.Where(i => i is AliProductAttribute2ForSku && (i as AliProductAttribute2ForSku).CustomizedPic);
                    if (Attribute != null)
                    {
                        var dialog = new CustomPropertyValues(Attribute) { Owner = Application.Current.MainWindow };

                        var flag = false;
                        // The search runs on a worker thread. The dialog opens only when it
                        // finished without error and returned true.
                        var tryFindSkuPropPics = new Func<bool>(() => flag = FindPropPics(dialog.AttributeValues));

                        ThreadProxy.Execute(tryFindSkuPropPics,
                            (r) =>
                            {
                                if (!r.HasError && r.Result)
                                {
                                    dialog.ShowDialog();
                                }
                            }, true);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("该类目属性没有颜色等属性");
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("该类目属性没有颜色等属性");
                }
            }
        }
        #endregion
        #region 获取单个产品sku属性图
        private void BtnGetChangeSkuPropertyPic_Click(object sender, RoutedEventArgs e)
        {
            var Items = _viewModel.GetSelectedItems();
            if (Items.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请选择产品");
            }
            else
            {
                var dialog = new ProductsAttribute();
                if ((bool)dialog.ShowDialog())
                {
                    var attributes = dialog.Attributes;
                    _viewModel.ProductBLL.IsLoadingData = true;
                    _viewModel.ProductBLL.WaitMessage = "获取替换的SKU属性图...";
                    ThreadProxy.Execute(() => _viewModel.ProductBLL.UpdateSkuAttributeVauleImage(Items, attributes),
                        result =>
                        {
                            _viewModel.ProductBLL.IsLoadingData = false;
                            _viewModel.ProductBLL.WaitMessage = string.Empty;
                        });
                }
            }
        }
        #endregion
        #region 出售中的产品批量替换sku属性图
        /// <summary>
        /// Replaces SKU attribute pictures on the selected products that were already published. A
        /// worker thread downloads the replacement images and rewrites the SKU images from their
        /// URLs. The callback then waits for the pool, rewrites them again from local files, and
        /// saves again. Whether MelroDex.MelroDexUrl is empty decides which counters and which
        /// variant are used.
        /// </summary>
        private void ResetSkuAttributeVauleImage_Click(object sender, RoutedEventArgs e)
        {
            var selected = _viewModel.GetSelectedItems();
            if (selected.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请选择产品");
            }
            else
            {
                // This runs over the whole product list source, not only the selection. It passes
                // if any offline product in the list has an online identity.
                var offreProducts = _viewModel.ProductListSource.Where(p => p.IsOffline && !string.IsNullOrWhiteSpace(p.OnlineProductIdentity));
                if (!offreProducts.Any())
                {
                    MessageBoxHelper.ShowMessage("请选择已在阿里发布过的产品");
                    return;
                }
                ThreadProxy.Execute(() =>
                {
                    // The lock on hasDownLoad keeps two runs apart. The shared counters and the
                    // failure list are reset inside it, before any download starts.
                    lock (hasDownLoad)
                    {
                        hasDownLoad.Clear();
                        nowLoading = 0;
                        nowChange = 0;
                        nowAdd = 0;
                        nowFail = 0;
                        notAvailable = new string[0];
                        Dictionary<string, string> dictionaryImages = null;
                        // A progress thread ticks one counter and shows it. nowLoading is used
                        // when MelroDexUrl is empty, nowAdd otherwise.
                        if (string.IsNullOrWhiteSpace(MelroDex.MelroDexUrl))
                        {
                            this._viewModel.ProductBLL.WaitMessage = String.Format("正在下载图片 {0} 张", nowAdd);
                            ThreadProxy.Execute(() => nowLoading++, result => this._viewModel.ProductBLL.WaitMessage = String.Format("正在下载图片 {0} 张", nowLoading), true, 0, 0, null, true, this);
                        }
                        else
                        {
                            this._viewModel.ProductBLL.WaitMessage = String.Format("海王正在处理图片 {0} 张", nowLoading);
                            ThreadProxy.Execute(() => nowAdd++, result => this._viewModel.ProductBLL.WaitMessage = String.Format("海王正在处理图片 {0} 张", nowAdd), true, 0, 0, null, true, this);
                        }
                        this._viewModel.ProductBLL.IsLoadingData = true;

                        // The returned map is keyed by a current SKU image URI. Its value is the
                        // replacement URL, which is later matched against
                        // ImagesData.InitialImagesUrl.
                        dictionaryImages = this._viewModel.ProductBLL.DownLoadChangeSkuAttributeVauleImage(selected);
                        var failArr = notAvailable;
                        // notAvailable is filled during the download and shown before the result
                        // is checked, so failures are reported even when nothing can be replaced.
                        if (failArr.Any())
                        {
                            MessageBoxHelper.ShowMessage(String.Join(",", failArr) + "                   " + lang.IsFail);
                        }
                        // Nothing was downloaded or no mapping was found. The run ends here and
                        // returns the map unchanged.
                        if (hasDownLoad.Any() == false || dictionaryImages.Count == 0)
                        {
                            MessageBoxHelper.ShowMessage("查找不到可替换的属性图片，操作结束");
                            return dictionaryImages;
                        }
                        

                        int nowFindTaskCount = NetCache.Instance.TasksPool.NowFindTaskCount;
                        if (string.IsNullOrWhiteSpace(MelroDex.MelroDexUrl))
                        {
                            // Polls once a second while the cache pool has three or more find
                            // tasks running.
                            while (nowFindTaskCount != 0 && nowFindTaskCount >= 3)
                            {
                                Thread.Sleep(1000);
                                nowFindTaskCount = NetCache.Instance.TasksPool.NowFindTaskCount;
                            }
                            this._viewModel.ProductBLL.WaitMessage = String.Format("正在下载图片 {0} 张", nowLoading = notAvailable.Length - 1);

                            // Blocks this worker thread until another thread brings the counter
                            // back to zero.
                            while (nowLoading != 0)
                            {
                                Thread.Sleep(1000);
                            }

                        }
                        else
                        {
                            this._viewModel.ProductBLL.WaitMessage = String.Format("海王正在处理图片 {0} 张", nowAdd = notAvailable.Length - 1);
                            while (nowAdd != 0)
                            {
                                Thread.Sleep(1000);
                            }
                        }

                        string oldImageUri = string.Empty;
                        // The original product is loaded again for each selected item. Only SKUs
                        // with OldImages are rewritten.
                        foreach (var product in selected.Select(s => _viewModel.ProductBLL.GetOriginalProductById(s.ID)))
                        {
                            foreach (var sku in product.Skus)
                            {
                                if (!string.IsNullOrWhiteSpace(sku.OldImages))
                                {
                                    var Attribute = product.Attributes.FirstOrDefault(i => i.Id == sku.AttrId);
                                    var value = Attribute.Values.FirstOrDefault(y => y.Id == sku.AttrValueId);
                                    // A SKU property is handled when its AttrId and AttrValueId
                                    // match the attribute and one of its values.
                                    for (int i = 0; i < product.SkuProperties.Length; i++)
                                    {
                                        if (product.SkuProperties[i].AttrId == Attribute.Id)
                                        {
                                            for (int k = 0; k < Attribute.Values.Length; k++)
                                            {
                                                if (Attribute.Values[k].Id == product.SkuProperties[i].AttrValueId)
                                                {
                                                    // The images are tried in a fixed order:
                                                    // CustomImage, then Image, then the attribute
                                                    // value's Image. Each is looked up first by its
                                                    // exact URI, then with "_.webp" removed, so
                                                    // "a.jpg_.webp" finds the key "a.jpg".
                                                    if (product.SkuProperties[i].CustomImage != null && !string.IsNullOrWhiteSpace(product.SkuProperties[i].CustomImage.ImageUri))
                                                    {
                                                        oldImageUri = product.SkuProperties[i].CustomImage.ImageUri;
                                                        if (dictionaryImages.ContainsKey(oldImageUri))
                                                        {
                                                            Tuple<int, int, List<AliProduct.AliImages>, List<ImagesData>> image;
                                                            var imgs = product.ImagesInfo.Imgs;
                                                            // Main and extended images are passed together, so
                                                            // TryChgImgUrl can match against every image the
                                                            // product already holds.
                                                            if (product.ImagesInfo.ExtendImages != null)
                                                            {
                                                                imgs = product.ImagesInfo.Imgs.Concat(product.ImagesInfo.ExtendImages).ToArray();
                                                            }
                           
                                                            image = MainUploadDatumProcessor.TryChgImgUrl(new string[] { dictionaryImages[oldImageUri] }, imgs);
                                                            // A non-empty Item3 means the URL was changed.
                                                            // ExtendImages is replaced from Item3 only when it
                                                            // already had entries.
                                                            if (image.Item3.Count > 0)
                                                            {
                                                                product.SkuProperties[i].CustomImage.ImageUri = image.Item3[0].Img;
                                                                if (product.ImagesInfo.ExtendImages != null
                                                                    && LinqExtension.IsEmptyAndGreaterThanZero<AliProduct.AliImages>(product.ImagesInfo.ExtendImages))
                                                                {
                                                                    product.ImagesInfo.ExtendImages = image.Item3.Last().ToArray();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (product.ImagesInfo.ExtendImages != null && LinqExtension.IsEmptyAndGreaterThanZero<AliProduct.AliImages>(product.ImagesInfo.ExtendImages))
                                                                {

                                                                    // When no change was found, a new image with
                                                                    // SortOrder 0 is built. It is appended to
                                                                    // ExtendImages only if an Img URL came back;
                                                                    // otherwise the failure is shown and logged.
                                                                    AliProduct.AliImages img = new AliProduct.AliImages() { SortOrder = 0 };
                                                                    img = MainUploadDatumProcessor.TryNewMainImageData(dictionaryImages[oldImageUri], imgs, 0, img);
                                                                    if (img.Img != null)
                                                                        product.ImagesInfo.ExtendImages = product.ImagesInfo.ExtendImages.Concat(new AliProduct.AliImages[] { img }).ToArray();
                                                                    else
                                                                    {
                                                                        MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);
                                                                        this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);

                                                                    }
                                                                }
                                                            }
                                                            // continue moves to the next value index. The Image
                                                            // and value-image steps are not tried for this
                                                            // property once CustomImage matched.
                                                            continue;
                                                        }
                                                        oldImageUri = oldImageUri.Replace("_.webp", "");
                                                        if (dictionaryImages.ContainsKey(oldImageUri))
                                                        {
                                                            Tuple<int, int, List<AliProduct.AliImages>, List<ImagesData>> image;
                                                            var imgs = product.ImagesInfo.Imgs;
                                                            if (product.ImagesInfo.ExtendImages != null)
                                                            {
                                                                imgs = product.ImagesInfo.Imgs.Concat(product.ImagesInfo.ExtendImages).ToArray();
                                                            }

                                                            image = MainUploadDatumProcessor.TryChgImgUrl(new string[] { dictionaryImages[oldImageUri] }, imgs);
                                                            if (image.Item3.Count > 0)
                                                            {
                                                                product.SkuProperties[i].CustomImage.ImageUri = image.Item3[0].Img;
                                                                if (product.ImagesInfo.ExtendImages != null
                                                                    && LinqExtension.IsEmptyAndGreaterThanZero<AliProduct.AliImages>(product.ImagesInfo.ExtendImages))
                                                                {
                                                                    product.ImagesInfo.ExtendImages = image.Item3.Last().ToArray();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (product.ImagesInfo.ExtendImages != null && LinqExtension.IsEmptyAndGreaterThanZero<AliProduct.AliImages>(product.ImagesInfo.ExtendImages))
                                                                {

                                                                    AliProduct.AliImages img = new AliProduct.AliImages() { SortOrder = 0 };
                                                                    img = MainUploadDatumProcessor.TryNewMainImageData(dictionaryImages[oldImageUri], imgs, 0, img);
                                                                    if (img.Img != null)
                                                                        product.ImagesInfo.ExtendImages = product.ImagesInfo.ExtendImages.Concat(new AliProduct.AliImages[] { img }).ToArray();
                                                                    else
                                                                    {
                                                                        MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);
                                                                        this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);

                                                                    }
                                                                }
                                                            }
                                                            continue;
                                                        }
                                                        MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + product.SkuProperties[i].CustomImage.ImageUri);
                                                        this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + product.SkuProperties[i].CustomImage.ImageUri);
                                                    }
                                                    if (product.SkuProperties[i].Image != null && !string.IsNullOrWhiteSpace(product.SkuProperties[i].Image.ImageUri))
                                                    {
                                                        oldImageUri = product.SkuProperties[i].Image.ImageUri;
                                                        if (dictionaryImages.ContainsKey(oldImageUri))
                                                        {
                                                            // The upload source is the main ImagesData entry
                                                            // whose initial URL equals the replacement.
                                                            // forceSendImage makes CreateAliProductImage send
                                                            // the image.
                                                            var img = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                             && o.Type == ImagesDataType.Main)

                                                                .CreateAliProductImage(product.Identity, forceSendImage: true);
                                                            if (img != null)
                                                            {
                                                                product.SkuProperties[i].Image.ImageUri = img.ImageUri;
                                                                // The new image is also appended to ExtendImages
                                                                // with SortOrder 0, but only if that list exists.
                                                                if (product.ImagesInfo.ExtendImages != null)
                                                                {
                                                                    AliProduct.AliImages ima = new AliProduct.AliImages();
                                                                    ima.Img = img.ImageUri;
                                                                    ima.origImgPath = img.Id;
                                                                    ima.SortOrder = (byte)0;
                                                                    product.ImagesInfo.ExtendImages = product.ImagesInfo.ExtendImages.Concat(new AliProduct.AliImages[] { ima }).ToArray();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);
                                                                this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);
                                                            }
                                                            continue;
                                                        }
                                                        oldImageUri = oldImageUri.Replace("_.webp", "");
                                                        if (dictionaryImages.ContainsKey(oldImageUri))
                                                        {
                                                            var img = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                               && o.Type == ImagesDataType.Main)

                                                                .CreateAliProductImage(product.Identity, forceSendImage: true);
                                                            if (img != null)
                                                            {
                                                                product.SkuProperties[i].Image.ImageUri = img.ImageUri;
                                                                if (product.ImagesInfo.ExtendImages != null)
                                                                {
                                                                    AliProduct.AliImages ima = new AliProduct.AliImages();
                                                                    ima.Img = img.ImageUri;
                                                                    ima.origImgPath = img.Id;
                                                                    ima.SortOrder = (byte)0;
                                                                    product.ImagesInfo.ExtendImages = product.ImagesInfo.ExtendImages.Concat(new AliProduct.AliImages[] { ima }).ToArray();
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + product.SkuProperties[i].CustomImage.ImageUri);
                                                            this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + product.SkuProperties[i].CustomImage.ImageUri);
                                                        }
                                                    }
                                                    // The attribute value's own image is rewritten last,
                                                    // under the same two-key lookup.
                                                    oldImageUri = value.Image.ImageUri;
                                                    if (!string.IsNullOrWhiteSpace(oldImageUri))
                                                    {

                                                        if (dictionaryImages.ContainsKey(oldImageUri))
                                                        {
                                                            var img = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                && o.Type == ImagesDataType.Main)
                                                               .CreateAliProductImage(product.Identity, forceSendImage: true);
                                                            if (img != null)
                                                            {
                                                                value.Image.ImageUri = img.ImageUri;
                                                            }
                                                            continue;
                                                        }
                                                        oldImageUri = oldImageUri.Replace("_.webp", "");
                                                        if (dictionaryImages.ContainsKey(oldImageUri))
                                                        {
                                                            var img = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                && o.Type == ImagesDataType.Main)
                                                                .CreateAliProductImage(product.Identity, forceSendImage: true);
                                                            if (img != null)
                                                            {
                                                                value.Image.ImageUri = img.ImageUri;
                                                            }
                                                            continue;
                                                        }
                                                        MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + product.SkuProperties[i].CustomImage.ImageUri);
                                                        this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + product.SkuProperties[i].CustomImage.ImageUri);
                                                    }
                                                    continue;
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                            // Saved once per product, after all of its SKUs are processed.
                            this._viewModel.ProductBLL.UpdateProductStableNumberId(product);
                        }
                        return dictionaryImages;
                    }
                },
                     result =>
                     {
                         // Runs after the worker returns. It repeats the replacement, this time
                         // from local files, and saves each product again.
                         Dictionary<string, string> dictionaryImages = result.Result as Dictionary<string, string>;
                         hasDownLoad.Clear();
                         _viewModel.ProductBLL.IsLoadingData = false;
                         string oldImageUri = string.Empty;
                         if (string.IsNullOrWhiteSpace(MelroDex.MelroDexUrl))
                         {
                             // Same wait as the worker thread: it polls while three or more find
                             // tasks are running.
                             while (NetCache.Instance.TasksPool.NowFindTaskCount != 0 && NetCache.Instance.TasksPool.NowFindTaskCount >= 3)
                             {
                                 Thread.Sleep(1000);
                             }
                             ImgForm imgForm = new ImgForm();
                             imgForm.IsFromWhichMethod = ImgForm.FromWhichMethod.BlueCrawling;
                             // The image form is set to BlueCrawling before NewImage receives it
                             // by ref.
                             NewImage(ref imgForm);
                             foreach (var product in selected.Select(s => _viewModel.ProductBLL.GetOriginalProductById(s.ID)))
                             {
                                 foreach (var sku in product.Skus)
                                 {
                                     if (!string.IsNullOrWhiteSpace(sku.OldImages))
                                     {
                                         var Attribute = product.Attributes.FirstOrDefault(i => i.Id == sku.AttrId);
                                         var value = Attribute.Values.FirstOrDefault(y => y.Id == sku.AttrValueId);
                                         for (int i = 0; i < product.SkuProperties.Length; i++)
                                         {
                                             if (product.SkuProperties[i].AttrId == Attribute.Id)
                                             {
                                                 for (int k = 0; k < Attribute.Values.Length; k++)
                                                 {
                                                     if (Attribute.Values[k].Id == product.SkuProperties[i].AttrValueId)
                                                     {
                                                         if (product.SkuProperties[i].CustomImage != null && !string.IsNullOrWhiteSpace(product.SkuProperties[i].CustomImage.ImageUri))
                                                         {
                                                             oldImageUri = product.SkuProperties[i].CustomImage.ImageUri;
                                                             if (dictionaryImages.ContainsKey(oldImageUri))
                                                             {
                                                                 Tuple<int, int, List<AliProduct.AliImages>, List<ImagesData>> image;
                                                                 var imgs = product.ImagesInfo.Imgs;
                                                                 if (product.ImagesInfo.ExtendImages != null)
                                                                 {
                                                                     imgs = product.ImagesInfo.Imgs.Concat(product.ImagesInfo.ExtendImages).ToArray();
                                                                 }
                                                                 var ImgFormData = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]);
                                                                 var LocationPath = ImgFormData.LocalFilePath;
                                                                 // If the recorded local file is gone, the path falls
                                                                 // back to the picture cache plus the file name of
                                                                 // the initial URL. For example, ".../abc.jpg"
                                                                 // becomes ProductPictureCachePath\abc.jpg.
                                                                 if (!File.Exists(LocationPath))
                                                                 {
                                                                     var LocalFilePath = Path.Combine(GlobalConfig.ProductPictureCachePath, Path.GetFileName(ImgFormData.InitialImagesUrl));
                                                                     LocationPath = LocalFilePath;
                                                                 }
                                                                 image = MainUploadDatumProcessor.TryChgImgUrl(new string[] { LocationPath }, imgs);
                                                                 if (image.Item3.Count > 0)
                                                                 {
                                                                     product.SkuProperties[i].CustomImage.ImageUri = image.Item3[0].Img;
                                                                     if (product.ImagesInfo.ExtendImages != null
                                                                         && LinqExtension.IsEmptyAndGreaterThanZero<AliProduct.AliImages>(product.ImagesInfo.ExtendImages))
                                                                     {
                                                                         product.ImagesInfo.ExtendImages = image.Item3.Last().ToArray();
                                                                     }
                                                                 }
                                                                 else
                                                                 {
                                                                     if (product.ImagesInfo.ExtendImages != null && LinqExtension.IsEmptyAndGreaterThanZero<AliProduct.AliImages>(product.ImagesInfo.ExtendImages))
                                                                     {

                                                                         AliProduct.AliImages img = new AliProduct.AliImages() { SortOrder = 0 };
                                                                         img = MainUploadDatumProcessor.TryNewMainImageData(LocationPath, imgs, 0, img);
                                                                         if (img.Img != null)
                                                                             product.ImagesInfo.ExtendImages = product.ImagesInfo.ExtendImages.Concat(new AliProduct.AliImages[] { img }).ToArray();
                                                                         else
                                                                         {
                                                                             MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);
                                                                             this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);

                                                                         }
                                                                     }
                                                                 }
                                                                 continue;
                                                             }
                                                             oldImageUri = oldImageUri.Replace("_.webp", "");
                                                             if (dictionaryImages.ContainsKey(oldImageUri))
                                                             {
                                                                 Tuple<int, int, List<AliProduct.AliImages>, List<ImagesData>> image;
                                                                 var imgs = product.ImagesInfo.Imgs;
                                                                 if (product.ImagesInfo.ExtendImages != null)
                                                                 {
                                                                     imgs = product.ImagesInfo.Imgs.Concat(product.ImagesInfo.ExtendImages).ToArray();
                                                                 }
                                                                 var ImgFormData = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => dictionaryImages[oldImageUri] == o.InitialImagesUrl
                                                                 && o.Type == ImagesDataType.Main);
                                                                 var LocationPath = ImgFormData.LocalFilePath;
                                                                 if (!File.Exists(LocationPath))
                                                                 {
                                                                     var LocalFilePath = Path.Combine(GlobalConfig.ProductPictureCachePath, Path.GetFileName(ImgFormData.InitialImagesUrl));
                                                                     LocationPath = LocalFilePath;

                                                                 }
                                                                 image = MainUploadDatumProcessor.TryChgImgUrl(new string[] { LocationPath }, imgs);
                                                                 if (image.Item3.Count > 0)
                                                                 {
                                                                     product.SkuProperties[i].CustomImage.ImageUri = image.Item3[0].Img;
                                                                     if (product.ImagesInfo.ExtendImages != null
                                                                         && LinqExtension.IsEmptyAndGreaterThanZero<AliProduct.AliImages>(product.ImagesInfo.ExtendImages))
                                                                     {
                                                                         product.ImagesInfo.ExtendImages = image.Item3.Last().ToArray();
                                                                     }
                                                                 }
                                                                 else
                                                                 {
                                                                     if (product.ImagesInfo.ExtendImages != null && LinqExtension.IsEmptyAndGreaterThanZero<AliProduct.AliImages>(product.ImagesInfo.ExtendImages))
                                                                     {

                                                                         AliProduct.AliImages img = new AliProduct.AliImages() { SortOrder = 0 };
                                                                         img = MainUploadDatumProcessor.TryNewMainImageData(LocationPath, imgs, 0, img);
                                                                         if (img.Img != null)
                                                                             product.ImagesInfo.ExtendImages = product.ImagesInfo.ExtendImages.Concat(new AliProduct.AliImages[] { img }).ToArray();
                                                                         else
                                                                         {
                                                                             MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);
                                                                             this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);

                                                                         }
                                                                     }
                                                                 }
                                                                 continue;
                                                             }
                                                             MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + product.SkuProperties[i].CustomImage.ImageUri);
                                                             this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + product.SkuProperties[i].CustomImage.ImageUri);
                                                         }
                                                         if (product.SkuProperties[i].Image != null && !string.IsNullOrWhiteSpace(product.SkuProperties[i].Image.ImageUri))
                                                         {
                                                             oldImageUri = product.SkuProperties[i].Image.ImageUri;
                                                             if (dictionaryImages.ContainsKey(oldImageUri))
                                                             {
                                                                 var img = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                 && o.Type == ImagesDataType.Main)

                                                                     .CreateAliProductImage(product.Identity,forceSendImage:true);
                                                                 var zImage = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                 && o.Type == ImagesDataType.Main);
                                                                 if (img != null)
                                                                 {
                                                                     product.SkuProperties[i].Image.ImageUri = img.ImageUri;
                                                                     if (product.ImagesInfo.ExtendImages != null)
                                                                     {
                                                                         AliProduct.AliImages ima = new AliProduct.AliImages();
                                                                         ima.Img = img.ImageUri;
                                                                         ima.origImgPath = img.Id;
                                                                         ima.OrigImage = zImage.LocalFilePath;
                                                                         ima.SortOrder = (byte)0;
                                                                         product.ImagesInfo.ExtendImages = product.ImagesInfo.ExtendImages.Concat(new AliProduct.AliImages[] { ima }).ToArray();
                                                                     }
                                                                 }
                                                                 else
                                                                 {
                                                                     MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);
                                                                     this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);
                                                                 }
                                                                 continue;
                                                             }
                                                             oldImageUri = oldImageUri.Replace("_.webp", "");
                                                             if (dictionaryImages.ContainsKey(oldImageUri))
                                                             {
                                                                 var img = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                    && o.Type == ImagesDataType.Main)

                                                                     .CreateAliProductImage(product.Identity, forceSendImage: true);
                                                                 var zImage = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                    && o.Type == ImagesDataType.Main);
                                                                 if (img != null)
                                                                 {
                                                                     product.SkuProperties[i].Image.ImageUri = img.ImageUri;
                                                                     if (product.ImagesInfo.ExtendImages != null)
                                                                     {
                                                                         AliProduct.AliImages ima = new AliProduct.AliImages();
                                                                         ima.Img = img.ImageUri;
                                                                         ima.origImgPath = img.Id;
                                                                         ima.OrigImage = zImage.LocalFilePath;
                                                                         ima.SortOrder = (byte)0;
                                                                         product.ImagesInfo.ExtendImages = product.ImagesInfo.ExtendImages.Concat(new AliProduct.AliImages[] { ima }).ToArray();
                                                                     }
                                                                 }
                                                             }
                                                             else
                                                             {
                                                                 MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + product.SkuProperties[i].CustomImage.ImageUri);
                                                                 this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + product.SkuProperties[i].CustomImage.ImageUri);
                                                             }
                                                         }
                                                         oldImageUri = value.Image.ImageUri;
                                                         if (!string.IsNullOrWhiteSpace(oldImageUri))
                                                         {

                                                             if (dictionaryImages.ContainsKey(oldImageUri))
                                                             {
                                                                 var img = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                    && o.Type == ImagesDataType.Main)
                                                                   .CreateAliProductImage(product.Identity, forceSendImage: true);
                                                                 if (img != null)
                                                                 {
                                                                     value.Image.ImageUri = img.ImageUri;
                                                                 }
                                                                 continue;
                                                             }
                                                             oldImageUri = oldImageUri.Replace("_.webp", "");
                                                             if (dictionaryImages.ContainsKey(oldImageUri))
                                                             {
                                                                 var img = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                    && o.Type == ImagesDataType.Main)
                                                                    .CreateAliProductImage(product.Identity, forceSendImage: true);
                                                                 if (img != null)
                                                                 {
                                                                     value.Image.ImageUri = img.ImageUri;
                                                                 }
                                                                 continue;
                                                             }
                                                             MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + product.SkuProperties[i].CustomImage.ImageUri);
                                                             this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + product.SkuProperties[i].CustomImage.ImageUri);
                                                         }
                                                         continue;
                                                     }
                                                 }

                                             }
                                         }
                                     }
                                 }
                                 this._viewModel.ProductBLL.UpdateProductStableNumberId(product);
                             }
                         }
                         else
                         {
                             // In this variant the CustomImage step shows no message when neither
                             // key matches.
                             foreach (var product in selected.Select(s => _viewModel.ProductBLL.GetOriginalProductById(s.ID)))
                             {
                                 foreach (var sku in product.Skus)
                                 {
                                     if (!string.IsNullOrWhiteSpace(sku.OldImages))
                                     {
                                         var Attribute = product.Attributes.FirstOrDefault(i => i.Id == sku.AttrId);
                                         var value = Attribute.Values.FirstOrDefault(y => y.Id == sku.AttrValueId);
                                         for (int i = 0; i < product.SkuProperties.Length; i++)
                                         {
                                             if (product.SkuProperties[i].AttrId == Attribute.Id)
                                             {
                                                 for (int k = 0; k < Attribute.Values.Length; k++)
                                                 {
                                                     if (Attribute.Values[k].Id == product.SkuProperties[i].AttrValueId)
                                                     {
                                                         if (product.SkuProperties[i].CustomImage != null && !string.IsNullOrWhiteSpace(product.SkuProperties[i].CustomImage.ImageUri))
                                                         {
                                                             oldImageUri = product.SkuProperties[i].CustomImage.ImageUri;
                                                             if (dictionaryImages.ContainsKey(oldImageUri))
                                                             {
                                                                 Tuple<int, int, List<AliProduct.AliImages>, List<ImagesData>> image;
                                                                 var imgs = product.ImagesInfo.Imgs;
                                                                 if (product.ImagesInfo.ExtendImages != null)
                                                                 {
                                                                     imgs = product.ImagesInfo.Imgs.Concat(product.ImagesInfo.ExtendImages).ToArray();
                                                                 }
                                                                 var ImgFormData = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => dictionaryImages[oldImageUri] == o.InitialImagesUrl
                                                                 && o.Type == ImagesDataType.Main);
                                                                 var LocationPath = ImgFormData.LocalFilePath;
                                                                 if (!File.Exists(LocationPath))
                                                                 {
                                                                     var LocalFilePath = Path.Combine(GlobalConfig.ProductPictureCachePath, Path.GetFileName(ImgFormData.InitialImagesUrl));
                                                                     LocationPath = LocalFilePath;

                                                                 }
                                                                 image = MainUploadDatumProcessor.TryChgImgUrl(new string[] { LocationPath }, imgs);
                                                                 if (image.Item3.Count > 0)
                                                                 {
                                                                     product.SkuProperties[i].CustomImage.ImageUri = image.Item3[0].Img;
                                                                     if (product.ImagesInfo.ExtendImages != null
                                                                         && LinqExtension.IsEmptyAndGreaterThanZero<AliProduct.AliImages>(product.ImagesInfo.ExtendImages))
                                                                     {
                                                                         product.ImagesInfo.ExtendImages = image.Item3.Last().ToArray();
                                                                     }
                                                                 }
                                                                 else
                                                                 {
                                                                     if (product.ImagesInfo.ExtendImages != null && LinqExtension.IsEmptyAndGreaterThanZero<AliProduct.AliImages>(product.ImagesInfo.ExtendImages))
                                                                     {

                                                                         AliProduct.AliImages img = new AliProduct.AliImages() { SortOrder = 0 };
                                                                         img = MainUploadDatumProcessor.TryNewMainImageData(LocationPath, imgs, 0, img);
                                                                         if (img.Img != null)
                                                                             product.ImagesInfo.ExtendImages = product.ImagesInfo.ExtendImages.Concat(new AliProduct.AliImages[] { img }).ToArray();
                                                                         else
                                                                         {
                                                                             MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);
                                                                             this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);

                                                                         }
                                                                     }
                                                                 }
                                                                 continue;
                                                             }
                                                             oldImageUri = oldImageUri.Replace("_.webp", "");
                                                             if (dictionaryImages.ContainsKey(oldImageUri))
                                                             {
                                                                 Tuple<int, int, List<AliProduct.AliImages>, List<ImagesData>> image;
                                                                 var imgs = product.ImagesInfo.Imgs;
                                                                 if (product.ImagesInfo.ExtendImages != null)
                                                                 {
                                                                     imgs = product.ImagesInfo.Imgs.Concat(product.ImagesInfo.ExtendImages).ToArray();
                                                                 }
                                                                 var ImgFormData = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => dictionaryImages[oldImageUri] == o.InitialImagesUrl
                                                                 && o.Type == ImagesDataType.Main);
                                                                 var LocationPath = ImgFormData.LocalFilePath;
                                                                 if (!File.Exists(LocationPath))
                                                                 {
                                                                     var LocalFilePath = Path.Combine(GlobalConfig.ProductPictureCachePath, Path.GetFileName(ImgFormData.InitialImagesUrl));
                                                                     LocationPath = LocalFilePath;

                                                                 }
                                                                 image = MainUploadDatumProcessor.TryChgImgUrl(new string[] { LocationPath }, imgs);
                                                                 if (image.Item3.Count > 0)
                                                                 {
                                                                     product.SkuProperties[i].CustomImage.ImageUri = image.Item3[0].Img;
                                                                     if (product.ImagesInfo.ExtendImages != null
                                                                         && LinqExtension.IsEmptyAndGreaterThanZero<AliProduct.AliImages>(product.ImagesInfo.ExtendImages))
                                                                     {
                                                                         product.ImagesInfo.ExtendImages = image.Item3.Last().ToArray();
                                                                     }
                                                                 }
                                                                 else
                                                                 {
                                                                     if (product.ImagesInfo.ExtendImages != null && LinqExtension.IsEmptyAndGreaterThanZero<AliProduct.AliImages>(product.ImagesInfo.ExtendImages))
                                                                     {

                                                                         AliProduct.AliImages img = new AliProduct.AliImages() { SortOrder = 0 };
                                                                         img = MainUploadDatumProcessor.TryNewMainImageData(LocationPath, imgs, 0, img);
                                                                         if (img.Img != null)
                                                                             product.ImagesInfo.ExtendImages = product.ImagesInfo.ExtendImages.Concat(new AliProduct.AliImages[] { img }).ToArray();
                                                                         else
                                                                         {
                                                                             MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);
                                                                             this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);

                                                                         }
                                                                     }
                                                                 }
                                                                 continue;
                                                             }

                                                         }
                                                         // Here no continue follows a successful exact-key
                                                         // match, so the "_.webp"-stripped key is tried as
                                                         // well.
                                                         if (product.SkuProperties[i].Image != null && !string.IsNullOrWhiteSpace(product.SkuProperties[i].Image.ImageUri))
                                                         {
                                                             oldImageUri = product.SkuProperties[i].Image.ImageUri;
                                                             if (dictionaryImages.ContainsKey(oldImageUri))
                                                             {
                                                                 var img = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                 && o.Type == ImagesDataType.Main)

                                                                     .CreateAliProductImage(product.Identity,forceSendImage:true);
                                                                 var zImage = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                 && o.Type == ImagesDataType.Main );
                                                                 if (img != null)
                                                                 {
                                                                     product.SkuProperties[i].Image.ImageUri = img.ImageUri;
                                                                     if (product.ImagesInfo.ExtendImages != null)
                                                                     {
                                                                         AliProduct.AliImages ima = new AliProduct.AliImages();
                                                                         ima.Img = img.ImageUri;
                                                                         ima.origImgPath = img.Id;
                                                                         ima.OrigImage = zImage.LocalFilePath;
                                                                         ima.SortOrder = (byte)0;
                                                                         product.ImagesInfo.ExtendImages = product.ImagesInfo.ExtendImages.Concat(new AliProduct.AliImages[] { ima }).ToArray();
                                                                     }
                                                                 }
                                                                 else
                                                                 {
                                                                     MessageBoxHelper.ShowMessage("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);
                                                                     this.Log("商品： " + product.Subject + "，类目： " + product.CategoryId + "上传图片失败！失败属性图图片为 ： " + dictionaryImages[oldImageUri]);
                                                                 }
                                                             }
                                                             oldImageUri = oldImageUri.Replace("_.webp", "");
                                                             if (dictionaryImages.ContainsKey(oldImageUri))
                                                             {
                                                                 var img = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                    && o.Type == ImagesDataType.Main)

                                                                     .CreateAliProductImage(product.Identity, forceSendImage: true);
                                                                 var zImage = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                    && o.Type == ImagesDataType.Main );
                                                                 if (img != null)
                                                                 {
                                                                     product.SkuProperties[i].Image.ImageUri = img.ImageUri;
                                                                     if (product.ImagesInfo.ExtendImages != null)
                                                                     {
                                                                         AliProduct.AliImages ima = new AliProduct.AliImages();
                                                                         ima.Img = img.ImageUri;
                                                                         ima.origImgPath = img.Id;
                                                                         ima.OrigImage = zImage.LocalFilePath;
                                                                         ima.SortOrder = (byte)0;
                                                                         product.ImagesInfo.ExtendImages = product.ImagesInfo.ExtendImages.Concat(new AliProduct.AliImages[] { ima }).ToArray();
                                                                     }
                                                                 }
                                                             }
                                                         }
                                                         oldImageUri = value.Image.ImageUri;
                                                         if (!string.IsNullOrWhiteSpace(oldImageUri))
                                                         {
                                                             // Only this variant cuts the value image URI at '@'
                                                             // before the lookup, so "a.jpg@x" becomes "a.jpg".
                                                             if (oldImageUri.Contains("@"))
                                                             {
                                                                 oldImageUri = oldImageUri.Split('@')[0];
                                                             }
                                                             if (dictionaryImages.ContainsKey(oldImageUri))
                                                             {
                                                                 var img = _viewModel.ProductBLL.ImagesData.FirstOrDefault(o => o.InitialImagesUrl == dictionaryImages[oldImageUri]
                                                                    && o.Type == ImagesDataType.Main)
                                                                   .CreateAliProductImage(product.Identity, forceSendImage: true);
                                                                 if (img != null)
                                                                 {
                                                                     value.Image.ImageUri = img.ImageUri;
                                                                 }
                                                             }
                                                         }
                                                         continue;
                                                     }
                                                 }

                                             }
                                         }
                                     }
                                 }
                                 this._viewModel.ProductBLL.UpdateProductStableNumberId(product);
                             }
                         }
                         // Download failures are shown again once the whole run has finished.
                         string[] failArr = notAvailable;
                         if (failArr.Any())
                         {
                             MessageBoxHelper.ShowMessage(String.Join(",", failArr) + "                   " + lang.IsFail);
                         }
                     }
                    , null, new object[0]);
            }
        }
        #endregion
    }
}
