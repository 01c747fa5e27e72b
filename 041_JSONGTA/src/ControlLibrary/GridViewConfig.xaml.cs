/*
 * Code-behind of the column configuration dialog. It hands the incoming items to
 * GridViewConfigViewModels, passes drag and drop between columns to its Drag method, and filters
 * the "Items" CollectionViewSource by header text. OK closes with the visible columns, ordered by
 * Sort and tagged with version "2.0", in DisplayColumns; Restore defaults closes with true and
 * DisplayColumns null; Cancel closes with false.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// GridViewConfig.xaml 的交互逻辑
    /// </summary>
    public partial class GridViewConfig
    {
        private GridViewConfigViewModels viewModels;

        public GridViewConfig(ObservableCollection<GridViewColumnConfig> items)
        {
            InitializeComponent();

            DataContext = viewModels = new GridViewConfigViewModels(items);
        }

        public GridViewColumnConfig[] DisplayColumns { get; private set; }

        /// <summary>
        /// Only visible columns are kept, so hidden ones drop out of DisplayColumns. Each kept
        /// column gets Version "2.0" before the dialog closes with a true result.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定按当前列表配置？"))
            {
                DisplayColumns = viewModels.Items.Where(item => item.IsVisible)
                                           .OrderBy(item => item.Sort)
                                           .ToArray();
                if (DisplayColumns != null)
                {
                    foreach (GridViewColumnConfig display in DisplayColumns)
                    {
                        display.Version = "2.0";
                    }
                }
                DialogResult = true;
            }
        }

        /// <summary>
        /// Closes with a true result but a null DisplayColumns, which a caller can tell apart from
        /// OK. Null is also the value for which GridViewColumnConfig.Save deletes the stored file.
        /// </summary>
        private void RestoreDefaults_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定恢复到默认列表配置？"))
            {
                DisplayColumns = null;
                DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// The dragged object is the GridViewColumnConfig placed by
        /// Image_PreviewMouseLeftButtonDown. The target column comes from the DataContext of the
        /// Image or Border it was dropped on, and drops missing either side are ignored.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            var dragData = e.Data.GetData(typeof(GridViewColumnConfig)) as GridViewColumnConfig;
            GridViewColumnConfig targetData = null;
            if (sender is Image)
            {
                targetData = ((Image)sender).DataContext as GridViewColumnConfig;
            }
            if (sender is Border)
            {
                targetData = ((Border)sender).DataContext as GridViewColumnConfig;
            }
            if (dragData != null && targetData != null)
            {
                viewModels.Drag(dragData, targetData);
            }
        }

        /// <summary>
        /// Starts a move drag carrying the image's DataContext, so the drag payload is the column
        /// config bound to that image.
        /// </summary>
        private void Image_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed && sender is Image)
            {
                var image = sender as Image;
                DragDrop.DoDragDrop(image, image.DataContext, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Refresh re-runs Items_Filter on every item against the current SearchText.
        /// </summary>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            var view = (CollectionViewSource)FindResource("Items");
            if (view != null && view.View != null)
            {
                view.View.Refresh();
            }
        }

        /// <summary>
        /// A blank search shows all columns. Otherwise a column stays only if its Header contains
        /// the search text, compared case-sensitively by ordinal.
        /// </summary>
        private void Items_Filter(object sender, FilterEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(viewModels.SearchText))
            {
                e.Accepted = true;
                return;
            }

            if ((e.Item as GridViewColumnConfig).Header.Contains(viewModels.SearchText))
            {
                e.Accepted = true;
                return;
            }

            e.Accepted = false;
        }

        /// <summary>
        /// Acts only when the box becomes blank, clearing the filter at once. Non-blank text takes
        /// effect when Enter is pressed.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                viewModels.SearchText = textBox.Text;

                var view = (CollectionViewSource)FindResource("Items");
                if (view != null && view.View != null)
                {
                    view.View.Refresh();
                }
            }
        }

        /// <summary>
        /// Enter copies the box's text into SearchText and refreshes the view, which applies the
        /// filter.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            if (e.Key == Key.Return)
            {
                viewModels.SearchText = textBox.Text;

                var view = (CollectionViewSource)FindResource("Items");
                if (view != null && view.View != null)
                {
                    view.View.Refresh();
                }
            }
        }

        private void listView_PreviewDrop(object sender, DragEventArgs e)
        {

        }
    }
}
