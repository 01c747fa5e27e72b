/*
 * Builds the main page: it hooks load and resize handlers, follows the shared ad-list change
 * event, and then binds the page's data.
 */
using System.Windows.Controls;

namespace JSON.GTA.View
{
    /// <summary>
    /// MainPage 的构造：MainPage.xaml.cs 中的事件处理及广告列表
    /// </summary>
    public partial class MainPage
    {
        public MainPage()
        {
            InitializeComponent();
            this.Loaded += MainPage_Loaded;
            ((ScrollViewer)this.Content).SizeChanged += ScrollViewer_SizeChanged;
            XmlLoader.Instance.AdListChanged += Instance_AdListChanged;
            // Removing the handler on unload stops the static loader instance from keeping this
            // page referenced.
            this.Unloaded += (s, e) => XmlLoader.Instance.AdListChanged -= Instance_AdListChanged;
            BindData();
        }
    }
}
