/*
 * Yes/No confirmation dialog that is its own DataContext, so XAML binds directly to EndingReason,
 * which starts as NotAvailable; each button sets DialogResult and closes the window.
 */
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// ProductDiscontinued.xaml 的交互逻辑
    /// </summary>
    public partial class ProductDiscontinued : BaseWindow
    {
        EbayEndingReason _endingReason = EbayEndingReason.NotAvailable;

        public EbayEndingReason EndingReason
        {
            get { return _endingReason; }

            set
            {
                // Only a changed value is stored, and no property-change notification is raised,
                // so bound controls do not refresh on code-side updates.
                if (_endingReason != value)
                {
                    _endingReason = value;
                } 
            }  
        }

        public ProductDiscontinued()
        {
            this.DataContext = this;
            InitializeComponent();
        }


        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
