/*
 * Runs the batch "pretty pictures" flow for the selected products in two stages, download and then
 * save. A DownloadImages dialog picks the image kinds to fetch. ProductImagesDownLoad is run
 * through ThreadProxy.Execute, and the returned dictionary's values are shown in a PrettyPictures
 * editor. If the user confirms, ImagesDataSave is run the same way. The two stages share the
 * chosen items, the product list and the view model's loading flag and wait message.
 */
namespace JSON.GTA.Ali.Views
{
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Ali.ViewModels;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.ControlLibrary.MelroDex;
    using JSON.GTA.ControlLibrary.Watermark;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// ProductsManage.xaml 的交互逻辑
    /// </summary>
    public partial class ProductsManage : Page
    {
        private void BatchPrettyPictures_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection the handler does nothing.
            if (_viewModel.CheckIsSelected())
            {
                // The dialog offers five image kinds, including carousel video, and is opened in
                // PrettyPictures mode.
                var download = new DownloadImages(new DownLoadWatermark[] { DownLoadWatermark.MainImage, DownLoadWatermark.DetailsImage,DownLoadWatermark.CarouselPicturesPlatform,DownLoadWatermark.SKUImage,DownLoadWatermark.CarouselVideoPlatform }, DownloadImagesType.PrettyPictures);
                // These two calls set the dialog's button captions before it is shown.
                download._DetermineConvert("确定");
                download._CoveredProductMapConvert("取消");
                if (download.ShowDialog() == true)
                {
                    var items = download.SelectedItem;
                    List<AliProduct> pros = new List<AliProduct>();

                    // Each selected row's ID is looked up in local storage, in selection order.
                    // The same list is passed to both the download and the save.
                    foreach (var item in _viewModel.GetSelectedItems())
                    {
                        pros.Add(_viewModel.ProductBLL.GetLocalProductById(item.ID));
                    }

                    // The loading flag is set before each Execute and cleared first thing in its
                    // callback, so the wait state ends on success and on error alike.
                    _viewModel.ProductBLL.IsLoadingData = true;
                    _viewModel.ProductBLL.WaitMessage = "正在加载图片，请稍后...";
                    ThreadProxy.Execute(ProductImagesDownLoad, items, pros, _viewModel, (obj) =>
                    {
                        _viewModel.ProductBLL.IsLoadingData = false;
                        _viewModel.ProductBLL.WaitMessage = "";
                        if (!obj.HasError)
                        {
                            var dir = obj.Result as Dictionary<string, string>;
                            // Only a true result from IsEmptyAndGreaterThanZero opens the editor;
                            // otherwise the user is told there are no images to process.
                            if (dir.IsEmptyAndGreaterThanZero())
                            {
                                // Only the dictionary's values reach the editor, while the whole
                                // dictionary goes on to ImagesDataSave with the editor's Data.
                                var prettyPictures = new PrettyPictures(dir.Select(o => o.Value).ToArray());
                                // Closing the editor without confirming ends the flow with nothing
                                // saved and no message.
                                if (prettyPictures.ShowDialog() == true)
                                {
                                    _viewModel.ProductBLL.IsLoadingData = true;
                                    _viewModel.ProductBLL.WaitMessage = "正在保存图片，请稍后...";
                                    ThreadProxy.Execute(ImagesDataSave, items, pros, prettyPictures.Data, dir, new Action<ThreadProxyCallbackResult>((obj1) =>
                                    {
                                        _viewModel.ProductBLL.IsLoadingData = false;
                                        _viewModel.ProductBLL.WaitMessage = "";
                                        if (obj1.HasError)
                                        {
                                            MessageBoxHelper.ShowMessage(obj1.Error.Message);
                                        }
                                        else
                                        {
                                            MessageBoxHelper.ShowMessage("一键美图成功");
                                        }
                                    }));

                                }
                            }
                            else
                            {
                                MessageBoxHelper.ShowMessage("没有需要美图的图片");
                            }

                        }
                        else
                        {
                            // A failed download is reported with its error message, and the editor
                            // is not opened.
                            MessageBoxHelper.ShowMessage(obj.Error.Message);
                        }
                    });
                }
            }
        }
    }
}
