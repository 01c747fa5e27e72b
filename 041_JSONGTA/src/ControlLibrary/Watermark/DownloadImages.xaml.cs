/*
 * A dialog for choosing which DownLoadWatermark configurations to download, returned through
 * SelectedItem. The list box shows the values passed in, and the extra combo box is visible only
 * while 原始图片 is among the selected items. The confirm button and the _CoveredProductMap button
 * both check the selection and replace 原始图片 with 原始图主图 when combo index 1 is chosen. Both then
 * close with a true result, differing only in IsSaveAs: true for confirm, false for the other
 * button. The _CoveredProductMap button just closes when its caption has been set to 取消 through
 * _CoveredProductMapConvert.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary.Watermark
{
    /// <summary>
    /// DownloadImages.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadImages : BaseWindow
    {
        public DownloadImages(JSON.GTA.Entity.DownLoadWatermark[] downLoads, DownloadImagesType downloadImagesType = DownloadImagesType.DownloadImage)
        {
            InitializeComponent();
            // The title is the display name of the download type, which defaults to DownloadImage.
            this.Title = DisplayHelper.GetDisplayName(downloadImagesType);
            // Index 0 keeps every image of the original; index 1 is the choice that the click
            // handlers turn into 原始图主图.
            this._comboBox1.ItemsSource=new string[] { "全部图片", "仅第一张主图" };
            this._listBox.ItemsSource = downLoads;
            this._listBox.SelectedIndex = 0;
            this._comboBox1.SelectedIndex = 0;
        }

        /// <summary>
        /// 确认按钮名更改
        /// </summary>
        /// <param name="content"></param>
        public void _DetermineConvert(string content)
        {
            this._Determine.Content = content;
            this._Determine.ToolTip = null;
        }

        /// <summary>
        /// 取消按钮名更改
        /// </summary>
        /// <param name="content"></param>
        public void _CoveredProductMapConvert(string content)
        {
            this._CoveredProductMap.Content = content;
            this._CoveredProductMap.ToolTip = null;
        }

        public DownLoadWatermark[] SelectedItem { get; set; }

        public bool IsSaveAs { get; set; }
        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            List<DownLoadWatermark> downLoads=this._listBox.SelectedItems.OfType<DownLoadWatermark>().ToList();
            // With nothing selected the message is shown, and the dialog stays open with
            // SelectedItem unchanged.
            if (downLoads.IsEmptyAndGreaterThanZero())
            {
                // For example, selecting 原始图片 and one other item with index 1 chosen returns the
                // other item followed by 原始图主图, because Add appends at the end.
                if (downLoads.Contains(DownLoadWatermark.原始图片)&& _comboBox1.SelectedIndex == 1)
                {
                    downLoads.Remove(DownLoadWatermark.原始图片);
                    downLoads.Add(DownLoadWatermark.原始图主图);
                }
                this.SelectedItem = downLoads.ToArray();
                // Callers read IsSaveAs to tell which of the two buttons confirmed the dialog.
                this.IsSaveAs = true;
                this.DialogResult = true;
            }
            else 
            {
                MessageBoxHelper.ShowMessage("请选择需下载图片的配置");
            }
        }

        private void _listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<DownLoadWatermark> downLoads = this._listBox.SelectedItems.OfType<DownLoadWatermark>().ToList();
            // The combo box choice only affects 原始图片, so it is hidden whenever that item is not
            // selected.
            if (downLoads.Count > 0 && downLoads.Contains(DownLoadWatermark.原始图片))
            {
                _comboBox1.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                _comboBox1.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void CoveredProductMap_Click(object sender, RoutedEventArgs e)
        {
            // The branch matches the caption text exactly, so it only applies after
            // _CoveredProductMapConvert has set it to 取消. Close without a DialogResult makes
            // ShowDialog return false.
            if (this._CoveredProductMap.Content.ToString()=="取消") 
            {
                this.Close();
                return;
            }
            List<DownLoadWatermark> downLoads = this._listBox.SelectedItems.OfType<DownLoadWatermark>().ToList();
            if (downLoads.IsEmptyAndGreaterThanZero())
            {
                if (downLoads.Contains(DownLoadWatermark.原始图片) && _comboBox1.SelectedIndex == 1)
                {
                    downLoads.Remove(DownLoadWatermark.原始图片);
                    downLoads.Add(DownLoadWatermark.原始图主图);
                }
                this.SelectedItem = downLoads.ToArray();
                this.IsSaveAs = false;
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择需下载图片的配置");
            }
        }
    }
}
