/*
 * Dialog where the seller answers one solution of a dispute. The constructor starts loading the
 * shop's refund addresses in the background, and OK sends the chosen type, amount, text and
 * address through SolutionSave. A buyer or platform solution is sent as the one being refused, and
 * a seller solution as the one being changed; this decides which of the two id parameters carries
 * process.Id.
 */
using System.ComponentModel;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 对一个方案给出卖家方案：对方（买家、平台）的方案被拒绝并换成卖家的，卖家自己的方案则被修改
    /// </summary>
    public partial class IssueSolutionSave : BaseWindow
    {
        private readonly ViewModel _viewModel;

        public IssueSolutionSave(AliIssueProcessDTO process)
        {
            InitializeComponent();
            DataContext = _viewModel = new ViewModel(process);
            // Addresses stays null until this returns, and also after an error or a result of
            // another type. In that case Address stays unset and null is sent as the address id.
            ThreadProxy.Execute(() => IssueOrderBLL.CreateInstance().GetLogisticsSellerAddresses(process.ownerIssue.CurrentShop), result =>
            {
                if (!result.HasError && result.Result is WarehouseAddressInfo)
                    _viewModel.Addresses = ((WarehouseAddressInfo)result.Result).RefundAddress;
            });
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            var vm = _viewModel;
            var process = vm.Process;
            var issue = process.ownerIssue;
            // Any owner other than the seller, the platform included, counts as the buyer side
            // here.
            bool isBuyer = process.SolutionOwner != MenberType.seller;
            // The currency comes from the solution's own refund amount, or from the dispute's
            // limit currency when the solution has none.
            ThreadProxy.Execute(() => IssueOrderBLL.CreateInstance().SolutionSave(issue.CurrentShop, isBuyer, issue.BuyerID, issue.IssueID,
                isBuyer ? process.Id : (long?)null, isBuyer ? (long?)null : process.Id, vm.RefundMoney, process.RefundMoney?.CurrencyCode ?? issue.LimitRefundAmountCurrencyCode,
                vm.Detail, vm.SolutionType, vm.Address?.AddressId), result =>
            {
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                else if (result.Result as bool? == true)
                    DialogResult = true;
                else
                    MessageBoxHelper.ShowMessage("提交方案失败");
            });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private class ViewModel : INotifyPropertyChanged
        {
            private Address[] _addresses;

            public ViewModel(AliIssueProcessDTO process)
            {
                Process = process;
                SolutionTypes = new[] { AliIssueSolutionType.refund, AliIssueSolutionType.return_and_refund };
                SolutionType = AliIssueSolutionType.refund;
                // The amount starts at the answered solution's refund, or 0 when it has none, and
                // the type starts as a plain refund.
                RefundMoney = process.RefundMoney == null ? 0 : process.RefundMoney.Amount;
            }

            public AliIssueProcessDTO Process { get; private set; }

            public AliIssueSolutionType[] SolutionTypes { get; private set; }

            public AliIssueSolutionType SolutionType { get; set; }

            public double RefundMoney { get; set; }

            public string Detail { get; set; }

            public Address Address { get; set; }

            /// <summary>
            /// Only Addresses raises PropertyChanged, because it is the one value filled later by
            /// the background load.
            /// </summary>
            public Address[] Addresses
            {
                get { return _addresses; }
                set
                {
                    _addresses = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Addresses"));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
