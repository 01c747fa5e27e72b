/*
 * Dialog for choosing and ordering logistics entries. The constructor hands both input collections
 * to a ThirdpartyLogisticsManagerViewModel, which also becomes the DataContext, and every handler
 * reads or changes the items in its Datas collection. Typing in the search box stores the text and
 * refreshes the LogisticsDatas view, whose filter matches it against each item's ToString.
 * Dragging one item's image onto another reorders Datas through the view model, and editing an
 * item's number box changes its Sort when focus leaves. OK snapshots the selected and full lists
 * into SelectLogistics and AllLogistics before closing with a true DialogResult.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using JSON.GTA.Logistics;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ThirdpartyLogisticsManager.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdpartyLogisticsManager : BaseWindow
    {
        private ThirdpartyLogisticsManagerViewModel _viewModel;
        /// <summary>
        /// Last text typed in the search box. The filter reads it on each refresh, so it must be
        /// set before the view is refreshed.
        /// </summary>
        private string search;
        /// <summary>
        /// Set when the left button goes down on an item image and cleared after each drop, so
        /// Image_Drop acts only on drags started from an image.
        /// </summary>
        private bool isDrop = false;//是否开始拖动   
        /// <summary>
        /// Set by any text change in a number box and cleared when focus is lost, so
        /// NumberTextBox_LostFocus changes Sort only after an edit.
        /// </summary>
        private bool isUpdate = false;
        public LogisticsConfigItem[] SelectLogistics { get; private set; }
        public LogisticsConfigItem[] AllLogistics { get; private set; }
        public ThirdpartyLogisticsManager(ObservableCollection<LogisticsConfigItem> datas, ObservableCollection<LogisticsConfigItem> displayItems)
        {
            InitializeComponent();
            //绑定数据
            this.DataContext = _viewModel = new ThirdpartyLogisticsManagerViewModel(datas, displayItems);
        }

        /// <summary>
        /// Reapplies the filter with the search text already stored, without reading the text box
        /// again.
        /// </summary>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            ((CollectionViewSource)FindResource("LogisticsDatas"))?.View?.Refresh();
        }



        #region  确定按钮
        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Both arrays are read from the view model's Datas at click time and in its current
            // order, because CallbackMethod in the view model can replace that collection while
            // the dialog is open.
            SelectLogistics = _viewModel.Datas.Where(s => s.IsSelect).ToArray();
            AllLogistics = _viewModel.Datas.ToArray();
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true. Callers read the two arrays after that.
            DialogResult = true;
        }
        #endregion

        #region 取消按钮
        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        #endregion

        #region 搜索
        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            search = txt.Text;
            ((CollectionViewSource)FindResource("LogisticsDatas"))?.View?.Refresh();
        }

        /// <summary>
        /// An empty or whitespace-only search accepts every item. Otherwise an item passes when its
        /// ToString contains the search text, with both sides upper-cased. For example, search "ex"
        /// accepts an item whose text is "Express".
        /// </summary>
        private void CollectionViewSource_Filtr(object sender, FilterEventArgs e)
        {
            var item = e.Item as LogisticsConfigItem;
            if (string.IsNullOrWhiteSpace(search))
            {
                e.Accepted = true;
            }
            else if (item.ToString().ToUpper().Contains(search.ToUpper()))
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = false;
            }
        }
        #endregion


        #region 全选
        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox check = (CheckBox)sender;
            foreach (var item in _viewModel.Datas)
            {
                // IsChecked is nullable, so an indeterminate check box counts as unchecked and
                // clears every item.
                if (check.IsChecked == true)
                {
                    item.IsSelect = true;
                }
                else
                {
                    item.IsSelect = false;
                }
            }
        }
        #endregion

        #region 拖动
        /// <summary>
        /// 拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            // Ignores drops that were not preceded by a mouse-down on an item image in this
            // window.
            if (!isDrop) return;

            // The dragged item is the DataContext passed to DoDragDrop. The target is the item
            // behind whichever image or border received the drop.
            var data = e.Data.GetData(typeof(LogisticsConfigItem)) as LogisticsConfigItem;
            LogisticsConfigItem targetdata = null;
            if (sender is Image)
            {
                targetdata = (sender as Image).DataContext as LogisticsConfigItem;
            }
            else if (sender is Border)
            {
                targetdata = (sender as Border).DataContext as LogisticsConfigItem;
            }
            if (data != null && targetdata != null)
            {
                // A drop with no item payload, or onto an element without an item DataContext,
                // does nothing.
                _viewModel.Drag(data, (LogisticsConfigItem)targetdata);
            }
            isDrop = false;
        }

        private void Image_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDrop = true;
            if (e.ButtonState == MouseButtonState.Pressed && sender is Image)
            {
                var image = sender as Image;
                // DoDragDrop runs the drag until it ends, carrying the image's item as the payload
                // with a Move effect.
                DragDrop.DoDragDrop(image, image.DataContext, DragDropEffects.Move);
            }
        }
        #endregion


        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumberTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!isUpdate) return;
            var number = (TextBox)sender;
            var dataitem = number.Tag as LogisticsConfigItem;
            // Non-numeric text leaves Sort unchanged. A larger number sets Sort one past it and a
            // smaller one sets it one below, so ordering by Sort places the item after or before
            // the item that held that number. An item at 3 given 5 gets 6, and given 1 gets 0. An
            // equal number changes nothing.
            if (int.TryParse(number.Text, out int result))
            {
                if (result > dataitem.Sort)
                {
                    dataitem.Sort = result + 1;
                }
                else if (result < dataitem.Sort)
                {
                    dataitem.Sort = result - 1;
                }
            }
            isUpdate = false;
        }
        /// <summary>
        /// 只允许修改一次
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumberTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            isUpdate = true;
        }

        #region 全部启用
        /// <summary>
        /// 取消全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisableAll_Click(object sender, RoutedEventArgs e)
        {
            // Clears IsSelect on every item in Datas, including items hidden by the current
            // search.
            foreach (var item in _viewModel.Datas)
            {
                item.IsSelect = false;
            }
        }
        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EnableAll_Click(object sender, RoutedEventArgs e)
        {
            // Sets IsSelect on every item in Datas, including items hidden by the current search.
            foreach (var item in _viewModel.Datas)
            {
                item.IsSelect = true;
            }
        }
        #endregion
    }
}
