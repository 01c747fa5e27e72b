/*
 * Modal dialog for choosing a forecast company and one of its accounts, with the choices held in a
 * SelectForecasViewModel. OK validates both choices and copies them to SelectCompany and
 * SelectAccountId before closing with DialogResult true. Cancel closes with false, so callers
 * should read the two properties only after ShowDialog returns true.
 */
using JSON.GTA.ControlLibrary;
using System.Windows;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectForecasCompany.xaml 的交互逻辑
    /// </summary>
    public partial class SelectForecasCompany : BaseWindow
    {
        SelectForecasViewModel viewModel;
        public SelectForecasCompany()
        {
            InitializeComponent();
            this.DataContext = viewModel = new SelectForecasViewModel();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        public LogisticsCompanyEnum SelectCompany { get; private set; }

        public int SelectAccountId { get; private set; }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Unknown means no company has been chosen; the message leaves the dialog open.
            if (viewModel.SelectCompany == LogisticsCompanyEnum.Unknown)
            {
                MessageBoxHelper.ShowMessage("请选择要预报的公司！");
                return;
            }
            if (viewModel.SelectAccount == null)
            {
                MessageBoxHelper.ShowMessage("请选择一个账号进行预报！");
                return;
            }
            SelectCompany = viewModel.SelectCompany;
            // Only the account's SeqId is passed back to the caller, not the account object.
            SelectAccountId = viewModel.SelectAccount.SeqId;
            this.DialogResult = true;
        }
    }
}
