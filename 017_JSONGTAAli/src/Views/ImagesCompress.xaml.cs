/*
 * Shows pairs of image files side by side, with each dictionary entry's key path in img and its
 * value path in img1, and the pixel size and file size of each. The user can page through the
 * pairs, remove pairs, and pan or zoom both images together. ImagesCompressViewModels holds the
 * dictionary and the selection, and its SelectItem setter loads both bitmaps straight into the
 * window's img and img1, while ReadImageSize fills the size values. Dragging shifts the translate
 * transforms tlt and tlt1 together, and releasing the button or leaving the image snaps them back
 * with JudgeMargin. Compression_Click runs the Images_Compress delegate on a worker thread, and
 * CallbackMethod rebuilds the view model from its result.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ImagesCompress.xaml 的交互逻辑
    /// </summary>
    public partial class ImagesCompress : BaseWindow
    {
        /// <summary>
        /// CallbackMethod can replace this view model, so Datas reads through this field rather
        /// than holding its own dictionary.
        /// </summary>
        private ImagesCompressViewModels viewModels;
        /// <summary>
        /// Passed to Images_Compress by Compression_Click; it stays null when the window is built
        /// with the one-argument constructor.
        /// </summary>
        private AliProduct Product;

        /// <summary>
        /// InitializeComponent must run before the view model is built, because the view model's
        /// constructor selects the first pair and writes bitmaps into img and img1.
        /// </summary>
        public ImagesCompress(Dictionary<string, string> Images, AliProduct Value)
        {
            InitializeComponent();
            this.Product = Value;
            this.DataContext = viewModels = new ImagesCompressViewModels(Images, this);
        }

        /// <summary>
        /// Same ordering as the other constructor, but _button is hidden and Product is left null.
        /// </summary>
        public ImagesCompress(Dictionary<string, string> Images)
        {
            InitializeComponent();
            this._button.Visibility = Visibility.Collapsed;
            this.DataContext = viewModels = new ImagesCompressViewModels(Images, this);
        }

        /// <summary>
        /// Returns the live dictionary, so it reflects removals made by Delete_Click and the
        /// replacement set after a recompression.
        /// </summary>
        public Dictionary<string, string> Datas
        {
            get { return viewModels.ImageDatas; }
        }

        #region 控制图片位置的代码

        /// <summary>
        /// Pointer position at the press, in the pressed image's coordinates; img_MouseMove
        /// measures every drag delta against this point.
        /// </summary>
        Point previousMousePoint = new Point(0, 0);
        bool isMouseLeftButtonDown;
        /// <summary>
        /// X and Y sum the drag offset since the last JudgeMargin call. Only their signs are used,
        /// to choose which edge to pin, and JudgeMargin resets them to zero.
        /// </summary>
        double X = 0;
        double Y = 0;

        private void img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            isMouseLeftButtonDown = true;
            var currentImageNode = sender as Image;
            previousMousePoint = e.GetPosition(currentImageNode);
        }
        /// <summary>
        /// Ends the drag and pulls both images back within their borders.
        /// </summary>
        private void img_MouseUp(object sender, MouseButtonEventArgs e)
        {
            isMouseLeftButtonDown = false;
            JudgeMargin();
        }

        /// <summary>
        /// 主要是防止图片整体超出背景窗体
        /// </summary>
        private void JudgeMargin()
        {
            // Direction flags from the drag: x is true after a net move to the right, and y is
            // true unless the net move was downward, so no vertical move counts as upward. They
            // decide which edge an oversized image is pinned to.
            bool x = false;
            bool y = true;
            if (X > 0)
                x = true;
            if (Y > 0)
                y = false;
            // 图片左上角的点
            Point point1 = img.TranslatePoint(new Point(0, 0), _border);


            // point1 is the image's top-left corner in _border coordinates. Only when both scale
            // factors exceed 1 can an axis whose scaled size exceeds the border be panned, and
            // then only up to an edge. Otherwise that axis is centred.
            if (sfr.ScaleX > 1 && sfr.ScaleY > 1)
            {
                #region 上下

                if (img.ActualHeight * sfr.ScaleY > _border.ActualHeight)
                {
                    if (y)
                    {
                        // After an upward drag the top may sit at most temp1 above the border, so
                        // the bottom edge stays at or below the border's bottom. For example, a
                        // border of 400 and an image of 300 at scale 1.5 give 450 and temp1 = 50;
                        // a top at -80 adds 30 to tlt.Y, leaving the top at -50.
                        double temp1 = ((img.ActualHeight * sfr.ScaleY - _border.ActualHeight));
                        if (Math.Abs(point1.Y) > temp1)
                            tlt.Y = tlt.Y - point1.Y - temp1;
                    }
                    else
                    {
                        // After a downward drag, a top edge that moved below the border's top is
                        // pulled back to 0.
                        if (point1.Y > 0)
                            tlt.Y = tlt.Y - point1.Y;
                    }
                }
                else
                {
                    // When the scaled image is smaller than the border, it is shifted so its top
                    // sits at half the spare space. For example, a border of 400 and a scaled
                    // height of 300 give fintTemp = -50; a top at 20 adds 30 to tlt.Y, putting the
                    // top at 50. When the sizes are equal, the offset is cleared.
                    double fintTemp = ((img.ActualHeight * sfr.ScaleY - _border.ActualHeight) / 2);
                    if (fintTemp < 0)
                        tlt.Y = tlt.Y + (Math.Abs(fintTemp) - point1.Y);
                    else
                        tlt.Y = 0;
                }               

                #endregion

                // Horizontally the flag works the other way round. After a rightward drag, a left
                // edge right of the border is pulled back to 0. After a leftward drag or no move,
                // the right edge is kept from coming inside the border's right side.
                if (img.ActualWidth * sfr.ScaleX > _border.ActualWidth)
                {
                    if (x)
                    {
                        if (point1.X > 0)
                            tlt.X = tlt.X - point1.X;
                    }
                    else
                    {
                        double temp1 = ((img.ActualWidth * sfr.ScaleX - _border.ActualWidth));
                        if (Math.Abs(point1.X) > temp1)
                            tlt.X = tlt.X - point1.X - temp1;
                    }
                }
                else
                {
                    double fintTemp = ((img.ActualWidth * sfr.ScaleX - _border.ActualWidth) / 2);
                    if (fintTemp < 0)
                        tlt.X = tlt.X + (Math.Abs(fintTemp) - point1.X);
                    else
                        tlt.X = 0;
                }
            }
            else
            {
                // At scale 1 or below on either axis, both axes use the half-of-spare-space
                // centring; an axis where the image is not smaller than the border just has its
                // offset set to 0.
                double temp1 = ((img.ActualHeight * sfr.ScaleY - _border.ActualHeight) / 2);
                double temp2 = ((img.ActualWidth * sfr.ScaleX - _border.ActualWidth) / 2);
                #region 上下

                if (temp1 < 0)
                    tlt.Y = tlt.Y + (Math.Abs(temp1) - point1.Y);
                else
                    tlt.Y = 0;

                #endregion

                #region 左右

                if (temp2 < 0)
                    tlt.X = tlt.X + (Math.Abs(temp2) - point1.X);
                else
                    tlt.X = 0;

                #endregion
            }


            #region 第二个 
            // The value image gets the same treatment against _border1 with sfr1 and tlt1, reusing
            // the direction flags of the shared drag.
            Point point2 = img1.TranslatePoint(new Point(0, 0), _border1);

            if (sfr1.ScaleX > 1 && sfr1.ScaleY > 1)
            {
                #region 上下

                if (img1.ActualHeight * sfr1.ScaleY > _border1.ActualHeight)
                {
                    if (y)
                    {
                        double temp1 = ((img1.ActualHeight * sfr1.ScaleY - _border1.ActualHeight));
                        if (Math.Abs(point2.Y) > temp1)
                            tlt1.Y = tlt1.Y - point2.Y - temp1;
                    }
                    else
                    {
                        if (point2.Y > 0)
                            tlt1.Y = tlt1.Y - point2.Y;
                    }
                }
                else
                {
                    double fintTemp = ((img1.ActualHeight * sfr1.ScaleY - _border1.ActualHeight) / 2);
                    if (fintTemp < 0)
                        tlt1.Y = tlt1.Y + (Math.Abs(fintTemp) - point2.Y);
                    else
                        tlt1.Y = 0;
                }

                #endregion

                if (img1.ActualWidth * sfr1.ScaleX > _border1.ActualWidth)
                {
                    if (x)
                    {
                        if (point2.X > 0)
                            tlt1.X = tlt1.X - point2.X;
                    }
                    else
                    {
                        double temp1 = ((img1.ActualWidth * sfr1.ScaleX - _border1.ActualWidth));
                        if (Math.Abs(point2.X) > temp1)
                            tlt1.X = tlt1.X - point2.X - temp1;
                    }
                }
                else
                {
                    double fintTemp = ((img1.ActualWidth * sfr1.ScaleX - _border1.ActualWidth) / 2);
                    if (fintTemp < 0)
                        tlt1.X = tlt1.X + (Math.Abs(fintTemp) - point2.X);
                    else
                        tlt1.X = 0;
                }
            }
            else
            {
                double temp1 = ((img1.ActualHeight * sfr1.ScaleY - _border1.ActualHeight) / 2);
                double temp2 = ((img1.ActualWidth * sfr1.ScaleX - _border1.ActualWidth) / 2);
                #region 上下

                if (temp1 < 0)
                    tlt1.Y = tlt1.Y + (Math.Abs(temp1) - point2.Y);
                else
                    tlt1.Y = 0;

                #endregion

                #region 左右

                if (temp2 < 0)
                    tlt1.X = tlt1.X + (Math.Abs(temp2) - point2.X);
                else
                    tlt1.X = 0;

                #endregion
            }

            #endregion

            // Cleared so the next drag's direction is measured from scratch.
            X = 0;
            Y = 0;
        }

        /// <summary>
        /// Leaving the image ends the drag and snaps back, the same as releasing the button.
        /// </summary>
        private void img_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseLeftButtonDown = false;
            JudgeMargin();
        }

        private void img_MouseMove(object sender, MouseEventArgs e)
        {
            // The images move only while a press on an image started the drag and the left button
            // is still held.
            if (isMouseLeftButtonDown && e.LeftButton == MouseButtonState.Pressed)
            {
                // The delta is taken against the press point, which is not updated during the
                // drag. The same delta goes to both translates so the two images stay aligned.
                Point currentPoint = e.GetPosition(sender as Image);

                tlt.X += currentPoint.X - previousMousePoint.X;
                tlt.Y += currentPoint.Y - previousMousePoint.Y;

                tlt1.X += currentPoint.X - previousMousePoint.X;
                tlt1.Y += currentPoint.Y - previousMousePoint.Y;

                X += currentPoint.X - previousMousePoint.X;
                Y += currentPoint.Y - previousMousePoint.Y;


                // Handled stops the move event from routing to further handlers.
                e.Handled = true;
            }
        }


        //缩放图片
        private void img_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var point = e.GetPosition(this.img);
            // The scale changes by Delta/2000 per wheel event, so a standard notch of 120 adds or
            // removes 0.06.
            var sizenum = e.Delta / 2000.0;

            // Zooming out stops once both scale factors are below 0.3; returning here also skips
            // sfr1.
            if (this.sfr.ScaleX < 0.3 && this.sfr.ScaleY < 0.3 && e.Delta < 0)
            {
                return;
            }
            // The zoom centre is taken from the first wheel position over img while CenterX is
            // still 0, and both images share it; later wheel events keep it.
            if (this.sfr.CenterX == 0)
            {
                this.sfr.CenterX = point.X;
                this.sfr.CenterY = point.Y;
                this.sfr1.CenterX = point.X;
                this.sfr1.CenterY = point.Y;
            }
            this.sfr.ScaleX += sizenum;
            this.sfr.ScaleY += sizenum;

            // sfr1 has its own floor check.
            if (this.sfr1.ScaleX < 0.3 && this.sfr1.ScaleY < 0.3 && e.Delta < 0) { return; }
            this.sfr1.ScaleX += sizenum;
            this.sfr1.ScaleY += sizenum;
        }

        #endregion

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog.
            this.DialogResult = false;
        }

        /// <summary>
        /// 获取BitmapImage图片 使用BitmapImage对本地图片进行加载
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        public BitmapImage GetBitmapImage(string imagePath)
        {
            // A blank path gives null, which clears the image shown.
            if (string.IsNullOrWhiteSpace(imagePath))
                return null;
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad reads the whole file during EndInit, so the bitmap does not depend on the
            // file afterwards. The path must be absolute, or new Uri throws.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(imagePath);
            bitmap.EndInit();
            return bitmap.Clone();

        }



        private void Affirm_Click(object sender, RoutedEventArgs e)
        {
            // Callers that see a true result then read the kept pairs through Datas.
            if (MessageBoxHelper.ConfirmYesNo("确定是否用压缩图替换以前的图片？"))
                this.DialogResult = true;
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // At least one pair must remain.
            if (viewModels.ImageDatas.Count() == 1)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("移除失败", "至少保留一张压缩图片");
                return;
            }
            // The clicked element's Tag carries its list row's pair, and the pair is removed by
            // key.
            var currentItem = (KeyValuePair<string, string>)((FrameworkElement)sender).Tag;
            if (UserInterfaceFactory.Message.ConfirmYesNo("是否移除所选择的图片"))
            {
                viewModels.ImageDatas.Remove(currentItem.Key);
                // The dictionary raises no change notifications, so the list is refreshed by hand.
                _listBox.Items.Refresh();
                // If the removed pair was selected, selection moves to the first remaining pair,
                // and the SelectItem setter reloads both images and sizes.
                if (currentItem.Key == viewModels.SelectItem.Key)
                {
                    viewModels.SelectItem = viewModels.ImageDatas.FirstOrDefault();
                }
            }
        }

        private void _Reduction_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Steps back one pair. IndexOf gives the selected pair's position, and the loop walks
            // the dictionary's enumeration order to the entry before it. At the first pair nothing
            // happens.
            if (viewModels.ImageDatas.IndexOf(viewModels.SelectItem) > 0)
            {
                int index = viewModels.ImageDatas.IndexOf(viewModels.SelectItem) - 1;
                int i = 0;
                foreach (var item in viewModels.ImageDatas)
                {
                    if (i == index)
                    {
                        viewModels.SelectItem = item;
                        return;
                    }
                    i++;
                }
            }
        }

        private void _Add_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Steps forward one pair. At the last pair the loop ends without reaching index, so
            // the selection stays.
            if (viewModels.ImageDatas.IndexOf(viewModels.SelectItem) >= 0)
            {
                int index = viewModels.ImageDatas.IndexOf(viewModels.SelectItem) + 1;
                int i = 0;
                foreach (var item in viewModels.ImageDatas)
                {
                    if (i == index)
                    {
                        viewModels.SelectItem = item;
                        return;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Set by the caller; it turns the product into a new dictionary of image paths and is run
        /// off the UI thread by Compression_Click.
        /// </summary>
        internal Func<AliProduct, Dictionary<string, string>> Images_Compress;
        private void Compression_Click(object sender, RoutedEventArgs e)
        {
            // The prompt starts from the current width. The entered value is saved under
            // AliInterceptImagesWidth before the run, and nothing happens if the dialog is
            // cancelled or the save reports failure.
            double width = viewModels.ResolutionRatio;

            if (InputDialog.ShowInputDialog("按比例缩放的宽度", ref width))
            {
                if (SettingBLL.CreateInstance().SaveSetting(SettingKeys.AliInterceptImagesWidth, width.ToString()))
                {
                    viewModels.ResolutionRatio = width;
                    IsShowProgressBar = true;
                    ProgressMessage = "正在根据填写的宽度缩放图片.....";
                    // ThreadProxy runs Images_Compress with Product and hands the outcome to
                    // CallbackMethod, which hides the progress bar again.
                    ThreadProxy.Execute<AliProduct, Dictionary<string, string>>(Images_Compress, Product, CallbackMethod, null);
                }
            }
        }

        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            ProgressMessage = "";
            // An error only shows its message, and the current pairs stay.
            if (obj.HasError)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            var Images = obj.Result as Dictionary<string, string>;
            // A new view model selects the first pair and reloads both bitmaps and sizes; Datas
            // then returns the new dictionary. If the IsEmptyAndGreaterThanZero check fails, the
            // old pairs stay.
            if (Images.IsEmptyAndGreaterThanZero())
                this.DataContext = viewModels = new ImagesCompressViewModels(Images, this);
        }
    }

    /// <summary>
    /// Keeps a reference to the window in ownk and writes bitmaps directly into its img and img1.
    /// </summary>
    public class ImagesCompressViewModels : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps the subscriber list out of serialization.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }


        protected virtual void OnPropertyChanged(string propertyName)
        {

            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

        }



        private Dictionary<string, string> _imageDatas;
        public Dictionary<string, string> ImageDatas
        {
            get { return this._imageDatas; }

            set
            {
                // Compared by reference, so in-place edits to the same dictionary raise nothing;
                // Refresh raises the notification without swapping the instance.
                if (this._imageDatas != value)
                {
                    this._imageDatas = value;
                    this.Refresh();
                }
            }

        }
        public void Refresh()
        {
            this.OnPropertyChanged("ImageDatas");
        }


        private KeyValuePair<string, string> _selectItem;
        public KeyValuePair<string, string> SelectItem
        {
            get { return this._selectItem; }

            set
            {
                // Only the key is compared, so a pair with the same key but another value is
                // ignored. A new key reloads sizes and both bitmaps through ownk, which must
                // already be set.
                if (this._selectItem.Key != value.Key)
                {
                    this._selectItem = value;
                    this.OnPropertyChanged("SelectItem");
                    KeySize = ReadImageSize(this._selectItem.Key);
                    ValueSize = ReadImageSize(this._selectItem.Value);
                    ownk.img.Source = ownk.GetBitmapImage(this._selectItem.Key);
                    ownk.img1.Source = ownk.GetBitmapImage(this._selectItem.Value);

                }
            }

        }

        private ImagesSize _keySize;
        public ImagesSize KeySize
        {
            get { return this._keySize; }

            set
            {
                // Compared by reference; ReadImageSize returns the cached instance for a path, so
                // a repeated path raises no notification.
                if (this._keySize != value)
                {
                    this._keySize = value;
                    this.OnPropertyChanged("KeySize");
                }
            }

        }

        private ImagesSize _valueSize;
        public ImagesSize ValueSize
        {
            get { return this._valueSize; }

            set
            {
                if (this._valueSize != value)
                {
                    this._valueSize = value;
                    this.OnPropertyChanged("ValueSize");
                }
            }

        }

        /// <summary>
        /// Holds the width used to pre-fill the compression prompt.
        /// </summary>
        private double _resolutionRatio;
        public double ResolutionRatio
        {
            get { return this._resolutionRatio; }

            set
            {
                if (this._resolutionRatio != value)
                {
                    this._resolutionRatio = value;
                    this.OnPropertyChanged("ResolutionRatio");
                }
            }

        }

        /// <summary>
        /// Sizes cached by file path for the life of this view model, so each file is read at most
        /// once.
        /// </summary>
        Dictionary<string, ImagesSize> dictionaryDatas = new Dictionary<string, ImagesSize>();
        private ImagesCompress ownk;

        public ImagesCompressViewModels(Dictionary<string, string> Images, ImagesCompress imagesCompress)
        {
            // ownk is assigned before SelectItem because the setter writes into ownk's images. An
            // empty dictionary yields a default pair with a null key, which equals the initial
            // selection, so nothing loads and both sizes stay null.
            this.ImageDatas = Images;
            this.ownk = imagesCompress;
            this.SelectItem = this.ImageDatas.FirstOrDefault();
            this.ResolutionRatio = SettingBLL.CreateInstance().GetSetting(SettingKeys.AliInterceptImagesWidth).ToDouble(944);
        }

        /// <summary>
        /// 读取图片文件的大小
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        public ImagesSize ReadImageSize(string imagePath)
        {
            // A blank path returns null without reading anything.
            if (!string.IsNullOrWhiteSpace(imagePath))
            {
                //防止再次查询,查询过一次就缓存记录.避免二次计算
                if (dictionaryDatas.ContainsKey(imagePath))
                    return dictionaryDatas.FirstOrDefault(o => o.Key == imagePath).Value;

                //先读取图片
                var image = System.Drawing.Image.FromFile(imagePath);

                //读取图片大小
                double size = System.IO.File.ReadAllBytes(imagePath).Length / 1024.0;

                // Size is bytes / 1024 / 1024, in megabytes; for example, 2,097,152 bytes give
                // 2048 and then 2.0. Width and height are pixels from the System.Drawing image,
                // which is disposed afterwards.
                var model = new ImagesSize(image.Width, image.Height, size / 1024.0);
                dictionaryDatas.Add(imagePath, model);
                image.Dispose();
                return model;
            }
            return null;
        }
    }

    /// <summary>
    /// Pixel width and height of an image file plus its file size in megabytes, with change
    /// notifications for bindings.
    /// </summary>
    public class ImagesSize : System.ComponentModel.INotifyPropertyChanged
    {
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }


        protected virtual void OnPropertyChanged(string propertyName)
        {

            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

        }


        public ImagesSize(double width, double height, double size)
        {
            Width = width;
            Height = height;
            // Only the constructor rounds, to two decimals, so 1.23456 becomes 1.23; the Size
            // setter stores values unrounded.
            Size = Math.Round(size, 2);
        }

        private double _width;
        public double Width
        {
            get { return this._width; }

            set
            {
                if (this._width != value)
                {
                    this._width = value;
                    this.OnPropertyChanged("Width");
                }
            }

        }

        private double _height;
        public double Height
        {
            get { return this._height; }

            set
            {
                if (this._height != value)
                {
                    this._height = value;
                    this.OnPropertyChanged("Height");
                }
            }

        }

        private double _size;
        public double Size
        {
            get { return this._size; }

            set
            {
                if (this._size != value)
                {
                    this._size = value;
                    this.OnPropertyChanged("Size");
                }
            }

        }

        public override string ToString()
        {
            // Label text: size in M, then width*height.
            return string.Format("大小:{0}M   尺寸:{1}*{2}", Size, this.Width, this.Height);
        }
    }
}
