/*
 * A user control wrapping a check box. It exposes Value and IsChecked dependency properties for
 * binding, and re-raises its inner click and checked events as MyClick and MyChecked.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// WishCheckBox.xaml 的交互逻辑
    /// </summary>
    public partial class WishCheckBox : UserControl
    {
        #region Property

        #region Value

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
            typeof(string), typeof(WishCheckBox), new PropertyMetadata(null));

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        #endregion

        #region IsChecked

        /// <summary>
        /// The default is the bool false, which matches the registered type. A default of another
        /// type would make the registration throw.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked",
            typeof(bool), typeof(WishCheckBox), new PropertyMetadata(false));

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        #endregion


        #endregion

        #region Event
        /// <summary>
        /// 按钮点击事件
        /// </summary>
        public event EventHandler<RoutedEventArgs> MyClick;
        /// <summary>
        /// Check事件
        /// </summary>
        public event EventHandler<RoutedEventArgs> MyChecked;

        #endregion

        #region Constructors

        public WishCheckBox()
        {
            InitializeComponent();
        }
        #endregion

        #region Event

        /// <summary>
        /// Handlers receive this control as sender and a fresh RoutedEventArgs, so the inner check
        /// box and its original args are not exposed.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (MyClick != null)
                MyClick(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Follows the same pattern as CheckBox_Click, reporting through MyChecked. Nothing is
        /// raised when no handler is attached.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (MyChecked != null)
                MyChecked(this, new RoutedEventArgs());
        }
        #endregion
    }
}
