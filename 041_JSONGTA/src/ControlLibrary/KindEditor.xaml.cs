/*
 * Hosts an HTML rich-text editor page in a WebBrowser and exposes its content as the Html
 * dependency property. The constructor navigates the browser to ConfigPath and builds a
 * KindEditorViewModel around the browser. It then seeds the view model with Html and
 * ImageIsUploadByOss and listens for its HtmlChanged. Outside sets of Html reach the view model
 * through HtmlOnChanged. View-model edits come back through SetHtmlForInterior, whose
 * IsInteriorChange flag stops them echoing back. On Loaded the control hooks its owning BaseWindow
 * to hide the browser host while a progress bar shows and to dispose it on close; most public
 * events are forwarded to the view model.
 */
using JSON.GTA.ControlLibrary.Editor;
using JSON.GTA.ControlLibrary.Editor.ViewModel;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 富文本编辑器
    /// </summary>
    public partial class KindEditor : UserControl
    {
        #region 事件/方法
        /// <summary>
        /// No change callback is registered, so the page is chosen once, when the constructor reads
        /// this value.
        /// </summary>
        public static readonly DependencyProperty ConfigPathProperty =
       DependencyProperty.Register("ConfigPath", typeof(string), typeof(KindEditor), new UIPropertyMetadata(DefaultConfigPath));

        /// <summary>
        /// 编辑器页面路径
        /// </summary>
        public string ConfigPath
        {
            get
            {
                return (string)base.GetValue(ConfigPathProperty);
            }
            set
            {
                base.SetValue(ConfigPathProperty, value);
            }
        }

        private static string DefaultConfigPath
        {
            get
            {
                // For a base directory of C:\App\ this yields C:\App\kindeditor\Index.html.
                return GetDefalutConfigPath(AppDomain.CurrentDomain.BaseDirectory);
            }
        }


        /// <summary>
        /// 将html设置在KindEditor中
        /// </summary>
        /// <param name="html"></param>
        internal void SetHtmlForInterior(string html)
        {
            // Raised first so HtmlOnChanged does not push the value back into the view model,
            // which would raise HtmlChanged again.
            this.IsInteriorChange = true;

            // SetCurrentValue changes the value without replacing any binding or local value
            // source on Html.
            this.SetCurrentValue(HtmlProperty, html);

            this.IsInteriorChange = false;
        }

        /// <summary>
        /// 当前是否是从内部改变的html，如果是需要防止循环赋值
        /// </summary>
        private bool IsInteriorChange = false;

        /// <summary>
        /// Starts as null; HtmlOnChanged hands null to the view model as an empty string.
        /// </summary>
        public static readonly DependencyProperty HtmlProperty =
        DependencyProperty.Register("Html", typeof(string), typeof(KindEditor), new UIPropertyMetadata((string)null, HtmlOnChanged));
        /// <summary>
        /// 不支持双向绑定
        /// </summary>
        public string Html
        {
            get
            {
                return (string)base.GetValue(HtmlProperty);
            }
            set
            {
                base.SetValue(HtmlProperty, value);
            }
        }

        protected static void HtmlOnChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            KindEditor kindEditor = (KindEditor)sender;

            // Skips changes that came from the view model itself.
            if (!kindEditor.IsInteriorChange)
            {
                // Before the constructor creates the view model there is nothing to update; the
                // constructor copies Html over afterwards.
                if (kindEditor.ViewModel != null)
                {
                    if (e.NewValue != null)
                        kindEditor.ViewModel.Html = e.NewValue.ToString();
                    else
                        kindEditor.ViewModel.Html = "";
                }
            }
        }

        /// <summary>
        /// 图片是否是上传到OSS
        /// </summary>
        public static readonly DependencyProperty ImageIsUploadByOssProperty =
       DependencyProperty.Register("ImageIsUploadByOss", typeof(bool), typeof(KindEditor), new PropertyMetadata(false, ImageIsUploadByOssOnChanged));
        /// <summary>
        /// 不支持双向绑定
        /// </summary>
        public bool ImageIsUploadByOss
        {
            get
            {
                return (bool)base.GetValue(ImageIsUploadByOssProperty);
            }
            set
            {
                base.SetValue(ImageIsUploadByOssProperty, value);
            }
        }

        protected static void ImageIsUploadByOssOnChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var htmlEdit = (KindEditor)sender;
            // Same null check as for Html; the constructor copies the current value once the view
            // model exists.
            if (htmlEdit.ViewModel != null)
            {
                if (e.NewValue != null)
                    htmlEdit.ViewModel.ImgIsUploadByOss = e.NewValue.ToBoolean(false);
                else
                    htmlEdit.ViewModel.ImgIsUploadByOss = false;
            }
        }

        /// <summary>
        /// 获取默认路径-根据执行目录
        /// </summary>
        /// <param name="execPath"></param>
        /// <returns></returns>
        public static string GetDefalutConfigPath(string execPath)
        {
            // The relative path is joined onto the given directory; no check is made that the file
            // exists.
            return Path.Combine(execPath, "kindeditor\\Index.html");
        }

        #endregion


        #region 属性

        /// <summary>
        /// The window whose events are hooked, kept so a move to another window can unhook the old
        /// one.
        /// </summary>
        private BaseWindow _ownerWindow;

        private bool _autoSelectTemplate = false;

        public KindEditorViewModel ViewModel
        {
            get;
            private set;
        }

        public KindEditor()
        {
            InitializeComponent();

            Uri uri;
            // If the completed path is not a valid absolute URI, the browser is left unnavigated.
            if (Uri.TryCreate(StringUtility.CompletionUri(this.ConfigPath), UriKind.Absolute, out uri))
            {
                this.webBrowser.Navigate(uri);
            }

            this.ViewModel = new KindEditorViewModel(this, this.webBrowser);

            // Initial values are copied before HtmlChanged is hooked, so this seeding does not
            // write back into Html.
            this.ViewModel.Html = this.Html;
            this.ViewModel.ImgIsUploadByOss = this.ImageIsUploadByOss;
            this.ViewModel.HtmlChanged += viewModel_HtmlChanged;

            // Only the border's subtree binds to the view model; the control's own DataContext is
            // untouched.
            this.mainBorder.DataContext = this.ViewModel;
            this.IsVisibleChanged += KindEditor_IsVisibleChanged;

            this.Loaded += KindEditor_Loaded;
        }

        public void AddHtml(string html)
        {
            this.ViewModel.AddHtml(html);
        }


        void KindEditor_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this) as BaseWindow;

            // Loaded can fire more than once; the reference check avoids subscribing twice to the
            // same window.
            if (window != null && _ownerWindow != window)
            {
                if (_ownerWindow != null)
                {
                    _ownerWindow.Closed -= window_Closed;
                    _ownerWindow.IsShowProgressBarChanged -= window_IsShowProgressBarChanged;
                }

                window.IsShowProgressBarChanged += window_IsShowProgressBarChanged;
                window.Closed += window_Closed;
                _ownerWindow = window;
            }
        }

        void window_IsShowProgressBarChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // WindowsFormsHost content draws above WPF content, so the host is hidden to keep the
            // progress bar visible.
            if ((bool)e.NewValue)
                this.windowsFormsHost.Visibility = Visibility.Hidden;
            else
                this.windowsFormsHost.Visibility = Visibility.Visible;
        }

        void window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Failures here are swallowed so that the disposal below still runs.
                _ownerWindow.Closed -= window_Closed;
            }
            catch
            {
            }

            try
            {
                // Content is detached before disposal; the editor cannot be used after its window
                // closes.
                this.Content = null;

                this.windowsFormsHost.Dispose();
                this.webBrowser.Dispose();
            }
            catch
            {

            }
        }

        /// <summary>
        /// 当菜单可视化时如果编辑器是Html为空，是否自动选择模板
        /// </summary>
        public bool AutoSelectTemplate
        {
            get { return _autoSelectTemplate; }
            set { _autoSelectTemplate = value; }
        }


        public bool CanLocalImage
        {
            get { return this.ViewModel.CanLocalImage; }
            set { this.ViewModel.CanLocalImage = value; }
        }

        void KindEditor_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only acts when the option is on and the control is becoming visible, not when it is
            // hidden.
            if (this.AutoSelectTemplate && this.IsVisible)
            {
                if (String.IsNullOrWhiteSpace(this.ViewModel.Html))
                {
                    // Deferred through the dispatcher so template selection runs after the
                    // visibility change has been handled.
                    this.Dispatcher.BeginInvoke(new Action(this.ViewModel.SelectTemplate));
                }
            }
        }

        /// <summary>
        /// Mirrors view-model edits into Html without triggering HtmlOnChanged's push back.
        /// </summary>
        void viewModel_HtmlChanged(object sender, EventArgs e)
        {
            this.SetHtmlForInterior(this.ViewModel.Html);
        }


        /// <summary>
        /// Subscribers attach directly to the view model's event, which exists from the constructor
        /// on.
        /// </summary>
        public event EventHandler TranslateImages
        {
            add
            {
                this.ViewModel.TranslateImages += value;
            }
            remove
            {
                this.ViewModel.TranslateImages -= value;
            }
        }

        public event EventHandler<ImageUriEventArgs> TranslateImage
        {
            add
            {
                this.ViewModel.TranslateImage += value;
            }
            remove
            {
                this.ViewModel.TranslateImage -= value;
            }
        }

        public event EventHandler<SelectImageUriEventArgs> SelectOnlineBankImage
        {
            add
            {
                this.ViewModel.SelectOnlineBankImage += value;
            }
            remove
            {
                this.ViewModel.SelectOnlineBankImage -= value;
            }
        }

        public event EventHandler<Editor.InsetHtmlEventArgs> InsertWedget
        {
            add { this.ViewModel.InsertWedget += value; }
            remove { this.ViewModel.InsertWedget -= value; }
        }

        public event EventHandler<Editor.InsetHtmlEventArgs> InsertLocalWedget
        {
            add { this.ViewModel.InsertLocalWedget += value; }
            remove { this.ViewModel.InsertLocalWedget -= value; }
        }

        public event EventHandler<Editor.InsetHtmlEventArgs> InsertLocalWedgetNew
        {
            add { this.ViewModel.InsertLocalWedgetNew += value; }
            remove { this.ViewModel.InsertLocalWedgetNew -= value; }
        }

        public event EventHandler<Editor.InsetHtmlEventArgs> InsertLocalProduct
        {
            add { this.ViewModel.InsertLocalProduct += value; }
            remove { this.ViewModel.InsertLocalProduct -= value; }
        }

        public event EventHandler Translate
        {
            add { this.ViewModel.Translate += value; }
            remove { this.ViewModel.Translate -= value; }
        }

        #endregion

        /// <summary>
        /// Clicks whose source has no ToolMenuOption context, or that the menu refuses through
        /// CanExecute, are ignored.
        /// </summary>
        private void DropDownOption_Click(object sender, RoutedEventArgs e)
        {
            // The click comes up from an option's item; the top item carries the menu.
            var optionItem = e.OriginalSource as FrameworkElement;
            var option = optionItem != null ? optionItem.DataContext as ToolMenuOption : null;
            var menu = ((FrameworkElement)sender).DataContext as IToolMenu;
            if (option != null && menu != null && menu.CanExecute(option))
            {
                menu.Execute(option);
            }
        }

        /// <summary>
        /// Listeners fill InsetHtml or set IsCancel on the arguments; unless cancelled, the HTML is
        /// inserted through the editor's InsertHtml command.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Editor.InsetHtmlEventArgs kindEditorInstertHtmlEventArgs = new Editor.InsetHtmlEventArgs();
            //触发插入本地商品的事件，由监听者提供要插入的html
            this.ViewModel.localProductNew_Executed(sender, kindEditorInstertHtmlEventArgs);
            if (!kindEditorInstertHtmlEventArgs.IsCancel)
                this.ViewModel.ExecCommand("InsertHtml", kindEditorInstertHtmlEventArgs.InsetHtml);
        }
    }
}
