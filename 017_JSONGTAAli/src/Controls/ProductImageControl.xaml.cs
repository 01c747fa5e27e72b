using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// The side length a product thumbnail is shown at (the member's number, in pixels).
    /// </summary>
    public enum HeightWidthType
    {
        HeightWidth80 = 80
    }

    /// <summary>
    /// A product thumbnail in an order list cell (017 SelectViewOrder): shows the image at
    /// ImageData (a url or a local path) in a square of HeightWidthType's size.
    /// </summary>
    public partial class ProductImageControl : UserControl
    {
        public static readonly DependencyProperty ImageDataProperty =
            DependencyProperty.Register("ImageData", typeof(string), typeof(ProductImageControl), new PropertyMetadata(null, OnImageDataChanged));

        public static readonly DependencyProperty HeightWidthTypeProperty =
            DependencyProperty.Register("HeightWidthType", typeof(HeightWidthType), typeof(ProductImageControl), new PropertyMetadata(HeightWidthType.HeightWidth80, OnHeightWidthTypeChanged));

        public ProductImageControl()
        {
            InitializeComponent();
            this.Width = this.Height = (int)HeightWidthType;
        }

        public string ImageData
        {
            get { return (string)GetValue(ImageDataProperty); }
            set { SetValue(ImageDataProperty, value); }
        }

        public HeightWidthType HeightWidthType
        {
            get { return (HeightWidthType)GetValue(HeightWidthTypeProperty); }
            set { SetValue(HeightWidthTypeProperty, value); }
        }

        private static void OnImageDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ProductImageControl)d;
            Uri uri;
            control.image.Source = Uri.TryCreate(e.NewValue as string, UriKind.Absolute, out uri) ? new BitmapImage(uri) : null;
        }

        private static void OnHeightWidthTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ProductImageControl)d;
            control.Width = control.Height = (int)(HeightWidthType)e.NewValue;
        }
    }
}
