/*
 * Modal dialog that asks for a single whole-number discount. OK or Cancel sets DialogResult, which
 * closes the window, and the caller then reads Discount from the view model.
 */
namespace JSON.GTA.ControlLibrary.MarketingModuleNew
{
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// BatchDiscounts.xaml 的交互逻辑
    /// </summary>
    public partial class BatchDiscounts : BaseWindow
    {
        private BatchDiscountsViewModel viewModel;
        public BatchDiscounts()
        {
            this.InitializeComponent();
            this.DataContext = this.viewModel = new BatchDiscountsViewModel();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        public int Discount
        {
            get
            {
                return this.viewModel.Discount;
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects typed text that contains any non-digit character, so keyboard input into the
            // box stays digits only.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
    }
}
