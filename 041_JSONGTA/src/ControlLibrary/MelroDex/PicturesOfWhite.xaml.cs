/*
 * Shows the white-background results that the view model loads for a list of images, and lets the
 * user step through them, delete entries, and confirm or cancel. The constructor creates the view
 * model, which starts loading at once and calls back into this window when the selection changes.
 * Closing the window sets the view model's stop flag so its polling loop can end. On confirm,
 * entries that still have a processed path are counted and reported through the SDK's log call,
 * and the dialog closes with true only if that call succeeds.
 */
using GTA.AliTranslate.Models.Enums;
using GTA.AliTranslate.SdkModel;
using PicturesOfWhiteEntity = GTA.AliTranslate.SdkModel.PicturesOfWhiteEntity;
using ImageTpye = JSON.GTA.API.Contract.ImageTpye;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using System.Collections.Generic;
using JSON.GTA.BasicLibrary;
using JSON.GTA.MelroDexSDK;
using System.Linq;
using System;
using System.Windows;
using IOPath = System.IO.Path;

namespace JSON.GTA.ControlLibrary.MelroDex
{
    /// <summary>
    /// PicturesOfWhite.xaml 的交互逻辑
    /// </summary>
    public partial class PicturesOfWhite : BaseWindow
    {
        PicturesOfWhiteViewModel viewModel;

        public PicturesOfWhite(List<ImagesData> imagesDatas)
        {
            InitializeComponent();
            // The view model gets this window so its SelectedItem setter can call
            // ImageButtonVisibility.
            DataContext = viewModel = new PicturesOfWhiteViewModel(imagesDatas, this);
            this._comboBoxName.ItemsSource = new ImageTpye[]
            {
                  ImageTpye.本地地址
                , ImageTpye.阿里云地址
            };
            Closed += PicturesOfWhite_Closed;
        }
        void PicturesOfWhite_Closed(object sender, EventArgs e)
        {
            // Load checks IsStop on every half-second poll, so closing the window ends the wait
            // for results.
            viewModel.IsStop = true;
        }
        public void ImageButtonVisibility(int index)
        {
            // With 3 entries, index 0 disables left, index 2 disables right, and index 1 enables
            // both.
            imageButton_left.IsEnabled = index != 0;
            imageButton_right.IsEnabled = !(index == (viewModel.Datas.Count() - 1));
        }
        public List<PicturesOfWhiteEntity> Datas
        {
            get
            {
                // Returns a new list on each call, so callers cannot change the bound collection
                // through it.
                return viewModel.Datas?.ToList();
            }
        }

        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            if (Datas.IsEmptyAndGreaterThanZero())
            {
                // Load clears OpaqueUrl for failed images, so only successful ones are counted.
                var conut = Datas.Where(o => !string.IsNullOrWhiteSpace(o.OpaqueUrl)).Count();
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "正在保存....";
                ThreadProxy.Execute<TranslateEnum, int, bool>(
                    MelroDexSDKApi.CreateInstance().LogRecords,
                    TranslateEnum.MattingImage, conut,
                    (obj) =>
                    {
                        viewModel.IsWaiting = false;
                        viewModel.WaitMessage = "";
                        // On error the message is shown and DialogResult stays unset, so the
                        // window stays open.
                        if (obj.HasError)
                        {
                            MessageBoxHelper.ShowMessage(obj.Error.Message);
                            return;
                        }
                        this.DialogResult = true;
                    },
                    null);
            }
            else
            {
                MessageBoxHelper.ShowMessage("当前白底的图片为空");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void imageButton_left_Click(object sender, RoutedEventArgs e)
        {
            // Assigning SelectedItem already runs ImageButtonVisibility through the view model's
            // setter, so the explicit call repeats it with the same index.
            int index = viewModel.Datas.IndexOf(viewModel.SelectedItem);
            index--;
            viewModel.SelectedItem = viewModel.Datas[index];
            ImageButtonVisibility(index);
        }
        private void imageButton_right_Click(object sender, RoutedEventArgs e)
        {
            int index = viewModel.Datas.IndexOf(viewModel.SelectedItem);
            index++;
            viewModel.SelectedItem = viewModel.Datas[index];
            ImageButtonVisibility(index);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Each delete button's Tag holds the entity of its own row.
            var PicturesOfWhiteEntity = (sender as ImageButton).Tag as PicturesOfWhiteEntity;
            viewModel.Datas.Remove(PicturesOfWhiteEntity);
        }
    }
}
