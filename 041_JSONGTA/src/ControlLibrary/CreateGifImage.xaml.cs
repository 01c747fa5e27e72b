/*
 * Runs a dialog that turns a list of image URLs into an animated GIF. CreateGifImageViewModel
 * keeps ImageInfo rows that end in one blank row for the next input. CreateGif drops blank rows,
 * downloads the rest, groups them by pixel size and encodes the largest same-size group into a
 * time-named file under _cache\GifImage, then appends a new blank row. Buttons and the slider run
 * CreateGif through ThreadProxy with IsWait set meanwhile. Generate hands the path out through
 * GifImageUrl and closes with DialogResult true; SaveLocal copies the file elsewhere.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using System.Drawing;
using System.IO;
using Spire.Pdf;
using System.Windows.Interop;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// CreateGifImage.xaml 的交互逻辑
    /// </summary>
    public partial class CreateGifImage : BaseWindow
    {
        /// <summary>
        /// Same object as the DataContext, so the handlers change bound state through it.
        /// </summary>
        CreateGifImageViewModel viewModel;
        public CreateGifImage(string[] images)
        {
            InitializeComponent();
            this.DataContext = viewModel = new CreateGifImageViewModel(images);
        }


        /// <summary>
        /// Adds 1 ms to the current Position when playback ends; Position is not reset to zero
        /// here.
        /// </summary>
        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            ((MediaElement)sender).Position = ((MediaElement)sender).Position.Add(TimeSpan.FromMilliseconds(1));
        }

        /// <summary>
        /// 预览
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Preview_Click(object sender, RoutedEventArgs e)
        {
            // IsWait is set before the background call and cleared in the callback on both success
            // and error; errors arrive in result.Error and are only shown, and the dialog stays
            // open.
            viewModel.IsWait = true;
            viewModel.WaitMessage = "正在生成GIF，请稍后...";
            ThreadProxy.Execute<bool>(viewModel.CreateGif, false, (result) =>
            {
                viewModel.IsWait = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            });
            
        }
        /// <summary>
        /// 保存到本地
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveLocal_Click(object sender, RoutedEventArgs e)
        {
            // Works only after a CreateGif run has set GifImageUrl. The default name is img_
            // followed by the current date and time, and File.Copy overwrites a file of the chosen
            // name.
            if (!string.IsNullOrWhiteSpace(viewModel.GifImageUrl))
            {
                Microsoft.Win32.SaveFileDialog sfg = new Microsoft.Win32.SaveFileDialog();
                sfg.Filter = "图片文件|*.gif";
                sfg.FilterIndex = 0;
                sfg.FileName = DateTime.Now.ToString("'img_'yyyyMMdd_HHmmss");
                if (sfg.ShowDialog() == true)
                {
                    File.Copy(viewModel.GifImageUrl, sfg.FileName, true);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请生成动图再保存！");
            }
        }
        /// <summary>
        /// 图片路径
        /// </summary>
        public string GifImageUrl { get; private set; }
        /// <summary>
        /// 生成动图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Generate_Click(object sender, RoutedEventArgs e)
        {
            viewModel.IsWait = true;
            viewModel.WaitMessage = "正在生成GIF，请稍后...";
            ThreadProxy.Execute<bool>(viewModel.CreateGif, false, (result) =>
            {
                viewModel.IsWait = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                // The window's GifImageUrl is set only on success and before DialogResult closes
                // the dialog, so callers read it after ShowDialog returns true.
                GifImageUrl = viewModel.GifImageUrl;
                this.DialogResult = true;
            });

        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        /// <summary>
        /// 拖动结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Regenerates once when a slider drag completes, not on each value change; the lambda
            // forwards its argument to CreateGif.
            viewModel.IsWait = true;
            viewModel.WaitMessage = "正在生成GIF，请稍后...";
            ThreadProxy.Execute<bool>((a) => viewModel.CreateGif(a), false, (result) =>
            {
                viewModel.IsWait = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            });
        }

        /// <summary>
        /// 添加图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            // Tag must be an object[] whose second element is a string[]; element 0 of that array
            // is skipped and elements from 1 on are URLs.
            string[] tmp = (((Hyperlink)sender).Tag as object[])[1] as string[];
            if (tmp.Length > 1)
            {
                bool f = false;
                // Each URL first fills the earliest row with a blank ImageUrl. Once a URL has been
                // appended (f true), later URLs skip that search and are appended directly. At 100
                // rows, further URLs are dropped. For example, tmp {x, "a", "b"} with rows
                // [blank]: "a" fills the blank row, "b" is appended, and the step below adds a
                // blank row, giving [a, b, blank].
                for (int i = 1; i < tmp.Length; i++)
                {
                    bool isSetin = false;
                    if (!f)
                    {
                        foreach (var item in viewModel.Images)
                        {
                            if (string.IsNullOrWhiteSpace(item.ImageUrl))
                            {
                                item.ImageUrl = tmp[i];
                                isSetin = true;
                                break;
                            }
                        }
                    }
                    if (!isSetin && viewModel.Images.Count < 100)
                    {
                        f = true;
                        viewModel.Images.AddForThread(new ImageInfo { ImageUrl = tmp[i] });
                    }
                }
            }
            // Keeps one trailing blank row for the next input while the last row is filled and
            // fewer than 100 rows exist; this reads the last row, so Images must not be empty.
            if (!string.IsNullOrWhiteSpace(viewModel.Images.LastOrDefault().ImageUrl) && viewModel.Images.Count < 100)
            {
                viewModel.Images.AddForThread(new ImageInfo() { });
            }
        }
    }

    /// <summary>
    /// Holds the rows, wait state, frame delay and result path for the dialog; Images is edited
    /// through the ForThread helpers throughout this class.
    /// </summary>
    public class CreateGifImageViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        /// <summary>
        /// Rows are created from images in order, then one blank row is appended, so Images is
        /// never empty after construction.
        /// </summary>
        public CreateGifImageViewModel(string[] images)
        {
            Images = new System.Collections.ObjectModel.ObservableCollection<ImageInfo>();
            if (images.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in images)
                {
                    Images.AddForThread(new ImageInfo() { ImageUrl = item });
                }
            }
            Images.AddForThread(new ImageInfo());
        }

        bool _isWait;
        public bool IsWait
        {
            get { return this._isWait; }
            set
            {
                if (this._isWait != value)
                {
                    this._isWait = value;
                    this.OnPropertyChanged("IsWait");
                }
            }
        }
        string _waitMessage;
        public string WaitMessage
        {
            get { return this._waitMessage; }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        System.Collections.ObjectModel.ObservableCollection<ImageInfo> _images;
        /// <summary>
        /// 图片信息
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ImageInfo> Images
        {
            get { return _images; }
            set
            {
                if (_images != value)
                {
                    _images = value;
                    OnPropertyChanged("Images");
                }

            }
        }
        /// <summary>
        /// 下载图片
        /// </summary>
        private void DownloadImage()
        {
            // Downloads every non-blank URL in one batch. For each successful item it finds the
            // row whose ImageUrl equals the item's UriString and stores the local file and its
            // pixel size. Rows whose download fails keep their previous LocalFilePath, Width and
            // Height, which are null, 0 and 0 for a new row.
            if (Images.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in ImageUtility.BatchDownload(Images.Where(s => !string.IsNullOrWhiteSpace(s.ImageUrl)).Select(s => s.ImageUrl)))
                {
                    if (item.Status == DownloadStatus.Success)
                    {
                        var image = Images.FirstOrDefaultForThread(s => s.ImageUrl == item.UriString);
                        image.LocalFilePath = item.DownloadFile;
                        var size = ImageUtility.GetImageSize(image.LocalFilePath);
                        image.Width = size.Width;
                        image.Height = size.Height;
                    }
                }
            }
        }
        /// <summary>
        /// 创建Gif图片
        /// </summary>
        /// <param name="isPreview"></param>
        public void CreateGif(bool isPreview)
        {
            // Blank rows are removed first so they are neither downloaded nor grouped; a fresh
            // blank row is appended at the end of a successful run.
            Images.RemoveForThread(s => string.IsNullOrWhiteSpace(s.ImageUrl));
            DownloadImage();
            List<string> files = new List<string>();

            // Groups rows by a WIDTHxHEIGHT key; for example, three 400x300 images and one 200x200
            // image give "400x300" with 3 rows and "200x200" with 1. A failed download left at 0
            // by 0 forms a "0x0" group.
            var group = Images.Where(s => !string.IsNullOrWhiteSpace(s.ImageUrl)).GroupBy(s => string.Format("{0}x{1}", s.Width, s.Height)).ToDictionary(x => x.Key, x => x.ToArray());

            // The largest group wins, and on a tie FirstOrDefault takes the first in enumeration
            // order. In the example, max is 3 and key is "400x300", so three files are encoded.
            // With no rows left, Max on the empty dictionary throws InvalidOperationException.
            var max = group.Max(s => s.Value.Length);
            var key = group.FirstOrDefault(s => s.Value.Length == max).Key;

            files.AddRange(group[key].Select(s => s.LocalFilePath));

            // Rows outside the winning group get IsError and a message; rows inside it have
            // earlier flags cleared, so the list shows which images were left out.
            foreach (var item in group)
            {
                if (item.Key != key)
                {
                    foreach (var image in item.Value)
                    {
                        image.ErrorMessage = "添加的图片大小尺寸不同，不支持生成动图";
                        image.IsError = true;
                    }
                }
                else
                {
                    foreach (var image in item.Value)
                    {
                        image.ErrorMessage = null;
                        image.IsError = false;
                    }
                }
            }
            // Only a non-preview call refuses mixed sizes; a preview goes on and encodes just the
            // winning group.
            if (!isPreview&& group.Count > 1)
            {
                throw new Exception("添加的图片大小尺寸不同，不支持生成动图");
            }
            // The cache folder under AppUtility.ExecPath is created on demand.
            string directory = System.IO.Path.Combine(AppUtility.ExecPath, "_cache", "GifImage");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            try
            {
                var imageFiles = files.ToList();
                //生成gif图片保存地址
                var fileName = DateTime.Now.ToString("yyyyMMddhhmmss");
                var destPath = directory + "\\" + fileName + ".gif";
                //生成gif动图
                Gif.Components.AnimatedGifEncoder e = new Gif.Components.AnimatedGifEncoder();
                // Start must come before SetDelay, SetRepeat and AddFrame, and Finish after the
                // last frame.
                e.Start(destPath);
                //设置播放的延迟时间
                e.SetDelay(Delay);
                //-1:不循环,0:总是循环 播放
                e.SetRepeat(-1);
                //循环添加图片
                foreach (var item in imageFiles)
                {
                    // Each source Image is disposed as soon as its frame is added, so at most one
                    // file is held open at a time; frames follow the winning group's row order.
                    using (System.Drawing.Image img = System.Drawing.Image.FromFile(item))
                    {
                        e.AddFrame(img);
                    }
                }
                e.Finish();
                // GifImageUrl changes only after Finish returns, so a failed run leaves the
                // previous path in place.
                GifImageUrl = destPath;
            }
            catch (Exception)
            {
                throw;
            }
            // Restores the trailing blank input row removed at the start.
            Images.AddForThread(new ImageInfo());
        }

        /// <summary>
        /// Frame delay passed to SetDelay on every CreateGif run; it starts at 1000.
        /// </summary>
        int _delay=1000;
        public int Delay
        {
            get { return this._delay; }
            set
            {
                if (this._delay != value)
                {
                    this._delay = value;
                    this.OnPropertyChanged("Delay");
                }
            }
        }

        string _gifImageUrl;
        public string GifImageUrl
        {
            get { return this._gifImageUrl; }
            set
            {
                if (this._gifImageUrl != value)
                {
                    this._gifImageUrl = value;
                    this.OnPropertyChanged("GifImageUrl");
                }
            }
        }
    }

    /// <summary>
    /// One row of the dialog: the URL entered, the local file and pixel size filled in by
    /// DownloadImage, and the error flag set by CreateGif.
    /// </summary>
    public class ImageInfo : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        string _imageUrl;
        public string ImageUrl
        {
            get { return this._imageUrl; }
            set
            {
                if (this._imageUrl != value)
                {
                    this._imageUrl = value;
                    this.OnPropertyChanged("ImageUrl");
                    // A new URL clears the row's error state until CreateGif checks it again;
                    // LocalFilePath, Width and Height keep their old values until the next
                    // download.
                    ErrorMessage = string.Empty;
                    IsError = false;
                }
            }
        }
        /// <summary>
        /// 本地文件路径
        /// </summary>
        public string LocalFilePath
        {
            // Raises no change notification; in this file only DownloadImage sets it, and only for
            // successful downloads.
            get;
            set; 
        }

        string _errorMessage;

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage
        {
            get { return this._errorMessage; }
            set
            {
                if (this._errorMessage != value)
                {
                    this._errorMessage = value;
                    this.OnPropertyChanged("ErrorMessage");
                }
            }
        }

        bool _isError;
        /// <summary>
        /// 是否异常
        /// </summary>
        public bool IsError
        {
            get { return this._isError; }
            set
            {
                if (this._isError != value)
                {
                    this._isError = value;
                    this.OnPropertyChanged("IsError");
                }
            }
        }

        /// <summary>
        /// 宽
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 高
        /// </summary>
        public int Height { get; set; }
    }
}
