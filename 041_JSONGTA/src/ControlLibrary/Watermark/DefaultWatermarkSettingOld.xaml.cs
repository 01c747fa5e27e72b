/*
 * A dialog that sets one shop's default watermark template and saves it in the background. The
 * constructor creates the view model and makes it the binding context. The confirm button first
 * checks that the combo box has a selection. It then shows a wait message and passes the view
 * model's save method and its SettingDefault object to ThreadProxy.Execute. DefaultCallbackMethod
 * clears the wait state, then either shows the error text or sets a true dialog result.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary.Watermark
{
    /// <summary>
    /// DefaultWatermarkSettingOld.xaml 的交互逻辑
    /// </summary>
    public partial class DefaultWatermarkSettingOld : BaseWindow
    {
        private DefaultWatermarkSettingOldViewModel viewModel;
        public DefaultWatermarkSettingOld(OnlineShop _shop)
        {
            InitializeComponent();
            // The same instance is kept in viewModel, so the click handlers act on the object the
            // bindings read.
            DataContext = viewModel = new DefaultWatermarkSettingOldViewModel(_shop);
        }
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The add-template window opens modally with only the shop; its other two arguments
            // are null.
            AddWatermark add = new AddWatermark(viewModel.Shop, null, null);
            add.ShowDialog();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            if (_combox.SelectedItem != null)
            {
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "正在设置默认模版";
                // SettingDefault is the save method's argument, so the object the dialog edits is
                // the one that gets saved.
                ThreadProxy.Execute(viewModel.DefaultWatermarkSetting, viewModel.SettingDefault, DefaultCallbackMethod);
            }
            else 
            {
                MessageBoxHelper.ShowMessage("需选择默认模版");
            }
        }

        private void DefaultCallbackMethod(ThreadProxyCallbackResult obj)
        {
            viewModel.IsWaiting = false;
            viewModel.WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            else
            {
                // A true DialogResult closes a window shown with ShowDialog before the success
                // message is displayed.
                this.DialogResult = true;
                MessageBoxHelper.ShowMessage("设置默认模板成功");
            }
        }
    }
}
