/*
 * Edits one PayPal account in a dialog. OK requires a non-blank email, trims it and hands the
 * account to the texs callback. The window closes only if that callback does not throw.
 */
using System;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// 添加或修改一个 PayPal 账户（PaypalAccountManager、PaypalOperation 打开）；确定时交给 texs 保存
    /// </summary>
    public partial class AddPaypalEmail : BaseWindow
    {
        private readonly PaypalEmailInfo _paypal;

        public AddPaypalEmail()
            : this(new PaypalEmailInfo())
        {
        }

        public AddPaypalEmail(PaypalEmailInfo paypal)
        {
            InitializeComponent();
            // A null account is replaced by a blank one, so the bindings always have an object.
            DataContext = _paypal = paypal ?? new PaypalEmailInfo();
        }

        /// <summary>
        /// 保存账户的方法
        /// </summary>
        public Action<PaypalEmailInfo> texs { get; set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_paypal.PaypalEmail))
            {
                MessageBoxHelper.ShowMessage("请输入 PayPal 邮箱");
                return;
            }
            // Trimmed before saving, so surrounding spaces are not stored.
            _paypal.PaypalEmail = _paypal.PaypalEmail.Trim();
            try
            {
                // With no callback set, the dialog still closes with DialogResult true, but
                // nothing is saved.
                if (texs != null)
                    texs(_paypal);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // On a save error the window stays open with the message, so the user can correct
                // the account and retry.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
    }
}
