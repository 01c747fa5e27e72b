/*
 * Shows a list of AliProductItem entries as a confirmation dialog. The Determine and Cancel
 * handlers set DialogResult to true or false, which closes the window and gives the answer to
 * whoever opened it with ShowDialog. The copy handler puts the IDs of the selected rows on the
 * clipboard.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.Views.Watermark
{
    /// <summary>
    /// RepeatedProduct.xaml 的交互逻辑
    /// </summary>
    public partial class RepeatedProduct : BaseWindow
    {
        public RepeatedProduct(List<AliProductItem> taskDetails)
        {
            InitializeComponent();
            listView.ItemsSource = taskDetails;
        }

        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void CopySerialNumber_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.SelectedItems.Count > 0)
            {
                List<int> ids = new List<int>();
                ids.AddRange(this.listView.GetSelectedItems<AliProductItem>().Select(p => p.ID));
                // The IDs go one per line, in the order the selection returns them. With no rows
                // selected, nothing is copied and no message is shown.
                JSON.GTA.Utilities.ClipboardUtility.SetText(string.Join(Environment.NewLine, ids));
                MessageBoxHelper.ShowMessage("复制成功");
            }
        }
    }
}
