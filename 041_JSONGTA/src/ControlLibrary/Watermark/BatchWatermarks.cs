/*
 * Dialog that lets the user pick which image groups of a download get watermarked, and with which
 * template. The list starts with its first group selected. The combo box offers all images or only
 * the first main image. The view model supplies the template, preselected from the shop's default.
 * On confirm, the chosen groups and template are copied into SelectedItem and SelectTemplat and
 * DialogResult is set to true, so callers read those two properties after ShowDialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary.Watermark
{
    /// <summary>
    /// BatchWatermarks.xaml 的交互逻辑
    /// </summary>
    public partial class BatchWatermarks : BaseWindow
    {
        private BatchWatermarkingViewModel viewModel = null;
        public DownLoadWatermark[] SelectedItem { get; set; }

        public GTA.WatermarkTemplate.WatermarlTemplat SelectTemplat { get; set; }

        public BatchWatermarks(OnlineShop _shop, DownLoadWatermark[] downLoads)
        {
            InitializeComponent();
            // Index 0 means all images and index 1 the first main image only; Determine_Click
            // depends on this order.
            _comboBox1.ItemsSource = new string[] { "全部图片", "仅第一张主图" };
            _listBox.ItemsSource = downLoads;
            // Preselects the first group, so downLoads must hold at least one element.
            _listBox.SelectedItems.Add(downLoads[0]);
            _comboBox1.SelectedIndex = 0;
            DataContext = viewModel = new BatchWatermarkingViewModel(_shop);
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            _contextMenu.IsOpen = true;
        }

        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditional makes a missing template fail this check, because a null Id
            // compared with 0 is false.
            if (viewModel.SelectTemplat?.Id > 0)
            {
                var selectedItem = _listBox.SelectedItems.OfType<DownLoadWatermark>().ToList();
                if (selectedItem.IsEmptyAndGreaterThanZero())
                {
                    // When index 1 is chosen, Main is swapped for ModifyMain so the caller gets
                    // the first-main-image-only option. Other selected groups pass through
                    // unchanged.
                    if (selectedItem.Contains(DownLoadWatermark.Main) && _comboBox1.SelectedIndex == 1)
                    {
                        selectedItem.Remove(DownLoadWatermark.Main);
                        selectedItem.Add(DownLoadWatermark.ModifyMain);
                    }

                    SelectedItem = selectedItem.ToArray();
                    SelectTemplat = viewModel.SelectTemplat;
                    if (SelectTemplat.Id > 0)
                        DialogResult = true;
                    else
                        MessageBoxHelper.ShowMessage("请选择水印模板");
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

        private void _listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = _listBox.SelectedItems.OfType<DownLoadWatermark>().ToList();
            // The all-or-first choice applies only to main images, so the combo box is shown only
            // while Main is among the selected groups.
            if (selectedItem.Count > 0 && selectedItem.Contains(DownLoadWatermark.Main))
            {
                _comboBox1.Visibility = Visibility.Visible;
            }
            else
            {
                _comboBox1.Visibility = Visibility.Collapsed;
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Opens the template editor modally with the view model's shop; its dialog result is
            // not read here.
            AddWatermark water = new AddWatermark(viewModel.Shop, null);
            water.ShowDialog();
        }

        private void MenuItem1_Click(object sender, RoutedEventArgs e)
        {
            AddMarketingWatermark water = new AddMarketingWatermark(null);
            water.ShowDialog();
        }
    }
}
