/*
 * Dialog that names and saves a selling-price estimate template: the click handler checks the
 * typed name and passes it to the view model supplied by the caller, and Save's result becomes the
 * dialog result.
 */
using JSON.GTA.ControlLibrary;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SaveEstimateTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class SaveEstimateTemplate : BaseWindow
    {
        private SellingPriceEstimateViewModel _viewModel;
        public SaveEstimateTemplate(SellingPriceEstimateViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            string name = this.txtName.Text;
            if (!string.IsNullOrWhiteSpace(name))
            {
                // Length is checked on the untrimmed text, so 128 characters pass, while 129 show
                // a message and leave the dialog open.
                if (name.Length > 128)
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("名称太长，请减短！");
                    return;
                }
                DialogResult = _viewModel.Save(name);
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("请输入模板名称");
            }
        }
    }
}
