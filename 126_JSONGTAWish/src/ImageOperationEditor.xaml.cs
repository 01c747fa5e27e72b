/*
 * A dialog that lets the user pick images from a list box bound to the passed view model. OK
 * copies the selection into SelectImage and closes the dialog, or shows a warning when nothing is
 * selected. The select-all and invert buttons change the list box selection directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Wish.Views;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish
{
    /// <summary>
    /// ImageOperationEditor.xaml 的交互逻辑
    /// </summary>
    public partial class ImageOperationEditor : BaseWindow
    {
        CollectASingleViewModel _viewModels;
        public ImageOperationEditor(CollectASingleViewModel _captureViewModels)
        {
            InitializeComponent();
            // The caller's view model instance is kept in the field and also serves as the binding
            // source for the XAML.
            DataContext = _viewModels = _captureViewModels;
        }



        public List<WishProductImage> SelectImage
        {
            get;
            private set;
        }

        /// <summary>
        /// 检查是否选择了图片
        /// </summary>
        /// <returns></returns>
        private bool CheckSelectImage()
        {
            return listBox.SelectedItems.Count > 0;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (CheckSelectImage())
            {
                // SelectImage stays null until this succeeds. Setting DialogResult to true closes
                // a window opened with ShowDialog.
                SelectImage = listBox.SelectedItems.Cast<WishProductImage>().ToList();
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
            // Toggles each item on its own. For example, with items A, B and C and only B
            // selected, the result is A and C selected.
            foreach (var item in listBox.Items)
            {
                if (listBox.SelectedItems.Contains(item))
                    listBox.SelectedItems.Remove(item);
                else
                    listBox.SelectedItems.Add(item);
            }
        }
    }
}
