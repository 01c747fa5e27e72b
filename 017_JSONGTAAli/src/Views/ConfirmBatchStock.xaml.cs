/*
 * Confirmation dialog for a batch stock action that holds a SKU text; the hyperlink copies that
 * text to the clipboard, and Cancel closes the dialog with a false result.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ConfirmBatchStock.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmBatchStock : BaseWindow
    {
        /// <summary>
        /// Set once by the constructor and used only by Hyperlink_Click.
        /// </summary>
        private readonly string SkuString;

        public ConfirmBatchStock(string skuString)
        {
            this.InitializeComponent();
            this.SkuString = skuString;
        }
        
       
        private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ClipboardUtility.SetText(this.SkuString);
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

    }
}
