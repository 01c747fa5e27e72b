/*
 * Lets the user pick images and records each picked address in ImageURL, tagged with the
 * SelectImageType it came from. Every button handler calls AddImagesS with a source type and turns
 * any exception into a message box. AddImagesS runs the picker for that type. Once images are
 * added, it sets DialogResult true, which closes a modally shown window, so callers read ImageURL
 * after ShowDialog returns true.
 */
namespace JSON.GTA.Ali.Views
{
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using SelectImageType = JSON.GTA.ControlLibrary.SelectImageType;

    /// <summary>
    /// AddImages.xaml 的交互逻辑
    /// </summary>
    public partial class AddImages : BaseWindow
    {
        public AddImages()
        {
            InitializeComponent();

            // Created here so AddImagesS can add to it directly; entries added before an exception
            // stay in it.
            ImageURL = new Dictionary<string, SelectImageType>();
        }

        public Dictionary<String, SelectImageType> ImageURL { get; set; }

        /// <summary>
        /// 添加本地图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Add_picture1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AddImagesS(SelectImageType.Local);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 添加水印图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Add_picture3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AddImagesS(SelectImageType.OnlineBank);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void AddImagesS(SelectImageType type)
        {
            SelectImageUriEventArgs args = new SelectImageUriEventArgs(JSON.GTA.AppContext.CurrentShop, type);
            if (args.Type == SelectImageType.OnlineBank)
            {
                string[] images;
                // The picker reports success as true, so Cancel is its negation; this branch adds
                // the returned strings directly and leaves args.Images unset.
                args.Cancel = !ImageManage.SelectOnlineImages(args.CurrentShop, out images, false);
                if (!args.Cancel && images.IsEmptyAndGreaterThanZero())
                {
                    foreach (var a in images)
                    {
                        // Dictionary.Add throws on a key already present, so a repeated image ends
                        // in the click handler's message box.
                        ImageURL.Add(a, type);
                    }
                    DialogResult = true;
                }
            }
            else
            {
                IEnumerable<Uri> ims;
                if (args.Type == SelectImageType.Local)//本地图片可以多选
                {
                    args.Cancel = !SelectImageHelper.SelectLocalImages(out ims, true, true, true);
                }
                else
                {
                    // Any type other than Local and OnlineBank uses this single online picker.
                    args.Cancel = !SelectImageHelper.SelectOnlineImages(out ims, true);
                }
                args.Images = ims;
            }

            if (!args.Cancel && args.Images != null)
            {
                foreach (var a in args.Images)
                {
                    ImageURL.Add(a.AbsoluteUri, type);
                }
                DialogResult = true;
            }
        }

        private void Add_picture_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AddImagesS(SelectImageType.Local);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
    }
}
