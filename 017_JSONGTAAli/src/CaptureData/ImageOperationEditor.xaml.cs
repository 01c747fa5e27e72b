/*
 * Shows every captured image from the shared view model in a list. OK succeeds only with at least
 * one selection and fills SelectImage before closing the dialog; select-all and inverse act
 * directly on the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// 从采集到的全部图片（主图、详情图、SKU 图）中选图（MatchingProduct 的添加主图、详情图）；确定后 SelectImage 为所选
    /// </summary>
    public partial class ImageOperationEditor : BaseWindow
    {
        public ImageOperationEditor(CaptureDataViewModels captureViewModels)
        {
            InitializeComponent();
            DataContext = captureViewModels;
        }

        /// <summary>
        /// 确定时所选的图片；未确定时为 null
        /// </summary>
        public List<ImageInfo> SelectImage { get; private set; }

        // the list's choices go through 041's ListBoxExt (in list order)
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the window stays open with a prompt and SelectImage remains
            // null.
            if (listBox.IsSelected())
            {
                // The selection is copied into a new list, so later changes to the list box do not
                // affect it.
                SelectImage = listBox.GetSelectedItems<ImageInfo>().ToList();
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请先选择图片!");
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            listBox.SelectAll();
        }

        private void Inverse_Click(object sender, RoutedEventArgs e)
        {
            // Flips the selection state of each item in the list.
            listBox.Inverse();
        }
    }
}
