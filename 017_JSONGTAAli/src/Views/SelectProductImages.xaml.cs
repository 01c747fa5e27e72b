/*
 * Dialog that returns one product image address, either picked from the list bound to
 * SelectProductImagesViewModel or chosen as a local file. Both routes set SelectImage and close
 * with DialogResult true, and Cancel closes with false. SelectLocalImg is handed to the view model
 * as a callback so that the view model can open the file picker from this window.
 */
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;
using System;
using JSON.GTA.Entity;
using System.Linq;
using JSON.GTA.Utilities;
using JSON.GTA.Controls;
using System.ComponentModel;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectProductImages.xaml 的交互逻辑
    /// </summary>
    public partial class SelectProductImages : BaseWindow
    {
        SelectProductImagesViewModel _viewModel;

        public SelectProductImages(GenerateMarketingModel proMode, Product productBLL)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new SelectProductImagesViewModel(proMode, productBLL, SelectLocalImg);
            // The image-type combo offers these four DownLoadImageWay values in this order.
            cmbImageType.ItemsSource = new DownLoadImageWay[] { DownLoadImageWay.pImg, DownLoadImageWay.sImg, DownLoadImageWay.mdImg, DownLoadImageWay.dImg };
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 选择的图片地址(网络或本地路径)
        /// </summary>
        public string SelectImage
        {
            get;
            private set;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (_listBox.SelectedItems.Count <= 0)
            {
                MessageBoxHelper.ShowMessage("请选择一张图片!");
                return;
            }
            // List items are strings, and only the first selected one is used even if several are
            // selected.
            SelectImage = _listBox.SelectedItems.Cast<string>().First();
            this.DialogResult = true;
        }

        /// <summary>
        /// 从本地电脑选择图片文件
        /// </summary>
        public void SelectLocalImg()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = "图像文件(*.jpg;*.jpg;*.jpeg;*.gif;*.png)|*.jpg;*.jpeg;*.gif;*.png",
                CheckFileExists = true,
                CheckPathExists = true,
                ReadOnlyChecked = true,
                Multiselect = false,
            };
            // ShowDialog returns a nullable bool; only an explicit true accepts the file, and
            // cancelling the picker leaves this dialog open.
            if (openFileDialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                // The full local path becomes the result in place of a network address.
                SelectImage = openFileDialog.FileName;
                this.DialogResult = true;
            }
        }
    }
}
