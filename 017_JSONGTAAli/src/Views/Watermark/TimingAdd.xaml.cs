/*
 * Dialog for creating or editing a timed watermark task for a shop and a set of products. The
 * constructor finds an example image, asking the user for one if needed, and builds a
 * TimingAddViewModel as the DataContext. Determine_Click validates the input and runs the view
 * model's Update or Determine on ThreadProxy. DeterminCallbackMethod then clears the wait state
 * and reports the result. The menu handlers open the watermark editors as separate modal dialogs.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Watermark;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.WatermarkTemplate;
using System.IO;
using System.Windows;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views.Watermark
{
    /// <summary>
    /// TimingAdd.xaml 的交互逻辑
    /// </summary>
    public partial class TimingAdd : BaseWindow
    {

        private TimingAddViewModel viewModel;

        public TimingAdd(OnlineShop shop, AliProductItem[] aliProducts, WatermarkTaskInfo updateTiming = null)
        {
            InitializeComponent();
            if (updateTiming != null)
                this.Title = "修改定时任务";
            //实例化示例图片路径  和  服务类实例
            var imageFilePath = Path.Combine(AppUtility.ExecPath, "Example.png");
            // When Example.png is not next to the executable, the user must choose a .jpg instead.
            if (!File.Exists(imageFilePath))
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Title = "请选择水印示例图片(建议大小600*450)";
                fileDialog.Filter = "图片文件|*.jpg";
                fileDialog.FilterIndex = 0;
                var fileResult = fileDialog.ShowDialog();
                if (fileResult == true)
                    imageFilePath = fileDialog.FileName;
                else
                {
                    // Cancelling the file choice closes the window before the view model is
                    // created, so viewModel stays null.
                    this.Close();
                    return;
                }
            }
            this.DataContext = viewModel = new TimingAddViewModel(imageFilePath, shop, aliProducts, updateTiming);
        }

        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            //判断是否有添加水印的子图片
            if (!viewModel.Datas.Where(o => o.IsSelected).IsEmptyAndGreaterThanZero())
            {
                // Reached when the check on the selected Datas entries fails, so no task is
                // started.
                MessageBoxHelper.ShowMessage( "需选择添加主图的配置");
                return;
            }

            // An empty or whitespace Error from the view model is what allows the save to go
            // ahead.
            if (string.IsNullOrWhiteSpace(viewModel.Error))
            {
                viewModel.IsWaiting = true;
                // Edit mode is recognised only by the title the constructor sets, so both strings
                // must stay identical.
                if (this.Title == "修改定时任务")
                {
                    viewModel.WaitMessage = "正在修改定时任务....";
                    ThreadProxy.Execute(viewModel.Update, DeterminCallbackMethod, null);
                }
                else
                {
                    viewModel.WaitMessage = "正在创建定时任务....";
                    ThreadProxy.Execute(viewModel.Determine, DeterminCallbackMethod, null);
                }
            }
            else
                MessageBoxHelper.ShowMessage(viewModel.Error);
        }

        /// <summary>
        /// Called by ThreadProxy after Update or Determine finishes. The wait state is cleared
        /// first so the overlay goes away on both error and success.
        /// </summary>
        private void DeterminCallbackMethod(ThreadProxyCallbackResult obj)
        {
            viewModel.IsWaiting = false;
            viewModel.WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage( obj.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage("添加水印成功");
            // Setting DialogResult closes the dialog and returns true to the caller of ShowDialog.
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            _contextMenu.IsOpen = true;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            // Every keystroke copies the text into TaskName.
            viewModel.TaskName = textBox.Text;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Opens the watermark editor with no settings passed in.
            AddWatermark add = new AddWatermark(viewModel.OnlineShop, (Utilities.WatermarkSetting)null, (Utilities.WatermarkSetting)null);
            add.ShowDialog();
        }

        private void MenuItem1_Click(object sender, RoutedEventArgs e)
        {
            AddMarketingWatermark w = new AddMarketingWatermark((WatermarkPromotion)null, (WatermarkPromotion)null);
            w.ShowDialog();
        }
    }
}
