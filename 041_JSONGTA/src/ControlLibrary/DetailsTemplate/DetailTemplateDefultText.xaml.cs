/*
 * Drives a dialog that edits a text detail template with a title, content, and separate title and
 * content styles. The constructor builds DeatilForTextViewModels as DataContext and, when a
 * template is passed in, replaces the view model's fresh template with a clone of it; the caller
 * reads the result through DeatilText after the dialog closes. Six selection handlers push the
 * chosen size, alignment and weight from the styles onto the txtTitle and txtContent previews. OK
 * refuses to close while both title and content are blank.
 */
namespace JSON.GTA.ControlLibrary.DetailsTemplate
{
    using System;
    using JSON.GTA.DetailsTemplate;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// DetailTemplateDefultText.xaml 的交互逻辑
    /// </summary>
    public partial class DetailTemplateDefultText
    {
        /// <summary>
        /// 视图模板-文本模板
        /// </summary>
        public DeatilForTextViewModels _viewModels;

        /// <summary>
        /// 编辑器构造方法
        /// </summary>
        /// <param name="templateText">模板对象</param>
        public DetailTemplateDefultText(TemplateText templateText = null)
        {
            // Unlike the HTML editor, InitializeComponent runs before DataContext is assigned, so
            // bindings pick up the view model when it is set.
            this.InitializeComponent();
            this.DataContext = _viewModels = new DeatilForTextViewModels();
            if (templateText != null)
            {
                // The view model keeps the object returned by Clone rather than the passed
                // instance, and the as cast leaves null if Clone returns another type.
                _viewModels.DeatilText = templateText.Clone() as TemplateText;
                // A supplied template may carry null styles; both are filled with new
                // ProdocutDetailNewStyle objects so it matches what the view model's own
                // constructor creates.
                if (_viewModels.DeatilText.TitleStyle == null)
                {
                    _viewModels.DeatilText.TitleStyle = new ProdocutDetailNewStyle();
                }
                if (_viewModels.DeatilText.ContentStyle == null)
                {
                    _viewModels.DeatilText.ContentStyle = new ProdocutDetailNewStyle();
                }
            }
        }

        /// <summary>
        /// 获取配置后的文本模板
        /// </summary>
        public TemplateText DeatilText { get { return _viewModels.DeatilText; } }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // IsNullOrWhiteSpace treats null, empty and spaces alike. A title of "A" with empty
            // content passes, while both fields blank shows the message and leaves the dialog
            // open.
            if (string.IsNullOrWhiteSpace(DeatilText.Content) && string.IsNullOrWhiteSpace(DeatilText.ContentTitle))
            {
                MessageBoxHelper.ShowMessage("标题和内容不能同时为空");
                return;
            }
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._viewModels.DeatilText.TitleStyle != null)
            {
                // Reads the size from the view model's title style rather than from the event
                // args, casts it to int and applies it to the title preview; nothing happens if
                // the style is null.
                this.txtTitle.FontSize = (int)this._viewModels.DeatilText.TitleStyle.FontSize;
            }
        }
        private void ComboBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (this._viewModels.DeatilText.TitleStyle != null)
            {
                // Auto has no separate alignment here and is shown as Left; a value outside the
                // four cases leaves the current alignment unchanged.
                switch (this._viewModels.DeatilText.TitleStyle.Align)
                {
                    case AlignType.Left:
                        this.txtTitle.TextAlignment = TextAlignment.Left;
                        break;
                    case AlignType.Auto:
                        this.txtTitle.TextAlignment = TextAlignment.Left;
                        break;
                    case AlignType.Center:
                        this.txtTitle.TextAlignment = TextAlignment.Center;
                        break;
                    case AlignType.Right:
                        this.txtTitle.TextAlignment = TextAlignment.Right;
                        break;
                }
            }
        }

        private void ComboBox_SelectionChanged_2(object sender, SelectionChangedEventArgs e)
        {
            if (this._viewModels.DeatilText.TitleStyle != null)
            {
                // Lighter is shown as Normal, so only Bold visibly changes the preview's weight.
                switch (this._viewModels.DeatilText.TitleStyle.FontWeight)
                {
                    case FontWeightType.Normal:
                        this.txtTitle.FontWeight = FontWeights.Normal;
                        break;
                    case FontWeightType.Bold:
                        this.txtTitle.FontWeight = FontWeights.Bold;
                        break;
                    case FontWeightType.Lighter:
                        this.txtTitle.FontWeight = FontWeights.Normal;
                        break;
                }
            }
        }

        private void ComboBox_SelectionChanged_3(object sender, SelectionChangedEventArgs e)
        {
            // Mirrors the title weight handler for the content preview, with the same
            // Lighter-to-Normal mapping.
            if (this._viewModels.DeatilText.ContentStyle != null)
            {
                switch (this._viewModels.DeatilText.ContentStyle.FontWeight)
                {
                    case FontWeightType.Normal:
                        this.txtContent.FontWeight = FontWeights.Normal;
                        break;
                    case FontWeightType.Bold:
                        this.txtContent.FontWeight = FontWeights.Bold;
                        break;
                    case FontWeightType.Lighter:
                        this.txtContent.FontWeight = FontWeights.Normal;
                        break;
                }
            }
        }

        private void ComboBox_SelectionChanged_4(object sender, SelectionChangedEventArgs e)
        {
            if (this._viewModels.DeatilText.ContentStyle != null)
            {
                // Mirrors the title alignment handler for the content preview, with Auto shown as
                // Left.
                switch (this._viewModels.DeatilText.ContentStyle.Align)
                {
                    case AlignType.Left:
                        this.txtContent.TextAlignment = TextAlignment.Left;
                        break;
                    case AlignType.Auto:
                        this.txtContent.TextAlignment = TextAlignment.Left;
                        break;
                    case AlignType.Center:
                        this.txtContent.TextAlignment = TextAlignment.Center;
                        break;
                    case AlignType.Right:
                        this.txtContent.TextAlignment = TextAlignment.Right;
                        break;
                }
            }
        }

        private void ComboBox_SelectionChanged_5(object sender, SelectionChangedEventArgs e)
        {
            if (this._viewModels.DeatilText.ContentStyle != null)
            {
                // Applies the same int cast as the title size handler, this time to the content
                // preview.
                this.txtContent.FontSize = (int)this._viewModels.DeatilText.ContentStyle.FontSize;
            }
        }

        /// <summary>
        /// 视图模板-文本模板
        /// </summary>
        public class DeatilForTextViewModels : INotifyPropertyChanged
        {
            [field: NonSerialized]
            /// <summary>
            /// 绑定时属性改变事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// 构造文本模板时初始标题样式和内容样式
            /// </summary>
            public DeatilForTextViewModels()
            {
                //初始化文本类型配置，配置参数：配置标题样式和内容样式
                
                this.DeatilText = new TemplateText();
                // Both styles are created up front so the editor can bind to them even when no
                // template is passed in.
                this.DeatilText.TitleStyle = new ProdocutDetailNewStyle();
                this.DeatilText.ContentStyle = new ProdocutDetailNewStyle();
            }
            /// <summary>
            /// 枚举列表-配置对齐样式
            /// </summary>
            public System.Array AlignTypes
            {
                get
                {
                    // Enum.GetValues builds a new array of every declared value, sorted by
                    // underlying value, on each read; the two getters below work the same way for
                    // weights and sizes.
                    return System.Enum.GetValues(typeof(AlignType));
                }
            }
            /// <summary>
            /// 枚举列表-配置字体粗细样式
            /// </summary>
            public System.Array FontWeightTypes
            {
                get
                {
                    return System.Enum.GetValues(typeof(FontWeightType));
                }
            }

            /// <summary>
            /// 枚举列表-配置字体大小
            /// </summary>
            public System.Array FontSizeTypes
            {
                get
                {
                    return System.Enum.GetValues(typeof(FontSizeType));
                }
            }

            private TemplateText _deatilText;

            /// <summary>
            /// 获取或设置文本模板类型
            /// </summary>
            public TemplateText DeatilText
            {
                get { return _deatilText; }
                set
                {
                    // Compares references, so assigning the same instance or editing its members
                    // raises no notification; only a new TemplateText object raises DeatilText.
                    if (_deatilText != value)
                    {
                        _deatilText = value;
                        OnPropertyChanged("DeatilText");
                    }
                }
            }
        }
    }
}
