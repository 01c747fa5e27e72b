/*
 * A WPF dialog for batch-cropping a list of images to a chosen size. The constructor builds a
 * shared view model from the images and hands it a callback for picking more images. Click
 * handlers add, remove and replace images, and manage a list of preset sizes that is serialized to
 * JSON and stored as a setting. Ok passes the view model's cropping to ThreadProxy.Execute, fills
 * ImgResult, and closes with DialogResult true unless an error is reported. A combo box drives a
 * collection-view filter that can narrow the list to poor images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// BatchEditImage.xaml 的交互逻辑
    /// </summary>
    public partial class BatchEditImage : BaseWindow
    {
        private BatchEditImageViewModel viewModel;

        /// <summary>
        /// 批量编辑器
        /// </summary>
        /// <param name="images">初始编辑器地址,可以是Display或者Origin</param>
        /// <param name="isPoorCount">是否包含瑕疵图</param>
        /// <param name="imgSizeInfo">图片初始化信息</param>
        public BatchEditImage(List<Entity.EditImageInfoModel> images, bool isPoorCount = false, ImgSizeInfo imgSizeInfo = null)
        {
            InitializeComponent();
            // The same instance is both the DataContext and the field, so bindings and these
            // handlers read and change the same Datas and Sizes collections.
            this.DataContext = viewModel = new BatchEditImageViewModel(images, imgSizeInfo);
            // The view model calls this delegate to open the picker; it gets null when the picker
            // is cancelled.
            viewModel.PickImages = PickImages;

            // When isPoorCount is true, _comboBoxItem is collapsed.
            if (isPoorCount)
                _comboBoxItem.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 编辑后的结果:key：OriginUrl，Value:TargetUrl
        /// </summary>
        public Dictionary<string, string> ImgResult
        {
            get;
            private set;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            viewModel.IsWait = true;
            viewModel.WaitMessage = "正在裁剪图片，请稍后...";

            ThreadProxy.Execute(() =>
            {
                viewModel.BatchCutImage();
                // Grouping by OriginImageUrl stops ToDictionary from throwing on duplicate keys.
                // For example, two entries with the same origin give one key, mapped to the first
                // entry's TargerImageUrl.
                this.ImgResult = viewModel.Datas.GroupBy(s => s.OriginImageUrl).ToDictionary(s => s.Key, s => s.FirstOrDefault().TargerImageUrl);

            }, (result) =>
            {
                viewModel.IsWait = false;
                viewModel.WaitMessage = "";
                // On error the message is shown and DialogResult is left unset, so the dialog
                // stays open and the user can retry.
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }

                this.DialogResult = true;
            }, null);
        }

        /// <summary>
        /// 添加: pictures chosen in the image picker.
        /// </summary>
        private string[] PickImages()
        {
            var form = new NewAddImages(null, AppContext.CurrentShop, 0, Entity.SelectImageType.Local, false) { Owner = this };
            // Returns the picked URLs only when the picker reports true; otherwise it returns
            // null.
            return form.ShowDialog() == true ? form.ImageUrls : null;
        }

        private void CustomSize_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var image = ((ImageButton)sender).Tag as EditImageInfo;

            viewModel.Datas.RemoveForThread(image);

            // If the removal leaves nothing selected, the first remaining image is selected
            // instead; this is null when the list is now empty.
            if (viewModel.SelectedItem == null)
                viewModel.SelectedItem = viewModel.Datas.FirstOrDefault();
        }

        private void SaveSize_Click(object sender, RoutedEventArgs e)
        {
            var imginfo = new ImgSizeInfo();

            int width;
            // The width must parse as an integer and be greater than 50, so 50 itself is rejected.
            // The height follows the same rule, and nothing is added unless both pass.
            if (int.TryParse(txtWidth.Text, out width) && width > 50)
                imginfo.Width = width;
            else
            {
                MessageBoxHelper.ShowMessage("宽要大于50!");
                return;
            }

            int height;
            if (int.TryParse(txtHeight.Text, out height) && height > 50)
                imginfo.Height = height;
            else
            {
                MessageBoxHelper.ShowMessage("高要大于50!");
                return;
            }

            viewModel.Sizes.AddForThread(imginfo);

            saveSizeInfos();
            txtWidth.Text = null;
            txtHeight.Text = null;
            popup.IsOpen = true;
            popup.IsOpen = false;
        }

        void saveSizeInfos()
        {
            try
            {
                // The whole Sizes list is saved, including each IsSelect flag, so the current
                // selection is stored as well. Any exception is swallowed, which leaves the
                // setting unsaved without telling the user.
                JSON.GTA.BLL.SettingBLL.CreateInstance().SaveSetting(JSON.GTA.Entity.SettingKeys.ImageSizeInfo, Newtonsoft.Json.JsonConvert.SerializeObject(viewModel.Sizes));
            }
            catch { }
        }

        private void border_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var data = ((Border)sender).Tag as ImgSizeInfo;
            // All flags are cleared first, so only the clicked size ends up marked as selected.
            foreach (var item in viewModel.Sizes)
            {
                item.IsSelect = false;
            }
            data.IsSelect = true;
            viewModel.SelectSize = data;
            this.saveSizeInfos();
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            viewModel.IsEdit = true;
        }

        private void DeleteSize_Click(object sender, RoutedEventArgs e)
        {
            // At least one size must remain. With two or more before removal, there is always an
            // entry left for the reselection below.
            if (viewModel.Sizes.Count <= 1)
            {
                MessageBoxHelper.ShowMessage("不能全部删除！");
                return;
            }

            var image = ((ImageButton)sender).Tag as ImgSizeInfo;

            viewModel.Sizes.RemoveForThread(image);

            // If the removed size was the selected one, the first remaining size becomes selected.
            if (!viewModel.Sizes.Contains(s => s.IsSelect))
                viewModel.Sizes.FirstOrDefault().IsSelect = true;

        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            viewModel.IsEdit = false;
            // Back leaves edit mode and reloads sizes through GetSizes(null) without saving;
            // Save_Click persists first and then does the same.
            viewModel.GetSizes(null);

        }


        private void Save_Click(object sender, RoutedEventArgs e)
        {
            saveSizeInfos();
            viewModel.IsEdit = false;
            viewModel.GetSizes(null);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var view = ((CollectionViewSource)this.FindResource("DatasViewSource"));
            if (view == null)
                return;

            if (view.View == null)
                return;

            // Refresh runs CollectionViewSource_Filter again for every item, so the new combo
            // choice takes effect.
            view.View.Refresh();
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // Selected index 1 shows only images with IsPoor set; any other index accepts every
            // item.
            if (cmbImgType.SelectedIndex == 1)
            {
                var image = e.Item as EditImageInfo;
                if (image.IsPoor)
                    e.Accepted = true;
                else
                    e.Accepted = false;
            }
            else
                e.Accepted = true;
        }

        private void Replace_Click(object sender, RoutedEventArgs e)
        {
            var image = ((System.Windows.Documents.Hyperlink)sender).Tag as EditImageInfo;

            var form = new NewAddImages(null, AppContext.CurrentShop, 1, Entity.SelectImageType.Local, false);
            var result = form.ShowDialog();
            if (result == true)
            {
                image.DisplayImageUrl = form.ImageUrls.FirstOrDefault();
                // When the replaced image is the current selection, the selection is cleared, Zoom
                // is reset to 0, and the image is selected again. Bindings then see a changed
                // SelectedItem and show the new display URL.
                if (viewModel.SelectedItem != null && viewModel.SelectedItem.OriginImageUrl == image.OriginImageUrl)
                {
                    viewModel.SelectedItem = null;
                    image.Zoom = 0;
                    viewModel.SelectedItem = image;
                }
            }
        }
    }
}
