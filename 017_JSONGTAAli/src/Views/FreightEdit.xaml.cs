/*
 * Dialog for entering or changing one freight row. The constructor wraps the given
 * LogisticsFreightItem, or a new one, in a FreightEditViewModel and fills the country list from
 * CountryCodeBll. Save exposes the row through FreightData only when its Error text is blank;
 * otherwise it shows that text and the dialog stays open.
 */
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity.Logistics;
using JSON.GTA.Controls;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 自定义运费/专线运费/ 修改运费 模版
    /// </summary>
    public partial class FreightEdit : ControlLibrary.BaseWindow
    {
        #region - Field -
        private FreightEditViewModel _viewModel;
        #endregion
        #region - Constructs -
        public FreightEdit(LogisticsFreightItem data = null)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new FreightEditViewModel(data);
            this.cmbCountrys.ItemsSource = CountryCodeBll.EnsureInstance().CountryCodes;
        }

        #endregion
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        public LogisticsFreightItem FreightData { get; private set; }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_viewModel.FreightData.Error))
            {
                // FreightData stays null unless Save succeeds; when a row was passed in, this is
                // that same object.
                this.FreightData = _viewModel.FreightData;
                this.DialogResult = true;
            }
            else
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(_viewModel.FreightData.Error);
            }
        }
    }
}
