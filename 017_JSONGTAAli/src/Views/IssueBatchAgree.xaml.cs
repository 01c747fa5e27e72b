/*
 * Window for accepting several disputes at once. Each dispute becomes a Row that offers its buyer
 * and platform solutions not yet reached, default ones first, with the first one preselected. OK
 * runs ViewModel.Agree on a background thread while the wait flag is set. Agree walks the rows not
 * yet done, accepts each chosen solution, downloads that dispute again and writes the outcome into
 * the row's Message. The window stays open so the results can be read, and pressing OK again
 * retries only the unfinished rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 接受纠纷：选中的纠纷各选一个买家或平台的方案（默认方案在前），一起同意，同意后重新下载纠纷
    /// </summary>
    public partial class IssueBatchAgree : BaseWindow
    {
        private readonly ViewModel _viewModel;

        public IssueBatchAgree(AliIssueInfo[] issues)
        {
            InitializeComponent();
            DataContext = _viewModel = new ViewModel(issues);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在接受纠纷...";
            // Failures inside a row's accept or download are caught in Agree, so this message
            // appears only for errors outside those per-row try blocks. The wait flag is cleared
            // either way.
            ThreadProxy.Execute(_viewModel.Agree, result =>
            {
                _viewModel.IsWaiting = false;
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
            });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private class ViewModel : INotifyPropertyChanged
        {
            private readonly IssueOrderBLL _issueBLL = IssueOrderBLL.CreateInstance();
            private bool _isWaiting;
            private string _waitMessage;

            public ViewModel(AliIssueInfo[] issues)
            {
                // A null array gives no rows, and Agree then does nothing.
                Items = (issues ?? new AliIssueInfo[0]).Select(i => new Row(i)).ToArray();
            }

            public Row[] Items { get; private set; }

            public bool IsWaiting
            {
                get { return _isWaiting; }
                set { _isWaiting = value; OnPropertyChanged("IsWaiting"); }
            }

            public string WaitMessage
            {
                get { return _waitMessage; }
                set { _waitMessage = value; OnPropertyChanged("WaitMessage"); }
            }

            /// <summary>
            /// 逐个同意；一个失败只记在它那一行，其余照常
            /// </summary>
            public void Agree()
            {
                // Rows already marked Done are skipped, so a second run touches only rows that
                // failed or had no solution.
                foreach (var row in Items.Where(r => !r.Done))
                {
                    if (row.SelectedSolution == null)
                    {
                        row.Message = "没有可接受的方案";
                        continue;
                    }
                    try
                    {
                        var issue = row.Issue;
                        if (_issueBLL.AcceptIssue(issue.IssueID, issue.BuyerID, row.SelectedSolution.Content, row.SelectedSolution.Id, issue.CurrentShop))
                        {
                            // Done is set before the download. If the download throws, the catch
                            // writes its message, but the row still counts as accepted and is not
                            // retried.
                            row.Done = true;
                            row.Message = "接受成功";
                            _issueBLL.DownloadIssue(issue);
                        }
                        else
                            row.Message = "接受失败";
                    }
                    catch (Exception ex)
                    {
                        row.Message = ex.Message;
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string name)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        private class Row : INotifyPropertyChanged
        {
            private string _message;

            public Row(AliIssueInfo issue)
            {
                Issue = issue;
                var solutions = new List<AliIssueProcessDTO>();
                if (issue.BuyerSolutionList != null)
                    solutions.AddRange(issue.BuyerSolutionList);
                if (issue.PlatformSolutionList != null)
                    solutions.AddRange(issue.PlatformSolutionList);
                // Reached solutions are dropped, and IsDefault true sorts ahead of false while
                // other rows keep their order. For example, buyer [A reached, B] and platform [C
                // default] give [C, B].
                Solutions = solutions.Where(s => s.Status != "reached").OrderByDescending(s => s.IsDefault).ToArray();
                // With no open solution SelectedSolution is null, and Agree marks that row instead
                // of calling the service.
                SelectedSolution = Solutions.FirstOrDefault();
            }

            public AliIssueInfo Issue { get; private set; }

            public AliIssueProcessDTO[] Solutions { get; private set; }

            public AliIssueProcessDTO SelectedSolution { get; set; }

            /// <summary>
            /// Done raises no change notification; only Message updates the view.
            /// </summary>
            public bool Done { get; set; }

            public string Message
            {
                get { return _message; }
                set { _message = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Message")); }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
