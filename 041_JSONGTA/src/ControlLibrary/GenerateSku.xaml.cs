/*
 * Dialog for building SKU codes from a template. GenerateSkuViewModel holds the template, the
 * placeholder labels and a live preview, and this code-behind forwards clicks and text changes to
 * it.
 */
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// GenerateSku.xaml 的交互逻辑
    /// </summary>
    public partial class GenerateSku : BaseWindow
    {
        GenerateSkuViewModel _viewModel;
        /// <param name="action">string:SkuTemplate,ReadOnlyCollection:skus,int:start,string:format</param>
        public GenerateSku(DisplaySkuModel[] displaySkuModels, Action<string, System.Collections.ObjectModel.ReadOnlyCollection<DisplaySkuModel>, int, string> action)
        {
            // The action is passed through to the view model, which calls it on save with the
            // template, the models, the counter start and the number format.
            InitializeComponent();
            DataContext = _viewModel = new GenerateSkuViewModel(displaySkuModels, action);
        }

        private void Reduction_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Reduction();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The waiting state is set on the UI thread before SaveMethods runs in the background.
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在保存数据......";
            ThreadProxy.Execute(_viewModel.SaveMethods, callbackMethod);
        }

        private void callbackMethod(ThreadProxyCallbackResult obj)
        {
            // The callback clears the waiting state first, then reports an error or reports
            // success and closes the dialog with DialogResult true.
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = "";
            if (obj.HasError)
            {

                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage("生成成功");
            DialogResult = true;
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Type_nos_Click(object sender, RoutedEventArgs e)
        {
            // Copies the clicked menu item's tag to the clipboard as a bracketed placeholder, for
            // example "[Size]".
            string tag = (sender as MenuItem).Tag.ToString();
            ClipboardUtility.SetText(string.Format("[{0}]", tag));
        }

        private void txtLabel_TextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.ExampleCtion();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var labelValue = (sender as System.Windows.Controls.Label).Tag as string;
            // The counter label is inserted as "[1,3]", which GrowId reads as start 1 with three
            // digits.
            if (labelValue == "自增编号")
            {
                labelValue = "1,3";
            }
            // Replaces the current selection, or inserts at the caret when nothing is selected.
            txtLabel.SelectedText = "[" + labelValue + "]";
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit to the template box refreshes the preview.
            _viewModel.ExampleCtion();
        }
    }
}
