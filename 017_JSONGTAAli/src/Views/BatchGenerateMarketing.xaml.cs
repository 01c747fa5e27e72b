/*
 * A WPF dialog where the user reviews, adjusts and saves two marketing images per product: a
 * square one and a 3:4 one. The constructor builds the view model, which loads the rows in the
 * background. Each row handler reads its GenerateMarketingModel from the sender's Tag and does one
 * of three things: it picks a new source image and rebuilds the processed copy through GetImage11
 * or GetImage34, it edits the source image and keeps the result only if it meets the size rule, or
 * it clears a slot. Save hands the selected rows to the view model on a worker thread and closes
 * the dialog with true if that succeeds.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// BatchGenerateMarketing.xaml 的交互逻辑
    /// </summary>
    public partial class BatchGenerateMarketing : BaseWindow
    {
        /// <summary>
        /// Also the DataContext; the handlers reach Datas, ProductBLL and the image helpers through
        /// it.
        /// </summary>
        private BatchGenerateMarketingViewmodel _viewModel;

        public BatchGenerateMarketing(AliProductItem[] products, JSON.GTA.Ali.BLL.Product productBLL)
        {
            this.InitializeComponent();
            // Assigning both in one statement makes the bindings and the handlers share one
            // instance; loading starts inside the constructor, so Datas may still be filling when
            // the window appears.
            this.DataContext = this._viewModel = new BatchGenerateMarketingViewmodel(products, productBLL);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; only true selects every row, while false and null both clear
            // all of them.
            bool? check = (sender as CheckBox).IsChecked;
            if (check == true)
            {
                foreach (var item in this._viewModel.Datas)
                    item.IsSelect = true;
            }
            else
            {
                foreach (var item in this._viewModel.Datas)
                    item.IsSelect = false;
            }
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            // Copies model.Image, which Update_Click sets; the message appears only when SetText
            // reports success.
            var model = (sender as Hyperlink).Tag as GenerateMarketingModel;
            if (ClipboardUtility.SetText(model.Image))
            {
                MessageBoxHelper.ShowMessage("复制成功");
            }
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            var model = hyperlink.Tag as GenerateMarketingModel;
            // The picker gets a callback that reloads the local product by ProSeqId, so it lists
            // the product's current images rather than the row's copy.
            var window = new NewAddImages(() =>
            {
                var product = this._viewModel.ProductBLL.GetLocalProductById(model.ProSeqId, false);
                return product.GetImages();
            }, AppContext.CurrentShop, 1, GTA.Entity.SelectImageType.Product, false);
            if (window.ShowDialog() == true)
            {
                // Only the first chosen URL is used; it becomes the source of both slots and of
                // Image, and both processed images are rebuilt from it.
                var imageUrl = window.ImageUrls.FirstOrDefault();
                model.MarketSourceImage1 = imageUrl;
                model.MarketImage1 = this._viewModel.GetImage11(imageUrl);

                model.MarketSourceimage2 = imageUrl;
                model.MarketImage2 = this._viewModel.GetImage34(imageUrl);
                model.Image = imageUrl;
            }
        }

        /// <summary>
        /// Recomputed from the IsSelect flags on every read.
        /// </summary>
        public GenerateMarketingModel[] GetSelectItems
        {
            get { return this._viewModel.Datas.Where(s => s.IsSelect).ToArray(); }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            GenerateMarketingModel[] items = this.GetSelectItems;
            if (items?.Any() == true)
            {
                this._viewModel.IsWaiting = true;
                this._viewModel.WaitMessage = "正在保存，请稍后...";
                // The worker reads GetSelectItems again, so it saves the rows selected at that
                // moment, not the items array checked above.
                ThreadProxy.Execute(() =>
                {
                    this._viewModel.Save(this.GetSelectItems);
                }, (result) =>
                {
                    this._viewModel.IsWaiting = false;
                    this._viewModel.WaitMessage = String.Empty;
                    // Success sets DialogResult to true, which closes the dialog; on error the
                    // dialog stays open and shows the message.
                    if (result.HasError == false)
                    {
                        MessageBoxHelper.ShowMessage("保存成功！");
                        this.DialogResult = true;
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                });
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要保存的数据！");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void EditImage2_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            var model = hyperlink.Tag as GenerateMarketingModel;
            // Editing needs an existing processed 3:4 image, but the editor opens on the source
            // image, and its result is looked up in ImgResult by that source path.
            if (string.IsNullOrWhiteSpace(model.MarketImage2) == false)
            {
                var window = new BatchEditImage(new List<EditImageInfoModel> { new EditImageInfoModel(model.MarketSourceimage2, false) }, false, null);
                if (window.ShowDialog() == true)
                {
                    string img;
                    if (window.ImgResult.TryGetValue(model.MarketSourceimage2, out img))
                    {
                        // The edited file is downloaded again only to measure it. Integer division
                        // makes the ratio check loose: 750x1000 passes (1000*3/4 = 750), 750x1001
                        // also passes (3003/4 = 750), and 800x1000 fails.
                        var imgSize = ImageUtility.GetImageSize(ImageUtility.DownloadImage(img));
                        //判断转换后的图片格式是否比率是3:4
                        if (imgSize.Width >= 750 && imgSize.Height >= 1000 && imgSize.Width == (imgSize.Height * 3 / 4))
                        {
                            // Only the processed image changes; MarketSourceimage2 is kept, so a
                            // later edit starts from the source again.
                            model.MarketImage2 = img;
                        }
                        else
                        {
                            MessageBoxHelper.ShowMessage("图片尺寸必须大于750*1000，且为3/4图片");
                        }
                    }
                }
            }
        }

        private void EditImage1_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            var model = hyperlink.Tag as GenerateMarketingModel;
            // Mirrors EditImage2_Click for the square slot, using MarketSourceImage1 as the editor
            // input and the lookup key.
            if (string.IsNullOrWhiteSpace(model.MarketImage1) == false)
            {
                var window = new BatchEditImage(new List<EditImageInfoModel> { new EditImageInfoModel(model.MarketSourceImage1, false) }, false, null);
                if (window.ShowDialog() == true)
                {
                    string img;
                    if (window.ImgResult.TryGetValue(model.MarketSourceImage1, out img))
                    {
                        // Both sides must be at least 800 and equal: 800x800 passes, 1000x999
                        // fails.
                        var imgSize = ImageUtility.GetImageSize(ImageUtility.DownloadImage(img));
                        //判断转换后的图片格式是否比率是1:1
                        if (imgSize.Width >= 800 && imgSize.Height >= 800 && imgSize.Width == imgSize.Height)
                        {
                            model.MarketImage1 = img;
                        }
                        else
                        {
                            MessageBoxHelper.ShowMessage("图片尺寸必须大于800*800，且为1/1图片");
                        }
                    }
                }
            }
        }

        private void UpImage2_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            var model = hyperlink.Tag as GenerateMarketingModel;
            // Only the 3:4 slot takes the chosen image; the square slot is left as it was.
            var window = new SelectProductImages(model, this._viewModel.ProductBLL);
            if (window.ShowDialog() == true)
            {
                model.MarketSourceimage2 = window.SelectImage;
                model.MarketImage2 = this._viewModel.GetImage34(window.SelectImage);
            }
        }

        private void UpImage1_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            var model = hyperlink.Tag as GenerateMarketingModel;
            // Only the square slot takes the chosen image; the 3:4 slot is left as it was.
            var window = new SelectProductImages(model, this._viewModel.ProductBLL);
            if (window.ShowDialog() == true)
            {
                model.MarketSourceImage1 = window.SelectImage;
                model.MarketImage1 = this._viewModel.GetImage11(window.SelectImage);
            }
        }

        private void Delete1_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as ImageButton;
            var model = btn.Tag as GenerateMarketingModel;
            // Clears the square slot; Save then sends null as the "2" value for this row.
            model.MarketSourceImage1 = null;
            model.MarketImage1 = null;
        }

        private void Delete2_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as ImageButton;
            var model = btn.Tag as GenerateMarketingModel;
            // Clears the 3:4 slot; Save then sends null as the "1" value for this row.
            model.MarketSourceimage2 = null;
            model.MarketImage2 = null;
        }
        
    }
}
