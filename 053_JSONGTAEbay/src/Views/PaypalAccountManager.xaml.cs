/*
 * Lets the user manage the current shop's PayPal accounts: the window binds to a PayPalBLL
 * instance, and the New button or a load with no stored accounts opens an AddPaypalEmail dialog
 * whose submitted entry is saved through that same instance.
 */
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using System.Linq;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// PaypalAccountManager.xaml 的交互逻辑
    /// </summary>
    public partial class PaypalAccountManager : BaseWindow
    {
        private PayPalBLL _paypalBll;

        public PaypalAccountManager()
        {
            // Assigned before InitializeComponent so XAML bindings resolve against the BLL from
            // the start.
            DataContext = _paypalBll = PayPalBLL.CreateInstance(AppContext.CurrentShop);
            InitializeComponent();
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            AddPaypal();
        }

        private void AddPaypal()
        {
            var addPaypalEmail = new AddPaypalEmail {texs = SubmitPayPal};
            addPaypalEmail.ShowDialog();
        }

        private void SubmitPayPal(PaypalEmailInfo paypal)
        {
            _paypalBll.SavePaypalEmail(paypal);
        }

        private void Load_Click(object sender, RoutedEventArgs e)
        {
            // Null or empty data both count as having no account, so the add dialog opens at once.
            if (_paypalBll.Datas == null || _paypalBll.Datas.Count() <= 0)
            {
                AddPaypal();
            }
        }
    }
}
