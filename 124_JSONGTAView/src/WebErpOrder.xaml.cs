/*
 * Page that only loads its XAML layout; its Open button click handler does nothing.
 */
namespace JSON.GTA.View
{
    using System.Windows.Controls;

    /// <summary>
    /// WebErpOrder.xaml 的交互逻辑
    /// </summary>
    public partial class WebErpOrder : Page
    {
        public WebErpOrder()
        {
            InitializeComponent();
        }

        private void Open_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    }
}
