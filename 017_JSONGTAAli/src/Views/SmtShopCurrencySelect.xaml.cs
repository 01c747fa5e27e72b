/*
 * Dialog that lets the user pick one CurrencyCode value. The combo box lists every enum value, and
 * on OK the selection is stored in SelectCurrency before the dialog closes with DialogResult true.
 */
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SmtShopCurrencySelect.xaml 的交互逻辑
    /// </summary>
    public partial class SmtShopCurrencySelect : BaseWindow
    {
        public SmtShopCurrencySelect()
        {
            InitializeComponent();
            this.cmbCurrency.ItemsSource = System.Enum.GetValues(typeof(CurrencyCode));
            // Selecting the first value means SelectedItem is not null when OK is clicked, as long
            // as the enum has at least one member.
            this.cmbCurrency.SelectedIndex = 0;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        public CurrencyCode SelectCurrency { get; private set; }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Callers should read SelectCurrency only after a true DialogResult; on Cancel it
            // keeps its default value.
            this.SelectCurrency = cmbCurrency.SelectedItem.ToEmun<CurrencyCode>();
            this.DialogResult = true;
        }
    }
}
