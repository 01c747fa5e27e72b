/*
 * Backs the image-crop editor: it downloads an image, decodes it, and keeps a Viewbox crop
 * rectangle, a percent Zoom and the ratios linking them, raising PropertyChanged for bindings.
 * ImageDownload records the source and starts a download; DownloadCallback ignores results for an
 * older source, decodes the bitmap on the owner's dispatcher, then either restores a crop already
 * stored on Owner.UriSource or fits a default crop to SelectedSize. Zoom changes resize the
 * Viewbox around its centre, and each Viewbox change is written back to Owner.UriSource with Zoom,
 * ZoomRatio and the default size, so that object carries the crop between loads.
 */
using JSON.GTA.Caching;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace JSON.GTA.ControlLibrary
{
    public class ImgEditorViewModel : INotifyPropertyChanged
    {
        #region Owner

        /// <summary>
        /// owner control
        /// </summary>
        public ImgEditor Owner { get; }

        /// <summary>
        /// The owner supplies the dispatcher, the image brush, UriSource and the layout
        /// recalculation this model calls into.
        /// </summary>
        public ImgEditorViewModel(ImgEditor owner)
        {
            this.Owner = owner;
        }

        #endregion

        #region INotifyPropertyChanged members

        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of any serialization of the
        /// model.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// property changed handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// raise property changed event
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region ImageSource

        /// <summary>
        /// 图片源地址
        /// </summary>
        private string _uriSource;

        /// <summary>
        /// 图片源地址
        /// </summary>
        public string UriSource
        {
            get
            {
                return _uriSource;
            }
            private set
            {
                // Each setter here raises PropertyChanged only when the value really changes, so
                // assigning the same value is silent.
                if (_uriSource != value)
                {
                    _uriSource = value;
                    OnPropertyChanged("UriSource");
                }
            }
        }

        /// <summary>
        /// 本地源文件
        /// </summary>
        private string _localFile;

        /// <summary>
        /// 本地源文件
        /// </summary>
        public string LocalFile
        {
            get
            {
                return _localFile;
            }
            private set
            {
                if (_localFile != value)
                {
                    _localFile = value;
                    OnPropertyChanged("LocalFile");
                }
            }
        }

        /// <summary>
        /// 图片宽度
        /// </summary>
        private double _imageWidth;

        /// <summary>
        /// 图片宽度
        /// </summary>
        public double ImageWidth
        {
            get
            {
                return _imageWidth;
            }
            private set
            {
                if (_imageWidth != value)
                {
                    _imageWidth = value;
                    OnPropertyChanged("ImageWidth");
                }
            }
        }

        /// <summary>
        /// 图片高度
        /// </summary>
        private double _imageHeight;

        /// <summary>
        /// 图片高度
        /// </summary>
        public double ImageHeight
        {
            get
            {
                return _imageHeight;
            }
            private set
            {
                if (_imageHeight != value)
                {
                    _imageHeight = value;
                    OnPropertyChanged("ImageHeight");
                }
            }
        }

        /// <summary>
        /// 图片水平DPI
        /// </summary>
        private double _dpiX;

        /// <summary>
        /// 图片水平DPI
        /// </summary>
        public double DpiX
        {
            get
            {
                return _dpiX;
            }
            private set
            {
                if (_dpiX != value)
                {
                    _dpiX = value;
                    OnPropertyChanged("DpiX");
                }
            }
        }

        /// <summary>
        /// 图片垂直DPI
        /// </summary>
        private double _dpiY;

        /// <summary>
        /// 图片垂直DPI
        /// </summary>
        public double DpiY
        {
            get
            {
                return _dpiY;
            }
            set
            {
                if (_dpiY != value)
                {
                    _dpiY = value;
                    OnPropertyChanged("DpiY");
                }
            }
        }
        /// <summary>
        /// 是否存在图片
        /// </summary>
        private bool _hasImage = false;
        /// <summary>
        /// 是否存在图片
        /// </summary>
        public bool HasImage
        {
            get { return _hasImage; }
            private set
            {
                if (_hasImage != value)
                {
                    _hasImage = value;
                    OnPropertyChanged("HasImage");
                }
            }
        }
        /// <summary>
        /// 获取或设置区域
        /// </summary>
        private Rect _viewbox;
        /// <summary>
        /// 获取或设置区域
        /// </summary>
        public Rect Viewbox
        {
            get
            {
                return _viewbox;
            }
            set
            {
                if (_viewbox != value)
                {
                    _viewbox = value;
                    OnPropertyChanged("Viewbox");
                    // Invoke from the owner's own thread runs the lambda directly. The rect and
                    // size are copied into new values; Zoom, ZoomRatio and _defaultSize are taken
                    // as they are now, so a caller that sets Viewbox before updating them leaves
                    // the older values on Owner.UriSource until the next Viewbox change.
                    Owner.Dispatcher.Invoke(new Action(() =>
                    {
                        if (Owner.UriSource != null)
                        {
                            Owner.UriSource.Zoom = Zoom;
                            Owner.UriSource.ViewBox = new Rect { X = Viewbox.X, Y = Viewbox.Y, Width = Viewbox.Width, Height = Viewbox.Height };
                            Owner.UriSource.ZoomRatio = ZoomRatio;
                            Owner.UriSource.DefaultSize = new System.Windows.Size(_defaultSize.Width, _defaultSize.Height);
                        }
                    }));
                }
            }
        }
        /// <summary>
        /// 选择的图片尺寸类型
        /// </summary>
        private ImgSizeInfo _selectedSize = null;
        /// <summary>
        /// 选择的图片尺寸类型
        /// </summary>
        public ImgSizeInfo SelectedSize
        {
            get { return _selectedSize; }
            set
            {
                if (_selectedSize != value)
                {
                    _selectedSize = value;
                    OnPropertyChanged("SelectedSize");
                    // Only the owner's layout is recalculated here; the crop is not reset by this
                    // setter.
                    Owner.CalcImgBdSize();
                }
            }
        }

        /// <summary>
        /// 图片移动
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void ImageMove(double x, double y)
        {
            // x and y are a drag delta subtracted from the current origin; an origin within 0.2%
            // of the crop size from zero snaps to 0, e.g. width 500 gives threshold 1, so X 0.8
            // becomes 0. Size is unchanged.
            x = Viewbox.X - x;
            y = Viewbox.Y - y;
            if (Math.Abs(x) < Viewbox.Width * 0.002)
            {
                x = 0;
            }
            if (Math.Abs(y) < Viewbox.Height * 0.002)
            {
                y = 0;
            }
            Viewbox = new Rect(x, y, Viewbox.Width, Viewbox.Height);
        }

        /// <summary>
        /// 图片缩放率
        /// </summary>
        private int _zoom = 100;
        /// <summary>
        /// 图片缩放率
        /// </summary>
        public int Zoom
        {
            get
            {
                return _zoom;
            }
            set
            {
                if (_zoom != value)
                {
                    _zoom = value;
                    OnPropertyChanged("Zoom");
                    ImageZoom(Zoom);
                }
            }
        }

        /// <summary>
        /// 图片缩放
        /// </summary>
        /// <param name="zoom">缩放倍数</param>
        private void ImageZoom(int zoom)
        {
            // ZoomRatio shrinks as zoom grows: DefaultRatio 0.833 at zoom 200 gives 0.4167. Size
            // is the default times 100/zoom and the origin moves by half the size change, so the
            // centre stays: default 666.67×500 at (166.67,0) becomes 333.33×250 at (333.33,125),
            // centre (500,250) both times.
            ZoomRatio = DefaultRatio / (zoom / 100d);
            var size = new System.Windows.Size(_defaultSize.Width * 100d / zoom, _defaultSize.Height * 100d / zoom);
            var location = new Point(Viewbox.X - (size.Width - Viewbox.Width) / 2, Viewbox.Y - (size.Height - Viewbox.Height) / 2);
            Viewbox = new Rect(location, size);
        }

        /// <summary>
        /// 图片缩放与原图大小比率
        /// </summary>
        public double DefaultRatio { get; set; }

        /// <summary>
        /// 图片输出缩放比率
        /// </summary>
        public double ZoomRatio { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// The source string doubles as the download tag, letting the callback tell whether its
        /// result still matches the current source after later calls.
        /// </summary>
        internal void ImageDownload(string uriSrouce)
        {
            UriSource = uriSrouce;
            ImageDownloader.Download(UriSource, this.DownloadCallback, UriSource);
        }

        private void DownloadCallback(ImageDownlaodResult result)
        {
            if (UriSource == (result.Tag as string))
            {
                if (result.Error == null)
                {
                    LocalFile = result.LocalFile;
                    // Reading the whole file into memory means the bitmap never opens the file;
                    // OnLoad caching decodes during EndInit, which lets the stream be disposed in
                    // finally once Invoke returns.
                    MemoryStream stream = new MemoryStream(File.ReadAllBytes(LocalFile));
                    try
                    {
                        HasImage = true;
                        bool isSet = false;
                        // Invoke blocks until the lambda has run, so isSet is final when tested
                        // below.
                        Owner.Dispatcher.Invoke(new Action(() =>
                        {
                            stream.Position = 0;
                            var bitmap = new BitmapImage();
                            bitmap.BeginInit();
                            bitmap.CacheOption = BitmapCacheOption.OnLoad;
                            bitmap.StreamSource = stream;
                            bitmap.EndInit();
                            this.ImageWidth = bitmap.PixelWidth;
                            this.ImageHeight = bitmap.PixelHeight;
                            this.DpiX = bitmap.DpiX;
                            this.DpiY = bitmap.DpiY;
                            Owner.img.ImageSource = bitmap;
                            //图片更换
                            if (Owner.UriSource.Zoom > 0)
                            {
                                EditImageInfo info = new EditImageInfo(Owner.UriSource.OriginImageUrl, Owner.UriSource.IsPoor);
                                info.DefaultSize = Owner.UriSource.DefaultSize;
                                info.ViewBox = new Rect
                                {
                                    X = Owner.UriSource.ViewBox.X,
                                    Y = Owner.UriSource.ViewBox.Y,
                                    Width = Owner.UriSource.ViewBox.Width,
                                    Height = Owner.UriSource.ViewBox.Height
                                };
                                info.Zoom = Owner.UriSource.Zoom;
                                info.ZoomRatio = Owner.UriSource.ZoomRatio;
                                if (info != null)
                                {
                                    if (info.ViewBox.Width > 0)
                                    {
                                        // Zoom goes first because its ImageZoom may recompute
                                        // Viewbox and ZoomRatio from old defaults; the saved
                                        // Viewbox, ZoomRatio and default size then replace those
                                        // intermediate values.
                                        this.Zoom = info.Zoom;
                                        this.Viewbox = info.ViewBox;
                                        this.ZoomRatio = info.ZoomRatio;
                                        this._defaultSize = info.DefaultSize;
                                        isSet = true;
                                    }
                                }
                            }
                        }));
                        // No usable stored crop (Zoom not positive or ViewBox width not positive),
                        // so a fresh default crop is fitted.
                        if (!isSet)
                            SetDefaultViewbox();
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            stream.Dispose();
                        }
                    }
                }
                else
                {
                    // On a failed download the image and its sizes are cleared; Viewbox and Zoom
                    // keep their old values.
                    HasImage = false;
                    LocalFile = null;
                    ImageWidth = 0;
                    ImageHeight = 0;
                    Owner.Dispatcher.Invoke(new Action(() =>
                    {
                        Owner.img.ImageSource = null;
                    }));
                }
            }
        }

        /// <summary>
        /// 按选择的图片尺寸设置默认区域
        /// </summary>
        public void SetDefaultViewbox()
        {
            // Without a chosen size there is no aspect ratio, so nothing is set.
            if (SelectedSize == null)
            {
                return;
            }
            var selected = SelectedSize;
            Owner.Dispatcher.Invoke(new Action(() =>
            {
                if (Owner.UriSource != null)
                {
                    Owner.UriSource.OriginLocalImageUrl = LocalFile;
                }
            }));

            var rect = new Rect();
            // Fits the largest centred rectangle of the selected aspect ratio inside the image, in
            // pixels. Image 1000×500 with size 800×600 (1.33 is not above 2) takes the else
            // branch: height 500, width 666.67, X 166.67, DefaultRatio 500/600 = 0.833.
            if (((double)(selected.Width)) / selected.Height > ImageWidth / ImageHeight)
            {
                rect.Width = ImageWidth;
                rect.Height = selected.Height * rect.Width / selected.Width;
                DefaultRatio = ZoomRatio = this.ImageWidth / selected.Width;
                rect.Y = (ImageHeight - rect.Height) / 2;
            }
            else
            {
                rect.Height = ImageHeight;
                rect.Width = selected.Width * rect.Height / selected.Height;
                DefaultRatio = ZoomRatio = this.ImageHeight / selected.Height;
                rect.X = (ImageWidth - rect.Width) / 2;
            }
            // Resetting Zoom may run ImageZoom with the previous default size; the Viewbox set at
            // the end replaces that result.
            this.Zoom = 100;
            // Pixels become device-independent units by 96/DPI: at 96 DPI nothing changes, at 192
            // DPI a width of 666.67 becomes 333.33.
            Point location = new Point(rect.X * 96 / DpiX, rect.Y * 96 / DpiY);
            _defaultSize = new System.Windows.Size(rect.Width * 96 / DpiX, rect.Height * 96 / DpiY);
            this.Viewbox = new Rect(location, _defaultSize);
        }

        /// <summary>
        /// Crop size at zoom 100 in device-independent units; ImageZoom scales from it and the
        /// Viewbox setter stores it on Owner.UriSource.
        /// </summary>
        private System.Windows.Size _defaultSize;

        #endregion
    }
}
