/*
 * Runs several toolbar actions of the product management page, chiefly a two-pass batch image
 * edit. In the first pass a worker delegate loads the local copy of each selected product and
 * collects image URIs by the image categories picked in ProductImageSelect. The BatchEditImage
 * dialog then returns a map from old URI to new URI. A second delegate rewrites those same product
 * objects through that map and saves each one. ProductBLL's IsLoadingData flag and WaitMessage
 * bracket every background step; the car cascade handlers filter the selection by category
 * attributes before opening CarCascadeConfirm in add or delete mode.
 */
using HtmlAgilityPack;
using JSON.GTA.Ali.BatchEdit;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Ali.Views.CarCascade;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Watermark;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 产品管理
    /// </summary>
    public partial class ProductsManage : Page
    {
        /// <summary>
        /// 阿里产品批量修改图片示例
        /// </summary>
        private void BatchEditImage_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the view model reports a selection and the user confirms the
            // image-type dialog; the chosen types are read once here and captured by both the
            // collect and the save delegates.
            if (!_viewModel.CheckIsSelected())
            {
                return;
            }
            var dlg = new ProductImageSelect();
            if (dlg.ShowDialog() != true)
            {
                return;
            }
            // selectImageType is tested with Contains for each DownLoadWatermark category, so any
            // mix of main, first, SKU and detail images can be chosen together.
            var selectImageType =
                dlg.SelectImageType;
            // Turning the busy state on before the work starts lets the page show the wait text;
            // both result callbacks turn it off again before they check for errors.
            _viewModel.ProductBLL.IsLoadingData = true;
            _viewModel.ProductBLL.WaitMessage = "正在加载图片，请稍后...";
            // ThreadProxy.Execute takes a work delegate and a callback whose result carries
            // HasError, Error and Result; the tuple returned below is what the callback unpacks.
            ThreadProxy.Execute(() =>
            {
                // products keeps the loaded AliProduct objects so that the save pass changes and
                // stores the same instances whose URIs were collected; datas is the flat list of
                // every URI shown in the editor.
                var products = new List<AliProduct>();
                var datas = new List<EditImageInfoModel>();
                foreach (var product in _viewModel.GetSelectedItems())
                {
                    // The product is reloaded from local storage by ID, not taken from the grid
                    // item, so the full image, SKU and detail data are available.
                    var pro = _viewModel.ProductBLL.GetLocalProductById(product.ID);
                    if (selectImageType.Contains(DownLoadWatermark.MainPic))
                    {
                        // Every main image is listed. A product's URI can appear more than once in
                        // datas, for example when several products share an image or when the
                        // first image is also added by the Sub case below.
                        foreach (var item in pro.Images)
                        {
                            var isLowQuality = false;
                            if (pro?.Diagnosis?.LowQualityImage != null)
                            {
                                // The low-quality flag is a plain ordinal substring test against
                                // each diagnosis value, so a value such as "x/a.jpg;x/b.jpg" flags
                                // the image "x/b.jpg" and any URI that is part of a longer URI.
                                isLowQuality = pro.Diagnosis.LowQualityImage.Values.Any(m => m.IndexOf(item.ImageUri, StringComparison.Ordinal) != -1);
                            }
                            datas.Add(new EditImageInfoModel(item.ImageUri, isLowQuality));
                        }
                    }
                    // Only the first image (index 0) is listed for this category, and only when
                    // the product has at least one image.
                    if (selectImageType.Contains(DownLoadWatermark.Sub) && pro.Images.Length > 0)
                    {
                        var isLowQuality = false;
                        if (pro?.Diagnosis?.LowQualityImage != null)
                        {
                            isLowQuality = pro.Diagnosis.LowQualityImage.Values.Any(m => m.IndexOf(pro.Images[0].ImageUri, StringComparison.Ordinal) != -1);

                        }
                        datas.Add(new EditImageInfoModel(pro.Images[0].ImageUri, isLowQuality));
                    }
                    // SKU custom images are checked against LowQualityAttrImage rather than
                    // LowQualityImage; SKUs with no custom image or a null ImageUri are skipped.
                    if (selectImageType.Contains(DownLoadWatermark.Cert) && pro.SkuPropertyList.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var sku in pro.SkuPropertyList)
                        {
                            var customImageUrl = sku.CustomImage;
                            if (customImageUrl != null && customImageUrl.ImageUri != null)
                            {

                                var isLowQuality = false;
                                if (pro?.Diagnosis?.LowQualityAttrImage != null)
                                {
                                    isLowQuality = pro.Diagnosis.LowQualityAttrImage.Values.Any(m => m.IndexOf(customImageUrl.ImageUri, StringComparison.Ordinal) != -1);
                                }
                                datas.Add(new EditImageInfoModel(customImageUrl.ImageUri, isLowQuality));
                            }
                        }
                    }

                    // Detail images come from both the web and the mobile lists of every detail
                    // source, and their low-quality flag is always false.
                    if (selectImageType.Contains(DownLoadWatermark.GraphicDesc) && pro.DetailSourceList.IsEmptyAndGreaterThanZero())
                    {
                        var newDataIndex = 0;
                        // ToList iterates a copy of the list, but its elements are the same
                        // objects, so the HTML rewrite below still lands on the product.
                        foreach (var detailSource in pro.DetailSourceList.ToList())
                        {
                            if (detailSource.WebDetail.IsEmptyAndGreaterThanZero())
                            {
                                foreach (var detailNew in detailSource.WebDetail)
                                {
                                    // Image blocks and text-image blocks have the same handling;
                                    // empty or whitespace ImgUrl entries are counted but not
                                    // listed.
                                    if (detailNew is ProductDetailNewForImge)
                                    {
                                        var productDetailNewForImge = detailNew as ProductDetailNewForImge;
                                        if (productDetailNewForImge != null && productDetailNewForImge.Images.IsEmptyAndGreaterThanZero())
                                        {
                                            foreach (var item in productDetailNewForImge.Images)
                                            {
                                                newDataIndex++;
                                                if (!string.IsNullOrWhiteSpace(item.ImgUrl))
                                                {
                                                    datas.Add(new EditImageInfoModel(item.ImgUrl, false));
                                                }

                                            }
                                        }
                                    }
                                    else if (detailNew is ProductDetailNewFroTextImage)
                                    {
                                        var productDetailNewForImge = detailNew as ProductDetailNewFroTextImage;
                                        if (productDetailNewForImge != null && productDetailNewForImge.Images.IsEmptyAndGreaterThanZero())
                                        {
                                            foreach (var item in productDetailNewForImge.Images)
                                            {
                                                newDataIndex++;
                                                if (!string.IsNullOrWhiteSpace(item.ImgUrl))
                                                {
                                                    datas.Add(new EditImageInfoModel(item.ImgUrl, false));
                                                }

                                            }
                                        }
                                    }
                                    else if (detailNew is ProductDetailNewForHtml)
                                    {
                                        // HTML blocks have no image list, so their URIs are pulled
                                        // from the src attributes of all img elements in the
                                        // markup.
                                        var productDetailNewForHtml = detailNew as ProductDetailNewForHtml;
                                        if (!string.IsNullOrWhiteSpace(productDetailNewForHtml.Contents))
                                        {
                                            var doc = new HtmlDocument();
                                            doc.LoadHtml(productDetailNewForHtml.Contents);
                                            // SelectNodes returns null, not an empty list, when no
                                            // img element exists, hence the null check.
                                            var imgNodes = doc.DocumentNode.SelectNodes("//img");
                                            if (imgNodes != null)
                                            {
                                                foreach (var node in imgNodes)
                                                {
                                                    // The attribute text is HTML-decoded, so an entity
                                                    // such as &amp; in the markup becomes & and the
                                                    // listed URI matches the form used as a key in the
                                                    // save pass.
                                                    var src = HttpUtility.HtmlDecode(node.GetAttributeValue("src", string.Empty));
                                                    if (!string.IsNullOrWhiteSpace(src))
                                                    {
                                                        datas.Add(new EditImageInfoModel(src, false));
                                                    }
                                                }
                                                // The block's markup is replaced by
                                                // HtmlAgilityPack's re-serialized form of the parsed
                                                // document, and only when it had at least one img
                                                // element.
                                                productDetailNewForHtml.Contents = doc.DocumentNode.InnerHtml;
                                            }
                                        }
                                    }
                                }
                            }
                            //移动端
                            if (!detailSource.MobileDetail.IsEmptyAndGreaterThanZero()) continue;
                            // Mobile blocks are reached only when MobileDetail passes the
                            // IsEmptyAndGreaterThanZero check; otherwise the continue above moves
                            // to the next detail source after the web blocks were handled. HTML
                            // blocks are not scanned in this mobile pass.
                            foreach (var detailNew in detailSource.MobileDetail)
                            {
                                if (detailNew is ProductDetailNewForImge)
                                {
                                    var productDetailNewForImge = detailNew as ProductDetailNewForImge;
                                    if (productDetailNewForImge != null && productDetailNewForImge.Images.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var item in productDetailNewForImge.Images)
                                        {
                                            newDataIndex++;
                                            if (!string.IsNullOrWhiteSpace(item.ImgUrl))
                                            {
                                                datas.Add(new EditImageInfoModel(item.ImgUrl, false));
                                            }

                                        }
                                    }
                                }
                                else if (detailNew is ProductDetailNewFroTextImage)
                                {
                                    var productDetailNewForImge = detailNew as ProductDetailNewFroTextImage;
                                    if (productDetailNewForImge != null && productDetailNewForImge.Images.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var item in productDetailNewForImge.Images)
                                        {
                                            newDataIndex++;
                                            if (!string.IsNullOrWhiteSpace(item.ImgUrl))
                                            {
                                                datas.Add(new EditImageInfoModel(item.ImgUrl, false));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The product is kept even when no image of it was listed, so the save pass
                    // visits and saves every selected product.
                    products.Add(pro);
                }
                // Item1 carries the products and Item2 the URI list; the callback casts Result
                // back to this exact tuple type.
                return new Tuple<List<AliProduct>, List<EditImageInfoModel>>(products, datas);
            }, result =>
            {
                // The busy state is cleared first so the error message or the editor dialog is not
                // covered by the wait overlay.
                _viewModel.ProductBLL.IsLoadingData = false;
                _viewModel.ProductBLL.WaitMessage = "";
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                var datas = result.Result as Tuple<List<AliProduct>, List<EditImageInfoModel>>;
                // When no image URI was collected the action ends silently with no dialog.
                if (datas.Item2.IsEmptyAndGreaterThanZero())
                {
                    // The second argument false is passed unchanged to the editor; its meaning
                    // lies in BatchEditImage.
                    var dlgModel = new BatchEditImage(datas.Item2, false);
                    if (dlgModel.ShowDialog() == true)
                    {
                        //处理保存图片
                        Dictionary<string, string> imagesResult = dlgModel.ImgResult;
                        if (imagesResult.IsEmptyAndGreaterThanZero())
                        {
                            // A second busy phase starts only when the editor returned at least
                            // one replacement; otherwise nothing is saved.
                            _viewModel.ProductBLL.IsLoadingData = true;
                            _viewModel.ProductBLL.WaitMessage = "正在保存图片，请稍后...";

                            ThreadProxy.Execute(() =>
                            {
                                int index = 0;
                                // Progress is shown as index/total, so three products display 1/3,
                                // 2/3 and 3/3 as each one is processed.
                                int total = datas.Item1.Count;

                                foreach (var product in datas.Item1)
                                {
                                    index++;
                                    _viewModel.ProductBLL.WaitMessage = string.Format("正在保存图片，请稍后...{0}/{1}", index, total);
                                    // The image array is copied to a list, changed slot by slot
                                    // and written back as a new array; a matched slot gets a new
                                    // AliProductImage built by Create from the replacement URI,
                                    // and unmatched slots keep their original object.
                                    if (selectImageType.Contains(DownLoadWatermark.MainPic))
                                    {

                                        var localImgUri = product.Images.ToList();
                                        for (var i = 0; i < localImgUri.Count; i++)
                                        {
                                            string localUriRes;
                                            // Blank URIs are skipped before the lookup because
                                            // TryGetValue throws on a null key.
                                            if (!string.IsNullOrWhiteSpace(localImgUri[i].ImageUri) && imagesResult.TryGetValue(localImgUri[i].ImageUri, out localUriRes))
                                            {
                                                localImgUri[i] = AliProductImage.Create(localUriRes);
                                            }
                                        }

                                        product.Images = localImgUri.ToArray();
                                    }

                                    // This runs after the MainPic step, so when both are chosen
                                    // slot 0 already holds the main-pass result, and its URI is
                                    // looked up again.
                                    if (selectImageType.Contains(DownLoadWatermark.Sub))
                                    {
                                        var localImgUri = product.Images.ToList();
                                        string localUriRes;
                                        // All three conditions must hold: at least one image, a
                                        // non-blank first URI, and a replacement in the map.
                                        if (localImgUri.IsEmptyAndGreaterThanZero()
                                            && !string.IsNullOrWhiteSpace(localImgUri[0].ImageUri)
                                            && imagesResult.TryGetValue(localImgUri[0].ImageUri, out localUriRes))
                                        {
                                            localImgUri[0] = AliProductImage.Create(localUriRes);
                                        }

                                        product.Images = localImgUri.ToArray();
                                    }

                                    // SKU custom images are replaced with a new AliProductImage
                                    // object, not edited in place.
                                    if (selectImageType.Contains(DownLoadWatermark.Cert) &&
                                        product.SkuPropertyList.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var sku in product.SkuPropertyList)
                                        {
                                            string localUriRes;
                                            if (sku.CustomImage != null && !string.IsNullOrWhiteSpace(sku.CustomImage.ImageUri)
                                                && imagesResult.TryGetValue(sku.CustomImage.ImageUri, out localUriRes))
                                            {
                                                sku.CustomImage = AliProductImage.Create(localUriRes);

                                            }
                                        }

                                    }
                                    // The walk over detail sources mirrors the collection pass,
                                    // but each matched ImgUrl is overwritten in place on the
                                    // block's own image objects.
                                    if (selectImageType.Contains(DownLoadWatermark.GraphicDesc) && product.DetailSourceList.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var detailSource in product.DetailSourceList.ToList())
                                        {
                                            if (detailSource.WebDetail.IsEmptyAndGreaterThanZero())
                                            {
                                                foreach (var detailNew in detailSource.WebDetail)
                                                {
                                                    if (detailNew is ProductDetailNewForImge)
                                                    {
                                                        var productDetailNewForImge = detailNew as ProductDetailNewForImge;
                                                        if (productDetailNewForImge != null && productDetailNewForImge.Images.IsEmptyAndGreaterThanZero())
                                                        {
                                                            foreach (var item in productDetailNewForImge.Images)
                                                            {
                                                                string localUriRes;
                                                                if (!string.IsNullOrWhiteSpace(item.ImgUrl)
                                                                    && imagesResult.TryGetValue(item.ImgUrl, out localUriRes))
                                                                {
                                                                    item.ImgUrl = localUriRes;

                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (detailNew is ProductDetailNewFroTextImage)
                                                    {
                                                        var productDetailNewForImge = detailNew as ProductDetailNewFroTextImage;
                                                        if (productDetailNewForImge != null && productDetailNewForImge.Images.IsEmptyAndGreaterThanZero())
                                                        {
                                                            foreach (var item in productDetailNewForImge.Images)
                                                            {
                                                                string localUriRes;
                                                                if (!string.IsNullOrWhiteSpace(item.ImgUrl)
                                                                    && imagesResult.TryGetValue(item.ImgUrl, out localUriRes))
                                                                {
                                                                    item.ImgUrl = localUriRes;

                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (detailNew is ProductDetailNewForHtml)
                                                    {
                                                        var productDetailNewForHtml = detailNew as ProductDetailNewForHtml;
                                                        if (!string.IsNullOrWhiteSpace(productDetailNewForHtml.Contents))
                                                        {
                                                            var doc = new HtmlDocument();
                                                            doc.LoadHtml(productDetailNewForHtml.Contents);
                                                            var imgNodes = doc.DocumentNode.SelectNodes("//img");
                                                            if (imgNodes != null)
                                                            {
                                                                foreach (var node in imgNodes)
                                                                {
                                                                    // The src is decoded to match the map key and then
                                                                    // HTML-encoded again on write, so every non-blank
                                                                    // src is rewritten, even one with no replacement.
                                                                    var src = HttpUtility.HtmlDecode(node.GetAttributeValue("src", string.Empty));
                                                                    if (!string.IsNullOrWhiteSpace(src))
                                                                    {
                                                                        string localUriRes;
                                                                        if (imagesResult.TryGetValue(src, out localUriRes))
                                                                        {
                                                                            src = localUriRes;
                                                                        }
                                                                        node.SetAttributeValue("src", HttpUtility.HtmlEncode(src));
                                                                    }
                                                                }
                                                                // The edited markup replaces the block contents only
                                                                // if the block had img elements.
                                                                productDetailNewForHtml.Contents = doc.DocumentNode.InnerHtml;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            //移动端
                                            if (detailSource.MobileDetail.IsEmptyAndGreaterThanZero())
                                            {
                                                // The mobile pass updates image and text-image
                                                // blocks only, matching what the collection pass
                                                // gathered from MobileDetail.
                                                foreach (var detailNew in detailSource.MobileDetail)
                                                {
                                                    if (detailNew is ProductDetailNewForImge)
                                                    {
                                                        var productDetailNewForImge = detailNew as ProductDetailNewForImge;
                                                        if (productDetailNewForImge != null && productDetailNewForImge.Images.IsEmptyAndGreaterThanZero())
                                                        {
                                                            foreach (var item in productDetailNewForImge.Images)
                                                            {
                                                                string localUriRes;
                                                                if (!string.IsNullOrWhiteSpace(item.ImgUrl)
                                                                    && imagesResult.TryGetValue(item.ImgUrl, out localUriRes))
                                                                {
                                                                    item.ImgUrl = localUriRes;
                                                                }
                                                            }
                                                        }

                                                    }
                                                    else if (detailNew is ProductDetailNewFroTextImage)
                                                    {
                                                        var productDetailNewForImge = detailNew as ProductDetailNewFroTextImage;
                                                        if (productDetailNewForImge != null && productDetailNewForImge.Images.IsEmptyAndGreaterThanZero())
                                                        {
                                                            foreach (var item in productDetailNewForImge.Images)
                                                            {
                                                                string localUriRes;
                                                                if (!string.IsNullOrWhiteSpace(item.ImgUrl)
                                                                    && imagesResult.TryGetValue(item.ImgUrl, out localUriRes))
                                                                {
                                                                    item.ImgUrl = localUriRes;

                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // 保存产品
                                    _viewModel.ProductBLL.EnsureLocalLatest(product, false, true);
                                }
                            }, saveResult =>
                            {
                                // The busy state is cleared in every case; only an error produces
                                // a message, and a successful save shows nothing.
                                _viewModel.ProductBLL.IsLoadingData = false;
                                _viewModel.ProductBLL.WaitMessage = "";
                                if (saveResult.HasError)
                                {
                                    MessageBoxHelper.ShowMessage(saveResult.Error.Message);
                                }
                            });
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 跳转客户端首次营销营销模块
        /// </summary>
        private void MarketingModuleNew_Click(object sender, RoutedEventArgs e)
        {
            // The marketing module instance is built from the current shop and handed, together
            // with that shop, to the view model's static factory; the returned window is shown
            // modally.
            ProductsManageViewModel.MarketingModuleNewShowDialog(_viewModel.CurrentShop, MarketingModuleBLL.CreateInstances(_viewModel.CurrentShop)).ShowDialog();
        }

        /// <summary>
        /// Any exception thrown while creating or showing the watermark marketing window is caught
        /// and discarded, so the click then has no visible effect.
        /// </summary>
        private void WatermarkMarketing_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AddMarketingWatermark window = new AddMarketingWatermark();
                window.ShowDialog();
            }
            catch (Exception)
            {


            }
        }
        /// <summary>
        /// Only selected grid items with a ProductId above zero are sent to FiltrateProduct; the
        /// confirm dialog receives both the full selection and the filtered set, with false as its
        /// first argument.
        /// </summary>
        private void AddCarCascade_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectProducts())
            {
                var aliProductItems = productList.SelectedItems.Cast<AliProductItem>().
                    Where(u => u.ProductId > 0).ToArray();
                // The message is set before the busy flag is turned on, so the overlay shows text
                // from its first moment.
                _viewModel.ProductBLL.WaitMessage = "正在获取产品是否支持车型....";
                _viewModel.ProductBLL.IsLoadingData = true;

                // This overload of ThreadProxy.Execute passes aliProductItems to FiltrateProduct
                // as its argument and hands the returned array to the callback as Result.
                ThreadProxy.Execute(FiltrateProduct, aliProductItems, obl =>
                {
                    _viewModel.ProductBLL.WaitMessage = "";
                    _viewModel.ProductBLL.IsLoadingData = false;
                    // The local variable is overwritten with the filtered array; when no item
                    // passes the filter, the message below is shown instead of the dialog.
                    aliProductItems = obl.Result as AliProductItem[];
                    if (aliProductItems.IsEmptyAndGreaterThanZero())
                    {
                        // The dialog gets the whole current selection as well, so it can tell
                        // apart the products that were filtered out.
                        var carCascadeConfirm = new CarCascadeConfirm(false, productList.SelectedItems.Cast<AliProductItem>().ToArray(), aliProductItems, _viewModel.CurrentShop);
                        carCascadeConfirm.ShowDialog();
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("当前功能仅支持线上产品,并且类目支持车型库");
                    }
                });
            }
        }
        /// <summary>
        /// This handler matches the add handler except that CarCascadeConfirm receives true as its
        /// first argument.
        /// </summary>
        private void DeleteCarCascade_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectProducts())
            {
                var aliProductItems = productList.SelectedItems.Cast<AliProductItem>().
                    Where(u => u.ProductId > 0).ToArray();
                _viewModel.ProductBLL.WaitMessage = "正在获取产品是否支持车型....";
                _viewModel.ProductBLL.IsLoadingData = true;
                ThreadProxy.Execute(FiltrateProduct, aliProductItems, obl =>
                {
                    _viewModel.ProductBLL.WaitMessage = "";
                    _viewModel.ProductBLL.IsLoadingData = false;
                    aliProductItems = obl.Result as AliProductItem[];
                    if (aliProductItems.IsEmptyAndGreaterThanZero())
                    {
                        // The flag true is what sets this dialog apart from the one opened by the
                        // add handler.
                        var carCascadeConfirm = new CarCascadeConfirm(true, productList.SelectedItems.Cast<AliProductItem>().ToArray(), aliProductItems, _viewModel.CurrentShop);
                        carCascadeConfirm.ShowDialog();
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("当前功能仅支持线上产品,并且类目支持车型库");
                    }
                }); ;
            }
        }
        /// <summary>
        /// 过滤没有车型的产品
        /// </summary>
        public AliProductItem[] FiltrateProduct(AliProductItem[] aliProductItems)
        {
            // Items keep their input order; an empty input yields an empty array, which the
            // callers treat as nothing supported.
            var result = new List<AliProductItem>();
            foreach (var sourceProduct in aliProductItems)
            {
                // Category attributes are fetched once per product, not once per category, so ten
                // products in one category cause ten calls; an item is kept when any attribute has
                // the car_cascade show type.
                if (_viewModel.CategoryBLL.GetProductAttributes(sourceProduct.CategoryId, false).
                   Contains(i => i.AttributeShowTypeValue == AliProductAttributeShowTypes.car_cascade))
                {
                    result.Add(sourceProduct);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Both handlers forward one string to the shared BatchEdit method: this one passes a value
        /// from lang, the next a literal string.
        /// </summary>
        private void QualificationInformation_Click(object sender, RoutedEventArgs e)
        {
            BatchEdit(lang.QualificationStruct);
        }
        private void BatchEu_Click(object sender, RoutedEventArgs e)
        {
            BatchEdit("欧盟责任人");
        }

    }
}
