/*
 * OK/Cancel dialog for product import options of one shop; the constructor ensures eBay
 * base-details BLL instances for that shop before the XAML loads, and each button sets
 * DialogResult, which ends a window shown with ShowDialog.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// Interaction logic for ProductImportOptions.xaml
    /// </summary>
    public partial class ProductImportOptions : BaseWindow
    {
        private EbayBaseDetailsBLL _eBayBaseDetailsBLL;

        public System.EventHandler SubmitSyncOptions;

        public ProductImportOptions(OnlineShop currentShop)
        {
            _eBayBaseDetailsBLL = EbayBaseDetailsBLL.EnsureInstances(currentShop);
            InitializeComponent();
        }

        private void BtnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void BtnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
