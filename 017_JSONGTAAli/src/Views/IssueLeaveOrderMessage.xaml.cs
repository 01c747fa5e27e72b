/*
 * A modal message-entry dialog whose text box binds to a view model, letting the caller read the
 * entered text from `_viewModel` after the dialog closes. OK sets a true result only when
 * `ValiInputContent` accepts the text. Cancel always sets false. Unlike the view model's own error
 * check, this check also rejects text that is only whitespace.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using System.Windows.Threading;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 留言窗口
    /// </summary>
    public partial class IssueLeaveOrderMessage : BaseWindow
    {
        public IssueLeaveOrderMessageViewModel _viewModel;
        public IssueLeaveOrderMessage()
        {
            InitializeComponent();
            // `DataContext` and `_viewModel` hold the same instance, so bound input lands in the
            // object `ValiInputContent` reads.
            this.DataContext = _viewModel = new IssueLeaveOrderMessageViewModel();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (ValiInputContent())
            {
                // Setting `DialogResult` closes a dialog opened with `ShowDialog`; on failed
                // validation the window stays open after the message box.
                this.DialogResult = true;
            }
        }

        private void Cencel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


        /// <summary>
        /// 验证留言框内容
        /// </summary>
        /// <returns></returns>
        private bool ValiInputContent()
        {
            // Null, empty or whitespace-only text fails here. The 512 limit counts the untrimmed
            // text, so 510 characters plus 3 trailing spaces (513) is rejected.
            if (!string.IsNullOrEmpty(_viewModel.Content) && string.Empty != _viewModel.Content.Trim())
            {
                if (_viewModel.Content.Length > 512)
                {
                    MessageBoxHelper.ShowMessage("内容不能超过512");
                    return false;
                }
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请输入留言内容");
                return false;
            }
        }
    }

  
}
