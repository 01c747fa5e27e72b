/*
 * Dialog code listing every item of LogisticsConfig.Current.AllItems. The OK button appears only
 * in select mode, where it will not close the dialog without a selected company.
 */
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 物流商与其渠道（066 LogisticsConfig 的物流方式）：左边物流商，右边选中物流商的渠道/操作；
    /// isSelect 为 true 时“确定”返回选中的物流商（SelectedCompany），否则只查看。
    /// </summary>
    public partial class SelectLogisticsCompany
    {
        private readonly bool _isSelect;

        public SelectLogisticsCompany(bool isSelect)
        {
            InitializeComponent();
            _isSelect = isSelect;
            companies.ItemsSource = LogisticsConfig.Current.AllItems;
            btnOk.Visibility = isSelect ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 选中的物流商
        /// </summary>
        public LogisticsConfigItem SelectedCompany
        {
            // Null when nothing is selected or when the selected item is not a
            // LogisticsConfigItem.
            get { return companies.SelectedItem as LogisticsConfigItem; }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (_isSelect && SelectedCompany == null)
            {
                MessageBoxHelper.ShowMessage("请选择物流商");
                return;
            }
            // Setting DialogResult closes the modal dialog with true, which tells the caller to
            // read SelectedCompany.
            DialogResult = true;
        }
    }
}
