/*
 * Lets the user choose which product images to edit from three DownLoadWatermark options, with All
 * selected at start. A second combo box, shown only while All is among the selections, narrows All
 * to the first main image. On confirm that narrowing replaces All with FirstImageHasNotWatermark.
 * The final list is exposed as SelectImageType before the dialog closes with a true result.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ProductImageSelect.xaml 的交互逻辑
    /// </summary>
    public partial class ProductImageSelect : BaseWindow
    {
        public ProductImageSelect()
        {
            InitializeComponent();

            this._comboBox1.ItemsSource = new string[] { "全部图片", "仅第一张主图" };

            // The ListBox items are the enum values themselves, so SelectedItems can be read back
            // with OfType<DownLoadWatermark>.
            var source = new DownLoadWatermark[] { DownLoadWatermark.All, DownLoadWatermark.FirstImageHasWatermark, DownLoadWatermark.OtherImageHasWatermark };
            this._listBox.ItemsSource = source;
            // Preselecting All raises SelectionChanged, so the combo box starts out visible.
            this._listBox.SelectedItems.Add(source[0]);
            this._comboBox1.SelectedIndex = 0;
        }

        private void _listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<DownLoadWatermark> selectedRows = this._listBox.SelectedItems.OfType<DownLoadWatermark>().ToList();
            if (selectedRows.Count > 0 && selectedRows.Contains(DownLoadWatermark.All))
            {
                this._comboBox1.Visibility = Visibility.Visible;
            }
            else
            {
                this._comboBox1.Visibility = Visibility.Collapsed;

            }
        }

        /// <summary>
        /// Set only when confirming succeeds; after Cancel it keeps its previous value, which is
        /// null if never set.
        /// </summary>
        public List<DownLoadWatermark> SelectImageType { get; private set; }
        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            List<DownLoadWatermark> selectedRows = this._listBox.SelectedItems.OfType<DownLoadWatermark>().ToList();
            // When IsEmptyAndGreaterThanZero returns false, a message is shown and the dialog
            // stays open.
            if (selectedRows.IsEmptyAndGreaterThanZero())
            {

                // For example, the selection {All, OtherImageHasWatermark} with combo index 1
                // becomes {OtherImageHasWatermark, FirstImageHasNotWatermark}, with the new value
                // appended last.
                if (selectedRows.Contains(DownLoadWatermark.All) && this._comboBox1.SelectedIndex == 1)
                {
                    selectedRows.Remove(DownLoadWatermark.All);
                    selectedRows.Add(DownLoadWatermark.FirstImageHasNotWatermark);
                }
                this.SelectImageType = selectedRows;
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择需要编辑的图片");
            }


        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
