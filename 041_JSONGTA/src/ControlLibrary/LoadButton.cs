/*
 * Extends Button with dependency properties for a progress value, its range, a loading flag and a
 * message, and leaves their display to the style keyed to LoadButton. Change callbacks keep the
 * range consistent: after any of the three progress properties changes, the minimum is not above
 * the maximum and the value lies between them. Setting Message updates HasMessage, whose CLR
 * setter is private.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 加载按钮。
    /// </summary>
    public class LoadButton : Button
    {
        /// <summary>
        /// 加载信息属性。
        /// </summary>
        public static readonly DependencyProperty ProgressValueProperty;

        /// <summary>
        /// 加载进度最大值属性。
        /// </summary>
        public static readonly DependencyProperty ProgressMaximumProperty;

        /// <summary>
        /// 加载进度最小值属性。
        /// </summary>
        public static readonly DependencyProperty ProgressMinimumProperty;

        /// <summary>
        /// 是否加载中属性。
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty;

        /// <summary>
        /// 信息属性。
        /// </summary>
        public static readonly DependencyProperty MessageProperty;

        /// <summary>
        /// Derived flag that OnMessageChanged sets to whether Message contains any non-whitespace
        /// character.
        /// </summary>
        public static readonly DependencyProperty HasMessageProperty;

        /// <summary>
        /// Registers defaults of value 0, a range of 0 to 100, not loading and no message.
        /// IsLoading and HasMessage have no change callback. The default style key override makes
        /// WPF apply the style defined for LoadButton instead of the Button style.
        /// </summary>
        static LoadButton()
        {
            ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(double), typeof(LoadButton),
                new UIPropertyMetadata(0d, OnProgressValueChanged));
            ProgressMaximumProperty = DependencyProperty.Register("ProgressMaximum", typeof(double), typeof(LoadButton),
                new UIPropertyMetadata(100d, OnProgressMaximumChanged));
            ProgressMinimumProperty = DependencyProperty.Register("ProgressMinimum", typeof(double), typeof(LoadButton),
                new UIPropertyMetadata(0d, OnProgressMinimumChanged));
            IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(LoadButton),
                new UIPropertyMetadata(false));
            MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(LoadButton),
                new UIPropertyMetadata(null, OnMessageChanged));
            HasMessageProperty = DependencyProperty.Register("HasMessage", typeof(bool), typeof(LoadButton),
                new UIPropertyMetadata(false));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadButton), new FrameworkPropertyMetadata(typeof(LoadButton)));
        }

        /// <summary>
        /// 获取或设置值加载信息。
        /// </summary>
        public double ProgressValue
        {
            get { return (double)GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }

        /// <summary>
        /// 加载信息更改后处理。
        /// </summary>
        protected static void OnProgressValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Clamps the value into the range. The corrective set raises this callback again,
            // which then finds the value in range and stops. For a range of 0 to 100, setting 150
            // stores 100.
            LoadButton loadButton = (LoadButton)sender;

            if (loadButton.ProgressValue < loadButton.ProgressMinimum)
            {
                loadButton.ProgressValue = loadButton.ProgressMinimum;
            }
            else if (loadButton.ProgressValue > loadButton.ProgressMaximum)
            {
                loadButton.ProgressValue = loadButton.ProgressMaximum;
            }
        }

        /// <summary>
        /// 获取或设置加载可能性最大值。
        /// </summary>
        public double ProgressMaximum
        {
            get { return (double)GetValue(ProgressMaximumProperty); }
            set { SetValue(ProgressMaximumProperty, value); }
        }

        /// <summary>
        /// 加载可能性最大值已更改后处理。
        /// </summary>
        protected static void OnProgressMaximumChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            LoadButton loadButton = (LoadButton)sender;

            // A maximum below the minimum drags the minimum down to it, and then the value is
            // clamped. Example: with min 0, max 100 and value 30, setting max to -10 makes the
            // minimum -10, its callback changes nothing, and the value is then lowered to -10.
            if (loadButton.ProgressMaximum < loadButton.ProgressMinimum)
            {
                loadButton.ProgressMinimum = loadButton.ProgressMaximum;
            }

            if (loadButton.ProgressValue > loadButton.ProgressMaximum)
            {
                loadButton.ProgressValue = loadButton.ProgressMaximum;
            }
        }

        /// <summary>
        /// 获取或设置加载可能性最小值。
        /// </summary>
        public double ProgressMinimum
        {
            get { return (double)GetValue(ProgressMinimumProperty); }
            set { SetValue(ProgressMinimumProperty, value); }
        }

        /// <summary>
        /// 加载可能性最小值已更改后处理。
        /// </summary>
        protected static void OnProgressMinimumChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            LoadButton loadButton = (LoadButton)sender;

            // Mirror of the maximum callback: a minimum above the maximum raises the maximum to
            // it, and a value below the new minimum is raised as well. For a range of 0 to 100
            // with value 20, setting min to 150 moves max to 150 and the value to 150.
            if (loadButton.ProgressMaximum < loadButton.ProgressMinimum)
            {
                loadButton.ProgressMaximum = loadButton.ProgressMinimum;
            }

            if (loadButton.ProgressValue < loadButton.ProgressMinimum)
            {
                loadButton.ProgressValue = loadButton.ProgressMinimum;
            }
        }

        /// <summary>
        /// 获取或设置是否加载中。
        /// </summary>
        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        /// <summary>
        /// 获取或设置显示信息。
        /// </summary>
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// 信息已更改后处理。
        /// </summary>
        protected static void OnMessageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            LoadButton loadButton = (LoadButton)sender;
            // Null, empty and whitespace-only text all give false.
            loadButton.HasMessage = string.IsNullOrWhiteSpace(loadButton.Message) == false;
        }

        /// <summary>
        /// 获取是否有信息。
        /// </summary>
        public bool HasMessage
        {
            get { return (bool)GetValue(HasMessageProperty); }
            private set { SetValue(HasMessageProperty, value); }
        }
    }
}
