/*
 * A user control that re-raises its inner modify button's click as the public MyClick event. It
 * also exposes MyContent and MyTag dependency properties, both defaulting to null, for its XAML
 * and host to bind.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// ShopOperation.xaml 的交互逻辑
    /// </summary>
    public partial class ShopOperation : UserControl
    {

        #region Constructors

        public ShopOperation()
        {
            InitializeComponent();
        }
        #endregion

        #region Event
        /// <summary>
        /// 修改店铺按钮点击事件
        /// </summary>
        public event EventHandler<RoutedEventArgs> MyClick;
        /// <summary>
        /// Passes on the original sender and args, so handlers see the inner clicked element, not
        /// this control. Nothing happens when no handler is attached.
        /// </summary>
        private void Modify_Click(object sender, RoutedEventArgs e)
        {
            if (MyClick != null)
                MyClick(sender,e);
        }

        #endregion

        #region Properties

        #region MyContent

        public static readonly DependencyProperty MyContentProperty =
            DependencyProperty.Register("MyContent",
            typeof(string), typeof(ShopOperation), new PropertyMetadata(null));

        public string MyContent
        {
            get { return (string)GetValue(MyContentProperty); }
            set { SetValue(MyContentProperty, value); }
        }
        #endregion
        #region MyTag

        /// <summary>
        /// Typed as object so the host can attach any value. A MyClick handler can read it back
        /// from this control.
        /// </summary>
        public static readonly DependencyProperty MyTagProperty =
            DependencyProperty.Register("MyTag",
            typeof(object), typeof(ShopOperation), new PropertyMetadata(null));

        public object MyTag
        {
            get { return GetValue(MyTagProperty); }
            set { SetValue(MyTagProperty, value); }
        }
        #endregion
        #endregion
    }
}
