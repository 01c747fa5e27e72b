/*
 * A button user control that shows an image from its Icon dependency property and re-raises its
 * inner click as MyClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// WishImgButton.xaml 的交互逻辑
    /// </summary>
    public partial class WishImgButton : UserControl
    {
        #region Constructors

        public WishImgButton()
        {
            InitializeComponent();
        }

        #endregion

        #region Icon

        /// <summary>
        /// The default is null until the host sets an ImageSource.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon",
            typeof(ImageSource), typeof(WishImgButton), new PropertyMetadata(null));

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        #endregion

        #region Event
        /// <summary>
        /// 按钮点击事件
        /// </summary>
        public event EventHandler<RoutedEventArgs> MyClick;
        /// <summary>
        /// Handlers get this control as sender and a new RoutedEventArgs. Its Source is unset, and
        /// marking it handled does not affect the original click.
        /// </summary>
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            if (MyClick != null)
                MyClick(this, new RoutedEventArgs());
        }
        #endregion
    }
}
