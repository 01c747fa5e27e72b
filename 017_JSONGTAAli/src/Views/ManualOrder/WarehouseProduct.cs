/*
 * Code-behind for a dialog that lists warehouse products and lets the user pick several of them.
 * Search input is turned into the view model's SearchValue and followed by a LoadDatas call. On
 * save, the selected Product rows are copied into Datas and the dialog result becomes true; cancel
 * sets it to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views.ManualOrder
{
    public partial class WarehouseProduct : BaseWindow
    {
        private WarehouseProductViewModel _viewModel;

        /// <summary>
        /// Filled by Save_Click with the chosen products just before DialogResult becomes true.
        /// </summary>
        public List<JSON.GTA.API.Contract.Product> Datas { get; set; }

        /// <summary>
        /// Only the Return key starts a search, so typing alone does not query.
        /// </summary>
        private void Search_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                OnSearch();
            }
        }

        private void OnSearch()
        {
            // The IsInitialized guard keeps a search from running before the window has finished
            // initializing.
            if (this.IsInitialized)
            {
                // Whitespace-only text is sent as an empty SearchValue, e.g. "   " becomes "",
                // which clears the search.
                if (!string.IsNullOrWhiteSpace(txtSearch.Text))
                {
                    _viewModel.SearchValue = txtSearch.Text;
                }
                else
                {
                    _viewModel.SearchValue = string.Empty;
                }

                _viewModel.LoadDatas();
            }
        }

        /// <summary>
        /// Reloads only when the box becomes blank, so clearing the text restores the unfiltered
        /// list without pressing Enter; other edits wait for Enter or the search button.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                _viewModel.SearchValue = string.Empty;
                _viewModel.LoadDatas();
            }

        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            OnSearch();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; only true selects every row, while false or null clears the
            // selection.
            if ((sender as System.Windows.Controls.CheckBox).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        private void OpenUrl_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as System.Windows.Documents.Hyperlink;
            // A null Tag gives a null url, which falls through to the invalid-link message.
            string url = hyperlink.Tag != null ? hyperlink.Tag.ToString() : null;
            // Only values starting with lowercase http: or https: are opened, since the regex is
            // case-sensitive.
            if (!string.IsNullOrWhiteSpace(url) && new System.Text.RegularExpressions.Regex("^https?:").IsMatch(url))
            {
                JSON.GTA.Utilities.WebUtility.OpenUrl(new Uri(url));
            }
            else
            {
                MessageBoxHelper.ShowMessage("产品链接无效，无法打开！");
            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedItems != null)
            {
                // OfType keeps only the Product items from the selection.
                Datas = listView.SelectedItems.OfType<Product>().ToList();
                // The dialog closes with true only when this check on the copied list passes;
                // otherwise it stays open and asks the user to select products.
                if (Datas.IsEmptyAndGreaterThanZero())
                {
                    DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请选择需要添加的仓库商品");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择需要添加的仓库商品");
            }
        }
    }
}
