/*
 * Dialog in which the user picks which image groups get a watermark, and which template to use. On
 * confirm, the checkboxes and the combo box are turned into DownLoadImageWay values. The chosen
 * template is looked up by the view model's SettingDefault.WatermarkTemplateId in
 * _bll._datasBLL.Datas. The caller reads SelectedItem and Setting after a true DialogResult, which
 * is set only when the template id is positive, the selection list passes
 * IsEmptyAndGreaterThanZero and the template is found.
 */
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.Controls;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Watermark;
using JSON.GTA.Entity;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using WatermarkSetting = JSON.GTA.Utilities.WatermarkSetting;

namespace JSON.GTA.Ali.Views
{
    public partial class BatchWatermarking : BaseWindow
    {

        private BatchWatermarkingViewModel viewModel;
        

        public BatchWatermarking(OnlineShop _shop)
        {
            InitializeComponent();
            // Index 0 maps to DownLoadImageWay.pImg and index 1 to FirstPImg in Determine_Click,
            // so the order of these entries matters.
            _comboBox1.ItemsSource = new string[] {"全部图片","仅第一张主图" };
            _comboBox1.SelectedIndex = 0;
            this.DataContext = viewModel = new BatchWatermarkingViewModel(_shop);
        }

        /// <summary>
        /// Filled only on a successful confirm, together with Setting.
        /// </summary>
        public DownLoadImageWay[] SelectedItem { get; set; }

        public WatermarkSetting Setting { get; set; }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Opened modally with the view model's shop, and its result is not read here.
            AddWatermark addWatermark = new AddWatermark(viewModel.Shop, null, null);
            addWatermark.ShowDialog();
        }
        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            // A template id of zero or less stops at once with a message, before any checkbox is
            // read.
            if (viewModel.SettingDefault.WatermarkTemplateId > 0)
            {
                var selectItem = new List<DownLoadImageWay>();
                // IsChecked is a nullable bool, so comparing with true treats null the same as
                // unchecked.
                if (_pImg.IsChecked == true)
                {
                    if (_comboBox1.SelectedIndex == 0)
                    {
                        selectItem.Add(DownLoadImageWay.pImg);
                    }
                    else
                    {
                        selectItem.Add(DownLoadImageWay.FirstPImg);
                    }
                }
                if (_sImg.IsChecked == true)
                {
                    selectItem.Add(DownLoadImageWay.sImg);
                }
                if (_dImg.IsChecked == true)
                {
                    selectItem.Add(DownLoadImageWay.dImg);
                }
                if (selectItem.IsEmptyAndGreaterThanZero())
                {
                    SelectedItem = selectItem.ToArray();
                    // FirstOrDefault gives null when the id is no longer among the loaded
                    // templates, which leads to the message below.
                    Setting = viewModel._bll._datasBLL.Datas.FirstOrDefault(o => o.Id == viewModel.SettingDefault.WatermarkTemplateId); 
                    if (Setting != null)
                    {
                        DialogResult = true;
                    }
                    else {
                        MessageBoxHelper.ShowMessage("请选择水印模板");
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请选择需添加水印的配置");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择水印模板");
            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
