/*
 * Runs a modal dialog for refusing a dispute. It collects a description, a partial refund amount
 * and a solution type, all held in a RefuseIssueViewModel set as the DataContext. OK closes the
 * dialog with DialogResult true only after ValiContent passes, and Cancel closes it with false.
 * Callers read the entered values from the public _viewModel once the dialog returns true.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// RefuseIssueInfo.xaml 的交互逻辑
    /// </summary>
    public partial class RefuseIssueInfo : BaseWindow
    {
        public RefuseIssueViewModel _viewModel;
        public RefuseIssueInfo()
        {
            InitializeComponent();
            // The same instance is kept in _viewModel so the handlers and callers read exactly
            // what the bindings wrote. The refund type is preset so the choice is already set if
            // the user never touches the options.
            this.DataContext = _viewModel = new RefuseIssueViewModel();
            _viewModel.ReturnWayList = AliIssueSolutionType.refund;
        }
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, so on a failed check the dialog stays open
            // after the message box.
            if (ValiContent())
            {
                this.DialogResult = true;
            }
        }
        private void Cencel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: non-blank description, description of
        /// at most 512 characters, amount in 0..100 inclusive, then amount text matching a whole
        /// number. For example, 513 characters is rejected while 512 passes, and 50.5 passes the
        /// range check but its text fails the regex.
        /// </summary>
        public bool ValiContent()
        {
            if (string.IsNullOrWhiteSpace(_viewModel.DetailContnet))
            {
                MessageBoxHelper.ShowMessage("请填写纠纷描述详情");
                return false;
            }
            else if (_viewModel.DetailContnet.Length > 512)
            {
                MessageBoxHelper.ShowMessage("字符不能超过512");
                return false;
            }
            if (_viewModel.ReturnMoney < 0 || _viewModel.ReturnMoney > 100)
            {
                MessageBoxHelper.ShowMessage("金额必须是正整数，且大于零小于100");
                return false;
            }

            if (_viewModel.ReturnMoney >= 0)
            {
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^-?\\d+$");
                System.Text.RegularExpressions.Match match = regex.Match(_viewModel.ReturnMoney.ToString());

                if (!match.Success)
                {
                    MessageBoxHelper.ShowMessage("金额必须是正整数，且大于零小于100");
                    return false;
                }
            }

            return true;
        }

        private void Refund_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                _viewModel.ReturnWayList = AliIssueSolutionType.refund;
            }
            catch (Exception ex) { }
        }

        private void Refund_Return_Goods_Checked(object sender, RoutedEventArgs e)
        {
            _viewModel.ReturnWayList = AliIssueSolutionType.return_and_refund;
            // Choosing return-and-refund while the amount is 0 fills in 100, while an amount
            // already entered, such as 30, is kept.
            if (_viewModel.ReturnMoney == 0d)
            {
                _viewModel.ReturnMoney = 100d;
            }
        }

    }
}
