using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// EditImage's crop area: the picture (Source) shown whole, and over it a frame of the chosen
    /// proportion (Proportion) in the middle. The picture is dragged under the frame with the mouse
    /// and turned left a quarter at a time; CutImage saves the part under the frame as a JPEG.
    /// </summary>
    public class ImageDealerUnsafe : UserControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(string), typeof(ImageDealerUnsafe), new PropertyMetadata(null, (d, e) => ((ImageDealerUnsafe)d).Load()));

        public static readonly DependencyProperty ProportionProperty = DependencyProperty.Register(
            "Proportion", typeof(ImageProportionType), typeof(ImageDealerUnsafe), new PropertyMetadata(ImageProportionType.Square, (d, e) => ((ImageDealerUnsafe)d).PlaceFrame()));

        private readonly Grid _grid = new Grid { ClipToBounds = true, Background = Brushes.Transparent };
        private readonly Image _image = new Image { Stretch = Stretch.Uniform };
        private readonly TranslateTransform _offset = new TranslateTransform();
        private readonly Border _frame = new Border { BorderBrush = Brushes.Red, BorderThickness = new Thickness(2), IsHitTestVisible = false };
        private byte[] _datas;
        private BitmapImage _bitmap;
        private int _leftTurns;
        private Point? _dragStart;

        public ImageDealerUnsafe()
        {
            _image.RenderTransform = _offset;
            _frame.HorizontalAlignment = HorizontalAlignment.Left;
            _frame.VerticalAlignment = VerticalAlignment.Top;
            _grid.Children.Add(_image);
            _grid.Children.Add(_frame);
            Content = _grid;
            SizeChanged += (s, e) => PlaceFrame();
            _grid.MouseLeftButtonDown += (s, e) => { _dragStart = e.GetPosition(_grid); _grid.CaptureMouse(); };
            _grid.MouseMove += Grid_MouseMove;
            _grid.MouseLeftButtonUp += (s, e) => { _dragStart = null; _grid.ReleaseMouseCapture(); };
        }

        /// <summary>
        /// The picture: a local file or a web address.
        /// </summary>
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public ImageProportionType Proportion
        {
            get { return (ImageProportionType)GetValue(ProportionProperty); }
            set { SetValue(ProportionProperty, value); }
        }

        /// <summary>
        /// Back to the start: the picture unturned and in the middle.
        /// </summary>
        public void SetImageSize()
        {
            _leftTurns = 0;
            _offset.X = _offset.Y = 0;
            ShowPicture();
        }

        /// <summary>
        /// Turns the picture a quarter to the left.
        /// </summary>
        public void RotateLeft()
        {
            _leftTurns = (_leftTurns + 1) % 4;
            ShowPicture();
        }

        /// <summary>
        /// Saves the part of the picture under the frame as a JPEG in the temporary pictures folder
        /// and returns its path; empty when there is no picture or it could not be saved.
        /// </summary>
        public string CutImage()
        {
            if (_datas == null || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return string.Empty;
            }
            try
            {
                return ImageCrop.CutInFrame(_datas, _leftTurns, ActualWidth, ActualHeight, _offset.X, _offset.Y, Proportion, AppUtility.Temp_Images);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private void Load()
        {
            _datas = null;
            _bitmap = null;
            string source = Source;
            if (string.IsNullOrWhiteSpace(source) || DesignerProperties.GetIsInDesignMode(this))
            {
                ShowPicture();
                return;
            }
            ThreadProxy.Execute<string, byte[]>(file => File.Exists(file) ? File.ReadAllBytes(file) : ImageUtility.DownloadImage(file), source, result =>
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    if (result.HasError || Source != source)
                    {
                        return;
                    }
                    _datas = (byte[])result.Result;
                    _bitmap = new BitmapImage();
                    _bitmap.BeginInit();
                    _bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    _bitmap.StreamSource = new MemoryStream(_datas);
                    _bitmap.EndInit();
                    SetImageSize();
                }));
            });
        }

        private void ShowPicture()
        {
            _image.Source = _bitmap == null || _leftTurns == 0
                ? (ImageSource)_bitmap
                : new TransformedBitmap(_bitmap, new RotateTransform(-90 * _leftTurns));
            PlaceFrame();
        }

        private void PlaceFrame()
        {
            if (ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }
            double[] frame = ImageCrop.FrameOf(ActualWidth, ActualHeight, Proportion);
            _frame.Margin = new Thickness(frame[0], frame[1], 0, 0);
            _frame.Width = frame[2];
            _frame.Height = frame[3];
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragStart == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Point position = e.GetPosition(_grid);
            _offset.X += position.X - _dragStart.Value.X;
            _offset.Y += position.Y - _dragStart.Value.Y;
            _dragStart = position;
        }
    }
}
