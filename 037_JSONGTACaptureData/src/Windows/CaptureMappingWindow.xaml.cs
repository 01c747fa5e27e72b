/*
 * Lets the user choose which source attribute feeds one target attribute. The list shows a
 * no-mapping item first, followed by the source attributes, and the choice is written back to the
 * passed object only when OK is clicked.
 */
using System.Collections.Generic;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.CaptureData.Windows
{
    /// <summary>
    /// 为一个目标属性选择来源商品的属性（CaptureMappingInfo.MappingModel.CaptureSourceAttr），
    /// 确定后写回 CaptureMappingInfo.CaptureAttrMapping；“不映射”为 CaptureAttrMapping.DefaultItem
    /// </summary>
    public partial class CaptureMappingWindow : BaseWindow
    {
        private readonly CaptureMappingSingle _info;

        public CaptureMappingWindow(CaptureMappingSingle info)
        {
            InitializeComponent();
            _info = info;
            List<CaptureAttrMapping> items = new List<CaptureAttrMapping> { CaptureAttrMapping.DefaultItem };
            if (info.MappingModel != null && info.MappingModel.CaptureSourceAttr != null)
            {
                items.AddRange(info.MappingModel.CaptureSourceAttr);
            }
            listBox.ItemsSource = items;
            // A null mapping preselects the no-mapping item.
            listBox.SelectedItem = info.CaptureAttrMapping ?? CaptureAttrMapping.DefaultItem;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Cancel never reaches this line, so the object keeps its old mapping. Setting
            // DialogResult closes the dialog.
            _info.CaptureAttrMapping = listBox.SelectedItem as CaptureAttrMapping;
            DialogResult = true;
        }
    }
}
