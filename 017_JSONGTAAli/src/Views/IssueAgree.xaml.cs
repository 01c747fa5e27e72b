/*
 * Confirm dialog for accepting one buyer or platform solution of a dispute. OK calls AcceptIssue
 * on a background thread and, when that succeeds, downloads the dispute again in the same
 * background call before reporting back.
 */
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 同意纠纷的一个方案（买家或平台的），同意后重新下载该纠纷
    /// </summary>
    public partial class IssueAgree : BaseWindow
    {
        private readonly AliIssueProcessDTO _process;

        public IssueAgree(AliIssueProcessDTO process)
        {
            InitializeComponent();
            DataContext = _process = process;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            var issue = _process.ownerIssue;
            var bll = IssueOrderBLL.CreateInstance();
            ThreadProxy.Execute(() =>
            {
                bool agreed = bll.AcceptIssue(issue.IssueID, issue.BuyerID, _process.Content, _process.Id, issue.CurrentShop);
                // The reload runs only after a successful acceptance. A false result skips it and
                // is shown below as a failure.
                if (agreed)
                    bll.DownloadIssue(issue);
                return agreed;
            }, result =>
            {
                // The dialog closes with true only when the background result is exactly true. An
                // error shows its message and the window stays open.
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                else if (result.Result as bool? == true)
                    DialogResult = true;
                else
                    MessageBoxHelper.ShowMessage("同意方案失败");
            });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
