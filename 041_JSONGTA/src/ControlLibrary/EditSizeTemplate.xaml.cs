/*
 * Window for creating, editing or copying a size template. It fills the style combo box, binds a
 * SizeTemplateViewModel built from the passed template and copy flag, and offers preview and save.
 * Both actions first check the view model's validation errors and show them instead of proceeding.
 * Save runs the view model's Save through ThreadProxy and closes the window with DialogResult true
 * only when Save returns true.
 */
using GTA.Collect.Model.SizeTempalte;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 添加尺码模板 窗口
    /// </summary>
    public partial class EditSizeTemplate : BaseWindow
    {
        private SizeTemplateViewModel _viewModel;
        public EditSizeTemplate(SizeTemplateListModel sizeTemplate = null, bool isCopy = false)
        {
            InitializeComponent();
            // The combo box offers these five styles in this order; the list is set in code rather
            // than bound.
            cmbTemplateStyle.ItemsSource = new SizeTemplateStyle[]
            {
                SizeTemplateStyle.Standard,
                SizeTemplateStyle.SizeChart,
                SizeTemplateStyle.Custom,
                SizeTemplateStyle.AliSizeChart,
                SizeTemplateStyle.ShopeeMasterSizeChart,
            };


            this.DataContext = _viewModel = new SizeTemplateViewModel(sizeTemplate, isCopy);

        }
        private void Preview_Click(object sender, RoutedEventArgs e)
        {
            // Preview needs only the view model's Error to be blank. If PreviewData returns null,
            // no preview window opens.
            if (string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                var data = _viewModel.PreviewData();
                if (data != null)
                {
                    SizeTemplatePreview win = new SizeTemplatePreview(data);
                    win.ShowDialog();
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(_viewModel.Error);
            }

        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Saving needs both the template info and the view model to report no errors;
            // otherwise both messages are shown, joined by two spaces.
            if (string.IsNullOrWhiteSpace(_viewModel.SizeTemplateInfo.Error)
                && string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在保存数据，请稍后...";
                ThreadProxy.Execute(_viewModel.Save, (result) =>
                {
                    _viewModel.IsWaiting = false;
                    _viewModel.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                        return;
                    }
                    // A false result clears the waiting state but keeps the window open without
                    // any message.
                    if (result.Result == true)
                    {
                        MessageBoxHelper.ShowMessage("保存成功");
                        this.DialogResult = true;
                    }
                });
            }
            else
            {
                MessageBoxHelper.ShowMessage(_viewModel.SizeTemplateInfo.Error + "  " + _viewModel.Error);
            }
        }
    }
}
