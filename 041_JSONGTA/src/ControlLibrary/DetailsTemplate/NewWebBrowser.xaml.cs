/*
 * Wraps a webBrowser element so that HTML can be supplied through the bindable Html property. Each
 * change to Html writes the new markup into the browser's DocumentText.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary.DetailsTemplate
{
    /// <summary>
    /// NewWebBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class NewWebBrowser : UserControl
    {
        public static readonly DependencyProperty HtmlProperty =
DependencyProperty.Register("Html", typeof(string), typeof(NewWebBrowser),
                              new PropertyMetadata(new PropertyChangedCallback(OnHtmlChanged)));

        public NewWebBrowser()
        {
            InitializeComponent();
        }

        public string Html
        {
            set { SetValue(HtmlProperty, value); }
            get { return (string)GetValue(HtmlProperty); }
        }

        /// <summary>
        /// A null or non-string value becomes an empty document. The cast relies on Html being
        /// registered only for NewWebBrowser, so d is always this control type.
        /// </summary>
        private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NewWebBrowser).webBrowser.DocumentText = e.NewValue as string ?? string.Empty;
        }
    }
}
