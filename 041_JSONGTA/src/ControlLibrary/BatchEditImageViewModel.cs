/*
 * Backs a batch picture editor: it keeps the list of pictures, the crop sizes offered with the
 * selected one, and crops every picture to that size. GetSizes reads the sizes from the
 * ImageSizeInfo setting as JSON and passes them to ChooseSizes, which cleans them and marks
 * exactly one as selected; SelectSize then follows that mark. BatchCutImage walks the pictures and
 * gets a local file for each through LocalFileOf, downloading when needed. Cut then draws the
 * chosen region into a new JPEG whose path is stored on the picture. AddImages adds more pictures
 * later by calling the PickImages delegate the window supplies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Behind BatchEditImage: the pictures, the crop sizes offered (kept in the setting
    /// ImageSizeInfo as JSON; one is selected), and the cropping itself.
    /// </summary>
    public class BatchEditImageViewModel : PropertyChangedObject
    {
        /// <summary>
        /// The sizes offered until the member saves their own.
        /// </summary>
        public static readonly int[][] DefaultSizes = { new[] { 800, 800 }, new[] { 1000, 1000 }, new[] { 750, 1000 }, new[] { 800, 600 } };

        private EditImageInfo _selectedItem;
        private ImgSizeInfo _selectSize;
        private bool _isEdit;
        private bool _isWait;
        private string _waitMessage;

        public BatchEditImageViewModel(List<EditImageInfoModel> images, ImgSizeInfo imgSizeInfo)
        {
            // Null lists, null entries and blank URLs are dropped, so every EditImageInfo has a
            // URL.
            Datas = new ObservableCollection<EditImageInfo>((images ?? new List<EditImageInfoModel>())
                .Where(i => i != null && !string.IsNullOrWhiteSpace(i.ImageUrl))
                .Select(i => new EditImageInfo(i.ImageUrl, i.IsLowQuality)));
            Sizes = new ObservableCollection<ImgSizeInfo>();
            GetSizes(imgSizeInfo);
            // The first picture is preselected; nothing is selected when the list is empty.
            SelectedItem = Datas.FirstOrDefault();
            AddImages = new ActionCommand(AddPickedImages);
        }

        public ObservableCollection<EditImageInfo> Datas { get; private set; }

        public ObservableCollection<ImgSizeInfo> Sizes { get; private set; }

        public EditImageInfo SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    if (_selectedItem != null)
                    {
                        // The old item is unflagged before the new one is flagged, so IsSelect
                        // stays true on at most the current item, as long as only this setter
                        // changes it.
                        _selectedItem.IsSelect = false;
                    }
                    _selectedItem = value;
                    if (_selectedItem != null)
                    {
                        _selectedItem.IsSelect = true;
                    }
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        public ImgSizeInfo SelectSize
        {
            get { return _selectSize; }
            set
            {
                if (_selectSize != value)
                {
                    _selectSize = value;
                    OnPropertyChanged("SelectSize");
                    // SelectedImgSize is computed from SelectSize, so its change is announced here
                    // too.
                    OnPropertyChanged("SelectedImgSize");
                }
            }
        }

        /// <summary>
        /// The crop size shown under the editor.
        /// </summary>
        public string SelectedImgSize
        {
            get { return SelectSize != null ? "裁剪尺寸：" + SelectSize.FormatSize : string.Empty; }
        }

        /// <summary>
        /// The size list is being edited (sizes can be deleted).
        /// </summary>
        public bool IsEdit
        {
            get { return _isEdit; }
            set
            {
                if (_isEdit != value)
                {
                    _isEdit = value;
                    OnPropertyChanged("IsEdit");
                }
            }
        }

        public bool IsWait
        {
            get { return _isWait; }
            set
            {
                if (_isWait != value)
                {
                    _isWait = value;
                    OnPropertyChanged("IsWait");
                }
            }
        }

        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// 添加: adds the pictures PickImages returns (the window asks the image picker).
        /// </summary>
        public ICommand AddImages { get; private set; }

        public Func<string[]> PickImages { get; set; }

        private void AddPickedImages()
        {
            var picked = PickImages != null ? PickImages() : null;
            foreach (var url in picked ?? new string[0])
            {
                // Blank URLs and URLs already listed (same OriginImageUrl) are skipped, so picking
                // the same picture twice adds it only once.
                if (!string.IsNullOrWhiteSpace(url) && !Datas.Any(d => d.OriginImageUrl == url))
                {
                    Datas.Add(new EditImageInfo(url, false));
                }
            }
            // Selects the first picture only when nothing is selected, for example when the list
            // was empty before.
            if (SelectedItem == null)
            {
                SelectedItem = Datas.FirstOrDefault();
            }
        }

        /// <summary>
        /// Reloads the sizes from the setting (the defaults when there is none or it can't be
        /// read). A size passed in is selected, added first when missing; otherwise the saved
        /// selection stays, or the first size is selected.
        /// </summary>
        public void GetSizes(ImgSizeInfo initial)
        {
            List<ImgSizeInfo> sizes = null;
            try
            {
                // Any failure while reading or parsing the setting is caught and treated as having
                // no saved sizes, which leads to the defaults.
                var json = SettingBLL.CreateInstance().GetSetting(SettingKeys.ImageSizeInfo);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    sizes = JsonConvert.DeserializeObject<List<ImgSizeInfo>>(json);
                }
            }
            catch (Exception)
            {
                sizes = null;
            }
            Sizes.Clear();
            foreach (var size in ChooseSizes(sizes, initial))
            {
                Sizes.Add(size);
            }
            // ChooseSizes always marks one size, so this value is non-null after the reload.
            SelectSize = Sizes.FirstOrDefault(s => s.IsSelect);
        }

        /// <summary>
        /// The size list GetSizes shows: the saved sizes (or the defaults), without empty or
        /// repeated ones, exactly one of them selected.
        /// </summary>
        public static List<ImgSizeInfo> ChooseSizes(IEnumerable<ImgSizeInfo> saved, ImgSizeInfo initial)
        {
            var sizes = new List<ImgSizeInfo>();
            // Keeps the first of any repeated width-height pairs and drops null, zero or negative
            // sizes.
            foreach (var size in saved ?? new ImgSizeInfo[0])
            {
                if (size != null && size.Width > 0 && size.Height > 0 && !sizes.Any(s => s.Width == size.Width && s.Height == size.Height))
                {
                    sizes.Add(size);
                }
            }
            if (sizes.Count == 0)
            {
                // Each default pair is {width, height} in pixels.
                sizes.AddRange(DefaultSizes.Select(s => new ImgSizeInfo { Width = s[0], Height = s[1] }));
            }
            // The saved selection is kept unless a valid initial size overrides it.
            var selected = sizes.FirstOrDefault(s => s.IsSelect);
            if (initial != null && initial.Width > 0 && initial.Height > 0)
            {
                // For example, saved 800x800 and 1000x1000 (selected) with initial 640x480 find no
                // match, so 640x480 is inserted first and selected. With initial 800x800, the
                // existing entry is selected instead.
                selected = sizes.FirstOrDefault(s => s.Width == initial.Width && s.Height == initial.Height);
                if (selected == null)
                {
                    selected = new ImgSizeInfo { Width = initial.Width, Height = initial.Height };
                    sizes.Insert(0, selected);
                }
            }
            // The list is never empty here because of the defaults, so sizes[0] exists.
            selected = selected ?? sizes[0];
            foreach (var size in sizes)
            {
                // Marks exactly one entry. This also changes IsSelect on the saved objects that
                // were passed in.
                size.IsSelect = size == selected;
            }
            return sizes;
        }

        /// <summary>
        /// Crops every picture to the selected size, as placed in the editor (or centred when it
        /// was never placed), and saves each as a JPEG under the temporary pictures folder; the
        /// file goes to TargerImageUrl. Runs off the UI thread.
        /// </summary>
        public void BatchCutImage()
        {
            var size = SelectSize;
            // Checked before any file work, so nothing is written without a size.
            if (size == null || size.Width <= 0 || size.Height <= 0)
            {
                throw new InvalidOperationException("请选择裁剪尺寸");
            }
            var folder = AppUtility.Temp_Images;
            Directory.CreateDirectory(folder);
            // Iterates over a copy of the list. A failure on one picture throws and stops the
            // loop, and the earlier pictures keep their new TargerImageUrl.
            foreach (var item in Datas.ToArray())
            {
                var source = LocalFileOf(item);
                // Each picture gets a fresh GUID name, so repeated runs never overwrite earlier
                // output.
                var target = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".jpg");
                Cut(source, item, size.Width, size.Height, target);
                item.TargerImageUrl = target;
            }
        }

        /// <summary>
        /// The picture's file: the one the editor downloaded, else the download cache's.
        /// </summary>
        private static string LocalFileOf(EditImageInfo item)
        {
            if (!string.IsNullOrEmpty(item.OriginLocalImageUrl) && File.Exists(item.OriginLocalImageUrl))
            {
                return item.OriginLocalImageUrl;
            }
            Uri uri;
            // A file URI is used as its local path, without downloading.
            if (Uri.TryCreate(item.DisplayImageUrl, UriKind.Absolute, out uri) && uri.IsFile)
            {
                return uri.LocalPath;
            }
            string file = null;
            Exception error = null;
            // Blocks until the downloader's callback signals, which turns the callback into a
            // synchronous result.
            using (var done = new ManualResetEvent(false))
            {
                ImageDownloader.Download(item.DisplayImageUrl, result =>
                {
                    file = result.Error == null ? result.LocalFile : null;
                    error = result.Error;
                    done.Set();
                });
                done.WaitOne();
            }
            if (file == null)
            {
                // The downloader's error is kept as the inner exception.
                throw new InvalidOperationException("图片下载失败：" + item.DisplayImageUrl, error);
            }
            return file;
        }

        private static void Cut(string sourceFile, EditImageInfo item, int width, int height, string targetFile)
        {
            using (var source = Image.FromFile(sourceFile))
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                // The crop region is x, y, width and height in source pixels. When the picture was
                // zoomed and placed, it is the editor's view box converted with the source's DPI.
                // Otherwise it is ImageCrop.DefaultRect for the source and target sizes.
                double[] rect = item.Zoom > 0 && item.ViewBox.Width > 0
                    ? ImageCrop.ToPixels(item.ViewBox.X, item.ViewBox.Y, item.ViewBox.Width, item.ViewBox.Height, source.HorizontalResolution, source.VerticalResolution)
                    : ImageCrop.DefaultRect(source.Width, source.Height, width, height);
                // Fills the background with white, so any target area the region does not cover
                // comes out white rather than black in the JPEG.
                graphics.Clear(Color.White);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // The region is scaled to fill the whole width x height target; for example, a
                // 1600x1200 region drawn into 800x600 is halved in both directions.
                graphics.DrawImage(source, new Rectangle(0, 0, width, height),
                    (float)rect[0], (float)rect[1], (float)rect[2], (float)rect[3], GraphicsUnit.Pixel);
                bitmap.Save(targetFile, ImageFormat.Jpeg);
            }
        }

        private sealed class ActionCommand : ICommand
        {
            private readonly Action _execute;

            public ActionCommand(Action execute)
            {
                _execute = execute;
            }

            /// <summary>
            /// The command can always execute, so there is nothing to notify and the event keeps no
            /// handlers.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                _execute();
            }
        }
    }
}
