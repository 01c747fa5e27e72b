/*
 * Code-behind for a WPF user control. Once the control is loaded, it hands LoadDatas and
 * LoadDatasCallback to ThreadProxy.Execute with a byte array as the result type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// GlobAd.xaml 的交互逻辑
    /// </summary>
    public partial class GlobAd : UserControl
    {
        public GlobAd()
        {
            InitializeComponent();

            // Work starts from Loaded rather than the constructor, so it runs each time the
            // control raises Loaded and not at construction.
            this.Loaded += GlobAd_Loaded;
        }

        void GlobAd_Loaded(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute<byte[]>(LoadDatas, LoadDatasCallback, null);
        }

        private byte[] LoadDatas()
        {
            return null;
        }

        private void LoadDatasCallback(ThreadProxyCallbackResult obj)
        {
            var error = obj.HasError;
        }

        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
