/*
 * Batch-translates the images of the products selected on this page. After the user confirms a
 * choice of image kinds, each selected item is reloaded as a local AliProduct.
 * ProductImagesDownLoad is then run through ThreadProxy while a wait message is shown, and the
 * images it returns go to a translation dialog whose callback saves the results through
 * ImagesDataSave. Application data is read again only when that dialog closes with true.
 */
namespace JSON.GTA.Ali.Views
{
    #region USING

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using JSON.GTA.Ali.Controls;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Ali.ViewModels;
    using JSON.GTA.API.Contract;
    using JSON.GTA.BasicLibrary;
    using JSON.GTA.CaptureData;
    using JSON.GTA.Entity;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.ControlLibrary.Watermark;
    using System.Linq.Expressions;
    using JSON.GTA.ControlLibrary.MelroDex;
    using JSON.GTA.Caching;
    using JSON.Trackers;
    using JSON.Translators;


    using JSON.GTA.Utilities;

    #endregion USING

    /// <summary>
    /// ProductsManage.xaml 的交互逻辑
    /// </summary>
    public partial class ProductsManage : Page
    {
        private void BatchTranslationImage_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the view model reports at least one selected item.
            if (this._viewModel.CheckIsSelected())
            {
                // Offers five image kinds (main, mobile, SKU, description and watermark) in
                // TranslationImage mode, and the user's pick comes back as SelectedItem.
                var DownLoadImages = new DownloadImages(new DownLoadWatermark[] {
                DownLoadWatermark.MainImg,
                DownLoadWatermark. MobileImg,
                DownLoadWatermark.SkuImg,
                DownLoadWatermark.DescriptionImg,
                DownLoadWatermark.Watermark,
                }, DownloadImagesType.TranslationImage);

                DownLoadImages._DetermineConvert("确定");
                DownLoadImages._CoveredProductMapConvert("取消");
                var f = DownLoadImages.ShowDialog();
                // ShowDialog returns bool?, so comparing with true skips both false and null,
                // which happens when the dialog is closed without confirming.
                if (f == true)
                {
                    var downLoad = DownLoadImages.SelectedItem;

                    // Each grid item is looked up again by its ID, so the full AliProduct objects,
                    // not the list rows, are passed to the download and save steps.
                    var pros = new List<AliProduct>();
                    foreach (AliProductItem products in this._viewModel.GetSelectedItems())
                    {
                        pros.Add(this._viewModel.ProductBLL.GetLocalProductById(products.ID, false));
                    }

                    // Setting IsLoadingData with a message shows the wait bar. The callback clears
                    // both first, on success and on error.
                    this._viewModel.ProductBLL.IsLoadingData = true;
                    this._viewModel.ProductBLL.WaitMessage = "正在加载图片，请稍后...";
                    ThreadProxy.Execute(ProductImagesDownLoad, downLoad, pros, this._viewModel, (obj) =>
                    {
                        ///去掉等待条
                        this._viewModel.ProductBLL.IsLoadingData = false;
                        this._viewModel.ProductBLL.WaitMessage = "";
                        if (!obj.HasError)
                        {
                            //获取每个产品图片对应的id和url
                            var Images = (obj.Result as Dictionary<string, string>);
                            if (Images.IsEmptyAndGreaterThanZero())
                            {
                                // Only the URLs (the dictionary values) are sent, all tagged as
                                // Chinese. The whole id-to-URL dictionary is passed to
                                // ImagesDataSave along with the translated data.
                                SelectTranslateImages selectimges = new SelectTranslateImages(new Dictionary<LanguagesEnum, string[]>() { { LanguagesEnum.Chinese, Images.Select(o => o.Value).ToArray() } }, ShopType.Ali, (data) =>
                                {
                                    //翻译之后保存数据 
                                    ImagesDataSave(downLoad, pros, data, Images);
                                });
                                var isTrue = selectimges.ShowDialog();
                                if (isTrue == true)
                                {
                                    MessageBoxHelper.ShowMessage("翻译完成");
                                    // Reloads application data so the saved images show up.
                                    JSON.GTA.AppContext.ReadData();
                                }
                            }
                            else
                            {
                                MessageBoxHelper.ShowMessage("没有需要翻译的图片");
                            }
                        }
                        else
                        {
                            // On failure the error message is shown as it is, and no translation
                            // dialog opens.
                            MessageBoxHelper.ShowMessage(obj.Error.Message);
                        }
                    }, null);
                }
            }
        }
    }
}
