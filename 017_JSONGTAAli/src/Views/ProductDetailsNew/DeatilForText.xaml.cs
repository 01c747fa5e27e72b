/*
 * Dialog for editing a text block of a product detail: a title and a body, each with its own font
 * size, weight and alignment style. The nested view model starts from a new text item whose styles
 * are loaded from saved settings. A passed detail replaces that item with a copy of it. The
 * selection handlers copy the chosen style values onto the txtTitle and txtContent preview boxes,
 * and OK saves both styles back to settings before closing with true.
 */
using JSON.GTA.Entity;
using System;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using Newtonsoft.Json;
using JSON.GTA.ControlLibrary;
using JSON.GTA.DetailsTemplate;
using System.Windows.Controls;
using AlignType = JSON.GTA.Ali.Entity.AlignType;
using FontWeightType = JSON.GTA.Ali.Entity.FontWeightType;
using FontSizeType = JSON.GTA.Ali.Entity.FontSizeType;
using ProdocutDetailNewStyle = JSON.GTA.Ali.Entity.ProdocutDetailNewStyle;

namespace JSON.GTA.Ali.Views.ProductDetailsNew
{
    /// <summary>
    /// DeatilForText.xaml 的交互逻辑
    /// </summary>
    public partial class DeatilForText : BaseWindow
    {
        /// <summary>
        /// Nested view model bound as DataContext; DeatilText exposes its text item to the caller
        /// after the dialog closes.
        /// </summary>
        public DeatilForText.DeatilForTextViewModels _viewModels;
        public DeatilForText(ProductDetailNew detail = null)
        {
            InitializeComponent();
            DataContext = _viewModels = new DeatilForTextViewModels();
            if (detail != null)
            {
                // Edits go to the object Copy returns, and the caller reads them back through
                // DeatilText.
                detail = detail.Copy();
                _viewModels.DeatilText = detail as ProductDetailNewForText;
                // Missing styles get fresh defaults, not the saved settings, because the item the
                // view model constructor loaded them into was just replaced.
                if (_viewModels.DeatilText.TitleStyle == null)
                {
                    _viewModels.DeatilText.TitleStyle = new DetailsTemplate.ProdocutDetailNewStyle();
                }
                if (_viewModels.DeatilText.ContentStyle == null)
                {
                    _viewModels.DeatilText.ContentStyle = new DetailsTemplate.ProdocutDetailNewStyle();
                }
            }
        }

        public ProductDetailNewForText DeatilText { get { return _viewModels.DeatilText; } }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Either a title or a content is enough; only both blank blocks closing.
            if (string.IsNullOrWhiteSpace(DeatilText.Content) && string.IsNullOrWhiteSpace(DeatilText.ContentTitle))
            {
                MessageBoxHelper.ShowMessage("标题和内容不能同时为空");
                return;
            }
            // Both styles are stored as JSON settings, so the next new text item opens with them
            // as its defaults.
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.Ali_ProductDetailNewStyle_ContentTitle, JsonConvert.SerializeObject(_viewModels.DeatilText.TitleStyle));
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.Ali_ProductDetailNewStyle_Content, JsonConvert.SerializeObject(_viewModels.DeatilText.ContentStyle));
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Title font size: the FontSize enum's integer value is used as the size, so a member with
        /// value 16 sets 16.0.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_viewModels.DeatilText.TitleStyle != null)
            {
                txtTitle.FontSize = (double)(int)_viewModels.DeatilText.TitleStyle.FontSize.Value;
            }
        }

        private void ComboBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (_viewModels.DeatilText.TitleStyle != null && _viewModels.DeatilText.TitleStyle.Align.HasValue)
            {
                // Maps the title's Align value to WPF alignment; any other value falls back to
                // Left.
                switch (_viewModels.DeatilText.TitleStyle.Align)
                {
                    case AlignType.left:
                        txtTitle.TextAlignment = TextAlignment.Left;
                        break;
                    case AlignType.right:
                        txtTitle.TextAlignment = TextAlignment.Right;
                        break;
                    case AlignType.center:
                        txtTitle.TextAlignment = TextAlignment.Center;
                        break;
                    default:
                        txtTitle.TextAlignment = TextAlignment.Left;
                        break;
                }
            }
        }

        private void ComboBox_SelectionChanged_2(object sender, SelectionChangedEventArgs e)
        {
            // Title weight: bold maps to Bold, and normal or any other value maps to Normal.
            if (_viewModels.DeatilText.TitleStyle != null && _viewModels.DeatilText.TitleStyle.FontWeight.HasValue)
            {
                switch (_viewModels.DeatilText.TitleStyle.FontWeight)
                {
                    case FontWeightType.normal:
                        txtTitle.FontWeight = FontWeights.Normal;
                        break;
                    case FontWeightType.bold:
                        txtTitle.FontWeight = FontWeights.Bold;
                        break;
                    default:
                        txtTitle.FontWeight = FontWeights.Normal;
                        break;
                }
            }
        }

        /// <summary>
        /// Same weight mapping as the title handler, applied to the content box.
        /// </summary>
        private void ComboBox_SelectionChanged_3(object sender, SelectionChangedEventArgs e)
        {
            if (_viewModels.DeatilText.ContentStyle != null && _viewModels.DeatilText.ContentStyle.FontWeight.HasValue)
            {
                switch (_viewModels.DeatilText.ContentStyle.FontWeight)
                {
                    case FontWeightType.normal:
                        txtContent.FontWeight = FontWeights.Normal;
                        break;
                    case FontWeightType.bold:
                        txtContent.FontWeight = FontWeights.Bold;
                        break;
                    default:
                        txtContent.FontWeight = FontWeights.Normal;
                        break;
                }
            }
        }

        /// <summary>
        /// Same alignment mapping as the title handler, applied to the content box.
        /// </summary>
        private void ComboBox_SelectionChanged_4(object sender, SelectionChangedEventArgs e)
        {
            if (_viewModels.DeatilText.ContentStyle != null && _viewModels.DeatilText.ContentStyle.Align.HasValue)
            {
                switch (_viewModels.DeatilText.ContentStyle.Align)
                {
                    case AlignType.left:
                        txtContent.TextAlignment = TextAlignment.Left;
                        break;
                    case AlignType.right:
                        txtContent.TextAlignment = TextAlignment.Right;
                        break;
                    case AlignType.center:
                        txtContent.TextAlignment = TextAlignment.Center;
                        break;
                    default:
                        txtContent.TextAlignment = TextAlignment.Left;
                        break;
                }
            }
        }

        /// <summary>
        /// Content font size, using the FontSize enum's integer value as the size in the same way
        /// as the title.
        /// </summary>
        private void ComboBox_SelectionChanged_5(object sender, SelectionChangedEventArgs e)
        {
            if (_viewModels.DeatilText.ContentStyle != null)
            {
                txtContent.FontSize = (double)(int)_viewModels.DeatilText.ContentStyle.FontSize.Value;
            }
        }

        /// <summary>
        /// Holds the text item being edited and supplies the enum value lists for binding.
        /// </summary>
        public class DeatilForTextViewModels : System.ComponentModel.INotifyPropertyChanged
        {
            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Builds default title and content styles first, then replaces each one with its saved
            /// JSON setting when present.
            /// </summary>
            public DeatilForTextViewModels()
            {
                this.DeatilText = new ProductDetailNewForText();
                this.DeatilText.TitleStyle = new DetailsTemplate.ProdocutDetailNewStyle();
                this.DeatilText.ContentStyle = new DetailsTemplate.ProdocutDetailNewStyle();
                var _titleJson = SettingBLL.CreateInstance().GetSetting(SettingKeys.Ali_ProductDetailNewStyle_ContentTitle);
                // A blank setting, JSON that deserializes to null, or JSON that fails to parse all
                // leave the default style in place.
                if (!string.IsNullOrWhiteSpace(_titleJson))
                {
                    try
                    {
                        var json = JsonConvert.DeserializeObject<ProdocutDetailNewStyle>(_titleJson);
                        if (json != null)
                        {
                            this.DeatilText.TitleStyle = json;
                        }
                    }
                    catch { }
                }

                var _contentJson = SettingBLL.CreateInstance().GetSetting(SettingKeys.Ali_ProductDetailNewStyle_Content);
                // The content style follows the same load rules as the title style.
                if (!string.IsNullOrWhiteSpace(_contentJson))
                {
                    try
                    {
                        var json = JsonConvert.DeserializeObject<ProdocutDetailNewStyle>(_contentJson);
                        if (json != null)
                        {
                            this.DeatilText.ContentStyle = json;
                        }
                    }
                    catch { }
                }
            }

            /// <summary>
            /// Each getter returns a new array of every AlignType member from Enum.GetValues.
            /// </summary>
            public Array AlignTypes
            {
                get
                {
                    return Enum.GetValues(typeof(AlignType));
                }
            }

            public Array FontWeightTypes
            {
                get
                {
                    return Enum.GetValues(typeof(FontWeightType));
                }
            }

            /// <summary>
            /// Lists every FontSizeType member; their integer values become the preview sizes in
            /// the size handlers.
            /// </summary>
            public Array FontSizeTypes
            {
                get
                {
                    return Enum.GetValues(typeof(FontSizeType));
                }
            }

            private ProductDetailNewForText _deatilText;
            public ProductDetailNewForText DeatilText
            {
                get
                {
                    return _deatilText;
                }
                set
                {
                    // Reference comparison only: editing fields of the same item raises no
                    // DeatilText notification.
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
