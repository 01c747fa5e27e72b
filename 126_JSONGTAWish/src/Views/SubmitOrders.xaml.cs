/*
 * Code-behind for a window that collects scanned codes into a list and lets the user mark, remove
 * or submit them. While the view model's IsScanning flag is on, the preview keyboard handlers feed
 * typed characters into CurrentInput and treat Tab or Enter as the end of one code. The button
 * handlers act on the list selection or on all of Datas, mostly after a confirmation, and hand the
 * work to SubmitOrdersViewModel.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ImageButton = JSON.GTA.ControlLibrary.ImageButton;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// SubmitOrders.xaml 的交互逻辑
    /// </summary>
    public partial class SubmitOrders : BaseWindow
    {
        private SubmitOrdersViewModel _viewModel;

        public SubmitOrders()
        {
            InitializeComponent();
            DataContext = _viewModel = new SubmitOrdersViewModel();
        }

        #region Control

        /// <summary>
        /// Preview events run before the focused control sees the key. In scanning mode a scanner's
        /// keystrokes are consumed here instead of being typed into that control; outside scanning
        /// mode every key passes through.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (_viewModel.IsScanning)
            {
                switch (e.Key)
                {
                    case Key.LineFeed:
                    case Key.Clear:
                        break;

                    // Tab or Enter ends one code. The list scrolls to CurrentData only when
                    // ScanAndAddCode returns true, but the buffer is cleared either way so the
                    // next scan starts empty.
                    case Key.Tab:
                    case Key.Return:
                        {
                            e.Handled = true;
                            if (_viewModel.ScanAndAddCode(_viewModel.CurrentInput))
                                ((ListBox)this.listView).ScrollIntoView(_viewModel.CurrentData);
                            _viewModel.CurrentInput = string.Empty;
                            break;
                        }
                    case Key.Delete:
                        e.Handled = true;
                        _viewModel.CurrentInput = string.Empty;
                        break;

                    // Drops the last character; input that is empty or only whitespace is left
                    // unchanged.
                    case Key.Back:
                        e.Handled = true;
                        if (!string.IsNullOrWhiteSpace(_viewModel.CurrentInput))
                            _viewModel.CurrentInput = _viewModel.CurrentInput.Remove(_viewModel.CurrentInput.Length - 1);
                        break;

                    case Key.Escape:
                        e.Handled = true;
                        _viewModel.IsScanning = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Each text batch is upper-cased and appended, e.g. typing "ab1" builds "AB1". Marking it
        /// handled keeps it out of the focused text box.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            if (_viewModel.IsScanning && e.Text != null)
            {
                _viewModel.CurrentInput += e.Text.ToUpper();
                e.Handled = true;
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// Checked selects every item; unchecked or indeterminate (IsChecked not true) clears the
        /// selection.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
                ((ListBox)this.listView).SelectAll();
            else
                ((ListBox)this.listView).UnselectAll();
        }

        /// <summary>
        /// The row's button carries its DataInfo as CommandParameter, which is removed from Datas
        /// once the user confirms.
        /// </summary>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.DeleteItem))
            {
                var curData = (DataInfo)((ImageButton)sender).CommandParameter;
                _viewModel.Datas.Remove(curData);
            }
        }

        private void ToggleIsScanning_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsScanning = !_viewModel.IsScanning;
        }

        private void RemoveSelect_Click(object sender, RoutedEventArgs e)
        {
            if (CheckHasSelectedItems() && MessageBoxHelper.Confirm(string.Format(Confirms.RemoveSelectFormat, this.listView.SelectedItems.Count)))
            {
                var items = ((ListBox)this.listView).GetSelectedItems<DataInfo>();
                foreach (var item in items)
                    _viewModel.Datas.Remove(item);
            }
        }

        /// <summary>
        /// Invalid means finished loading with a non-blank Message. The matches are copied with
        /// ToArray first, because removing from Datas while the Where query still enumerates it
        /// would change the collection mid-iteration.
        /// </summary>
        private void RemoveInvalid_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveInvalidItem) && _viewModel.Datas != null && _viewModel.Datas.Count > 0)
            {
                var items = _viewModel.Datas.Where(d => !d.IsLoading && !string.IsNullOrWhiteSpace(d.Message)).ToArray();
                foreach (var item in items)
                    _viewModel.Datas.Remove(item);
            }
        }

        /// <summary>
        /// Selection is checked before the SelectMarks dialog opens and again after it closes.
        /// Marks are applied only when the dialog returns true with at least one mark chosen.
        /// </summary>
        private void MarkSelect_Click(object sender, RoutedEventArgs e)
        {
            if (CheckHasSelectedItems())
            {
                var dialog = new SelectMarks(false);
                if (dialog.ShowDialog() == true)
                {
                    var marks = dialog.GetSelectedMarks();
                    if (CheckHasSelectedItems() && marks.Count() != 0)
                        _viewModel.AddMarks(((ListBox)this.listView).GetSelectedItems<DataInfo>(), marks);
                }
            }
        }

        private void SumbitSelect_Click(object sender, RoutedEventArgs e)
        {
            if (CheckHasSelectedItems() && MessageBoxHelper.Confirm(string.Format(Confirms.SubmitSelectFormat, this.listView.SelectedItems.Count)))
            {
                _viewModel.SubmitPackages(((ListBox)this.listView).GetSelectedItems<DataInfo>());
            }
        }

        /// <summary>
        /// ToArray passes SubmitPackages a separate array of the current items rather than Datas
        /// itself.
        /// </summary>
        private void SumbitAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                _viewModel.SubmitPackages(_viewModel.Datas.ToArray());
            }
        }

        /// <summary>
        /// After confirmation, setting DialogResult to false closes the modal window.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.CloseWindow))
            {
                DialogResult = false;
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Shared guard for selection-based actions: with nothing selected it shows NoSelectOption
        /// and returns false.
        /// </summary>
        private bool CheckHasSelectedItems()
        {
            if (this.listView.SelectedItem == null)
            {
                MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
                return false;
            }

            return true;
        }
        #endregion
    }
}
