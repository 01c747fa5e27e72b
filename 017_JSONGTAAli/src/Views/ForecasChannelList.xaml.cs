/*
 * Lets the user pick forecast companies in a dialog. The constructor preselects the list entries
 * whose SmtChannelCode matches the given codes, and a search box narrows the bound collection
 * view. OK hands the chosen channel codes to the shared view model. The filter reads both the
 * current selection and SearchValue, so typing refreshes the view to re-evaluate every entry, and
 * selected entries stay visible whatever the search text.
 */
using JSON.GTA.ControlLibrary;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.BLL;
using ForecastCompanyConfig = JSON.GTA.LogisticsNew.Model.ForecastCompanyConfig;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ForecasChannelList.xaml 的交互逻辑
    /// </summary>
    public partial class ForecasChannelList : BaseWindow
    {
        #region 字段
        private ForecasSettingViewModel _viewModel;
        #endregion 字段

        #region 构造函数
        /// <summary>
        /// 初始化<see cref="ForecasChannelList"/>类的新实例。
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="smtChannelCodes">The SMT channel codes.</param>
        public ForecasChannelList(ForecasSettingViewModel viewModel, string[] smtChannelCodes)
        {
            // InitializeComponent must run first so that listBox exists before the preselection
            // below adds entries to it.
            InitializeComponent();
            DataContext = _viewModel = viewModel;

            if (smtChannelCodes != null && smtChannelCodes.Any())
            {
                foreach (string channel in smtChannelCodes)
                {
                    // Codes with no matching company are skipped; matching is by exact string
                    // equality on SmtChannelCode.
                    var item = viewModel.ForecastCompanies.FirstOrDefault(s => s.SmtChannelCode == channel);

                    if (item != null)
                        listBox.SelectedItems.Add(item);
                }
            }
        }
        #endregion 构造函数

        #region 属性
        public ForecastCompanyConfig[] SelectedItems
        {
            get { return listBox.SelectedItems.Cast<ForecastCompanyConfig>().ToArray(); }
        }
        #endregion 属性

        #region 帮助方法

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            ForecastCompanyConfig company = (ForecastCompanyConfig)e.Item;

            // An entry that is already selected is always accepted, so a search never hides a
            // choice the user has made.
            if (SelectedItems.FirstOrDefault(o => o == company) == null)
            {
                OnlineLogisticsService model = BasicDataBLL.OnlineLogistics.FirstOrDefault(o => o.LogisticsServiceId == company.SmtChannelCode);
                // Before any typing SearchValue is null and every entry passes. After that the
                // test is a case-sensitive substring match on the service's ToString text: "EMS"
                // keeps an entry whose text contains "EMS" but not one containing only "ems".
                if (SearchValue == null || model.ToString().Contains(SearchValue))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
            else
            {
                e.Accepted = true;
            }
        }

        private string SearchValue { get; set; }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stores the text first, then refreshes the view so filtering runs again with the new
            // value.
            SearchValue = txtSearch.Text;
            (FindResource("LogisticsChannelCollection") as CollectionViewSource)?.View?.Refresh();
        }
        #endregion 帮助方法

        #region 事件方法
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is non-null when at least one entry is selected; setting DialogResult
            // to true then closes the dialog for a modal caller.
            if (listBox.SelectedItem != null)
            {
                _viewModel.SaveSelectItems(SelectedItems.Select(s => s.SmtChannelCode));
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        #endregion 事件方法
    }
}
