/*
 * Dialog that collects an arbitration reason and description. The constructor binds a new
 * SubmitArbiInfoViewModel and fills the reason combo box with two fixed reasons. OK closes with a
 * true result only after ValiDetailContent accepts the description.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SubmitArbiInfo.xaml 的交互逻辑
    /// </summary>
    public partial class SubmitArbiInfo : BaseWindow
    {
        /// <summary>
        /// Public so the caller can read the chosen reason and description after the dialog closes.
        /// </summary>
        public SubmitArbiInfoViewModel _viewModel;

        public SubmitArbiInfo()
        {
            InitializeComponent();
            this.DataContext = this._viewModel = new SubmitArbiInfoViewModel();
            this.LoadList();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (ValiDetailContent())
            {
                this.DialogResult = true;
            }
        }

        private void Cencel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 描述内容长度校验
        /// </summary>
        /// <returns></returns>
        public bool ValiDetailContent()
        {
            // Null, empty or whitespace-only text is refused with a prompt, and text longer than
            // 512 characters is refused. Exactly 512 characters passes and 513 does not.
            if (!string.IsNullOrWhiteSpace(_viewModel.DetailContnet))
            {
                if (_viewModel.DetailContnet.Length <= 512)
                {
                    return true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("内容不能超过512");
                    return false;
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请填写仲裁描述");
                return false;
            }
        }

        public void LoadList()
        {
            // The same collection is stored on the view model and set directly as the combo box's
            // ItemsSource.
            ComboIssueReason.ItemsSource = _viewModel.IssueReasonList = new ObservableCollection<IssueReasonEnum>
            {
                IssueReasonEnum.notReceived,
                IssueReasonEnum.noMatchDesc
            };
        }
    }
}
