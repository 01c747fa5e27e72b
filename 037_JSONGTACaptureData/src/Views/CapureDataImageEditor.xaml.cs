/*
 * Lets the user pick from a set of image URLs that become the window's DataContext. OK copies the
 * selected URLs into SelectImage and sets DialogResult to true, or shows a message when nothing is
 * selected.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace JSON.GTA.CaptureData.Views
{
    /// <summary>
    /// Interaction logic for CapureDataImageEditor.xaml
    /// </summary>
    public partial class CapureDataImageEditor : BaseWindow
    {
        public CapureDataImageEditor(string[] ImageUrls)
        {
            InitializeComponent();
            this.DataContext = ImageUrls;

        }

        /// <summary>
        /// Null until OK succeeds.
        /// </summary>
        public System.Collections.Generic.List<string> SelectImage { get;private set; }

        private bool CheckSelectImage()
        {
            if (listBox.SelectedItems.Count>0)
            {
                return true;
            }
            return false;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (CheckSelectImage())
            {
                SelectImage = listBox.SelectedItems.Cast<string>().ToList();
                this.DialogResult = true;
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

        /// <summary>
        /// Toggles each item: selected items leave the selection and the rest join it, e.g. two of
        /// five selected becomes the other three.
        /// </summary>
        private void Inverse_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in listBox.Items)
            {
                if (listBox.SelectedItems.Contains(item))
                {
                    listBox.SelectedItems.Remove(item);
                }
                else
                {
                    listBox.SelectedItems.Add(item);
                }
            }
        }
    }
}
